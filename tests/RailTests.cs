using Xunit;
using melbedor;

// The game's tables (Rail, Heisoku, Map, Train_rs...) are static and several test classes fill
// them, so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Rail pieces laid, switched and removed as the game does it (MainCanvas.addRail, addPoint,
/// removeRail): through Bunki and Heisoku, on flat ground at height 80.
/// </summary>
public class RailTests {
	const int Z = 80, DIR = 0x40000000;

	static void reset() {
		Sub.s_sbDiaUnit = 30;
		Sub.create(new sbyte[28], new short[10], new int[24], new long[20]);
		Sub.init(100, 100, 100, 50);
		Map.init(100, 100, 100, 50);
		Rail.resize(0); Heisoku.resize(0); Antenna.resize(0); Signal.resize(0);
		FoBuild.resize(0); Form.resize(0); Bunki.init(4096);
	}

	// MainCanvas.addRail: a switch where the new piece leaves a rail, then the piece and the
	// antenna checks at both its ends.
	static int lay(int fy, int fx, int ty, int tx) {
		int dy = ty - fy, dx = tx - fx, g = TUJLib.getGCD(dy, dx);
		dy = dy / g * 4; dx = dx / g * 4;
		float a = TUJLib.getAngleYX360f(ty - fy, tx - fx);
		if (Bunki.isSet(Z, fy, fx, a, fy + dy, fx + dx) != 0) addPoint(fy, fx, a);
		a = a + 180 >= 360 ? a - 180 : a + 180;
		if (Bunki.isSet(Z, ty, tx, a, ty - dy, tx - dx) != 0) addPoint(ty, tx, a);
		int ri = Heisoku.addRail(0, 12, Z, fy, fx, Z, ty, tx);
		Heisoku.checkSignalAntennaHeisoku(Z, fy, fx);
		Heisoku.checkSignalAntennaHeisoku(Z, ty, tx);
		return ri;
	}

	// MainCanvas.addPoint with s = 1.
	static void addPoint(int y, int x, float d) {
		Rail.division(Z, y, x);
		Heisoku.division(Z, y, x);
		Bunki.add(Z, y, x, d);
	}

	[Fact]
	public void StraightAndCurvedRunConnect_RemovalDisconnects() {
		reset();
		lay(0, 0, 0, 1000);
		lay(0, 1000, 0, 2000);
		int c = lay(0, 2000, 300, 2900);
		// The straight pieces become one; the curve joins it in the same block.
		int a = Rail.getIndex(Z, 0, 0, Z, 0, 2000);
		Assert.True(a >= 0);
		Assert.Equal(2000, Rail.length_cm(a));
		Assert.Equal(c, Rail.getConnect(a, 0));
		Assert.Equal(a | DIR, Rail.getConnect(c | DIR, 0));
		Assert.Equal(-1, Rail.getConnect(a, 1));
		Assert.Equal(Rail.getHS(a), Rail.getHS(c));

		Heisoku.removeRail(c);
		Assert.Equal(-1, Rail.getConnect(a, 0));
		Assert.Empty(Rail.getAll_RZYX(Z, 300, 2900));
	}

	[Fact]
	public void PointSwitchesBetweenItsTwoWays() {
		reset();
		// The curve is laid before the straight way, so it has the lower index.
		int a = lay(0, 0, 0, 1000);
		int b = lay(0, 1000, 300, 1900);
		int n = lay(0, 1000, 0, 2000);
		int p = Bunki.searchIndex(Z, 0, 1000);
		Assert.True(p >= 0 && b < n);
		// From the trunk both ways go on, the straight one first; from the branch only back.
		Assert.Equal(n, Bunki.getRailConnect(a));
		sbyte[] dia = new sbyte[Sub.getDiaCount()];
		for (int i = 0; i < dia.Length; i++) dia[i] = 1;
		Bunki.pasteDia(p, dia);
		Assert.Equal(b, Bunki.getRailConnect(a));
		Assert.Equal(a | DIR, Rail.getConnect(b | DIR, 0));
		Assert.Equal(-1, Rail.getConnect(b | DIR, 1));
		// The three blocks meet at the switch, each with its signal there.
		Assert.NotEqual(Rail.getHS(a), Rail.getHS(b));
		Assert.NotEqual(Rail.getHS(a), Rail.getHS(n));
		Assert.True(Rail.getSignal(b) >= 0 && Rail.getSignal(n) >= 0 && Rail.getSignal(a | DIR) >= 0);
	}

	[Fact]
	public void InvalidPlacementIsRefused() {
		reset();
		lay(0, 0, 0, 1000);
		Assert.Equal(-1, Heisoku.addRail(0, 12, Z, 0, 500, Z, 0, 500));
		Assert.Equal(-1, Heisoku.addRail(0, 12, Z, 0, 1000, Z, 0, 0));
		Assert.Equal(-1, Heisoku.addRail(0, 12, Z, 0, 500, Z, 0, 1500));
		Assert.Equal(-1, Heisoku.addRail(0, 12, Z, 0, -500, Z, 0, 1500));
		// The same line higher up, and a piece going on from the end, are laid.
		Assert.True(Heisoku.addRail(1, 12, 200, 0, 500, 200, 0, 1500) >= 0);
		Assert.True(Heisoku.addRail(0, 12, Z, 0, 1000, Z, 0, 1500) >= 0);
		// No switch at the only end of a piece.
		Assert.Equal(0, Bunki.isSet(Z, 0, 1500, 18, 4, 1512));
	}

	[Fact]
	public void PositionAlongAPieceAtBothEnds() {
		reset();
		int c = lay(100, 200, 400, 1100);
		foreach (int rb in new[] { c, c | DIR }) {
			int[] s = rb == c ? new[] { 100, 200 } : new[] { 400, 1100 }, e = rb == c ? new[] { 400, 1100 } : new[] { 100, 200 };
			Assert.Equal(s, Rail.getPosRYX(rb, 0));
			float[] f = Rail.getPosRZYXf_um(rb, Rail.length_um(c));
			Assert.Equal(Z, f[0], 2);
			Assert.Equal(e[0], f[1], 2);
			Assert.Equal(e[1], f[2], 2);
			Assert.Equal(Rail.length_cm(c), Rail.getPos_cm_yx(rb, e[0], e[1]));
			Assert.Equal(0, Rail.getPos_cm_yx(rb, s[0], s[1]));
		}
	}

	[Fact]
	public void SignalSplittingAPieceLeavesTheTrainWhereItIs() {
		reset();
		Train_rs.resize(0);
		int a = lay(0, 0, 0, 2000);
		int rs = Train_rs.add(2, -1, 0);
		// Two cars of 200 cm heading for x 2000, the ends at x 1099, 901, 899 and 701.
		Train_rs.setTrain(rs, 200, a | DIR, 0, 1000);
		float[][] before = new float[4][];
		for (int p = 0; p < 4; p++) before[p] = Train_rs.getRYXf(rs, p);
		// MainCanvas.setSignal at x 1000, between the cars.
		Heisoku.addSignalAntennaHeisoku(Z, 0, 1000, 3);
		int n = Rail.getIndex(Z, 0, 1000, Z, 0, 2000);
		Assert.True(n >= 0 && n != a);
		Assert.Equal(new[] { n | DIR, a | DIR, a | DIR, a | DIR }, new[] { Train_rs.getRailIndex(rs, 0), Train_rs.getRailIndex(rs, 1), Train_rs.getRailIndex(rs, 2), Train_rs.getRailIndex(rs, 3) });
		for (int p = 0; p < 4; p++) {
			Assert.Equal(before[p][0], Train_rs.getRYXf(rs, p)[0], 2);
			Assert.Equal(before[p][1], Train_rs.getRYXf(rs, p)[1], 2);
		}
	}
}
