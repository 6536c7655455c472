using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;
using Xunit;

// Save and load, the start files and the sketch, through the game's own calls.
[Collection("static tables")]
public class SaveLoadTests {

	// A scenario run into service has travellers on their trips; saved and loaded over another
	// game, its trips are whole, its train is summed at the loaded month and the city sends out
	// travellers again. Loaded again after that game is played into another year, it sums the
	// same assets.
	[Fact]
	public void AScenarioWithTravellersLoadsAndRunsOn() {
		MainCanvas c = MainCanvasTests.newGame(1);
		while (c.m_iState != 18) {
			c.wm_timer_main(16, 0);
		}
		for (int d = 0; d < 3; d++) {
			c.nextFrame(60 * 60 * 60 * 24, 1);
		}
		int n = Traveler.count(), dn = Destination.count(), tn = Transfer.count();
		Assert.True(n > 0);
		Assert.Equal(1, c.saveGame());

		c = MainCanvasTests.newGame(2);
		c.execFuncCmd(0);
		for (int i = 0; i < 3 && c.m_iState != 18; i++) {
			c.wm_timer_main(16, 0);
		}
		Assert.Equal(n, Traveler.count());
		Assert.Equal(dn, Destination.count());
		Assert.Equal(tn, Transfer.count());
		long assets = c.m_lAssetsT;
		Assert.Equal(Train.getValue(0, c.getYM()), assets);
		for (int d = 0; d < 3; d++) {
			c.nextFrame(60 * 60 * 60 * 24, 1);
		}
		Assert.True(Traveler.count() > 0);

		c.m_la[0] += 400L * 86400 * 60;
		c.wm_timer_main(16, 60);
		c.execFuncCmd(0);
		for (int i = 0; i < 3 && c.m_iState != 18; i++) {
			c.wm_timer_main(16, 0);
		}
		Assert.Equal(assets, c.m_lAssetsT);
	}

	// A save that doesn't read (a 256 x 256 scenario's, cut after its first tables, or 10 bytes
	// short, inside its last table) is not loaded: the game in play keeps its funds, date and map
	// size, and the file is let go, so the next save writes it whole.
	[Fact]
	public void AFailedLoadLeavesTheGameAsItWas() {
		MainCanvas c = MainCanvasTests.newGame(1);
		string f = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "savedata_1.bin");
		Assert.Equal(1, c.saveGame());
		byte[] b = System.IO.File.ReadAllBytes(f);
		c = MainCanvasTests.newGame(2);
		long fund = c.m_la[1], time = c.m_la[0];

		foreach (int n in new int[] { 1000, b.Length - 10 }) {
			using (System.IO.FileStream s = new System.IO.FileStream(f, System.IO.FileMode.Create)) {
				s.Write(b, 0, n);
			}
			Assert.Equal(0, c.loadGame());
			Assert.Equal(fund, c.m_la[1]);
			Assert.Equal(time, c.m_la[0]);
			Assert.Equal(384, c.m_swa[0]);
		}
		Assert.Equal(1, c.saveGame());
		Assert.True(new System.IO.FileInfo(f).Length > 1000);
	}

	// A game with a station (its upkeep is paid daily) loaded after playing on into another month:
	// nothing of the days and months played is booked on the loaded game, and its speed, saved with the plug-in of a higher limit, is held
	// to the limit without it.
	[Fact]
	public void ALoadAfterPlayingOnChargesNothingAndHoldsTheSpeed() {
		MainCanvas c = MainCanvasTests.newGame(2);
		c.constructStation(0, 100, 100);
		c.Plugin[0] = 17;
		c.m_sba[3] = 22;
		Assert.Equal(1, c.saveGame());
		long fund = c.m_la[1];
		c.Plugin[0] = 0;
		c.nextFrame(60 * 60 * 60 * 24 * 32, 1);

		c.execFuncCmd(0);
		for (int i = 0; i < 3 && c.m_iState != 18; i++) {
			c.wm_timer_main(16, 0);
		}
		Assert.Equal(fund, c.m_la[1]);
		Assert.Equal(16, c.m_sba[3]);
	}

	static unsafe void load(MainCanvas c, string csv, string dxf) {
		string f = System.IO.Path.GetTempFileName();
		System.IO.File.WriteAllText(f + ".csv", csv, System.Text.Encoding.GetEncoding(932));
		System.IO.File.WriteAllText(f + ".dxf", dxf);
		fixed (sbyte* p = (sbyte[])(object)System.Text.Encoding.ASCII.GetBytes(f + ".csv\0"), q = (sbyte[])(object)System.Text.Encoding.ASCII.GetBytes(f + ".dxf\0")) {
			c.loadStation(p);
			c.loadRail(q);
		}
	}

	// A CSV of words (a header row) and a DXF of plain text, as the 読込 menu reads them: no row
	// reads, so nothing is built or paid for, and the game goes on.
	[Fact]
	public void WrongStartFilesLeaveTheGameAsItWas() {
		MainCanvas c = MainCanvasTests.newGame(2);
		long fund = c.m_la[1];

		load(c, "name,latitude,longitude\n駅,北,東\n", "This is no drawing.\n0\nLINE\n10\neast\n");
		Assert.Equal(0, Station.count());
		Assert.Equal(0, Rail.size());
		Assert.Equal(fund, c.m_la[1]);
		c.wm_timer_main(16, 600);
		Assert.Equal(18, c.m_iState);
	}

	// Without a height file the origin is 0, 0: a row 0.01 degrees from it lies on the 384-cell
	// map, one 0.05 degrees away past its far edge, which is refused as a negative one is.
	[Fact]
	public void AStationRowPastTheMapsEdgeIsRefused() {
		MainCanvas c = MainCanvasTests.newGame(2);

		load(c, "近く,0.01,0.01\n遠く,0.05,0.01\n", "");
		Assert.Equal(1, Station.count());
		Assert.Equal(c.getRY(0.01) / c.m_swa[6], Station.m_y[0]);
	}
}
