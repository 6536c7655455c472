using Xunit;

// The start's window procedure and timer chain, driven as the stand-in's message loop drives them.
// The screen stack and input state are static, shared with the game's tests.
[Collection("static tables")]
public unsafe class StartTests
{
	// Win32 key packing: scan code in bits 16-23, extended flag bit 24, bits 30-31 on release.
	static int keyLParam(int scan, bool extended, bool up)
	{
		return 1 | (scan << 16) | (extended ? 1 << 24 : 0) | (up ? 3 << 30 : 0);
	}

	[Fact]
	public void KeysReachTheGameByScanCodeAndLogicalKey()
	{
		ListViewEx lv = new ListViewEx(null);
		lv.initKey();
		Module1.WndProc(null, 0x100, 0x28, keyLParam(0x50, true, false));   // down arrow (extended)
		Module1.WndProc(null, 0x104, 0x79, keyLParam(0x44, false, false));  // F10 comes as a system key
		Assert.Equal(1, Activity.m_sbaKey[336]);
		Assert.Equal(0, Activity.m_sbaKey[80]);   // keypad 2 has the same scan code, not extended
		Assert.Equal(1, Activity.m_sbaKey[68]);
		lv.scanKey(32);
		Assert.Equal(1, CanvasEx.m_sbaKey[1]);    // down
		Assert.Equal(0, CanvasEx.m_sbaKey[12]);   // keypad 2
		Assert.Equal(1, CanvasEx.m_sbaKey[6]);    // F10 / keypad *

		Module1.WndProc(null, 0x101, 0x28, keyLParam(0x50, true, true));
		Module1.WndProc(null, 0x105, 0x79, keyLParam(0x44, false, true));
		lv.scanKey(32);
		Assert.Equal(0, Activity.m_sbaKey[336]);
		Assert.Equal(0, CanvasEx.m_sbaKey[1]);
		Assert.Equal(0, CanvasEx.m_sbaKey[6]);
	}

	[Fact]
	public void TimerTickRunsTheCurrentScreenAndWaitsWhatItReturns()
	{
		ListViewEx under = new ListViewEx(null), list = new ListViewEx(null);
		list.initKey();
		taldelia.s_o = new taldelia();
		TUScreen.s_vStack = new SurfaceViewEx[0];
		TUScreen.pushCurrent(under);
		TUScreen.pushCurrent(list);

		// Enter selects in the list, which closes it on this tick.
		Module1.WndProc(null, 0x100, 13, keyLParam(28, false, false));
		Module1.TimeProc(0, 0, 0, 0, 0);
		Module1.WndProc(null, 0x101, 13, keyLParam(28, false, true));
		Assert.Equal(2, list.m_state);
		Assert.Same(under, TUScreen.s_vCurrent);

		// The list returned 96 thirds of a millisecond: the tick set the next one 32 ms on. A held
		// right button counts the ticks.
		TUBase.m_iMouseR = 5;
		System.Threading.Thread.Sleep(45);
		Module1.runTimers();
		Assert.Equal(6, TUBase.m_iMouseR);
		TUBase.m_iMouseR = 0;
	}

	[Fact]
	public void RightButtonAndWheelReachTheCurrentScreen()
	{
		ListViewEx list = new ListViewEx(new DJFont());
		list.setAdapter(new string[] { "a", "b", "c", "d" });
		taldelia.s_o = new taldelia();
		TUScreen.pushCurrent(list);

		Module1.WndProc(null, 0x204, 0, (20 << 16) | 30);
		Assert.Equal(30, TUBase.m_iMouseX);
		Assert.Equal(20, TUBase.m_iMouseY);
		Assert.Equal(1, TUBase.m_iMouseR);
		Assert.Equal(1, list.m_bRButton);
		Module1.WndProc(null, 0x205, 0, (20 << 16) | 30);
		Assert.Equal(-1, TUBase.m_iMouseR);

		// Two notches towards the user (delta -240) move the list down two rows; one away, up one.
		Module1.WndProc(null, 0x20A, unchecked((uint)(-240 << 16)), 0);
		Assert.Equal(2, list.m_pos);
		Module1.WndProc(null, 0x20A, (uint)(120 << 16), 0);
		Assert.Equal(1, list.m_pos);
		TUBase.m_iMouseR = 0;
	}

	[Fact]
	public void LeftClickCountsOnlyWhereItWasPressed()
	{
		TUScreen.s_vStack = new SurfaceViewEx[0];
		MainCanvas c = Module1.startGame();
		Module1.WndProc(null, 5, 0, (600 << 16) | 800);
		c.m_sdwa[15] = 7;
		c.m_sdwa[16] = 9;

		// The press keeps its point and the view centre then, for a click or a drag.
		Module1.WndProc(null, 0x201, 1, (50 << 16) | 100);
		Assert.Equal(1, TUBase.m_iMouseL);
		Assert.Equal(100, c.m_iMouseLX);
		Assert.Equal(50, c.m_iMouseLY);
		Assert.Equal(7, c.m_iMouseLRCY);
		Assert.Equal(9, c.m_iMouseLRCX);
		Module1.WndProc(null, 0x202, 0, (50 << 16) | 100);
		Assert.Equal(-1, TUBase.m_iMouseL);
		Assert.Equal((byte)1, c.isMouseClickL());

		// Let go elsewhere, it is a drag, not a click.
		Module1.WndProc(null, 0x201, 1, (50 << 16) | 100);
		Module1.WndProc(null, 0x202, 0, (50 << 16) | 104);
		Assert.Equal((byte)0, c.isMouseClickL());
		TUBase.m_iMouseL = 0;
	}
}
