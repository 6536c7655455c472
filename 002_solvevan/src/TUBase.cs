/*
 * Keeps the window's instance, window and device-context handles, its client size and the last
 * mouse position in static fields that every method reads. start, setHWND and _wm_size have to run
 * before the size, DC and dialog helpers give meaningful results. A size update also resets the GL
 * viewport. The file dialog, the text input and the browser launch all use the stored window as
 * their owner.
 */
namespace solvevan
{
	public unsafe partial class TUBase {
		public static int s_iHeight;
		public static int s_iWidth;
		public static float s_fMouseX;
		public static float s_fMouseY;
		public static byte s_bMouseReverse;
		public static int m_iMouseL;
		public static int m_iMouseM;
		public static int m_iMouseR;
		public static HINSTANCE__* s_hInstance;
		public static HWND__* s_hWnd;
		public static HDC__* s_hDC;
		public static float getMouseY() {
			float y;
			// With the flag set, y is measured from the bottom: height 480 and mouse y 100 give
			// 380.
			if (s_bMouseReverse != 0) {
				y = s_iHeight - s_fMouseY;
			} else {
				y = s_fMouseY;
			}
			return y;
		}
		public static int s_getHeight() {
			return s_iHeight;
		}
		public static int s_getWidth() {
			return s_iWidth;
		}
		public static int s_getWidthHeightMin() {
			int r;
			// On a tie the height is returned; 640 by 480 gives 480.
			if (s_getWidth() < s_getHeight()) {
				r = s_getWidth();
			} else {
				r = s_getHeight();
			}
			return r;
		}
		public static void s_repaint(int bErase) {
			Module1.InvalidateRect(s_hWnd, null, bErase);
		}
		public static void setMouseXY(float x, float y) {
			s_fMouseX = x;
			s_fMouseY = y;
		}
		/// <summary>
		/// Height comes first here, while glViewport takes width before height.
		/// </summary>
		public static void _wm_size(int height, int width) {
			s_iHeight = height;
			s_iWidth = width;
			Module1.glViewport(0, 0, width, height);
		}
		public static int openFile(sbyte* fn, sbyte* filter) {
			// Defaults are a buffer of 260 bytes, no flags and filter index 0.
			return openFile(fn, filter, 260, 0, 0);
		}
		/// <summary>
		/// The open-file dialog: filter is "description\0pattern\0...\0", the chosen path goes to
		/// fn (nMaxFile bytes). Returns 0 when cancelled.
		/// </summary>
		public static int openFile(sbyte* fn, sbyte* filter, uint nMaxFile, uint flags, int filterIndex) {
			tagOFNA ofn = new tagOFNA();
			ofn.lStructSize = (uint)sizeof(tagOFNA);
			ofn.hwndOwner = s_hWnd;
			ofn.lpstrFilter = filter;
			ofn.nFilterIndex = (uint)filterIndex;
			ofn.lpstrFile = fn;
			ofn.nMaxFile = nMaxFile;
			ofn.Flags = flags;
			return Module1.GetOpenFileNameA(&ofn);
		}
		/// <summary>
		/// Opens the text input over the window with text and font hf; proc gets the text typed.
		/// Returns the input window.
		/// </summary>
		public static void* imeOn(sbyte* text, HFONT__* hf, IMECALLBACK proc) {
			return Module1.DialogBoxIME(s_hWnd, text, hf, proc);
		}
		/// <summary>
		/// Hands url to the browser.
		/// </summary>
		public static void launch(string url) {
			sbyte* u = TULib.toPointerChar(url);
			Module1.ShellExecuteA(s_hWnd, null, u, null, null, 1/* SW_SHOWNORMAL */);
			// The buffer from toPointerChar is freed only after ShellExecuteA has returned.
			System.Runtime.InteropServices.Marshal.FreeHGlobal((System.IntPtr)u);
		}
		public static void* createCompatibleDC() {
			return (void*)Module1.CreateCompatibleDC(s_hDC);
		}
		public static void* getHDC() {
			void* dc;
			// Without a stored DC, a fresh one is fetched from the window on each call and not
			// kept.
			if (s_hDC == null) {
				dc = sGetDC();
			} else {
				dc = s_hDC;
			}
			return dc;
		}
		public static void* getHInstance() {
			return s_hInstance;
		}
		public static void* getHWND() {
			return s_hWnd;
		}
		public static void* sGetDC() {
			return (void*)Module1.GetDC(s_hWnd);
		}
		public static void start(void* hi, int height, int width) {
			s_hInstance = (HINSTANCE__*)hi;
			s_iHeight = height;
			s_iWidth = width;
		}
		public static void setHDC(void* hDC) {
			s_hDC = (HDC__*)hDC;
		}
		public static void setHWND(void* hWnd) {
			s_hWnd = (HWND__*)hWnd;
			// Clearing the DC makes getHDC fetch one from the new window rather than reuse the old
			// window's.
			s_hDC = null;
		}
	}
}
