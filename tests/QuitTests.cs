using System.IO;
using Xunit;

// Quitting as the start joins it: the game's window (WinMain's class and procedure), the quit key
// on a tick, then the window's message loop.
[Collection("static tables")]
public unsafe class QuitTests {

	const int KEYPAD_PLUS = 78;
	const uint WM_QUIT = 18, WM_USER = 0x400;

	// The quit key saves the settings (slot 0), and terminate's WM_DESTROY ends the message loop.
	[Fact]
	public void QuitKeySavesTheSettingsAndEndsTheMessageLoop() {
		MainCanvas c = MainCanvasTests.start();
		sbyte* name = stackalloc sbyte[2];
		WNDCLASSA wc = new WNDCLASSA();
		HWND__* old = Activity.s_hWnd;
		string fn = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "savedata_0.bin");
		tagMSG msg;

		name[0] = (sbyte)'q';
		name[1] = 0;
		wc.lpfnWndProc = Module1.WndProc;
		wc.lpszClassName = name;
		Module1.RegisterClassA(ref wc);
		Activity.s_hWnd = Module1.CreateWindowExA(0, name, name, 0, 0, 0, 800, 600, null, null, null, null);
		File.Delete(fn);
		try {
			// The key is seen on one tick and acted on at the start of the next.
			Activity.m_sbaKey[KEYPAD_PLUS] = 1;
			c.wm_timer_main(16, 0);
			taldelia.s_o.wm_timer();
			Activity.m_sbaKey[KEYPAD_PLUS] = 0;
			Assert.True(File.Exists(fn));

			// A message posted after the tick comes second when the tick has quit.
			Module1.postMessage(null, WM_USER, 0, 0);
			Assert.Equal(0, Module1.GetMessageA(&msg, null, 0, 0));
			Assert.Equal(WM_QUIT, msg.message);
		} finally {
			Module1.DestroyWindow(Activity.s_hWnd);
			while (Module1.GetMessageA(&msg, null, 0, 0) != 0) {
			}
			Activity.s_hWnd = old;
		}
	}
}
