// An example program on the platform library (001_dratanix, 002_solvevan, 004_solvevan): the
// host's part (window, GL context, message routing) and a canvas that uses each library job once.
namespace LibraryExample
{
	using dratanix;
	using solvevan;
	using TUBase = solvevan.TUBase;
	using TUJLib = solvevan.TUJLib;
	using TUOGL = solvevan.TUOGL;
	using GL = RalteNex.j.awt.GL;

	static unsafe class Program
	{
		/// <summary>
		/// The delegate is kept in a static readonly field so it stays reachable for as long as the
		/// window class refers to it.
		/// </summary>
		static readonly WNDPROC s_proc = WndProc;

		[System.STAThread]
		static int Main()
		{
			HINSTANCE__* hi = Module1.GetModuleHandleA(null);
			WNDCLASSA wc = new WNDCLASSA();
			wc.lpfnWndProc = s_proc;
			wc.hInstance = hi;
			wc.lpszClassName = TULib.toPointerChar("example");
			Module1.RegisterClassA(ref wc);
			// Style 0 creates the window hidden, with a width of 480 and a height of 360. The
			// window is shown only at ShowWindow below, once the app has been started.
			HWND__* hWnd = Module1.CreateWindowExA(0, wc.lpszClassName, TULib.toPointerChar("ライブラリの例"), 0, 0, 0, 480, 360, null, null, hi, null);
			// This passes the same 360 and 480 as the window size, height first, the order that
			// wm_size also receives.
			TUBase.start(hi, 360, 480);
			System.IO.Directory.CreateDirectory("Storage");    // the library's storage folder must exist
			TUBase.setHWND(hWnd);
			libOpenGL.start(hWnd);
			TUOGL.m_gl = new GL();
			Module1.ac = Canvas.callbackIME;
			// The app is handed over last, after the storage folder, window handle, GL context and
			// TUOGL.m_gl are in place. Its canvas constructor reads files and builds GL data, so
			// it depends on all of these.
			IApplicationEx.start(new ExampleApp());
			Module1.ShowWindow(hWnd, 1);
			tagMSG msg;
			// GetMessageA returns 0 once the WM_QUIT posted by PostQuitMessage in WM_DESTROY
			// arrives, which ends the loop.
			while (Module1.GetMessageA(&msg, null, 0, 0) != 0)
			{
				Module1.DispatchMessageA(&msg);
			}
			libOpenGL.release(hWnd);
			// For WM_QUIT, wParam holds the code given to PostQuitMessage, which is 0 here.
			return (int)msg.wParam;
		}

		// The window's messages go to the library's dispatchers.
		static int WndProc(HWND__* hWnd, uint uMsg, uint wParam, int lParam)
		{
			switch (uMsg)
			{
				case 5:         // WM_SIZE: height in the high word
					// The low word is the width and the high word the height, and both are passed
					// height first. For example, a 480x360 client area gives lParam = 360<<16 |
					// 480, which becomes wm_size(360, 480).
					IApplicationEx.wm_size(lParam >> 16 & 0xffff, lParam & 0xffff);
					return 0;
				case 15:        // WM_PAINT
					tagPAINTSTRUCT ps;
					HDC__* hDC = Module1.BeginPaint(hWnd, &ps);
					IApplication._wm_paint(hDC);
					Module1.EndPaint(hWnd, &ps);
					return 0;
				case 0x100:     // WM_KEYDOWN, WM_SYSKEYDOWN: the scan code, plus 256 when extended
				case 0x104:
					Display._wm_keydown(lParam >> 16 & 0x1ff);
					return 0;
				case 0x101:     // WM_KEYUP, WM_SYSKEYUP
				case 0x105:
					Display._wm_keyup(lParam >> 16 & 0x1ff);
					return 0;
				case 0x201:     // WM_LBUTTONDOWN: y in the high word
					// The high word is taken without a mask, so y keeps its sign. x is masked to
					// the low 16 bits. y is passed first, as _wm_lbuttondown expects.
					IApplicationEx.s_wm_lbuttondown(lParam >> 16, lParam & 0xffff);
					return 0;
				case 2:         // WM_DESTROY
					Module1.PostQuitMessage(0);
					return 0;
			}
			// All other messages, including the ones the default handler turns into WM_SIZE and
			// WM_PAINT, go to DefWindowProcA.
			return Module1.DefWindowProcA(hWnd, uMsg, wParam, lParam);
		}
	}

	class ExampleApp : IApplicationEx
	{
		ExampleCanvas m_c;

		public override void start()
		{
			m_c = new ExampleCanvas();
			timerExpired(s_tm);
		}

		// A tick every 200 ms (the result is in thirds of a millisecond).
		public override int wm_timer()
		{
			m_c.tick();
			return 600;
		}

		/// <summary>
		/// The library passes y first, and the arguments are swapped here to match click(x, y).
		/// </summary>
		public override void _wm_lbuttondown(float y, float x)
		{
			m_c.click(x, y);
		}
	}

	class ExampleCanvas : DJCanvasEx, DJCanvasEx.IMEListener
	{
		int m_iPage;                // 0: 2D, 1: 3D
		/// <summary>
		/// The value stays -1 until the first key press, and then holds the last pressed key's
		/// code.
		/// </summary>
		int m_iKey = -1;
		int m_iTick;
		/// <summary>
		/// This is a 0/1 flag toggled by 1 - m_bDialog. m_iWhich below is the highlighted dialog
		/// button, kept in the range 0..2 by the arrow keys.
		/// </summary>
		byte m_bDialog;
		int m_iWhich;
		string m_sIME = "";
		string[][] m_tsv;
		TUBMP m_bmp;
		int m_iRuns;
		nsj.String m_str = new nsj.String("日本語の文字列");
		nsj.FloatBuffer m_fb;
		Primitive m_pr;

		public ExampleCanvas() : base(1)
		{
			setBackgroundOfRGB(0x203040);
			setSoftLabel(SOFT_KEY_1, "入力");
			setSoftLabel(SOFT_KEY_2, "3D");
			m_tsv = new TUTSV("example.tsv").m_sja;
			m_bmp = new TUBMP("example.bmp");
			m_iRuns = countRun();
			// These are four points at the same depth as the tetrahedron. They are drawn as
			// GL_LINES with 3 floats each, giving one horizontal and one vertical segment that
			// cross at the centre.
			m_fb = TUJLib.getFloatBuffer(new float[] { -200, 0, -5000, 200, 0, -5000, 0, -150, -5000, 0, 150, -5000 });
			// A tetrahedron, one colour per face.
			m_pr = new Primitive(Primitive.PRIMITIVE_TRIANGLES, Primitive.COLOR_PER_FACE, 4);
			int[] a = { 0, 120, 0 }, b = { -110, -60, 60 }, c = { 110, -60, 60 }, d = { 0, -60, -120 };
			int[][] faces = { a, b, c, a, c, d, a, d, b, b, d, c };
			// The 12 rows are the 4 triangles in order, so vertex i goes to ints i*3..i*3+2 of the
			// vertex array, 36 ints in all.
			for (int i = 0; i < 12; i++) System.Array.Copy(faces[i], 0, m_pr.getVertexArray(), i * 3, 3);
			System.Array.Copy(new int[] { 0xe04030, 0x30c050, 0x4060e0, 0xe0d040 }, m_pr.getColorArray(), 4);
		}

		// The storage file: the count of runs so far is read, then the next count written and read back.
		int countRun()
		{
			Folder f = StorageDevice.getInstance("").getFolder(DoJaStorageService.getAccessToken(0, 0));
			FileEntity fe = f.getFile("example.bin").open(File.MODE_READ_ONLY);
			int n;
			try { n = fe.openDataInput().readInt(); }
			catch (nsj.EOFException) { n = 0; }    // the first run: no file yet
			fe.close();
			fe = f.createFile("example.bin").open(File.MODE_WRITE_ONLY);
			fe.openDataOutput().writeInt(n + 1);
			fe.close();
			// The value is read back rather than returning n + 1, so the count shown is what the
			// file actually holds. On the first run, 0 becomes 1 when written and 1 is read back.
			fe = f.getFile("example.bin").open(File.MODE_READ_ONLY);
			n = fe.openDataInput().readInt();
			fe.close();
			return n;
		}

		public void tick()
		{
			m_iTick++;
			repaint();
		}

		public void click(float x, float y)
		{
			// A negative result means the point is not on a button. That click is ignored, so the
			// highlighted button stays as it was.
			if (m_bDialog != 0 && DJLib.getDialogWhich(x, y) >= 0)
			{
				m_iWhich = DJLib.getDialogWhich(x, y);
				repaint();
			}
		}

		public override void processEvent(int type, int param)
		{
			if (type != Display.KEY_PRESSED_EVENT) return;
			m_iKey = param;
			if (param == KEY_SOFT1) _imeOn(this, m_sIME);
			if (param == KEY_SOFT2)
			{
				// Toggling gives 0 or 1, and the label names the page the next press switches to.
				m_iPage = 1 - m_iPage;
				setSoftLabel(SOFT_KEY_2, m_iPage == 0 ? "3D" : "2D");
			}
			if (param == KEY_SELECT) m_bDialog = (byte)(1 - m_bDialog);
			if (param == KEY_LEFT && m_iWhich > 0) m_iWhich--;
			if (param == KEY_RIGHT && m_iWhich < 2) m_iWhich++;
			repaint();
		}

		public void _processIMEEvent(int type, string text)
		{
			m_sIME = text;
			repaint();
		}

		public override void paint(Graphics g)
		{
			// s_bOGL follows the page, 0 for 2D and 1 for 3D, and is set before lock.
			Graphics.s_bOGL = (byte)m_iPage;
			g.@lock();
			g._clearRect();
			if (m_iPage == 0) paint2D(g);
			else paint3D(g);
			g.unlock(1);
		}

		void paint2D(Graphics g)
		{
			Font f = IApplicationEx.getDJFont(14);
			int lh = f.getHeight() + 4, y = 6;
			g.setFont(f);
			g.setColor(Graphics.getColorOfRGB(255, 255, 255));
			g.drawString("DoJa ライブラリの例 (Enter: ダイアログ, X: 入力, テンキー+: 3D)", 8, y);
			y += lh;
			g.drawLine(8, y, Display.getWidth() - 8, y);
			y += 6;
			g.setColor(Graphics.getColorOfRGB(255, 255, 160));
			// Each TSV row becomes one line, with its cells joined by two spaces.
			for (int i = 0; i < m_tsv.Length; i++, y += lh)
			{
				g.drawString(string.Join("  ", m_tsv[i]), 8, y);
			}
			g.setColor(Graphics.getColorOfRGB(255, 255, 255));
			g.drawString("保存ファイル: " + m_iRuns + " 回目 (書いて読み戻し)", 8, y);
			y += lh;
			g.drawString("nsj.String「" + m_str._toString() + "」 length " + m_str.length() + ", FloatBuffer " + m_fb.capacity(), 8, y);
			y += lh;
			g.drawString("キー: " + m_iKey + "   押下中: 0x" + getKeypadState().ToString("x") + "   タイマー: " + m_iTick, 8, y);
			y += lh;
			g.drawString("入力: " + m_sIME, 8, y);
			// The BMP, 8 pixels to each of its pixels; rows are stored bottom first, BGRA.
			nsj.ByteBuffer bb = m_bmp.getBB32();
			int w = m_bmp.getWidth(), h = m_bmp.getHeight();
			for (int j = 0; j < h; j++)
			{
				for (int i = 0; i < w; i++)
				{
					// The BMP has 4 bytes per pixel, so k+2 is red, k+1 green and k blue. Row j is
					// drawn at h-1-j to flip the bottom-first rows. With h = 4, row j = 0 lands at
					// y = 150 + 24.
					int k = (j * w + i) * 4;
					g.fillRect(Display.getWidth() - 8 - w * 8 + i * 8, 150 + (h - 1 - j) * 8, 8, 8,
						Graphics.getColorOfRGB(TUJLib.toUnsigned(bb.get(k + 2)), TUJLib.toUnsigned(bb.get(k + 1)), TUJLib.toUnsigned(bb.get(k))));
				}
			}
			if (m_bDialog != 0)
			{
				// The dialog is drawn last so that it covers the rest of the 2D page.
				DJLib.drawDialog(g, "確認", "ダイアログの例です", new string[] { "はい", "いいえ", "中止" }, m_iWhich);
			}
		}

		void paint3D(Graphics g)
		{
			Transform tr = new Transform();
			tr.translate(0, 0, -5000);
			// The angle grows by 6 on each timer tick, around the axis (1, 1, 0).
			tr.rotate(1, 1, 0, m_iTick * 6);
			g.setParallelView(Display.getWidth(), Display.getHeight());
			g.renderObject3D(m_pr, tr);
			TUOGL.setColorRGB(0xffffff);
			TUOGL.drawArrays(GL.GL_LINES, 0, 4, 3, m_fb);
			// The view goes back to 2D so the caption after the 3D drawing is placed in screen
			// coordinates.
			g._set2DView();
			g.setFont(IApplicationEx.getDJFont(14));
			g.setColor(Graphics.getColorOfRGB(255, 255, 255));
			g.drawString("3D: Primitive + TUOGL", 8, 8);
		}
	}
}
