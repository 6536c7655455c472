using System.Drawing;
using Xunit;

// The window and menu system (TUWnd, TUWnd2 on TUW_Text) as MainCanvas drives it.
public unsafe class TUWndTests
{
	HBITMAP__* m_hBmp;

	// As MainCanvas does: init in the constructor, _wm_size on a resize, the paint's TUGrph.
	public TUWndTests()
	{
		TUWnd2.init();
		TUWnd2._wm_size(240, 320, 12);
		Graphics g = new Graphics();
		g.m_hDC = Module1.CreateCompatibleDC(null);
		m_hBmp = Module1.CreateCompatibleBitmap(g.m_hDC, 320, 240);
		Module1.SelectObject(g.m_hDC, m_hBmp);
		DJFont f = new DJFont();
		f.DJFont_main2(12);
		TUGrph tug = new TUGrph();
		tug.m_g = g;
		TUW_Text.m_tug = tug;
		TUWnd.m_tug = TUW_Text.m_tug;
		tug.setFont(f);
	}

	// createChoiceWnd's window, filled by setString in all three forms.
	int choice(int y, int x)
	{
		int w = TUWnd2.add(y, x, 8204, 8204, 0);
		TUWnd.setString(w, 0, "Train");
		TUWnd.setString(w, 1, "Form".ToCharArray());
		TUWnd.setString(w, 2, new J_String(new sbyte[] { (sbyte)'S', (sbyte)'t' }));
		return w;
	}

	static string text(int w, int i) { return new string(TUW_Text.m_ca[TUWnd.getText(w, i)]); }

	[Fact]
	public void AddedWindowKeepsItsRowsThroughResizeAndErase()
	{
		int a = choice(230, 310);
		int b = choice(0, 0);
		TUWnd.setString(b, 1, "Changed");
		Assert.Equal(new[] { "Train", "Form", "St" }, new[] { text(a, 0), text(a, 1), text(a, 2) });
		Assert.Equal("Changed", text(b, 1));
		// 8204: 12 rows of 13/12 font and 12 characters, moved up and left onto the screen.
		Assert.Equal(12 * 13 + 4, TUWnd2.m_iaH[a]);
		Assert.Equal(240 - TUWnd2.m_iaH[a], TUWnd.m_iaY[a]);
		Assert.Equal(320 - TUWnd2.m_iaW[a], TUWnd.m_iaX[a]);
		Assert.Equal(2 + 2 * 13, TUW_Text.m_iaY[TUWnd.getText(a, 2)]);
		// A larger font lays rows out again; a text moved by hand keeps its scaled offset.
		TUW_Text.setX(TUWnd.getText(a, 1), 2 + 30);
		TUWnd2._wm_size(240, 320, 24);
		Assert.Equal(4 + 2 * 26, TUW_Text.m_iaY[TUWnd.getText(a, 2)]);
		Assert.Equal(4 + 60, TUW_Text.m_iaX[TUWnd.getText(a, 1)]);
		Assert.Equal(12 * 26 + 8, TUWnd2.m_iaH[a]);
		// Erasing frees the id and the slots for the next window.
		int slot = TUWnd.getText(a, 0);
		TUWnd2.erase(a);
		Assert.Equal(a, choice(0, 0));
		Assert.Equal(slot, TUWnd.getText(a, 0));
	}

	[Fact]
	public void CursorMovesStopsAtEndsAndFollowsTheMouse()
	{
		int w = choice(0, 0);
		TUWnd2.startCmd(w);
		Assert.Equal(0, TUW_Text.m_iaFC[TUWnd.getText(w, 0)]);
		TUWnd2.cmdUp(w);
		Assert.Equal(0, TUWnd2.m_ia2Pos[w]);
		for (int i = 0; i < 4; i++) TUWnd2.cmdDown(w);
		Assert.Equal(2, TUWnd2.m_ia2Pos[w]);
		TUWnd2.cmdUp(w);
		Assert.Equal(1, TUWnd2.m_ia2Pos[w]);
		// Only the selected row is highlighted (colours swapped: black on white).
		Assert.Equal(new[] { 0xffffff, 0, 0xffffff }, new[] { TUW_Text.m_iaFC[TUWnd.getText(w, 0)], TUW_Text.m_iaFC[TUWnd.getText(w, 1)], TUW_Text.m_iaFC[TUWnd.getText(w, 2)] });
		// checkWndKey: a click on another row moves there (1); on the selected row or off the
		// texts it confirms (0).
		int rowY = TUWnd.m_iaY[w] + 2 + 2 * 13 + 5, rowX = TUWnd.m_iaX[w] + 2 + 3;
		Assert.Equal(2, TUWnd2.searchTextIndex(w, rowY, rowX));
		Assert.Equal(1, TUWnd2.cmdSet(w, rowY, rowX));
		Assert.Equal(2, TUWnd2.m_ia2Pos[w]);
		Assert.Equal(0, TUWnd2.cmdSet(w, rowY, rowX));
		Assert.Equal(0, TUWnd2.cmdSet(w, rowY, rowX + 12 * 4));
		Assert.Equal(-1, TUWnd2.searchTextIndex(w, rowY + 13, rowX));
	}

	[Fact]
	public void CommandWindowsNestAndKeepTheirSelection()
	{
		int menu = choice(0, 0), sub = choice(0, 100);
		TUWnd2.startCmd(menu);
		TUWnd2.cmdDown(menu);
		// A row set before opening (setWndBunkiDia) is where the cursor opens.
		TUWnd2.m_ia2Pos[sub] = 1;
		TUWnd2.startCmd(sub);
		Assert.Equal(0, TUW_Text.m_iaFC[TUWnd.getText(sub, 1)]);
		TUWnd2.endCmd(sub);
		Assert.Equal(0xffffff, TUW_Text.m_iaFC[TUWnd.getText(sub, 1)]);
		Assert.Equal(0, TUW_Text.m_iaFC[TUWnd.getText(menu, 1)]);
		// endCmd of the lower window closes the ones opened after it; the choice stays readable,
		// as startScenario ends the title menu before createMap reads it.
		TUWnd2.startCmd(sub);
		TUWnd2.endCmd(menu);
		Assert.Equal(0xffffff, TUW_Text.m_iaFC[TUWnd.getText(sub, 1)]);
		Assert.Equal(0xffffff, TUW_Text.m_iaFC[TUWnd.getText(menu, 1)]);
		Assert.Equal(1, TUWnd2.m_ia2Pos[menu]);
		Assert.Equal(0, TUWnd2.s_vCmd.size());
	}

	// A J_String drawn with a line width of 48 and a height of 12 left: it wraps, and no second
	// line fits.
	[Fact]
	public void TextWrapsAtItsWidthWithinItsHeight()
	{
		J_String s = new J_String();
		s.op_Assign("MMMMMMMMMMMM");
		TUW_Text.m_tug.drawStringEx(s, 0, 100, 48, 12, 0xffffff, -1);
		Bitmap b = Module1.handleObject<Bitmap>(m_hBmp);
		int[] lit = new int[2];
		for (int y = 88; y < 152; y++) for (int x = 0; x < 80; x++) if (b.GetPixel(x, y).G > 0x80) lit[y < 126 ? 0 : 1]++;
		Assert.True(lit[0] > 0);
		Assert.Equal(0, lit[1]);
	}

	[Fact]
	public void PutDrawsBackgroundFrameAndText()
	{
		int w = TUWnd2.add(20, 30, 8195, 8198, 0x000066);
		TUWnd2.m_iaF[w] = 0xffffff;
		TUWnd.setString(w, 0, "MMMM");
		TUWnd.setString(w, 1, "MMMM");
		TUWnd.swapTextColor(w, 1);
		TUWnd2.put(w);
		Bitmap b = Module1.handleObject<Bitmap>(m_hBmp);
		Assert.Equal(0xffffff, b.GetPixel(30, 20).ToArgb() & 0xffffff);
		Assert.Equal(0x000066, b.GetPixel(30 + 31, 20 + 40).ToArgb() & 0xffffff);
		Assert.Equal(0, b.GetPixel(29, 19).ToArgb() & 0xffffff);
		// Row 0: white text on the background; row 1 highlighted: a white box under the text.
		int white = 0;
		for (int y = 22; y < 34; y++) for (int x = 32; x < 56; x++) if (b.GetPixel(x, y).G > 0x80) white++;
		Assert.InRange(white, 5, 12 * 24 / 2);
		Assert.Equal(0xffffff, b.GetPixel(32, 22 + 13).ToArgb() & 0xffffff);
	}
}
