/*
 * Wraps a Win32 GDI device context for drawing with a current color and font. Every draw call
 * targets m_hDC. Calling lock points it at an off-screen memory DC (m_hDCC holding m_hBMP) that
 * starts as a copy of the current image. Calling unlock copies the whole buffer back to m_hDCO and
 * points m_hDC at m_hDCO again. Each pen is created per call and deselected and deleted before
 * returning. _wm_size frees the buffer so that the next lock rebuilds it at the new size.
 */
using System;
using System.Runtime.InteropServices;

internal class Graphics
{
	public unsafe HDC__* m_hDC;

	public unsafe HDC__* m_hDCC;

	public unsafe HDC__* m_hDCO;

	public unsafe HBITMAP__* m_hBMP;

	public int m_iColor;

	public DJFont m_font;

	public int m_iSizeY;

	public int m_iSizeX;

	public unsafe Graphics(Graphics obj)
	{
		m_hDC = obj.m_hDC;
		m_hDCC = obj.m_hDCC;
		m_hDCO = obj.m_hDCO;
		m_hBMP = obj.m_hBMP;
		m_iColor = obj.m_iColor;
		m_font = obj.m_font;
		m_iSizeY = obj.m_iSizeY;
		m_iSizeX = obj.m_iSizeX;
	}

	public Graphics()
	{
	}

	public unsafe void op_Assign(Graphics obj)
	{
		m_hDC = obj.m_hDC;
		m_hDCC = obj.m_hDCC;
		m_hDCO = obj.m_hDCO;
		m_hBMP = obj.m_hBMP;
		m_iColor = obj.m_iColor;
		m_font = obj.m_font;
		m_iSizeY = obj.m_iSizeY;
		m_iSizeX = obj.m_iSizeX;
	}

	public virtual unsafe void drawLine(int x1, int y1, int x2, int y2, int d)
	{
		// Style 0 is a solid pen and d is its width. LineTo leaves out its end point, so the
		// stroke back to (x1, y1) makes sure (x2, y2) is painted too.
		HPEN__* ptr = Module1.CreatePen(0, d, (uint)m_iColor);
		void* hgdiobj = Module1.SelectObject(m_hDC, ptr);
		Module1.MoveToEx(m_hDC, x1, y1, null);
		Module1.LineTo(m_hDC, x2, y2);
		Module1.LineTo(m_hDC, x1, y1);
		Module1.SelectObject(m_hDC, hgdiobj);
		Module1.DeleteObject(ptr);
	}

	public virtual void drawLine(int x1, int y1, int x2, int y2)
	{
		drawLine(x1, y1, x2, y2, 1);
	}

	/// <summary>
	/// off and len index into data, and the string constructor throws if they run past its end.
	/// </summary>
	public void drawChars(char[] data, int x, int y, int off, int len)
	{
		drawString(new string(data, off, len), x, y);
	}

	public unsafe void drawString(string str, int x, int y)
	{
		// Converts to Shift-JIS bytes for TextOutA, the ANSI code page the fonts are made for
		// (StringToHGlobalAnsi gives UTF-8 off Windows).
		byte[] b = System.Text.Encoding.GetEncoding(932).GetBytes(str + "\0");
		fixed (byte* p = b)
		{
			drawString((sbyte*)p, x, y);
		}
	}

	public virtual unsafe void drawString(sbyte* str, int x, int y)
	{
		Module1.SetTextColor(m_hDC, (uint)m_iColor);
		HFONT__* ptr = (HFONT__*)Module1.SelectObject(m_hDC, m_font.m_hf);
		// Mode 1 is TRANSPARENT, so the text is drawn without filling its background box.
		Module1.SetBkMode(m_hDC, 1);
		// lstrlenA counts bytes up to the terminator, which the string overload appends before
		// encoding.
		Module1.TextOutA(m_hDC, x, y, str, Module1.lstrlenA(str));
		Module1.SelectObject(m_hDC, ptr);
	}

	public unsafe void drawString(J_String str, int x, int y)
	{
		drawString(str._toString(), x, y);
	}

	/// <summary>
	/// FillRect leaves out the right and bottom edges, so w by h pixels are filled.
	/// </summary>
	public virtual unsafe void fillRect(int x, int y, int w, int h)
	{
		solvevan.libGDI.fillRect(m_hDC, x, y, w, h, (uint)m_iColor);
	}

	/// <summary>
	/// The outline from (x, y) to (x + w, y + h), both corners included.
	/// </summary>
	public virtual void drawRect(int x, int y, int w, int h)
	{
		// The fifth point returns to the start, closing the outline.
		drawPolyline(new int[] { x, x + w, x + w, x, x }, new int[] { y, y, y + h, y + h, y }, 5);
	}

	public virtual unsafe void drawPolyline(int[] xPoints, int[] yPoints, int nPoints)
	{
		HPEN__* ptr = Module1.CreatePen(0, 1, (uint)m_iColor);
		void* hgdiobj = Module1.SelectObject(m_hDC, ptr);
		// An empty array throws here, and with nPoints of 1 the pen only moves and nothing is
		// drawn.
		Module1.MoveToEx(m_hDC, xPoints[0], yPoints[0], null);
		for (int i = 1; i < nPoints; i++)
		{
			Module1.LineTo(m_hDC, xPoints[i], yPoints[i]);
		}
		Module1.SelectObject(m_hDC, hgdiobj);
		Module1.DeleteObject(ptr);
	}

	/// <summary>
	/// Scanline fill, even-odd: on each row the edges are cut at the pixel centre, and the sorted
	/// crossings are joined in pairs.
	/// </summary>
	public virtual unsafe void fillPolygon(int[] xPoints, int[] yPoints, int nPoints)
	{
		int i;
		int j;
		int n;
		// The loops below find the vertical extent, y0 to y1, and only those rows are scanned.
		int y0 = int.MaxValue;
		int y1 = int.MinValue;
		int[] xs = new int[nPoints];
		HPEN__* ptr = Module1.CreatePen(0, 1, (uint)m_iColor);
		void* hgdiobj = Module1.SelectObject(m_hDC, ptr);
		for (i = 0; i < nPoints; i++)
		{
			if (yPoints[i] < y0) y0 = yPoints[i];
			if (yPoints[i] > y1) y1 = yPoints[i];
		}
		// The row y1 itself is never filled, so the bottom edge stays open like fillRect's.
		for (int y = y0; y < y1; y++)
		{
			n = 0;
			for (i = 0, j = nPoints - 1; i < nPoints; j = i++)
			{
				// The test is half-open, so a shared vertex counts once and horizontal edges never
				// cross. That also keeps the division below from being by zero.
				if ((yPoints[i] <= y) != (yPoints[j] <= y))
				{
					// For the edge (0,0) to (10,10) at y = 4, x = 0 + 4.5 * 10 / 10 + 0.5 = 5.0,
					// which gives 5.
					xs[n++] = (int)(xPoints[i] + (y + 0.5 - yPoints[i]) * (xPoints[j] - xPoints[i]) / (yPoints[j] - yPoints[i]) + 0.5);
				}
			}
			Array.Sort(xs, 0, n);
			// If n is odd, the last crossing is left unpaired. Each span leaves out its right end,
			// because LineTo stops short.
			for (i = 0; i + 1 < n; i += 2)
			{
				Module1.MoveToEx(m_hDC, xs[i], y, null);
				Module1.LineTo(m_hDC, xs[i + 1], y);
			}
		}
		Module1.SelectObject(m_hDC, hgdiobj);
		Module1.DeleteObject(ptr);
	}

	public static int getColorOfRGB(int r, int g, int b)
	{
		// Packs the channels as 0x00BBGGRR, and only the low byte of each is kept. For example,
		// r=255, g=128, b=0 gives 0x80FF = 33023.
		int result = (int)((byte)r | ((byte)g << 8) | ((byte)b << 16));
		return result;
	}

	public virtual unsafe void @lock()
	{
		// The buffer is made once and reused by later locks until _deleteDCC frees it.
		if (m_hDCC == null)
		{
			m_hDCC = Module1.CreateCompatibleDC(m_hDCO);
			m_hBMP = Module1.CreateCompatibleBitmap(m_hDCO, m_iSizeX, m_iSizeY);
			Module1.SelectObject(m_hDCC, m_hBMP);
			// 13369376 is SRCCOPY. Copying the current image in lets drawing build on what is
			// already shown.
			Module1.BitBlt(m_hDCC, 0, 0, m_iSizeX, m_iSizeY, m_hDC, 0, 0, 13369376u);
		}
		m_hDC = m_hDCC;
	}

	public virtual unsafe void unlock(byte forced)
	{
		// If lock was not called first, m_hDC is still m_hDCO, and this copies the screen onto
		// itself.
		Module1.BitBlt(m_hDCO, 0, 0, m_iSizeX, m_iSizeY, m_hDC, 0, 0, 13369376u);
		m_hDC = m_hDCO;
	}

	public void setColor(int c)
	{
		m_iColor = c;
	}

	public virtual void setFont(DJFont f)
	{
		m_font = f;
	}

	public virtual unsafe void setPixel(int x, int y, int color)
	{
		Module1.SetPixel(m_hDC, x, y, (uint)color);
	}

	public virtual unsafe void setPixel(int x, int y)
	{
		Module1.SetPixel(m_hDC, x, y, (uint)m_iColor);
	}

	/// <summary>
	/// Height comes before width in the arguments.
	/// </summary>
	public void _wm_size(int y, int x)
	{
		m_iSizeY = y;
		m_iSizeX = x;
		_deleteDCC();
	}

	public unsafe void _deleteDCC()
	{
		if (m_hDCC != null)
		{
			// The DC is deleted first, because GDI will not delete a bitmap that is still selected
			// into a DC.
			Module1.DeleteDC(m_hDCC);
			Module1.DeleteObject(m_hBMP);
			m_hDCC = null;
		}
	}
}
