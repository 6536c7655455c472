using System;
using System.Text;

/// <summary>
/// The program's start: its window, GL context, window procedure and timer chain.
/// </summary>
unsafe partial class Module1
{
	/// <summary>
	/// The GL context of the window, made current on Activity.s_gl.m_hDC for 3D drawing.
	/// </summary>
	public static HGLRC__* g_hRC;

	/// <summary>
	/// The IME callback: the entered text goes to the canvas that opened the input.
	/// </summary>
	public static IMECALLBACK ac;

	// Kept here so that the delegates outlive the calls they are passed to.
	static WNDPROC s_lpfnWndProc = WndProc;
	static LPTIMECALLBACK s_lpTimeProc = TimeProc;

	const uint WM_DESTROY = 2, WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_SYSKEYDOWN = 0x104, WM_SYSKEYUP = 0x105;
	const uint WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202, WM_RBUTTONDOWN = 0x204;
	const uint WM_RBUTTONUP = 0x205, WM_MBUTTONDOWN = 0x207, WM_MOUSEWHEEL = 0x20A;

	[STAThread]
	public static int Main(string[] args)
	{
		return WinMain(GetModuleHandleA(null), args);
	}

	public static int WinMain(HINSTANCE__* hInstance, string[] args)
	{
		tagMSG msg;
		WNDCLASSA wc = new WNDCLASSA();
		sbyte* sClass = stackalloc sbyte[9];
		sbyte* sCSV = stackalloc sbyte[260];
		sbyte* sDXF = stackalloc sbyte[260];
		sbyte* sXML = stackalloc sbyte[260];

		toSJIS("melbedor", sClass, 9);
		wc.lpfnWndProc = s_lpfnWndProc;
		wc.hInstance = hInstance;
		wc.lpszClassName = sClass;
		RegisterClassA(ref wc);

		// WS_OVERLAPPEDWINDOW, CW_USEDEFAULT position
		HWND__* hWnd = CreateWindowExA(0, sClass, sClass, 0xCF0000, unchecked((int)0x80000000), 0, 800, 600, null, null, hInstance, null);
		Activity.s_hInstance = hInstance;
		Activity.s_hWnd = hWnd;
		solvevan.TUBase.s_hWnd = hWnd;		// owner of the open-file dialog

		// The GL context draws through the window's DC, kept for the program's life.
		Activity.s_gl.m_hDC = GetDC(hWnd);
		g_hRC = wglCreateContext(Activity.s_gl.m_hDC);
		wglMakeCurrent(Activity.s_gl.m_hDC, g_hRC);

		ac = DJCanvas.callbackIME;
		MainCanvas canvas = startGame();

		// The command line's CSV, DXF and XML files, by their extension.
		*sCSV = *sDXF = *sXML = 0;
		for (int i = 0; i < args.Length; i++)
		{
			string ext = System.IO.Path.GetExtension(args[i]).ToLowerInvariant();
			if (ext == ".csv") toSJIS(args[i], sCSV, 260);
			if (ext == ".dxf") toSJIS(args[i], sDXF, 260);
			if (ext == ".xml") toSJIS(args[i], sXML, 260);
		}
		canvas.setStartFile(sCSV, sDXF, sXML);

		ShowWindow(hWnd, 1);

		timeBeginPeriod(1);
		timeSetEvent(1, 1, s_lpTimeProc, 0, 0);

		while (GetMessageA(&msg, null, 0, 0) > 0)
		{
			DispatchMessageA(&msg);
		}

		wglMakeCurrent(null, null);
		wglDeleteContext(g_hRC);
		ReleaseDC(hWnd, Activity.s_gl.m_hDC);
		return (int)msg.wParam;
	}

	/// <summary>
	/// The game: the application and its canvas, pushed on the screen stack, with its keys and
	/// text slots.
	/// </summary>
	public static MainCanvas startGame()
	{
		// The game's TUOGL draws through the library's, which calls GL through this object.
		solvevan.TUOGL.m_gl = new RalteNex.j.awt.GL();
		taldelia app = new taldelia();
		taldelia.s_o = app;
		IApplication.s_o = app;
		MainCanvas canvas = new MainCanvas(app);
		MainCanvas.s_o = canvas;
		DJCanvas.m_this = canvas;
		TUScreen.pushCurrent(canvas);
		canvas.initKey();
		TUW_Text.init();
		return canvas;
	}

	// Zero-ended Shift-JIS, cut to the buffer.
	static void toSJIS(string s, sbyte* buf, int size)
	{
		byte[] b = Encoding.GetEncoding(932).GetBytes(s);
		int n = b.Length < size ? b.Length : size - 1;
		for (int i = 0; i < n; i++) buf[i] = (sbyte)b[i];
		buf[n] = 0;
	}

	/// <summary>
	/// One tick: the game's wm_timer gives the next wait in thirds of a millisecond. A mouse
	/// button held counts up each tick.
	/// </summary>
	public static void TimeProc(uint uTimerID, uint uMsg, uint dwUser, uint dw1, uint dw2)
	{
		int n = taldelia.s_o.wm_timer();

		if (TUBase.m_iMouseL > 0) TUBase.m_iMouseL++;
		if (TUBase.m_iMouseR > 0) TUBase.m_iMouseR++;

		timeSetEvent((uint)((n + 2) / 3), 1, s_lpTimeProc, 0, 0);
	}

	public static int WndProc(HWND__* hWnd, uint uMsg, uint wParam, int lParam)
	{
		int x = (short)(lParam & 0xffff);
		int y = (short)(lParam >> 16);

		// Client coordinates of the button and move messages (the wheel gives screen ones).
		if (uMsg >= WM_MOUSEMOVE && uMsg < WM_MOUSEWHEEL)
		{
			TUBase.m_iMouseX = x;
			TUBase.m_iMouseY = y;
		}

		switch (uMsg)
		{
			case WM_PAINT:
				{
					tagPAINTSTRUCT ps;
					HDC__* hdc = BeginPaint(hWnd, &ps);
					Activity.s_g.m_hDC = Activity.s_g.m_hDCO = hdc;
					Activity.paint(Activity.s_g);
					EndPaint(hWnd, &ps);
				}
				return 0;
			case WM_SIZE:
				// Height first.
				IApplication._wm_size(y & 0xffff, x & 0xffff);
				MainCanvas.s_o._wm_size(y & 0xffff, x & 0xffff);
				MainCanvas.s_o.wm_size();
				return 0;
			case WM_KEYDOWN:
			case WM_SYSKEYDOWN:
				// The PC scan code, plus 256 for an extended key.
				Activity.m_sbaKey[(lParam >> 16) & 0x1FF] = 1;
				return 0;
			case WM_KEYUP:
			case WM_SYSKEYUP:
				Activity.m_sbaKey[(lParam >> 16) & 0x1FF] = 0;
				return 0;
			case WM_LBUTTONDOWN:
				// The press point and the view centre then, for clicks and dragging.
				MainCanvas.s_o.m_iMouseLY = y;
				MainCanvas.s_o.m_iMouseLX = x;
				MainCanvas.s_o.m_iMouseLRCY = MainCanvas.s_o.m_sdwa[15];
				MainCanvas.s_o.m_iMouseLRCX = MainCanvas.s_o.m_sdwa[16];
				MainCanvas.s_o.m_bMouseClick = 0;
				taldelia.s_o.wm_LButtonDown();
				return 0;
			case WM_LBUTTONUP:
				TUBase.m_iMouseL = -1;
				return 0;
			case WM_RBUTTONDOWN:
				taldelia.s_o.wm_RButtonDown();
				return 0;
			case WM_RBUTTONUP:
				TUBase.m_iMouseR = -1;
				return 0;
			case WM_MBUTTONDOWN:
				taldelia.s_o.wm_MButtonDown();
				MainCanvas.s_o.m_iMouseM = TUBase.m_iMouseM;
				return 0;
			case WM_MOUSEMOVE:
				taldelia.s_o.wm_MouseMove();
				return 0;
			case WM_MOUSEWHEEL:
				// One call per notch of 120, up for a positive delta.
				if (TUScreen.s_vCurrent != null)
				{
					for (int d = (short)(wParam >> 16); d >= 120; d -= 120) TUScreen.s_vCurrent.wm_MouseWheelUp();
					for (int d = (short)(wParam >> 16); d <= -120; d += 120) TUScreen.s_vCurrent.wm_MouseWheelDown();
				}
				return 0;
			case WM_DESTROY:
				PostQuitMessage(0);
				return 0;
		}
		return DefWindowProcA(hWnd, uMsg, wParam, lParam);
	}
}
