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
			// Takes 0xRRGGBB with red in the high byte.
			Module1.glClearColor((float)(float)(rgb >> 16) / 255
				, (float)(float)((rgb >> 8) & 0xff) / 255
				, (float)(float)(rgb & 0xff) / 255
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
			setColor3f(rgb);
			fillRect(x, y, width, height);
		}
		public static void fillRect(int x, int y, int width, int height, int rgb) {
			setColor3f(rgb);
			fillRect(x, y, width, height);
		}
		public static void* getGLRC() {
			return s_hGLRC;
		}
		public static void setColor3f(int r, int g, int b) {
			// Red and blue are swapped when passed to glColor3f, so the colour is read as
			// 0xBBGGRR, unlike clearRect.
			Module1.glColor3f((float)(float)b / 255, (float)(float)g / 255, (float)(float)r / 255);
		}
		public static void setColor3f(int rgb) {
			setColor3f((rgb & 0xff0000) >> 16, (rgb & 0xff00) >> 8, rgb & 0xff);
		}
		public static void setColor4f(int r, int g, int b, int a) {
			Module1.glColor4f((float)(float)b / 255, (float)(float)g / 255, (float)(float)r / 255, (float)(float)a / 255);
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
