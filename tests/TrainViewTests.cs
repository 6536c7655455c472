using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;
using Xunit;

// Trains, stations and the riding cameras on the scenario's line, through the game's own calls.
[Collection("static tables")]
public class TrainViewTests {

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
		Assert.Null(c.getSeat(0f, 0f, 0f));
		c.m_bTravelerLock = 1;
		MainCanvasTests.press(c, 1);
		Assert.Equal(0, c.m_bTravelerLock);
		Assert.Empty(c.m_vWnd.m_i);
	}
}
