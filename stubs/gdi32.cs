// Stand-in for Windows gdi32 (device contexts, bitmaps, pens, fonts, text, blits) over
// System.Drawing (libgdiplus). A DC draws on a Bitmap: a memory DC on the bitmap selected into it,
// a window DC on the window's backing bitmap (see user32.cs). Text is Shift-JIS (CP932) drawn
// with a Japanese font.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text;

internal unsafe class GdiDC
{
	public StandInWindow m_wnd;        // window DC: draws on the window's backing bitmap
	public void* m_hBitmap;            // memory DC: the selected bitmap
	public void* m_hPen;
	public void* m_hFont;
	public void* m_hBrush;
	public uint m_crText;
	public uint m_crBk = 0xFFFFFF;
	public int m_iBkMode = 2;          // OPAQUE
	public int m_x, m_y;               // current position (MoveToEx/LineTo)
	Bitmap m_bmpG;
	System.Drawing.Graphics m_g;

	public unsafe Bitmap bitmap()
	{
		return m_wnd != null ? m_wnd.m_bmpBack : Module1.handleObject<Bitmap>(m_hBitmap);
	}

	public System.Drawing.Graphics graphics()
	{
		Bitmap b = bitmap();
		if (b != m_bmpG)
		{
			release();
			m_bmpG = b;
			m_g = System.Drawing.Graphics.FromImage(b);
			m_g.SmoothingMode = SmoothingMode.None;
			m_g.PixelOffsetMode = PixelOffsetMode.Half;
			m_g.InterpolationMode = InterpolationMode.NearestNeighbor;
			m_g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
		}
		return m_g;
	}

	public void release()
	{
		if (m_g != null) { m_g.Dispose(); m_g = null; m_bmpG = null; }
	}
}

internal class GdiBrush { public Color m_c; }

internal static unsafe partial class Module1
{
	static void* s_hStockPen, s_hStockFont, s_hStockBitmap;

	internal static Color colorOf(uint cr)
	{
		return Color.FromArgb(255, (int)(cr & 0xff), (int)((cr >> 8) & 0xff), (int)((cr >> 16) & 0xff));
	}

	internal static GdiDC dc(HDC__* hdc)
	{
		return handleObject<GdiDC>(hdc);
	}

	internal static HDC__* newDC(StandInWindow wnd)
	{
		if (s_hStockPen == null)
		{
			s_hStockPen = newHandle(new Pen(Color.Black, 1));
			s_hStockFont = CreateFontA(16, 0, 0, 0, 400, 0, 0, 0, 128, 0, 0, 0, 1, null);
			s_hStockBitmap = newHandle(new Bitmap(1, 1, PixelFormat.Format32bppRgb));
		}
		GdiDC d = new GdiDC { m_wnd = wnd, m_hBitmap = s_hStockBitmap, m_hPen = s_hStockPen, m_hFont = s_hStockFont };
		return (HDC__*)newHandle(d);
	}

	public static HDC__* CreateCompatibleDC(HDC__* hdc)
	{
		// hdc is ignored. The new DC starts on a 1x1 32-bit bitmap, whereas gdi32 starts a memory
		// DC on a 1x1 monochrome bitmap.
		return newDC(null);
	}

	public static int DeleteDC(HDC__* hdc)
	{
		GdiDC d = freeHandle(hdc) as GdiDC;
		if (d == null) return 0;
		d.release();
		return 1;
	}

	public static HBITMAP__* CreateCompatibleBitmap(HDC__* hdc, int cx, int cy)
	{
		return (HBITMAP__*)newHandle(new Bitmap(cx > 0 ? cx : 1, cy > 0 ? cy : 1, PixelFormat.Format32bppRgb));
	}

	public static HPEN__* CreatePen(int iStyle, int cWidth, uint color)
	{
		// iStyle is ignored, so every pen draws solid lines. In gdi32 the style selects dashed,
		// dotted or null pens.
		return (HPEN__*)newHandle(new Pen(colorOf(color), cWidth > 0 ? cWidth : 1));
	}

	public static void* CreateSolidBrush(uint color)
	{
		return newHandle(new GdiBrush { m_c = colorOf(color) });
	}

	// Height above 0 is the cell height, below 0 the character height; weight 700 is bold. The
	// face defaults to a Japanese Gothic so that Shift-JIS text is legible.
	public static HFONT__* CreateFontA(int cHeight, int cWidth, int cEscapement, int cOrientation, int cWeight,
		uint bItalic, uint bUnderline, uint bStrikeOut, uint iCharSet, uint iOutPrecision, uint iClipPrecision,
		uint iQuality, uint iPitchAndFamily, sbyte* pszFaceName)
	{
		string face = pszFaceName != null ? new string(pszFaceName) : "IPAGothic";
		// Positive and negative heights give the same pixel size here, unlike gdi32, where a
		// positive height includes internal leading. Width, escapement, underline, strike-out and
		// charset are also ignored.
		int h = cHeight < 0 ? -cHeight : cHeight;
		FontStyle st = (cWeight >= 600 ? FontStyle.Bold : FontStyle.Regular) | (bItalic != 0 ? FontStyle.Italic : FontStyle.Regular);
		return (HFONT__*)newHandle(new Font(face, h > 0 ? h : 16, st, GraphicsUnit.Pixel));
	}

	public static void* SelectObject(HDC__* hdc, void* h)
	{
		GdiDC d = dc(hdc);
		object o = handleObject<object>(h);
		void* old = null;
		if (d == null || o == null) return null;
		if (o is Bitmap) { old = d.m_hBitmap; d.m_hBitmap = h; }
		else if (o is Pen) { old = d.m_hPen; d.m_hPen = h; }
		else if (o is Font) { old = d.m_hFont; d.m_hFont = h; }
		else if (o is GdiBrush) { old = d.m_hBrush; d.m_hBrush = h; }
		return old;
	}

	public static int DeleteObject(void* h)
	{
		if (h == s_hStockPen || h == s_hStockFont || h == s_hStockBitmap) return 1;
		System.IDisposable o = freeHandle(h) as System.IDisposable;
		if (o != null) o.Dispose();
		return 1;
	}

	public static uint SetTextColor(HDC__* hdc, uint color)
	{
		GdiDC d = dc(hdc);
		uint old = d.m_crText;
		d.m_crText = color;
		return old;
	}

	public static int SetBkMode(HDC__* hdc, int mode)
	{
		GdiDC d = dc(hdc);
		int old = d.m_iBkMode;
		d.m_iBkMode = mode;
		return old;
	}

	public static int MoveToEx(HDC__* hdc, int x, int y, tagPOINT* lppt)
	{
		GdiDC d = dc(hdc);
		if (lppt != null) { lppt->x = d.m_x; lppt->y = d.m_y; }
		d.m_x = x;
		d.m_y = y;
		return 1;
	}

	public static int LineTo(HDC__* hdc, int x, int y)
	{
		GdiDC d = dc(hdc);
		d.graphics().DrawLine(handleObject<Pen>(d.m_hPen), d.m_x, d.m_y, x, y);
		d.m_x = x;
		d.m_y = y;
		return 1;
	}

	public static uint SetPixel(HDC__* hdc, int x, int y, uint color)
	{
		using (SolidBrush b = new SolidBrush(colorOf(color)))
		{
			dc(hdc).graphics().FillRectangle(b, x, y, 1, 1);
		}
		return color;
	}

	public static int FillRect(HDC__* hdc, tagRECT* lprc, void* hbr)
	{
		using (SolidBrush b = new SolidBrush(handleObject<GdiBrush>(hbr).m_c))
		{
			dc(hdc).graphics().FillRectangle(b, lprc->left, lprc->top, lprc->right - lprc->left, lprc->bottom - lprc->top);
		}
		return 1;
	}

	// The text is Shift-JIS (code page 932), as the fonts are created with SHIFTJIS_CHARSET.
	public static int TextOutA(HDC__* hdc, int x, int y, sbyte* lpString, int c)
	{
		GdiDC d = dc(hdc);
		string s = ansi(lpString, c);
		Font f = handleObject<Font>(d.m_hFont);
		System.Drawing.Graphics g = d.graphics();
		StringFormat sf = StringFormat.GenericTypographic;
		if (d.m_iBkMode == 2)
		{
			SizeF sz = g.MeasureString(s, f, new PointF(x, y), sf);
			using (SolidBrush bk = new SolidBrush(colorOf(d.m_crBk)))
			{
				g.FillRectangle(bk, x, y, sz.Width, f.GetHeight(g));
			}
		}
		using (SolidBrush b = new SolidBrush(colorOf(d.m_crText)))
		{
			g.DrawString(s, f, b, x, y, sf);
		}
		return 1;
	}

	public static int BitBlt(HDC__* hdc, int x, int y, int cx, int cy, HDC__* hdcSrc, int x1, int y1, uint rop)
	{
		return StretchBlt(hdc, x, y, cx, cy, hdcSrc, x1, y1, cx, cy, rop);
	}

	// Only SRCCOPY is used by the program: the source rectangle replaces the destination.
	public static int StretchBlt(HDC__* hdcDest, int xDest, int yDest, int wDest, int hDest, HDC__* hdcSrc,
		int xSrc, int ySrc, int wSrc, int hSrc, uint rop)
	{
		// rop is ignored, so every blit is a plain copy, unlike gdi32, which applies the given
		// raster operation.
		GdiDC d = dc(hdcDest);
		Bitmap src = dc(hdcSrc).bitmap();
		System.Drawing.Graphics g = d.graphics();
		if (src == d.bitmap()) src = src.Clone(new Rectangle(0, 0, src.Width, src.Height), src.PixelFormat);
		CompositingMode cm = g.CompositingMode;
		g.CompositingMode = CompositingMode.SourceCopy;
		g.DrawImage(src, new Rectangle(xDest, yDest, wDest, hDest), xSrc, ySrc, wSrc, hSrc, GraphicsUnit.Pixel);
		g.CompositingMode = cm;
		if (src != dc(hdcSrc).bitmap()) src.Dispose();
		return 1;
	}

	// Loads a bitmap file (LR_LOADFROMFILE); a missing or unreadable file gives NULL.
	public static void* LoadImageA(HINSTANCE__* hInst, sbyte* name, uint type, int cx, int cy, uint fuLoad)
	{
		// type, cx, cy and fuLoad are ignored, so name is always read as a file path. Windows
		// loads a resource instead when LR_LOADFROMFILE is not set.
		string fn = ansi(name, -1).Replace('\\', '/');
		if (!System.IO.File.Exists(fn)) return null;
		try
		{
			using (Image img = Image.FromFile(fn))
			{
				Bitmap b = new Bitmap(img.Width, img.Height, PixelFormat.Format32bppRgb);
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b))
				{
					g.DrawImage(img, 0, 0, img.Width, img.Height);
				}
				return newHandle(b);
			}
		}
		catch (System.Exception)
		{
			return null;
		}
	}
}
