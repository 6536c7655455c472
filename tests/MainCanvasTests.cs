using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;
using Xunit;

// The game as the start joins it: taldelia, MainCanvas on the screen stack, keys, a window size,
// then its timer. The game's tables are static, so these tests run one after another.
[Collection("static tables")]
public class MainCanvasTests {

	internal static MainCanvas start() {
		TUScreen.s_vStack = new SurfaceViewEx[0];
		TUScreen.s_vCurrent = null;
		MainCanvas c = Module1.startGame();
		IApplication._wm_size(600, 800);
		c._wm_size(600, 800);
		c.wm_size();
		for (int i = 0; i < 4 && c.m_iState < 3; i++) {
			taldelia.s_o.wm_timer();
		}
		return c;
	}

	// A key held for one tick of the game, then let go (PC scan codes).
	const int UP = 328, DOWN = 336, RIGHT = 333, ENTER = 28, F1 = 59, F2 = 60, F3 = 61;

	internal static void press(MainCanvas c, int scan) {
		Activity.m_sbaKey[scan] = 1;
		c.wm_timer_main(16, 0);
		Activity.m_sbaKey[scan] = 0;
		c.wm_timer_main(16, 0);
	}

	// The window's cursor stays where it was left, so it goes to the top first.
	internal static void choose(MainCanvas c, int item) {
		for (int i = 0; i < 8; i++) {
			press(c, UP);
		}
		for (int i = 0; i < item; i++) {
			press(c, DOWN);
		}
		press(c, ENTER);
	}

	// Title menu item 4 (map) then 384 x 384, item 0 (start) then the given start choice; the
	// game then makes its map over the following ticks.
	internal static MainCanvas newGame(int hajime) {
		MainCanvas c = start();
		choose(c, 4);
		choose(c, 1);
		choose(c, 0);
		choose(c, hajime);
		for (int i = 0; i < 3 && c.m_iState != 16 && c.m_iState != 18; i++) {
			c.wm_timer_main(16, 0);
		}
		c.m_sba[5] = 1;
		return c;
	}

	[Fact]
	public void BootBringsUpTheTitleMenu() {
		MainCanvas c = start();

		Assert.Equal(3, c.m_iState);
		Assert.Equal(c.m_iWndTitleMenu, c.m_vWnd.last());
		// Cancel on the title menu keeps it open; a sub-window closes on cancel.
		choose(c, 3);
		Assert.Equal(c.m_iWndTitleChoMeshSize, c.m_vWnd.last());
		press(c, 1);
		Assert.Equal(c.m_iWndTitleMenu, c.m_vWnd.last());
		press(c, 1);
		Assert.Equal(c.m_iWndTitleMenu, c.m_vWnd.last());
	}

	[Fact]
	public void NewGameMakesTheChosenMapAndRuns() {
		MainCanvas c = newGame(0);

		Assert.Equal(18, c.m_iState);
		Assert.Equal(384, Map.m_my);
		Assert.True(Building.count() >= 288);
		int roads = 0;
		for (int y = 0; y < 384; y++) {
			for (int x = 0; x < 384; x++) {
				roads += c.isRoad(y, x);
			}
		}
		Assert.True(roads > 0);
		Assert.Equal(Map.getArea() / 65536 * 1000000, c.m_la[1]);
		Assert.Empty(c.m_vWnd.m_i);
	}

	[Fact]
	public void FlatMapStartsWithTenTimesTheFunds() {
		MainCanvas c = newGame(2);

		Assert.Equal(Map.getArea() / 65536 * 10000000, c.m_la[1]);
		Assert.Equal(0, Building.count());
	}

	[Fact]
	public void ScenarioLaysItsLineAndItsTrainRunsIntoService() {
		MainCanvas c = newGame(1);

		Assert.Equal(16, c.m_iState);
		Assert.True(Rail.size() > 0);
		// Five platforms along the line and a yard at its far end.
		Assert.Equal(5, Station.countNoYard());
		Assert.Equal(1, Station.countYard());
		Assert.Equal(1, Train.isArrange(0));

		// A day of the lead-up runs the clock, and the train along its line and back.
		int ri = Train.getRI(0, 0), rp = Train.getRP(0, 0);
		long t = c.m_la[0];
		c.nextFrame(60 * 60 * 60 * 24, 1);
		Assert.Equal(t + 60 * 60 * 60 * 24, c.m_la[0]);
		Assert.True(Train.getRI(0, 0) != ri || Train.getRP(0, 0) != rp);
		// Its stops at the platforms are in its timetable (-2 is an empty slot).
		Assert.True(Train.m_aDiaAr[0] >= 0);

		// It leaves its platforms at their dia times (value 3 in a 30-minute slot: every 10
		// minutes), so its recorded run comes round at the same times of day and it goes into
		// service; travellers then ride it and pay their fares.
		long income = c.m_la[11];
		for (int d = 0; d < 3; d++) {
			c.nextFrame(60 * 60 * 60 * 24, 1);
		}
		Assert.Equal(0, Train.isTestRun(0));
		Assert.Equal(0, Train.getDiaLe(0, 0) % (10 * 60 * 60));
		Assert.True(c.m_la[11] > income);
	}

	// A platform over the scenario's long rail 1, removed at its middle: every cell it marked goes
	// back to owned land (7) unless another platform still stands on it. The scenario is the
	// second in a row, which starts clean of the first one's stations.
	[Fact]
	public void RemovingAPlatformClearsAllItsCells() {
		newGame(1);
		MainCanvas c = newGame(1);
		int fb = c.constructFoBuild(0, Rail.m_iFZ[1], Rail.m_iFY[1], Rail.m_iFX[1], Rail.m_iTZ[1], Rail.m_iTY[1], Rail.m_iTX[1], -1, -1);
		int[] u = FoBuild.getUseMesh(fb);

		c.removeFoBuild((FoBuild.m_fy[fb] + FoBuild.m_ty[fb]) / 2 / c.m_swa[6], (FoBuild.m_fx[fb] + FoBuild.m_tx[fb]) / 2 / c.m_swa[6]);
		Assert.Equal(0, FoBuild.isValid(fb));
		for (int i = 0; i < u.Length; i += 2) {
			Assert.True(c.getMapTyp(u[i], u[i + 1]) == 7 || FoBuild.getAllM_main(u[i], u[i + 1], 0, 32767).Length > 0);
		}
	}

	[Fact]
	public void PauseStopsTheClockAndSpeedStaysUnderTheLimit() {
		MainCanvas c = newGame(2);
		long t = c.m_la[0];

		c.wm_timer_main(16, 60);
		Assert.Equal(t + 60 * (1 << (c.m_sba[3] - 1)), c.m_la[0]);

		press(c, F1);
		t = c.m_la[0];
		c.wm_timer_main(16, 60);
		Assert.Equal(t, c.m_la[0]);
		press(c, F1);

		for (int i = 0; i < 20; i++) {
			press(c, F3);
		}
		Assert.Equal(16, c.m_sba[3]);
		c.Plugin[0] = 17;
		for (int i = 0; i < 20; i++) {
			press(c, F3);
		}
		Assert.Equal(22, c.m_sba[3]);
		for (int i = 0; i < 30; i++) {
			press(c, F2);
		}
		Assert.Equal(1, c.m_sba[3]);
	}

	[Fact]
	public void SavedGameLoadsBackFromTheFunctionMenu() {
		MainCanvas c = newGame(0);
		long fund = c.m_la[1], time = c.m_la[0];

		// Select on the map opens the command menu; functions (6), save (1).
		press(c, ENTER);
		choose(c, 6);
		choose(c, 1);
		Assert.Empty(c.m_vWnd.m_i);
		c.setFund(5);
		c.wm_timer_main(16, 600);

		press(c, ENTER);
		choose(c, 6);
		choose(c, 0);
		for (int i = 0; i < 3 && c.m_iState != 18; i++) {
			c.wm_timer_main(16, 0);
		}
		Assert.Equal(18, c.m_iState);
		Assert.Equal(fund, c.m_la[1]);
		Assert.Equal(time, c.m_la[0]);
		Assert.Equal(384, Map.m_my);
	}

	// The overview's pixel at the first car of train 0, drawn on a bitmap as the paint does.
	static unsafe int carPixel(MainCanvas c) {
		Graphics g = new Graphics();
		g.m_hDC = Module1.CreateCompatibleDC(null);
		HBITMAP__* h = Module1.CreateCompatibleBitmap(g.m_hDC, 800, 600);
		Module1.SelectObject(g.m_hDC, h);
		c.s_tug.m_g = g;
		c.putMapS(g);
		int y = 600 / 2 - Map.m_my / 2 + Map.m_my - 1 - Train.getRCY(0, 0) / c.m_swa[6];
		int x = 800 / 2 - Map.m_mx / 2 + Train.getRCX(0, 0) / c.m_swa[6];
		return Module1.handleObject<System.Drawing.Bitmap>(h).GetPixel(x, y).ToArgb() & 0xffffff;
	}

	[Fact]
	public void DisplayWindowTogglesTheBlockColourOnTheMap() {
		MainCanvas c = newGame(1);
		while (c.m_iState != 18) {
			c.wm_timer_main(16, 0);
		}
		c.m_sba[5] = 0;
		int clr = Train.m_Clr[0];
		Assert.NotEqual(clr, carPixel(c));

		// Cancel on the map opens the command menu; functions (6), display (8), where the flags
		// off are grey; blocks in their train's colour (3).
		press(c, 1);
		choose(c, 6);
		choose(c, 8);
		Assert.Equal(0x666666, TUW_Text.m_iaFC[TUWnd.getText(c.m_iWndCFCPut, 3)]);
		choose(c, 3);
		Assert.Equal(1, c.m_sba[12]);
		Assert.Empty(c.m_vWnd.m_i);
		Assert.Equal(clr, carPixel(c));
	}

	// What the save leaves out (the ends of the platforms, the cells of the stations, the block
	// boundaries) is rebuilt on loading: a loaded scenario over another game runs its train and
	// records its stops.
	[Fact]
	public void ALoadedTrainStillStopsAtItsPlatforms() {
		MainCanvas c = newGame(1);

		Assert.Equal(1, c.saveGame());
		c = newGame(2);
		c.execFuncCmd(0);
		for (int i = 0; i < 3 && c.m_iState != 18; i++) {
			c.wm_timer_main(16, 0);
		}
		Assert.Equal(5, Station.countNoYard());
		c.nextFrame(60 * 60 * 60 * 24, 1);
		Assert.True(Train.m_aDiaAr[0] >= 0);
	}

	[Fact]
	public void BuyingATrainTakesItsCarsFromTheWindowUpToTheLimit() {
		MainCanvas c = newGame(2);
		long fund = c.m_la[1];

		// Select on the map, trains (1), buy (0); the type list's first type is taken.
		press(c, ENTER);
		choose(c, 1);
		choose(c, 0);
		c.m_app.m_lvBuyTrain.m_state = 2;
		c.wm_timer_main(16, 0);
		Assert.Equal(1, c.m_bBuyTrainPrm);
		// More cars (right on the first row) stop at 8 without plug-in 4; OK, then number 0.
		for (int i = 0; i < 10; i++) {
			press(c, RIGHT);
		}
		press(c, ENTER);
		Assert.Equal(0, c.m_bBuyTrainPrm);
		c.m_app.m_lvTrainList.m_state = 2;
		c.wm_timer_main(16, 0);
		Assert.Equal(8, Train.obj[Train.toIndex(0)].m_rc);
		Assert.Equal(fund - TrainSpec.getPrice(0) * 8L, c.m_la[1]);
	}

	// The sketch under the map: a bitmap spread over the map, and GML lines as (y, x, y, x) per
	// segment, rail centre lines apart from the others; the map is then drawn over both.
	[Fact]
	public unsafe void SketchTakesABitmapAndTheLinesOfAGMLFile() {
		MainCanvas c = newGame(2);
		string bmp = System.IO.Path.GetTempFileName() + ".bmp", xml = System.IO.Path.GetTempFileName() + ".xml";
		new System.Drawing.Bitmap(40, 20).Save(bmp, System.Drawing.Imaging.ImageFormat.Bmp);
		System.IO.File.WriteAllText(xml, "<RailCL><gml:posList>0 0 0.001 0.001 0.002 0.001</gml:posList></RailCL>"
			+ "<WL><gml:posList>0 0 0.001 0</gml:posList></WL>");

		foreach (string f in new string[] { bmp, xml }) {
			fixed (sbyte* p = (sbyte[])(object)System.Text.Encoding.ASCII.GetBytes(f + "\0")) {
				c.loadSketch(p);
			}
		}
		Assert.Equal(40, c.m_iBMPWidth);
		Assert.Equal(20, c.m_iBMPHeight);
		Assert.Equal(new int[] { c.getRY(0), c.getRX(0), c.getRY(0.001), c.getRX(0.001), c.getRY(0.001), c.getRX(0.001), c.getRY(0.002), c.getRX(0.001) }, c.m_iaSketchR);
		Assert.Equal(new int[] { c.getRY(0), c.getRX(0), c.getRY(0.001), c.getRX(0) }, c.m_iaSketchW);
		c.m_sba[5] = 0;
		c.wm_timer_main(16, 0);
		Assert.Equal(1, c.m_bPutSBMP);
	}

	// A game started with a height file opens in the topography view, where a click picks the
	// view of the cell at the cursor (none here).
	[Fact]
	public unsafe void TopographyViewTakesAClick() {
		MainCanvas c = start();
		string xml = System.IO.Path.GetTempFileName() + ".xml";
		System.IO.File.WriteAllText(xml, "<gml:lowerCorner>35 139</gml:lowerCorner><gml:upperCorner>35.001 139.001</gml:upperCorner>"
			+ "<gml:high>1 1</gml:high><gml:startPoint>0 0</gml:startPoint><gml:tupleList>\na,1\na,2\na,3\na,4\n</gml:tupleList>");
		fixed (sbyte* n = new sbyte[1], p = (sbyte[])(object)System.Text.Encoding.ASCII.GetBytes(xml + "\0")) {
			c.setStartFile(n, n, p);
		}
		choose(c, 0);
		choose(c, 0);
		for (int i = 0; i < 3 && c.m_iState < 16; i++) {
			c.wm_timer_main(16, 0);
		}
		Assert.Equal(1, c.m_b3DView);
		TUBase.m_iMouseL = -1;
		c.wm_timer();
		Assert.Equal(-1, c.m_i3DView);
	}
}
