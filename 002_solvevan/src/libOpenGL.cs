namespace solvevan
{
	public unsafe partial class libOpenGL {
		/// <summary>
		/// Cache of font display lists indexed by listBase; 0 marks an empty slot.
		/// </summary>
		public static uint[] s_uiDLFont = new uint[65535];
		public static HGLRC__* s_hGLRC;
		public static void clearRect(int rgb) {
			const uint GL_COLOR_BUFFER_BIT = 0x4000;
			const uint GL_DEPTH_BUFFER_BIT = 0x100;
			// Takes a COLORREF (red in the low byte), as setColor3f and Graphics.s_iBColor do.
			Module1.glClearColor((float)(rgb & 0xff) / 255
				, (float)((rgb >> 8) & 0xff) / 255
				, (float)((rgb >> 16) & 0xff) / 255
				, 1.0f
			);
			Module1.glClear(GL_COLOR_BUFFER_BIT | GL_DEPTH_BUFFER_BIT);
		}
		public static uint getFontDL(HDC__* hDC, int listBase, HFONT__* hf) {
			if (s_uiDLFont[listBase] == 0) {
				s_uiDLFont[listBase] = createFontDL(hDC, listBase, hf);
			}
			return s_uiDLFont[listBase];
		}
		public static void fillRect(int x, int y, int width, int height, int rgb, int alpha) {
			setColor4f(rgb, alpha);
			fillRect(x, y, width, height);
		}
		public static void fillRect(int x, int y, int width, int height, int rgb) {
			setColor3f(rgb);
			fillRect(x, y, width, height);
		}
		/// <summary>
		/// Fills in GL's 2D view, whose origin is the bottom-left corner (callers flip y).
		/// </summary>
		public static void fillRect(int x, int y, int width, int height) {
			Module1.glBegin(7/* GL_QUADS */);
			Module1.glVertex2i(x, y);
			Module1.glVertex2i(x + width, y);
			Module1.glVertex2i(x + width, y + height);
			Module1.glVertex2i(x, y + height);
			Module1.glEnd();
		}
		/// <summary>
		/// Takes top-left coordinates, as the GDI drawLine does, and flips them for GL's 2D view.
		/// </summary>
		public static void drawLine(int x1, int y1, int x2, int y2, int rgb) {
			int h = TUBase.s_getHeight();
			setColor3f(rgb);
			Module1.glBegin(1/* GL_LINES */);
			Module1.glVertex2i(x1, h - y1);
			Module1.glVertex2i(x2, h - y2);
			Module1.glEnd();
		}
		/// <summary>
		/// Draws Shift_JIS text with its top-left at x, y (height is the font's), one font display
		/// list per character.
		/// </summary>
		public static void drawString(HDC__* hDC, sbyte* str, int x, int y, int rgb, HFONT__* hf, int height) {
			setColor3f(rgb);
			Module1.glRasterPos2i(x, TUBase.s_getHeight() - y - height);
			for (sbyte* p = str; *p != 0; p++) {
				int c = (byte)*p;
				if (TULib.isZen(*p) != 0 && p[1] != 0) {
					p++;
					c = (c << 8) | (byte)*p;
				}
				Module1.glCallList(getFontDL(hDC, c, hf));
			}
		}
		/// <summary>
		/// A display list that draws character c (a Shift_JIS pair as lead &lt;&lt; 8 | trail) of
		/// font hf as a bitmap at the raster position and moves it on by the character's width.
		/// </summary>
		public static uint createFontDL(HDC__* hDC, int c, HFONT__* hf) {
			sbyte* ca = stackalloc sbyte[3];
			int n = 0;
			if (c > 0xff) ca[n++] = (sbyte)(c >> 8);
			ca[n++] = (sbyte)c;
			ca[n] = 0;
			HDC__* dc = Module1.CreateCompatibleDC(hDC);
			void* hfo = Module1.SelectObject(dc, hf);
			tagSIZE sz;
			Module1.GetTextExtentPoint32A(dc, ca, n, &sz);
			HBITMAP__* bmp = Module1.CreateCompatibleBitmap(hDC, sz.cx, sz.cy);
			void* bo = Module1.SelectObject(dc, bmp);
			Module1.SetTextColor(dc, 0xffffff);
			Module1.SetBkMode(dc, 1);
			Module1.TextOutA(dc, 0, 0, ca, n);
			// glBitmap rows run bottom-up, one bit per pixel, each row padded to a whole byte.
			int stride = (sz.cx + 7) / 8;
			byte[] bits = new byte[stride * sz.cy + 1];
			for (int y = 0; y < sz.cy; y++) {
				for (int x = 0; x < sz.cx; x++) {
					if ((Module1.GetPixel(dc, x, sz.cy - 1 - y) & 0xffffff) != 0) {
						bits[y * stride + x / 8] |= (byte)(0x80 >> (x % 8));
					}
				}
			}
			Module1.SelectObject(dc, bo);
			Module1.SelectObject(dc, hfo);
			Module1.DeleteObject(bmp);
			Module1.DeleteDC(dc);
			uint list = Module1.glGenLists(1);
			Module1.glPixelStorei(0x0CF5/* GL_UNPACK_ALIGNMENT */, 1);
			Module1.glNewList(list, 0x1300/* GL_COMPILE */);
			fixed (byte* p = bits) {
				Module1.glBitmap(sz.cx, sz.cy, 0, 0, sz.cx, 0, p);
			}
			Module1.glEndList();
			Module1.glPixelStorei(0x0CF5/* GL_UNPACK_ALIGNMENT */, 4);
			return list;
		}
		/// <summary>
		/// A GL context for the window DC, or null.
		/// </summary>
		public static void* createContext(void* hDC) {
			return Module1.wglCreateContext((HDC__*)hDC);
		}
		public static void* getGLRC() {
			return s_hGLRC;
		}
		public static void setColor3f(int r, int g, int b) {
			// Red and blue are swapped when passed to glColor3f, so the colour is read as
			// 0xBBGGRR, unlike clearRect.
			Module1.glColor3f((float)b / 255, (float)g / 255, (float)r / 255);
		}
		public static void setColor3f(int rgb) {
			setColor3f((rgb & 0xff0000) >> 16, (rgb & 0xff00) >> 8, rgb & 0xff);
		}
		public static void setColor4f(int r, int g, int b, int a) {
			Module1.glColor4f((float)b / 255, (float)g / 255, (float)r / 255, (float)a / 255);
		}
		public static void setColor4f(int rgb, int alpha) {
			setColor4f((rgb & 0xff0000) >> 16, (rgb & 0xff00) >> 8, rgb & 0xff, alpha);
		}
		public static int start(void* hWnd) {
			int r;

			// Empties the cache so lists from an earlier context are not reused.
			for (int i = 0; i < s_uiDLFont.Length; i++) {
				s_uiDLFont[i] = 0;
			}
			HDC__* hdc_ = Module1.GetDC((HWND__*)hWnd);
			s_hGLRC = (HGLRC__*)createContext((void*)hdc_);
			// The DC is released right away; the context outlives it.
			Module1.ReleaseDC((HWND__*)hWnd, hdc_);
			if (s_hGLRC != null) {
				r = 1;
			} else {
				r = 0;
			}
			return r;
		}
		public static void release(void* hWnd) {
			if (s_hGLRC == null) {
				return;
			}
			HDC__* hdc_ = Module1.GetDC((HWND__*)hWnd);
			// The context must be current for glDeleteLists to free its lists.
			Module1.wglMakeCurrent(hdc_, s_hGLRC);
			for (int i = 0; i < s_uiDLFont.Length; i++) {
				if (s_uiDLFont[i] != 0) {
					Module1.glDeleteLists(s_uiDLFont[i], 1/* 用いるディスプレイリストの数 */);
				}
			}
			Module1.wglDeleteContext(s_hGLRC);
			Module1.ReleaseDC((HWND__*)hWnd, hdc_);
		}
	}
}
