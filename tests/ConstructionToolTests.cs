using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;
using Xunit;

// The command menu's point, signal, building and road tools on the flat map, used with the keys
// as a player does: the menu, then select at the cursor.
[Collection("static tables")]
public class ConstructionToolTests {
	const int ESC = 1, ENTER = 28, DOWN = 336;

	// Cancel drops a tool in use, then opens the command menu, where the items are chosen.
	static void tool(MainCanvas c, params int[] items) {
		if (c.m_iCmdNow != 0) {
			MainCanvasTests.press(c, ESC);
		}
		MainCanvasTests.press(c, ESC);
		for (int i = 0; i < items.Length; i++) {
			MainCanvasTests.choose(c, items[i]);
		}
	}

	// The paint's graphics, which the line tools draw their cells on when they act.
	internal static unsafe void screen(MainCanvas c) {
		Graphics g = new Graphics();
		g.m_hDC = Module1.CreateCompatibleDC(null);
		Module1.SelectObject(g.m_hDC, Module1.CreateCompatibleBitmap(g.m_hDC, 800, 600));
		c.s_tug.m_g = g;
	}

	// Select with the rail cursor (y, x), or with the cell cursor (my, mx).
	static void atRail(MainCanvas c, int y, int x) {
		c.m_sdwa[13] = y;
		c.m_sdwa[14] = x;
		MainCanvasTests.press(c, ENTER);
	}

	static void atCell(MainCanvas c, int my, int mx) {
		c.m_swa[4] = (short)my;
		c.m_swa[5] = (short)mx;
		MainCanvasTests.press(c, ENTER);
	}

	// A rail at ground height, of type 3 (it buys no land).
	static void lay(MainCanvas c, int fy, int fx, int ty, int tx) {
		c.addRail(3, 12, (int)Map.getZ_RYX(fy, fx), fy, fx, (int)Map.getZ_RYX(ty, tx), ty, tx);
	}

	[Fact]
	public void PointAndSignalToolsOnGrassChangeNothing() {
		MainCanvas c = MainCanvasTests.newGame(2);
		long fund = c.m_la[1];
		int a = Antenna.size(), b = Bunki.count();

		tool(c, 0, 6);
		atRail(c, 5000, 5000);
		tool(c, 3, 0);
		atRail(c, 5000, 5000);

		Assert.Equal(18, c.m_iState);
		Assert.Equal(fund, c.m_la[1]);
		Assert.Equal(a, Antenna.size());
		Assert.Equal(b, Bunki.count());
	}

	// A junction whose branch parts at 60 degrees gets no point, laid or from the point tool
	// (Bunki.isSet allows up to 47). One at 30 degrees gets it when laid; removed from its window
	// it is no longer offered at its cell (select there opens the command menu), the point tool
	// sets it again, and its timetable's arrow shows the way of each item.
	[Fact]
	public void PointToolSetsAPointWithinFortySevenDegreesAndItsArrowShowsTheWay() {
		MainCanvas c = MainCanvasTests.newGame(2);
		lay(c, 5000, 3000, 5000, 4000);
		lay(c, 5000, 4000, 5000, 5000);
		lay(c, 5000, 4000, 5850, 4500);
		tool(c, 0, 6);
		atRail(c, 5000, 4000);
		Assert.Equal(-1, Bunki.searchIndex((int)Map.getZ_RYX(5000, 4000), 5000, 4000));

		lay(c, 7000, 3000, 7000, 4000);
		lay(c, 7000, 4000, 7000, 5000);
		lay(c, 7000, 4000, 7500, 4850);
		int p = Bunki.searchIndex((int)Map.getZ_RYX(7000, 4000), 7000, 4000);
		MainCanvasTests.press(c, ESC);
		atCell(c, Bunki.m_my[p], Bunki.m_mx[p]);
		Assert.Equal(c.m_iWndChoice, c.m_vWnd.last());
		MainCanvasTests.press(c, ENTER);
		MainCanvasTests.choose(c, 1);
		Assert.Equal(0, Bunki.isValid(p));
		Assert.Equal(new[] { 0, -1 }, new[] { Bunki.searchIndex_myx(Bunki.m_my[p], Bunki.m_mx[p]).Length, Bunki.searchIndexM(Bunki.m_my[p], Bunki.m_mx[p]) });
		atCell(c, Bunki.m_my[p], Bunki.m_mx[p]);
		Assert.Equal(c.m_iWndCmd, c.m_vWnd.last());

		MainCanvasTests.choose(c, 0);
		MainCanvasTests.choose(c, 6);
		atRail(c, 7000, 4000);
		p = Bunki.searchIndex((int)Map.getZ_RYX(7000, 4000), 7000, 4000);
		MainCanvasTests.press(c, ESC);
		atCell(c, Bunki.m_my[p], Bunki.m_mx[p]);
		MainCanvasTests.press(c, ENTER);
		MainCanvasTests.choose(c, 0);
		Assert.Equal(new[] { 0, 1000 }, new[] { c.m_iArrowY, c.m_iArrowX });
		MainCanvasTests.press(c, DOWN);
		Assert.Equal(new[] { 500, 850 }, new[] { c.m_iArrowY, c.m_iArrowX });
	}

	// A branch at 30 degrees to a rail along y, laid before the rail was laid through its end: the
	// point the tool sets there is listed half a mesh along the branch, in the junction's cell, as
	// a branch laid with a point is.
	[Fact]
	public void PointToolListsThePointInItsJunctionsCell() {
		MainCanvas c = MainCanvasTests.newGame(2);
		lay(c, 4050, 4050, 4900, 4550);
		lay(c, 3050, 4050, 5050, 4050);

		tool(c, 0, 6);
		atRail(c, 4050, 4050);
		int p = Bunki.searchIndex((int)Map.getZ_RYX(4050, 4050), 4050, 4050);
		Assert.Equal(new[] { 40, 40 }, new[] { (int)Bunki.m_my[p], (int)Bunki.m_mx[p] });
	}

	// On the middle of the scenario's platform rail 0 (x 12300-12700), where no branch is, and
	// then where a branch at 30 degrees ends, the point tool leaves the rail and its platform as
	// laid (no point goes on a platform's rail).
	[Fact]
	public void PointToolOnAPlatformsRailChangesNothing() {
		MainCanvas c = MainCanvasTests.newGame(1);
		int b = Bunki.count();
		int z = Rail.m_iFZ[0], y = Rail.m_iFY[0];

		for (int k = 0; k < 2; k++) {
			if (k == 1) {
				c.addRail(3, 12, z, y, 12500, z, y + 250, 12925);
			}
			int n = Rail.size();
			c.startTool(7, 0, 0);
			c.m_sdwa[12] = z;
			c.m_sdwa[13] = y;
			c.m_sdwa[14] = 12500;
			c.execTool();

			Assert.Equal(n, Rail.size());
			Assert.Equal(new[] { 12300, 12700 }, new[] { Rail.m_iFX[0], Rail.m_iTX[0] });
			Assert.Equal(new[] { 12300, 12700 }, new[] { FoBuild.m_fx[FoBuild.searchIndex_rail(0)], FoBuild.m_tx[FoBuild.searchIndex_rail(0)] });
			Assert.Equal(b, Bunki.count());
		}
	}

	[Fact]
	public void SignalPlacedTwiceIsChargedOnceAndRemovalKeepsItsNeighbour() {
		MainCanvas c = MainCanvasTests.newGame(2);
		lay(c, 5000, 3000, 5000, 7000);
		long fund = c.m_la[1];

		tool(c, 3, 0);
		atRail(c, 5000, 4000);
		atRail(c, 5000, 4000);
		Assert.Equal(fund - 1000, c.m_la[1]);
		atRail(c, 5000, 5000);

		tool(c, 3, 1);
		atRail(c, 5000, 4000);
		int z = (int)Map.getZ_RYX(5000, 5000);
		Assert.Equal(-1, Antenna.searchIndex((int)Map.getZ_RYX(5000, 4000), 5000, 4000));
		Assert.Equal(3, Antenna.getType(z, 5000, 5000));
		Assert.True(Rail.getSignal(Rail.getAll_StartEnd(z, 5000, 5000)[0]) >= 0);
	}

	// 駅 → ホーム, then 車庫, each on a rail of its own: two selects on one point with no tick
	// between (a double click) build and charge nothing, and the start point stays, so a select
	// at another point of the rail builds from it at the cost shown.
	[Fact]
	public void APlatformOrYardEndedOnItsStartPointBuildsNothing() {
		MainCanvas c = MainCanvasTests.newGame(2);
		for (int k = 0; k < 2; k++) {
			int y = 5000 + k * 2000;
			lay(c, y, 3000, y, 6000);
			long fund = c.m_la[1];
			int n = FoBuild.size();

			tool(c, 2, k);
			c.m_sdwa[12] = (int)Map.getZ_RYX(y, 4000);
			c.m_sdwa[13] = y;
			c.m_sdwa[14] = 4000;
			c.execTool();
			c.execTool();
			Assert.Equal(fund, c.m_la[1]);
			Assert.Equal(n, FoBuild.size());

			c.m_sdwa[14] = 5000;
			c.wm_timer_main(16, 0);
			long shown = c.m_sqwCost;
			MainCanvasTests.press(c, ENTER);
			Assert.True(shown > 0);
			Assert.Equal(fund - shown, c.m_la[1]);
			Assert.Equal(n + 1, FoBuild.size());
		}
	}

	// The line is priced per cell with getPrice when built and 100 a road cell when removed; the
	// removal passes over a house, which stays.
	[Fact]
	public void RoadLineIsBuiltAndErasedAtItsPrices() {
		MainCanvas c = MainCanvasTests.newGame(2);
		long price = 0;
		for (int x = 100; x <= 104; x++) {
			price += c.getPrice(100, x);
		}
		c.constructBuilding(100, 106, 28, -1);
		screen(c);
		long fund = c.m_la[1];

		tool(c, 5, 0);
		atCell(c, 100, 100);
		atCell(c, 100, 104);
		Assert.Equal(fund - price, c.m_la[1]);
		for (int x = 100; x <= 104; x++) {
			Assert.Equal(1, c.isRoad(100, x));
		}

		tool(c, 5, 1);
		atCell(c, 100, 100);
		atCell(c, 100, 106);
		Assert.Equal(fund - price - 500, c.m_la[1]);
		Assert.Equal(0, c.isRoad(100, 102));
		Assert.Equal(28, c.getMapTyp(100, 106));
		Assert.True(Building.searchIndex_myx(100, 106) >= 0);
	}

	// Station, station building: each on a cell of its own makes a new station, up to the 50
	// stations a game holds; past them select builds and charges nothing.
	[Fact]
	public void AStationBuildingPastTheLastStationBuildsNothing() {
		MainCanvas c = MainCanvasTests.newGame(2);
		tool(c, 2, 2);
		for (int i = 0; i < 50; i++) {
			atCell(c, 20 + i / 10 * 4, 20 + i % 10 * 4);
		}
		long fund = c.m_la[1];
		Assert.Equal(50, Station.count());
		atCell(c, 60, 60);
		Assert.Equal(new long[] { 50, 50, fund }, new long[] { Station.count(), StBuild.count(), c.m_la[1] });
	}

	// Land, building, offices (1), three storeys (2): map type 42, its cost shown before select.
	[Fact]
	public void BuildingOfTheChosenTypeAtTheCostShown() {
		MainCanvas c = MainCanvasTests.newGame(2);
		long cost = c.getConstructionCost(42) + c.getPrice(100, 100);
		long fund = c.m_la[1];

		tool(c, 4, 2, 1, 2);
		c.m_swa[4] = 100;
		c.m_swa[5] = 100;
		c.wm_timer_main(16, 0);
		Assert.Equal(cost, c.m_sqwCost);
		MainCanvasTests.press(c, ENTER);
		Assert.Equal(42, c.getMapTyp(100, 100));
		Assert.Equal(fund - cost, c.m_la[1]);
	}
}
