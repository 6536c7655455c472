// Stand-in for Windows: the few gdi32 and shell32 calls that only the platform library
// (001/002/004) makes - GetPixel, GetTextExtentPoint32A, GetObjectA, ShellExecuteA - over System.Drawing
// and the desktop's URL opener, on the handle table of this folder.
using System.Drawing;
using System.Text;

public struct tagSIZE { public int cx; public int cy; }
public unsafe struct tagBITMAP
{
	public int bmType, bmWidth, bmHeight, bmWidthBytes;
	public ushort bmPlanes, bmBitsPixel;
	public void* bmBits;
}

internal static unsafe partial class Module1
{
	// COLORREF of the pixel (red in the low byte); CLR_INVALID outside the bitmap.
	public static uint GetPixel(HDC__* hdc, int x, int y)
	{
		Bitmap b = dc(hdc).bitmap();
		if (x < 0 || y < 0 || x >= b.Width || y >= b.Height) return 0xFFFFFFFF;
		Color c = b.GetPixel(x, y);
		return (uint)(c.R | c.G << 8 | c.B << 16);
	}

	// Width and height of c Shift-JIS bytes in the DC's font.
	public static int GetTextExtentPoint32A(HDC__* hdc, sbyte* lpString, int c, tagSIZE* lpSize)
	{
		GdiDC d = dc(hdc);
		string s = ansi(lpString, c);
		Font f = handleObject<Font>(d.m_hFont);
		System.Drawing.Graphics g = d.graphics();
		SizeF sz = g.MeasureString(s, f, PointF.Empty, StringFormat.GenericTypographic);
		lpSize->cx = (int)System.Math.Ceiling(sz.Width);
		lpSize->cy = (int)System.Math.Ceiling(f.GetHeight(g));
		return 1;
	}

	// The size and depth of a bitmap (a tagBITMAP); 0, writing nothing, for another handle.
	public static int GetObjectA(void* h, int c, void* pv)
	{
		Bitmap b = handleObject<Bitmap>(h);
		if (b == null || c < sizeof(tagBITMAP)) return 0;
		int bits = Image.GetPixelFormatSize(b.PixelFormat);
		*(tagBITMAP*)pv = new tagBITMAP { bmWidth = b.Width, bmHeight = b.Height, bmWidthBytes = (b.Width * bits + 15) / 16 * 2, bmPlanes = 1, bmBitsPixel = (ushort)bits };
		return sizeof(tagBITMAP);
	}

	// Opens lpFile (a URL) with the desktop's opener; above 32 on success, as in Windows.
	public static void* ShellExecuteA(HWND__* hwnd, sbyte* lpOperation, sbyte* lpFile, sbyte* lpParameters, sbyte* lpDirectory, int nShowCmd)
	{
		string url = ansi(lpFile, -1);
		try
		{
			System.Diagnostics.Process.Start("xdg-open", url);
			return (void*)42;
		}
		catch (System.Exception)
		{
			return (void*)2;
		}
	}
}
