/*
 * Draws text, lines and filled rectangles through GDI on a device context. Each drawing method has
 * an overload that uses the DC stored by setHDC, which it reads at each call. Pens and brushes are
 * created per call and deleted afterwards, and the objects that were selected before are put back.
 */
namespace solvevan
{
	public unsafe partial class libGDI
	{
		public static HDC__* s_hDC;
		public static void drawString(void* hDC, sbyte* str, int x, int y, uint crColor, void* hf) {
			HDC__* hdc_ = (HDC__*)hDC;
			Module1.SetTextColor(hdc_, crColor);
			// The old font is selected back at the end, but the text color and background mode
			// stay set on the DC.
			HFONT__* hfo_old = (HFONT__*)Module1.SelectObject(hdc_, hf);
			Module1.SetBkMode(hdc_, 1);
			Module1.TextOutA(hdc_, x, y, str, Module1.lstrlenA(str));
			Module1.SelectObject(hdc_, (void*)hfo_old);
		}
		public static void drawString(sbyte* str, int x, int y, uint crColor, void* hf) {
			drawString((void*)s_hDC, str, x, y, crColor, hf);
		}
		public static void drawLine(void* hDC, int x1, int y1, int x2, int y2, int d, uint crColor) {
			HDC__* hdc_ = (HDC__*)hDC;
			const int PS_SOLID = 0;
			HPEN__* hpen = Module1.CreatePen(PS_SOLID, d, crColor);
			void* hp = Module1.SelectObject(hdc_, (void*)hpen);
			int r;
			r = Module1.MoveToEx(hdc_, x1, y1, null);
			r = Module1.LineTo(hdc_, x2, y2);
			// The stroke goes to x2, y2 and back again, which leaves the current position at x1,
			// y1.
			r = Module1.LineTo(hdc_, x1, y1);
			Module1.SelectObject(hdc_, hp);
			Module1.DeleteObject((void*)hpen);
		}
		public static void drawLine(int x1, int y1, int x2, int y2, int d, uint crColor) {
			drawLine((void*)s_hDC, x1, y1, x2, y2, d, crColor);
		}
		public static void fillRect(void* hDC, int x, int y, int width, int height, uint crColor) {
			tagRECT rc;
			rc.left = x;
			rc.top = y;
			// right and bottom are x + width and y + height, so x 10 with width 5 gives right 15.
			rc.right = x + width;
			rc.bottom = y + height;
			void* hbr = Module1.CreateSolidBrush(crColor);
			Module1.FillRect((HDC__*)hDC, &rc, hbr);
			Module1.DeleteObject(hbr);
		}
		/// <summary>
		/// A Shift_JIS font of the given pixel height; weight 0 is the default, 700 bold.
		/// </summary>
		public static void* createHFont(int size, int weight) {
			return Module1.CreateFontA(size, 0, 0, 0, weight, 0, 0, 0, 128/* SHIFTJIS_CHARSET */, 0, 0, 0, 1, null);
		}
		public static void fillRect(int x, int y, int width, int height, uint crColor) {
			fillRect((void*)s_hDC, x, y, width, height, crColor);
		}
		public static void setHDC(void* hDC) {
			s_hDC = (HDC__*)hDC;
		}
	}
}
