using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;
using Xunit;

// A new game as the title menu makes it: its map generator, its time scales, its year end.
[Collection("static tables")]
public class NewGameTests {

	// Maps made at every mesh size the title menu offers (only 100), over seeds that put a peak on
	// the map's border (115, 166, 169, 370): none reads outside the map nor walks for ever.
	[Fact]
	public void MapsOfEveryOfferedMeshSizeAreMadeOverManySeeds() {
		MainCanvas c = MainCanvasTests.start();
		System.Exception e = null;
		System.Threading.Thread t = new System.Threading.Thread(() => {
			try {
				for (int m = 0; m < TUWnd.m_ia2Text[c.m_iWndTitleChoMeshSize].Length; m++) {
					MainCanvasTests.choose(c, 3);
					MainCanvasTests.choose(c, m);
					foreach (int s in new int[] { 115, 166, 169, 370 }) {
						c.RND_type = s;
						c.RND_count = 0;
						c.createMap(Sub.m_iBY, Sub.m_iBX);
					}
				}
			} catch (System.Exception x) {
				e = x;
			}
		});
		t.IsBackground = true;
		t.Start();
		Assert.True(t.Join(30000));
		Assert.Null(e);
	}

	// F7 does what the function bar's 財務 does: the fund window shows one more row pair.
	[Fact]
	public void F7ShowsMoreOfTheFundWindow() {
		MainCanvas c = MainCanvasTests.newGame(2);
		int y = TUWnd.m_iaY[c.m_iWndFund];

		MainCanvasTests.press(c, 65);
		Assert.Equal(2, c.m_sba[4]);
		Assert.True(TUWnd.m_iaY[c.m_iWndFund] < y);
	}

	// Time scale 6 (title menu item 5, its sixth row) divides the trains' acceleration by 32;
	// the scenario's train runs its lead-up and then an hour on.
	[Fact]
	public void ATrainRunsAtTimeScale6() {
		MainCanvas c = MainCanvasTests.start();
		MainCanvasTests.choose(c, 5);
		MainCanvasTests.choose(c, 5);
		MainCanvasTests.choose(c, 0);
		MainCanvasTests.choose(c, 1);
		for (int i = 0; i < 100 && c.m_iState != 18; i++) {
			c.wm_timer_main(16, 0);
		}
		Assert.Equal(6, c.m_sba[17]);
		Assert.Equal(18, c.m_iState);

		int ri = Train.getRI(0, 0), rp = Train.getRP(0, 0);
		c.nextFrame(60 * 60 * 60, 0);
		Assert.True(Train.getRI(0, 0) != ri || Train.getRP(0, 0) != rp);
	}

	// The year closes when March ends: the status (assets) shows first, the accounts 20 s after;
	// the tax, 40 percent of the year's profit, is paid when May ends. The clock is 1971-03-31
	// 23:59:50 (ticks of 1/60 s from 1970).
	[Fact]
	public void YearEndShowsTheStatusThenTheAccountsAndPaysTheTax() {
		MainCanvas c = MainCanvasTests.newGame(2);
		long april = 455L * 86400 * 60, june = 516L * 86400 * 60;

		c.m_la[0] = april - 600;
		c.wm_timer_main(16, 60);
		c.m_la[11] = 1000000;
		c.m_la[12] = 400000;
		c.wm_timer_main(16, 60);
		c.wm_timer_main(16, 60);
		Assert.True(c.m_la[0] > april);
		Assert.Equal(240000, c.m_la[13]);
		Assert.Equal(0, c.m_la[11] + c.m_la[12]);
		Assert.Equal(1, c.m_bCStatus);
		Assert.Equal(0, c.m_bAccount);

		// The 20 s of the status are up at the next timer tick (after a paint, which the timer
		// waits for); the accounts then lie over the status.
		c.m_iAccountWait = 1;
		paint(c);
		System.Threading.Thread.Sleep(50);
		c.wm_timer();
		Assert.Equal(1, c.m_bCStatus);
		Assert.Equal(1, c.m_bAccount);
		int[] both = paint(c);
		c.m_bCStatus = 0;
		Assert.Equal(paint(c), both);

		c.m_la[0] = june - 600;
		c.wm_timer_main(16, 60);
		long fund = c.m_la[1];
		c.wm_timer_main(16, 60);
		c.wm_timer_main(16, 60);
		Assert.True(c.m_la[0] > june);
		Assert.Equal(fund - 240000, c.m_la[1]);
	}

	// A game started from the title (機能, タイトル) after one played into March, past a month end
	// and with income booked, begins as at the program's start: シナリオ２, before its lead-up, has
	// no year end booked (the status isn't shown), no income in 収支, and its train's value in the
	// month the scenario bought it.
	[Fact]
	public void AGameStartedFromTheTitleAfterAnotherBeginsAsAtTheStart() {
		MainCanvas c = MainCanvasTests.newGame(2);
		c.m_la[0] = 453L * 86400 * 60;
		c.wm_timer_main(16, 60);
		c.addFund(5000);

		MainCanvasTests.press(c, 1);
		MainCanvasTests.choose(c, 6);
		MainCanvasTests.choose(c, 9);
		c.wm_timer_main(16, 0);
		MainCanvasTests.choose(c, 0);
		MainCanvasTests.choose(c, 3);
		for (int i = 0; i < 3 && c.m_iState == 15; i++) {
			c.wm_timer_main(16, 0);
		}
		Assert.Equal(16, c.m_iState);
		Assert.Equal(0, c.m_bCStatus);
		Assert.Equal(new int[6], System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(c.m_sdwa, 6)));
		Assert.Equal(Train.getValue(0, c.getYM()), c.m_lAssetsT);
	}

	// Every third pixel of the accounts window (its part on the screen) as the game's paint draws
	// it on an 800 x 600 bitmap.
	internal static unsafe int[] paint(MainCanvas c) {
		Graphics g = new Graphics();
		g.m_hDCO = Module1.CreateCompatibleDC(null);
		HBITMAP__* h = Module1.CreateCompatibleBitmap(g.m_hDCO, 800, 600);
		Module1.SelectObject(g.m_hDCO, h);
		g.m_hDC = g.m_hDCO;
		g.m_iSizeX = 800;
		g.m_iSizeY = 600;
		c.paint(g);
		System.Drawing.Bitmap b = Module1.handleObject<System.Drawing.Bitmap>(h);
		int w = c.m_iWndAccount, y0 = TUWnd.m_iaY[w], x0 = TUWnd.m_iaX[w];
		int n = System.Math.Min(TUWnd2.m_iaH[w], 600 - y0) / 3, v = TUWnd2.m_iaW[w] / 3;
		int[] a = new int[n * v];
		for (int i = 0; i < a.Length; i++) {
			a[i] = b.GetPixel(x0 + i % v * 3, y0 + i / v * 3).ToArgb();
		}
		return a;
	}
}
