using Xunit;
using melbedor;

// The game's tables are static and every test class fills them, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Platforms (FoBuild, Form) and signal heads (Antenna) as the game builds them: MainCanvas's
/// constructFoBuild, removeFoBuild, setSignal and eraseSignal through Heisoku, on flat ground at
/// height 80.
/// </summary>
public class FoBuildTests {
	const int Z = 80;

	static void reset() {
		Sub.s_sbDiaUnit = 30;
		Sub.create(new sbyte[28], new short[10], new int[24], new long[20]);
		Sub.init(100, 100, 100, 50);
		Map.init(100, 100, 100, 50);
		Rail.resize(0); Heisoku.resize(0); Antenna.resize(0); Signal.resize(0);
		FoBuild.resize(0); Form.resize(0); Bunki.init(4096); StBuild.resize(0);
		Station.resize(0); Station.m_max = 50; Station.renewMesh();
		Heisoku.addRail(0, 12, Z, 0, 0, Z, 0, 3000);
	}

	[Fact]
	public void PlatformBesideRailIsFoundByItsStationAndRemoved() {
		reset();
		int fb = Heisoku.addFoBuild(0, Z, 0, 500, Z, 0, 1500, -1, -1, 300);
		int fo = FoBuild.m_fo[fb];
		int st = Station.searchStIndex(Z, 0, 1500);

		Assert.True(st >= 0);
		Assert.Equal(st, Form.getSt_fb(fb));
		Assert.Equal(new[] { fb }, Form.searchFoBuild_Station(st));
		Assert.Equal(fo, FoBuild.searchForm_rail(Rail.getIndex(Z, 0, 1500, Z, 0, 500)));
		// Both edges of the platform are block boundaries (antenna type 1).
		Assert.Equal(new[] { 1, 1 }, new[] { Antenna.getType(Z, 0, 500), Antenna.getType(Z, 0, 1500) });

		// A second platform at its end joins the form.
		int fb2 = Heisoku.addFoBuild(0, Z, 0, 1500, Z, 0, 2000, -1, -1, 301);
		Assert.Equal(fo, FoBuild.m_fo[fb2]);
		Assert.Equal(1500, Form.getLength(fo));

		// Removed by its ends (the span removed is the form's length), then by its rail: the last
		// building takes form and station along.
		Assert.Equal(1500, Heisoku.removeFoBuild(Z, 0, 500, Z, 0, 1500));
		Assert.Equal(1, Form.isValid(fo));
		Assert.Equal(1, Heisoku.removeFoBuild_rail(Rail.getIndex(Z, 0, 2000, Z, 0, 1500)));
		Assert.Equal(0, Form.isValid(fo));
		Assert.Equal(-1, FoBuild.searchIndex_rail(Rail.getIndex(Z, 0, 1500, Z, 0, 2000)));
		Assert.Equal(0, Station.isValid(st));
	}

	[Fact]
	public void SignalOnABlockSplitsItAndErasingJoinsIt() {
		reset();
		int before = Rail.getHS(Rail.getIndex(Z, 0, 0, Z, 0, 3000));

		Assert.Equal(1, Heisoku.addSignalAntennaHeisoku(Z, 0, 1000, 3));
		int a = Rail.getIndex(Z, 0, 0, Z, 0, 1000), b = Rail.getIndex(Z, 0, 1000, Z, 0, 3000);
		Assert.NotEqual(Rail.getHS(a), Rail.getHS(b));
		Assert.Equal(3, Antenna.getType(Z, 0, 1000));

		// The layout keeps a player's signal; the removal tool takes its mark off first.
		Antenna.setType(Antenna.searchIndex(Z, 0, 1000), 1);
		Heisoku.eraseSignalAntennaHeisoku(Z, 0, 1000);
		Assert.Equal(-1, Antenna.searchIndex(Z, 0, 1000));
		Assert.Equal(before, Rail.getHS(Rail.getIndex(Z, 0, 0, Z, 0, 3000)));
	}

	[Fact]
	public void PlacementsTheCodeChecksAreRefused() {
		reset();
		// No signal at a dead end: the rail's end keeps its plain antenna.
		Assert.Equal(0, Heisoku.addSignalAntennaHeisoku(Z, 0, 0, 3));
		Assert.Equal(0, Antenna.getType(Z, 0, 0));
		// No platform where no rail runs, or on a rail that carries one already.
		Heisoku.addFoBuild(0, Z, 0, 500, Z, 0, 1500, -1, -1, 300);
		int n = FoBuild.size();
		Assert.Equal(-1, Form.addFoBuild(0, 0, -1, -1, Z, 0, 200, Z, 200, 200, 300));
		Assert.Equal(-1, Form.addFoBuild(0, 0, -1, Rail.getIndex(Z, 0, 500, Z, 0, 1500), Z, 0, 500, Z, 0, 1500, 300));
		Assert.Equal(n, FoBuild.size());
	}
}
