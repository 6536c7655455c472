// Stand-in for Windows user32 (window class, window, message queue and loop, painting, keys, the
// IME text input and the open-file dialog) over one WinForms Form. The form's events become Win32
// messages with Win32 packing in a queue; GetMessageA/DispatchMessageA hand them to the program's
// own window procedure, SendMessage calls it directly.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;

public unsafe delegate int WNDPROC(HWND__* hWnd, uint uMsg, uint wParam, int lParam);
public unsafe delegate void IMECALLBACK(sbyte* s);

public unsafe struct WNDCLASSA
{
	public uint style;
	public WNDPROC lpfnWndProc;
	public HINSTANCE__* hInstance;
	public sbyte* lpszClassName;
}

public unsafe struct tagMSG
{
	public HWND__* hwnd;
	public uint message;
	public uint wParam;
	public int lParam;
	public uint time;
}

public unsafe struct tagPAINTSTRUCT
{
	public HDC__* hdc;
	public int fErase;
	public tagRECT rcPaint;
}

public unsafe struct tagOFNA
{
	public uint lStructSize;
	public HWND__* hwndOwner;
	public sbyte* lpstrFilter;     // pairs "description\0pattern\0", ending "\0\0"
	public uint nFilterIndex;
	public sbyte* lpstrFile;       // in: initial name; out: the chosen path
	public uint nMaxFile;
	public sbyte* lpstrTitle;
	public uint Flags;
}

// The one window: its client area is a backing bitmap that window DCs draw on.
internal unsafe class StandInWindow : System.Windows.Forms.Form
{
	public HWND__* m_hWnd;
	public WNDPROC m_proc;
	public Bitmap m_bmpBack;
	public HDC__* m_hDCPaint;
	public bool m_bInvalid = true;
	public bool m_bDestroyed;

	public StandInWindow(int w, int h)
	{
		ClientSize = new Size(w, h);
		m_bmpBack = new Bitmap(w > 0 ? w : 1, h > 0 ? h : 1, PixelFormat.Format32bppRgb);
		SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
		KeyPreview = true;
	}

	// Every key reaches the program, the arrows and Tab included.
	protected override bool IsInputKey(Keys keyData) { return true; }
	protected override bool ProcessDialogKey(Keys keyData) { return false; }

	public void present()
	{
		if (IsDisposed) return;
		using (System.Drawing.Graphics g = CreateGraphics())
		{
			g.DrawImageUnscaled(m_bmpBack, 0, 0);
		}
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		e.Graphics.DrawImageUnscaled(m_bmpBack, 0, 0);
		m_bInvalid = true;
	}

	protected override void OnClientSizeChanged(System.EventArgs e)
	{
		base.OnClientSizeChanged(e);
		Size s = ClientSize;
		if (m_bmpBack == null || s.Width <= 0 || s.Height <= 0 || (s.Width == m_bmpBack.Width && s.Height == m_bmpBack.Height)) return;
		Bitmap b = new Bitmap(s.Width, s.Height, PixelFormat.Format32bppRgb);
		using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b))
		{
			g.DrawImageUnscaled(m_bmpBack, 0, 0);
		}
		m_bmpBack.Dispose();
		m_bmpBack = b;
		Module1.postMessage(m_hWnd, Module1.WM_SIZE, 0, (s.Height << 16) | s.Width);
	}

	// Mono's X11 driver gives the X key code of a key message in lParam bits 16-23.
	int m_iKeycode;

	protected override void WndProc(ref Message m)
	{
		if (m.Msg >= 0x100 && m.Msg <= 0x105) m_iKeycode = (int)((long)m.LParam >> 16) & 0xff;
		base.WndProc(ref m);
	}

	// The scan code of each virtual key's last press, for the key-ups of keyboardBack.
	readonly int[] m_iaScan = new int[256];

	void key(int vk, int sc, bool alt, bool down)
	{
		Module1.s_baKeyDown[vk] = down;
		m_iaScan[vk] = sc;
		bool sys = alt || vk == 0x79;  // Alt combinations and F10 are system keys
		uint msg = (uint)(sys ? (down ? 0x104 : 0x105) : (down ? 0x100 : 0x101));
		int lParam = 1 | ((sc & 0xff) << 16) | ((sc >> 8) << 24) | (alt ? 1 << 29 : 0) | (down ? 0 : (3 << 30));
		Module1.postMessage(m_hWnd, msg, (uint)vk, lParam);
	}

	void key(KeyEventArgs e, bool down)
	{
		key((int)e.KeyCode & 0xff, Module1.scanCode(m_iKeycode), e.Alt, down);
		e.Handled = true;
	}

	protected override void OnKeyDown(KeyEventArgs e) { key(e, true); }
	protected override void OnKeyUp(KeyEventArgs e) { key(e, false); }

	// A dialog that had the keyboard (IME, open-file) has closed: the keyboard comes back here, and
	// each key still held is released, as its key-up went to the dialog.
	public void keyboardBack()
	{
		if (IsDisposed) return;
		Activate();
		Focus();
		for (int vk = 0; vk < 256; vk++)
		{
			if (Module1.s_baKeyDown[vk]) key(vk, m_iaScan[vk], false, false);
		}
	}

	static int xy(MouseEventArgs e) { return (e.Y << 16) | (e.X & 0xffff); }

	static uint buttonMessage(MouseButtons b, bool down)
	{
		uint m = b == MouseButtons.Left ? 0x201u : b == MouseButtons.Right ? 0x204u : b == MouseButtons.Middle ? 0x207u : 0u;
		return m != 0 && !down ? m + 1 : m;
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		uint m = buttonMessage(e.Button, true);
		if (m != 0) Module1.postMessage(m_hWnd, m, 0, xy(e));
	}

	protected override void OnMouseUp(MouseEventArgs e)
	{
		uint m = buttonMessage(e.Button, false);
		if (m != 0) Module1.postMessage(m_hWnd, m, 0, xy(e));
	}

	protected override void OnMouseMove(MouseEventArgs e) { Module1.postMessage(m_hWnd, 0x200, 0, xy(e)); }

	protected override void OnMouseWheel(MouseEventArgs e)
	{
		Point p = PointToScreen(e.Location);
		Module1.postMessage(m_hWnd, 0x20A, (uint)(e.Delta << 16), (p.Y << 16) | (p.X & 0xffff));
	}

	// The close box asks the program (WM_CLOSE); DefWindowProcA then destroys the window.
	protected override void OnFormClosing(FormClosingEventArgs e)
	{
		if (!m_bDestroyed)
		{
			e.Cancel = true;
			Module1.postMessage(m_hWnd, 0x10, 0, 0);
		}
	}
}

internal static unsafe partial class Module1
{
	internal const uint WM_SIZE = 5, WM_PAINT = 15, WM_QUIT = 18;

	static readonly Dictionary<string, WNDPROC> s_classes = new Dictionary<string, WNDPROC>();
	static readonly Queue<tagMSG> s_queue = new Queue<tagMSG>();
	internal static readonly bool[] s_baKeyDown = new bool[256];
	static StandInWindow s_wnd;

	// The PC scan code (set 1, extended keys plus 0x100) of an X key code: under X the evdev code
	// plus 8, and evdev codes 1-88 are the set-1 codes of the main block and keypad.
	internal static int scanCode(int xKeycode)
	{
		int k = xKeycode - 8;
		if (k >= 1 && k <= 88) return k;
		int[] extended = { 96, 0x11C, 97, 0x11D, 98, 0x135, 100, 0x138, 102, 0x147, 103, 0x148, 104, 0x149,
			105, 0x14B, 106, 0x14D, 107, 0x14F, 108, 0x150, 109, 0x151, 110, 0x152, 111, 0x153 };
		for (int i = 0; i < extended.Length; i += 2)
		{
			if (extended[i] == k) return extended[i + 1];
		}
		return 0;
	}

	internal static void postMessage(HWND__* hWnd, uint msg, uint wParam, int lParam)
	{
		s_queue.Enqueue(new tagMSG { hwnd = hWnd, message = msg, wParam = wParam, lParam = lParam, time = timeGetTime() });
	}

	static StandInWindow window(HWND__* hWnd)
	{
		return handleObject<StandInWindow>(hWnd);
	}

	static HINSTANCE__* s_hModule;

	// The program's own module (lpModuleName NULL): its assembly, in the handle table.
	public static HINSTANCE__* GetModuleHandleA(sbyte* lpModuleName)
	{
		if (s_hModule == null) s_hModule = (HINSTANCE__*)newHandle(System.Reflection.Assembly.GetEntryAssembly());
		return s_hModule;
	}

	public static ushort RegisterClassA(ref WNDCLASSA wc)
	{
		s_classes[new string(wc.lpszClassName)] = wc.lpfnWndProc;
		return (ushort)s_classes.Count;
	}

	// The size given is the client area's.
	public static HWND__* CreateWindowExA(uint dwExStyle, sbyte* lpClassName, sbyte* lpWindowName, uint dwStyle,
		int x, int y, int nWidth, int nHeight, HWND__* hWndParent, void* hMenu, HINSTANCE__* hInstance, void* lpParam)
	{
		WNDPROC proc;
		if (!s_classes.TryGetValue(new string(lpClassName), out proc)) return null;
		StandInWindow w = new StandInWindow(nWidth, nHeight);
		if (lpWindowName != null) w.Text = ansi(lpWindowName, -1);
		w.m_proc = proc;
		w.m_hWnd = (HWND__*)newHandle(w);
		w.m_hDCPaint = newDC(w);
		s_wnd = w;
		return w.m_hWnd;
	}

	public static int ShowWindow(HWND__* hWnd, int nCmdShow)
	{
		StandInWindow w = window(hWnd);
		int wasVisible = w.Visible ? 1 : 0;
		w.Show();
		postMessage(hWnd, WM_SIZE, 0, (w.ClientSize.Height << 16) | w.ClientSize.Width);
		return wasVisible;
	}

	public static int DestroyWindow(HWND__* hWnd)
	{
		StandInWindow w = window(hWnd);
		if (w == null || w.m_bDestroyed) return 0;
		w.m_proc(hWnd, 2, 0, 0);  // WM_DESTROY
		w.m_bDestroyed = true;
		w.Close();
		return 1;
	}

	public static int DefWindowProcA(HWND__* hWnd, uint uMsg, uint wParam, int lParam)
	{
		if (uMsg == 0x10) DestroyWindow(hWnd);
		if (uMsg == WM_PAINT)
		{
			tagPAINTSTRUCT ps;
			BeginPaint(hWnd, &ps);
			EndPaint(hWnd, &ps);
		}
		return 0;
	}

	public static void PostQuitMessage(int nExitCode)
	{
		postMessage(null, WM_QUIT, (uint)nExitCode, 0);
	}

	// Waits for the next message: runs the due timers (winmm.cs) and the form's events, and gives
	// WM_PAINT when nothing else is queued and the window is invalid. 0 on WM_QUIT.
	public static int GetMessageA(tagMSG* lpMsg, HWND__* hWnd, uint wMsgFilterMin, uint wMsgFilterMax)
	{
		for (;;)
		{
			if (s_queue.Count == 0)
			{
				runTimers();
				Application.DoEvents();
			}
			if (s_queue.Count > 0)
			{
				*lpMsg = s_queue.Dequeue();
				return lpMsg->message == WM_QUIT ? 0 : 1;
			}
			if (s_wnd != null && s_wnd.m_bInvalid && !s_wnd.m_bDestroyed)
			{
				*lpMsg = new tagMSG { hwnd = s_wnd.m_hWnd, message = WM_PAINT, time = timeGetTime() };
				return 1;
			}
			System.Threading.Thread.Sleep((int)s_uiPeriod);
		}
	}

	public static int DispatchMessageA(tagMSG* lpMsg)
	{
		StandInWindow w = window(lpMsg->hwnd);
		if (w == null) return 0;
		return w.m_proc(lpMsg->hwnd, lpMsg->message, lpMsg->wParam, lpMsg->lParam);
	}

	public static int SendMessage(HWND__* hWnd, uint Msg, uint wParam, void* lParam)
	{
		return SendMessage(hWnd, Msg, wParam, (int)(long)lParam);
	}

	public static int SendMessage(HWND__* hWnd, uint Msg, uint wParam, int lParam)
	{
		StandInWindow w = window(hWnd);
		if (w == null) return 0;
		return w.m_proc(hWnd, Msg, wParam, lParam);
	}

	public static int InvalidateRect(HWND__* hWnd, tagRECT* lpRect, int bErase)
	{
		StandInWindow w = window(hWnd);
		if (w == null) return 0;
		w.m_bInvalid = true;
		return 1;
	}

	public static HDC__* BeginPaint(HWND__* hWnd, tagPAINTSTRUCT* lpPaint)
	{
		StandInWindow w = window(hWnd);
		w.m_bInvalid = false;
		lpPaint->hdc = w.m_hDCPaint;
		lpPaint->fErase = 0;
		lpPaint->rcPaint = new tagRECT { right = w.m_bmpBack.Width, bottom = w.m_bmpBack.Height };
		return w.m_hDCPaint;
	}

	// What was painted goes on the screen.
	public static int EndPaint(HWND__* hWnd, tagPAINTSTRUCT* lpPaint)
	{
		window(hWnd).present();
		return 1;
	}

	public static HDC__* GetDC(HWND__* hWnd)
	{
		return newDC(window(hWnd));
	}

	public static int ReleaseDC(HWND__* hWnd, HDC__* hDC)
	{
		return DeleteDC(hDC);
	}

	// Negative while the key (virtual key code) is held.
	public static short GetKeyState(int nVirtKey)
	{
		return (short)(s_baKeyDown[nVirtKey & 0xff] ? -128 : 0);
	}

	static void keyboardBack()
	{
		if (s_wnd != null) s_wnd.keyboardBack();
	}

	// The IME: a small text dialog over the window; OK gives the text (Shift-JIS, zero-ended) to
	// proc, Cancel the text it opened with.
	public static HWND__* DialogBoxIME(HWND__* hWndParent, sbyte* text, HFONT__* hf, IMECALLBACK proc)
	{
		System.Windows.Forms.Form f = new System.Windows.Forms.Form { FormBorderStyle = FormBorderStyle.FixedDialog, Text = "IME", ClientSize = new Size(320, 64), MinimizeBox = false, MaximizeBox = false };
		Encoding sjis = Encoding.GetEncoding(932);
		TextBox tb = new TextBox { Left = 8, Top = 8, Width = 304, Text = text != null ? sjis.GetString((byte*)text, lstrlenA(text)) : "" };
		string start = tb.Text;
		Font font = handleObject<Font>(hf);
		if (font != null) tb.Font = new Font(font.FontFamily, 12);
		Button ok = new Button { Text = "OK", Left = 152, Top = 36, Width = 76, DialogResult = DialogResult.OK };
		Button cancel = new Button { Text = "Cancel", Left = 236, Top = 36, Width = 76, DialogResult = DialogResult.Cancel };
		f.Controls.AddRange(new Control[] { tb, ok, cancel });
		f.AcceptButton = ok;
		f.CancelButton = cancel;
		ok.Click += (s, e) => f.Close();
		cancel.Click += (s, e) => f.Close();
		// The loop pumps with DoEvents, which gives no dialog keys: Enter and Esc are taken here.
		tb.KeyDown += (s, e) =>
		{
			if (e.KeyCode == Keys.Enter) ok.PerformClick();
			if (e.KeyCode == Keys.Escape) cancel.PerformClick();
		};
		f.FormClosed += (s, e) =>
		{
			keyboardBack();
			byte[] b = sjis.GetBytes(f.DialogResult == DialogResult.OK ? tb.Text : start);
			fixed (byte* p = new byte[b.Length + 1])
			{
				System.Runtime.InteropServices.Marshal.Copy(b, 0, (System.IntPtr)p, b.Length);
				proc((sbyte*)p);
			}
		};
		f.Show(window(hWndParent));
		return (HWND__*)newHandle(f);
	}

	// The open-file dialog: filter pairs "description\0pattern\0...\0"; the chosen path goes to
	// lpstrFile in Shift-JIS. 0 when cancelled.
	public static int GetOpenFileNameA(tagOFNA* ofn)
	{
		Encoding sjis = Encoding.GetEncoding(932);
		StringBuilder filter = new StringBuilder();
		for (sbyte* p = ofn->lpstrFilter; p != null && *p != 0; p += lstrlenA(p) + 1)
		{
			if (filter.Length > 0) filter.Append('|');
			filter.Append(sjis.GetString((byte*)p, lstrlenA(p)));
		}
		using (OpenFileDialog d = new OpenFileDialog())
		{
			d.Filter = filter.ToString();
			d.FilterIndex = (int)(ofn->nFilterIndex > 0 ? ofn->nFilterIndex : 1);
			if (ofn->lpstrTitle != null) d.Title = sjis.GetString((byte*)ofn->lpstrTitle, lstrlenA(ofn->lpstrTitle));
			DialogResult r = d.ShowDialog(s_wnd);
			keyboardBack();
			if (r != DialogResult.OK) return 0;
			byte[] b = sjis.GetBytes(d.FileName);
			if (b.Length + 1 > ofn->nMaxFile) return 0;
			for (int i = 0; i < b.Length; i++) ofn->lpstrFile[i] = (sbyte)b[i];
			ofn->lpstrFile[b.Length] = 0;
			ofn->nFilterIndex = (uint)d.FilterIndex;
			return 1;
		}
	}
}
