using Xunit;
using melbedor;
using jp.ne.paypal.obdenix.mbp.S3;

/// <summary>
/// Rail pieces laid, switched and removed as the game does it: MainCanvas.addRail (type 3, a
/// tunnel piece, buys no land), Heisoku.removeRail, Heisoku.addSignalAntennaHeisoku (setSignal); on
/// flat ground at height 80.
/// </summary>
public class RailTests {
	const int Z = 80, DIR = 0x40000000;
	static MainCanvas mc;

	// The canvas without its constructor, which needs the window and GL; its new-game settings and
	// the tables' resets as the constructor and startGame_main1 make them.
	static void reset() {
		mc = (MainCanvas)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MainCanvas));
		mc.m_sba = new sbyte[28]; mc.m_swa = new short[10]; mc.m_sdwa = new int[24]; mc.m_la = new long[20];
		Sub.create(mc.m_sba, mc.m_swa, mc.m_sdwa, mc.m_la);
		mc.setDiaUnit(30);
		mc.m_swa[6] = 100; mc.m_swa[7] = 50;
		mc.setMapSize(100, 100);
		FoBuild.resize(0); Form.resize(0); Train_rs.resize(0); Train.init();
		Antenna.resize(0); Rail.resize(0); Heisoku.resize(0); Signal.resize(0); Bunki.init(4096);
	}

	static void lay(int fy, int fx, int ty, int tx) { mc.addRail(3, 12, Z, fy, fx, Z, ty, tx); }

	static int piece(int fy, int fx, int ty, int tx) { return Rail.getIndex(Z, fy, fx, Z, ty, tx); }

	[Fact]
	public void StraightAndCurvedRunConnect_RemovalDisconnects() {
		reset();
		lay(0, 0, 0, 1000);
		lay(0, 1000, 0, 2000);
		lay(0, 2000, 300, 2900);
		// The straight pieces become one; the curve joins it in the same block.
		int a = piece(0, 0, 0, 2000), c = piece(0, 2000, 300, 2900);
		Assert.True(a >= 0 && c >= 0);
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
		lay(0, 0, 0, 1000);
		lay(0, 1000, 300, 1900);
		lay(0, 1000, 0, 2000);
		int a = piece(0, 0, 0, 1000), b = piece(0, 1000, 300, 1900), n = piece(0, 1000, 0, 2000);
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
		// Heisoku.addRail is what MainCanvas.addRail lays with.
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
		lay(100, 200, 400, 1100);
		int c = piece(100, 200, 400, 1100);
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
	public void SignalSplitsPieceAndBlock_TrainStaysWhereItIs() {
		reset();
		lay(0, 0, 0, 2000);
		lay(0, 2000, 300, 2900);
		int a = piece(0, 0, 0, 2000), c = piece(0, 2000, 300, 2900);
		int rs = Train_rs.add(2, -1, 0);
		// Two cars of 200 cm heading for x 2000, the ends at x 1099, 901, 899 and 701.
		Train_rs.setTrain(rs, 200, a | DIR, 0, 1000);
		float[][] before = new float[4][];
		for (int p = 0; p < 4; p++) before[p] = Train_rs.getRYXf(rs, p);
		// MainCanvas.setSignal at x 1000, between the cars.
		Heisoku.addSignalAntennaHeisoku(Z, 0, 1000, 3);
		int n = Rail.getIndex(Z, 0, 1000, Z, 0, 2000);
		Assert.True(n >= 0 && n != a);
		// The far half takes a new block, and the curve beyond it goes along.
		Assert.NotEqual(Rail.getHS(a), Rail.getHS(n));
		Assert.Equal(Rail.getHS(n), Rail.getHS(c));
		Assert.Equal(new[] { n | DIR, a | DIR, a | DIR, a | DIR }, new[] { Train_rs.getRailIndex(rs, 0), Train_rs.getRailIndex(rs, 1), Train_rs.getRailIndex(rs, 2), Train_rs.getRailIndex(rs, 3) });
		for (int p = 0; p < 4; p++) {
			Assert.Equal(before[p][0], Train_rs.getRYXf(rs, p)[0], 2);
			Assert.Equal(before[p][1], Train_rs.getRYXf(rs, p)[1], 2);
		}
	}
}
