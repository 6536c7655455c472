using melbedor;
using Xunit;

// The rail tools of the command menu (線路) on a flat map with a valley or a slope made across the
// line y 8300 from x 16400 to 17700; the rail cursor is put where the keys would take it.
[Collection("static tables")]
public class RailConstructionTests {

	const int ESC = 1, ENTER = 28, Y = 8300, FX = 16400, TX = 17700;

	// Rail menu item p (and its sub-window's row q when it has one), then a select at FX and one at
	// TX; returns the game before the second select, the cursor at TX.
	static MainCanvas startRail(int dz, int p, int q) {
		MainCanvas c = MainCanvasTests.newGame(2);
		// A valley from x 16700 to 17500 (dz < 0), or a slope up from 16700 to a plateau at 17000.
		for (int my = 80; my <= 86; my++) {
			for (int mx = 167; mx <= (dz < 0 ? 175 : 180); mx++) {
				int h = (dz < 0 ? (mx == 167 || mx == 175 ? 1 : 2) : System.Math.Min(mx - 166, 4));
				Map.setSLv(my, mx, (short)(Map.getZ(my, mx) + dz * h));
			}
		}
		MainCanvasTests.press(c, ESC);
		MainCanvasTests.choose(c, 0);
		MainCanvasTests.choose(c, p);
		if (q >= 0) {
			MainCanvasTests.choose(c, q);
		}
		c.m_sdwa[13] = Y;
		c.m_sdwa[14] = FX;
		MainCanvasTests.press(c, ENTER);
		c.m_sdwa[14] = TX;
		c.wm_timer_main(16, 0);
		return c;
	}

	[Fact]
	public void ALevelElevatedRunKeepsItsHeightOverAValley() {
		MainCanvas c = startRail(-30, 1, 0);
		int z = (int)Map.getZ_RYX(Y, FX);
		MainCanvasTests.press(c, ENTER);

		int[] ra = Rail.getAll_RYX(Y, 17100);
		Assert.Single(ra);
		Assert.Equal(1, Rail.m_typ[ra[0]]);
		Assert.Equal(1, Rail.isElevated(ra[0]));
		Assert.Equal(new int[] { z, z }, new int[] { Rail.m_iFZ[ra[0]], Rail.m_iTZ[ra[0]] });
		Assert.Equal(new int[] { FX, TX }, new int[] { System.Math.Min(Rail.m_iFX[ra[0]], Rail.m_iTX[ra[0]]), System.Math.Max(Rail.m_iFX[ra[0]], Rail.m_iTX[ra[0]]) });
		Assert.True(Map.getZ_RYX(Y, 17100) < z - 50);

		// 撤去 (remove) finds it where no ground rail is.
		MainCanvasTests.press(c, ESC);
		MainCanvasTests.press(c, ESC);
		MainCanvasTests.choose(c, 0);
		MainCanvasTests.choose(c, 5);
		c.m_sdwa[13] = Y;
		c.m_sdwa[14] = 17100;
		MainCanvasTests.press(c, ENTER);
		Assert.Empty(Rail.getAll_RYX(Y, 17100));
	}

	[Fact]
	public void AnEmbankmentLaysItsRailUpAHillAndChargesWhatItShowed() {
		MainCanvas c = startRail(7, 2, -1);
		long shown = c.m_sqwCost, fund = c.m_la[1];
		MainCanvasTests.press(c, ENTER);

		int[] ra = Rail.getAll_RYX(Y, 17100);
		Assert.Single(ra);
		Assert.Equal(0, Rail.m_typ[ra[0]]);
		Assert.True(shown > 0);
		Assert.Equal(shown, fund - c.m_la[1]);
	}

	// A tunnel ended on its own start point: 建設できません, and nothing is built, bought or paid,
	// nor on a double click.
	[Fact]
	public unsafe void ATunnelEndedOnItsStartPointBuildsNothing() {
		MainCanvas c = startRail(0, 3, -1);
		long fund = c.m_la[1];
		int n = Rail.size();
		c.m_sdwa[14] = FX;
		c.wm_timer_main(16, 0);
		MainCanvasTests.press(c, ENTER);

		Assert.Equal(-1, c.m_sqwCost);
		Assert.Equal(fund, c.m_la[1]);
		Assert.Equal(n, Rail.size());

		// A double click on a point of the tool just chosen, after a paint as the game paints
		// before any click: the second select comes in the next tick, with no tick between to
		// price it.
		MainCanvasTests.press(c, ESC);
		MainCanvasTests.press(c, ESC);
		MainCanvasTests.choose(c, 0);
		MainCanvasTests.choose(c, 3);
		NewGameTests.paint(c);
		for (int i = 0; i < 2; i++) {
			Module1.WndProc(null, 0x201, 1, (300 << 16) | 400);
			Module1.WndProc(null, 0x202, 0, (300 << 16) | 400);
			c.wm_timer_main(16, 0);
		}
		Assert.Equal(fund, c.m_la[1]);
		Assert.Equal(n, Rail.size());
	}

	// A tunnel from a cell's middle up the map ends at the cursor, not at the next cell edge past it.
	[Fact]
	public void ATunnelFromACellsMiddleEndsAtTheCursor() {
		MainCanvas c = MainCanvasTests.newGame(2);
		MainCanvasTests.press(c, ESC);
		MainCanvasTests.choose(c, 0);
		MainCanvasTests.choose(c, 3);
		c.m_sdwa[13] = Y + 50;
		c.m_sdwa[14] = FX;
		MainCanvasTests.press(c, ENTER);
		c.m_sdwa[13] = Y - 50;
		c.wm_timer_main(16, 0);
		MainCanvasTests.press(c, ENTER);

		Assert.Single(Rail.getAll_RYX(Y - 50, FX));
		Assert.Empty(Rail.getAll_RYX(Y - 100, FX));
	}
}
