using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;
using Xunit;

// Trains, stations and the riding cameras on the scenario's line, through the game's own calls.
[Collection("static tables")]
public class TrainViewTests {
	const int F6 = 64;

	// The scenario in play (state 18), its line and train laid, without the months of its lead-up.
	static MainCanvas scenario() {
		MainCanvas c = MainCanvasTests.newGame(1);
		c.m_iState = 17;
		c.wm_timer_main(16, 0);
		return c;
	}

	// One paint of the map as the window's, its GL frame on a bitmap.
	static unsafe void paint(MainCanvas c) {
		ConstructionToolTests.screen(c);
		Graphics g = c.s_tug.m_g;
		Activity.s_gl.m_hDC = g.m_hDC;
		if (Module1.g_hRC == null) {
			Module1.g_hRC = Module1.wglCreateContext(g.m_hDC);
		}
		c.putMap(g);
	}

	[System.Runtime.InteropServices.DllImport("libOSMesa.so.8")]
	static extern unsafe void glGetFloatv(uint pname, float* p);

	// The heading the last paint's camera looks along, off the GL view matrix (its third row is
	// minus the view direction), against the expected one in degrees.
	static unsafe void assertCameraHeading(float expected) {
		float[] m = new float[16];
		fixed (float* p = m) {
			glGetFloatv(0x0BA6, p);
		}
		double a = System.Math.Atan2(-m[6], -m[2]) * 180.0 / System.Math.PI;
		Assert.InRange(System.Math.IEEERemainder(a - expected, 360.0), -1.0, 1.0);
	}

	[Fact]
	public void SellingTheTrainOfTheDriversSeatLeavesTheMapPainting() {
		MainCanvas c = scenario();
		c.m_iTrainIdx = 0;
		c.execTrainCmd(2);
		paint(c);

		c.execTrainCmd(3);
		c.execYesNo(1);
		Assert.Equal(0, Train.isValid(0));
		paint(c);
		Assert.Equal(0, c.m_bTrainLock);
	}

	[Fact]
	public void ANumberInUseIsNotBoughtAgain() {
		MainCanvas c = scenario();
		long fund = c.m_la[1];
		int n = Train.size();

		// Cancel opens the command menu: trains (1), buy (0), the first type, OK, then number 000.
		MainCanvasTests.press(c, 1);
		MainCanvasTests.choose(c, 1);
		MainCanvasTests.choose(c, 0);
		c.m_app.m_lvBuyTrain.m_state = 2;
		c.wm_timer_main(16, 0);
		MainCanvasTests.press(c, 28);
		c.m_app.m_lvTrainList.m_pos = 0;
		c.m_app.m_lvTrainList.m_state = 2;
		c.wm_timer_main(16, 0);
		Assert.Equal(fund, c.m_la[1]);
		Assert.Equal(n, Train.size());
	}

	[Fact]
	public void AStationOnAStationCellIsRefused() {
		MainCanvas c = scenario();
		long fund = c.m_la[1];

		// Stations (2), station building (2), at the cell of the first station.
		MainCanvasTests.press(c, 1);
		MainCanvasTests.choose(c, 2);
		MainCanvasTests.choose(c, 2);
		c.m_swa[4] = Station.m_y[0];
		c.m_swa[5] = Station.m_x[0];
		c.wm_timer_main(16, 0);
		Assert.Equal(-1, c.m_sqwCost);
		MainCanvasTests.press(c, 28);
		Assert.Equal(fund, c.m_la[1]);
	}

	// The view key steps out of the driver's seat and keeps following the train (views 0, 1, 2
	// and 4 in turn); pressed in the 3D view (4) it rides again.
	[Fact]
	public void TheViewKeyLeavesTheDriversSeatAndRidesAgainIn3D() {
		MainCanvas c = scenario();
		c.m_iTrainIdx = 0;
		c.execTrainCmd(2);

		MainCanvasTests.press(c, F6);
		Assert.Equal(1, c.m_bTrainLock);
		Assert.Equal(0, c.m_sba[5]);
		for (int i = 0; i < 3; i++) {
			MainCanvasTests.press(c, F6);
		}
		Assert.Equal(4, c.m_sba[5]);
		Assert.True(c.m_iTrainView <= 0);
		MainCanvasTests.press(c, F6);
		Assert.Equal(1, c.m_iTrainView);
	}

	// The station label belongs to the chosen train: choosing another from the list (列車, 一覧)
	// drops the one before's.
	[Fact]
	public void ChoosingAnotherTrainDropsTheStationLabel() {
		MainCanvas c = scenario();
		c.buyTrain_main(0, 1, 1);
		c.m_iTrainIdx = 0;
		c.setTrainStateC(0, 1);
		Assert.Equal(1, c.m_bPutTrainStC);

		MainCanvasTests.press(c, 1);
		MainCanvasTests.choose(c, 1);
		MainCanvasTests.choose(c, 1);
		c.m_app.m_lvTrainList.m_pos = 1;
		c.m_app.m_lvTrainList.m_state = 2;
		c.wm_timer_main(16, 0);
		Assert.Equal(1, c.m_iTrainIdx);
		Assert.Equal(0, c.m_bPutTrainStC);
	}

	// Select on a train's cell (the cell cursor) in the view a new game opens in, the quarter view,
	// offers it, and choosing it opens its window; three cells across its line, nothing is offered.
	[Fact]
	public void ATrainIsChosenAtItsCellOnTheMap() {
		MainCanvas c = scenario();
		c.m_iTrainIdx = -1;
		c.m_sba[5] = 2;
		c.m_swa[4] = (short)(Train.getRCY(0, 0) / c.m_swa[6]);
		c.m_swa[5] = (short)(Train.getRCX(0, 0) / c.m_swa[6]);
		MainCanvasTests.press(c, 28);

		Assert.Equal(new[] { 1, 0 }, new[] { c.m_iaChoiceWnd[0], c.m_iaChoiceWnd[1] });
		MainCanvasTests.press(c, 28);
		Assert.Equal(0, c.m_iTrainIdx);
		Assert.Equal(c.m_iWndTrainCmd, c.m_vWnd.last());

		c.endAllCmdWnd();
		c.m_swa[4] -= 3;
		c.m_sdwa[13] -= 3 * c.m_swa[6];
		MainCanvasTests.press(c, 28);
		Assert.Equal(c.m_iWndCmd, c.m_vWnd.last());
	}

	// A dead end with a yard of 200 joined to a platform of 400, a second platform farther on: an
	// Express of 3 cars (600) stops at both, and brakes towards the dead end after the first
	// (below one count's braking it stalled, and every train with it).
	[Fact]
	public void ATrainRunsOnAtADeadEndsPlatform() {
		MainCanvas c = MainCanvasTests.newGame(2);
		const int Y = 8350, X = 10000;
		c.addRail(3, 16, Y, X, Y, X + 6000);
		c.constructFoBuild(1, Y, X, Y, X + 200);
		c.constructFoBuild(0, Y, X + 200, Y, X + 600);
		c.constructFoBuild(0, Y, X + 5000, Y, X + 5600);
		for (int i = 0; i < Form.m_DD.Length; i++) {
			Form.m_DD[i] = 3;
		}
		c.constructStation(0, Y / 100 + 1, (X + 300) / 100);
		c.constructStation(0, Y / 100 + 1, (X + 5300) / 100);
		c.buyTrain_main(1, 3, 0);
		int[] a = Rail.getAll_RYX(Y, X + 5300);
		Train.setRail(0, Y, X + 5300, -Rail.getVectorY(a[0]), -Rail.getVectorX(a[0]));

		c.nextFrame(60 * 60 * 60, 1);
		int np = Train.m_NP[0], sp = Train.m_SP[0];
		c.nextFrame(60 * 60 * 5, 1);
		Assert.True(Train.m_NP[0] != np || Train.m_SP[0] != sp);
	}

	// The train runs its line and back: the driver's seat turns with it.
	[Fact]
	public void TheDriversSeatTurnsWithTheTrain() {
		MainCanvas c = scenario();
		c.m_iTrainIdx = 0;
		c.execTrainCmd(2);
		float first = Train.obj[0].getAngleYX360f(0);
		bool turned = false;

		for (int i = 0; i < 200 && !turned; i++) {
			c.nextFrame(60 * 60 * 5, 1);
			paint(c);
			float an = Train.obj[0].getAngleYX360f(0);
			assertCameraHeading(an);
			turned = System.Math.Abs(an - first) > 90f;
		}
		Assert.True(turned);
	}

	// The tail seat faces back along the last car; cancel ends the following (no menu opens), of
	// a traveller likewise.
	[Fact]
	public void TheTailSeatFacesBackAndCancelEndsTheFollowing() {
		MainCanvas c = scenario();
		c.m_iTrainIdx = 0;
		c.execTrainCmd(4);
		paint(c);
		assertCameraHeading(Train.obj[0].getAngleYX360f(-1) + 180f);

		MainCanvasTests.press(c, 1);
		Assert.Equal(0, c.m_bCarLock);
		c.m_bTravelerLock = 1;
		MainCanvasTests.press(c, 1);
		Assert.Equal(0, c.m_bTravelerLock);
		Assert.Empty(c.m_vWnd.m_i);
	}
}
