/*
 * Creates GDI fonts whose pixel size comes from the screen size and a size flag in the type value,
 * and caches up to six of them by style and size. getFont(int) maps a type to a slot through
 * _toIndex and builds the font on first use, while the other getFont overloads build a new font
 * each time. Every constructor that makes a handle ends in Font_main2, which clamps the size and
 * creates the handle. _wm_size deletes and clears the cache, and Dispose or op_Assign free the
 * handle a Font owns.
 */
using System;
using System.Runtime.InteropServices;
using nsj;
using solvevan;


namespace dratanix
{
	//! フォントを表現するクラス
	/*
	 * 文字列の描画に必要な情報を保持する。
	 */
	public class Font : IDisposable
	{
		//! フォントの種類(システムデフォルト)
		public static int FACE_SYSTEM = 0;
		//! スタイル(プレーン)
		public static int STYLE_PLAIN = 1880096768;
		//! スタイル(ボールド)
		public static int STYLE_BOLD = 1880162304;
		//! 大きさ(中)
		public static int SIZE_MEDIUM = 1879048704;
		//! 大きさ(小)
		public static int SIZE_SMALL = 1879048448;
		//! 大きさ(極小)
		public static int SIZE_TINY = 1879049216;
		//! 主な組み合わせを格納しておく配列を生成
		public static Font[] s_font = new Font[6];
		
		/// <summary>
		/// Native font handle, null before creation or after it is deleted.
		/// </summary>
		public unsafe HFONT__* m_hf;
		/// <summary>
		/// Pixel height passed to createHFont, at least 4.
		/// </summary>
		public int m_iSize;
		
		//! エイセンダ（フォントの上端からベースラインまでの距離）を得る
		/*!
		 * @retval エイセンダ
		 */
		public int getAscent()
		{
			return 0;
		}
		
		//! フォントを取得する(3引数版)
		public static Font getFont(int type, int wi, int he)
		{
			Font f = null;
			f = new Font(type, wi, he);
			return f;
		}
		
		//! フォントを取得する(1引数版)
		/*
		 * 呼び出した時にそのフォントがなければ新規作成する。
		 */
		public static Font getFont(int type)
		{
			int n = _toIndex(type);
			if (s_font[n] == null)
			{
				s_font[n] = new Font(type);
			}
			return s_font[n];
		}
		
		//! フォントを取得する
		public static Font getFont(int type, int fontSize)
		{
			Font f = null;
			f = new Font(type, fontSize);
			return f;
		}
		
		//! タイプをインデックスに変換する
		/*
		 * フォントの登録番号に変換する。
		 */
		public static int _toIndex(int type)
		{
			// Style 0-1 times 3 plus size 0-2 gives slots 0-5, matching s_font; SIZE_SMALL alone
			// is style 1, size 1, slot 4.
			int n = _toStyle(type) * 3 + _toSize(type);
			return n;
		}
		
		//! フォントの大きさを得る(内部用)
		public static int _toSize(int type)
		{
			int r;
			// TINY (0x400), SMALL (0x100) and MEDIUM (0x200) have separate bits; any other value
			// counts as MEDIUM.
			if ((type & 1879049216) == 1879049216)
			{
				r = 0;
			}
			else if ((type & 1879048448) == 1879048448)
			{
				r = 1;
			}
			else
			{
				r = 2;
			}
			return r;
		}
		
		//! フォントのスタイルを得る(内部用)
		public static int _toStyle(int type)
		{
			int r;
			if ((type & 1880096768) == 1880096768)
			{
				r = 0;
			}
			else
			{
				r = 1;
			}
			return r;
		}
		
		//! 指定可能なフォントサイズの配列を取得する
		public static int[] getSupportedFontSizes()
		{
			int n;
			int[] a = null;
			int m = solvevan.TUBase.s_getWidth() < solvevan.TUBase.s_getHeight() ? solvevan.TUBase.s_getWidth() : solvevan.TUBase.s_getHeight();
			// One entry per ten pixels of the shorter side: 240 gives sizes 1 to 24.
			a = new int[m / 10];
			for (n = 0; n < a.Length; n = n + 1)
			{
				a[n] = n + 1;
			}
			return a;
		}
		
		//! 削除する
		public static unsafe void _delete(Font f)
		{
			Module1.DeleteObject(f.m_hf);
			f.m_hf = null;
		}
		
		//! フォントを取得する(_getSize()用)
		public static Font _getFont(int fontSize)
		{
			Font r = getFont(fontSize);
			return r;
		}
		
		//! ピクセルサイズの取得(自身のフィールドを使わない版)
		public static int _getSize(int type, int ss)
		{
			int r;
			int flags;
			// The second byte holds the size flag: SMALL gives 1, MEDIUM 2, and TINY 4, which
			// falls to the default.
			flags = type >> 8 & 255;
			switch (flags)
			{
				case 1: 
					// Division happens before doubling, so the result is even: ss=240 gives 16.
					r = ss / 30 * 2;
					break;
				
				case 2: 
					r = ss / 20 * 2;
					break;
				
				default: 
					r = ss / 40 * 2;
					break;
				
			}
			return r;
		}
		
		//! ピクセルサイズの取得
		public static int _getSize(int type)
		{
			int r = _getSize(type, GrphBase.s_gi.getWidthHeightMin());
			return r;
		}
		
		//! ＷＭ_ＳＩＺＥメッセージ
		public static void _wm_size()
		{
			// Clearing the slots makes the next getFont(type) build a new font from the current
			// screen size.
			for (int i = s_font.Length - 1; i >= 0; i = i - 1)
			{
				if (s_font[i] != null)
				{
					_delete(s_font[i]);
					s_font[i] = null;
				}
			}
		}
		
		//! コンストラクタ(Font(Font))
		public unsafe Font(Font obj)
		{
			m_iSize = obj.m_iSize;
			// Creates its own GDI handle of the same size, so each font owns and deletes its own
			// handle.
			if (obj.m_hf != null)
			{
				Font_main2(m_iSize);
			}
		}
		
		//! コンストラクタ(Font(int, int, int))
		/*
		 * 全ての画面サイズでも同じ見た目になるサイズをしす。
		 * 指定した大きさの長方形内に収まるように収める。
		 */
		public Font(int type, int wi, int he)
		{
			int m;
			// The width the box would have at full screen height, capped at screen width: height
			// 320, wi 3, he 4 gives 240.
			m = solvevan.TUBase.s_iHeight * wi / he < solvevan.TUBase.s_iWidth ? solvevan.TUBase.s_iHeight * wi / he : solvevan.TUBase.s_iWidth;
			Font_main(type, m);
		}
		
		//! コンストラクタ(Font(int, int))
		/*
		 * そのままフォント領域の大きさになる。
		 */
		public Font(int type, int fontSize)
		{
			Font_main2(fontSize);
		}
		
		//! コンストラクタ(Font(int))
		public Font(int type)
		{
			int m;
			m = solvevan.TUBase.s_iHeight < solvevan.TUBase.s_iWidth ? solvevan.TUBase.s_iHeight : solvevan.TUBase.s_iWidth;
			Font_main(type, m);
		}
		
		//! コンストラクタ
		public Font()
		{
		}
		
		//! TUFont(TUFont)のデストラクタ
		private unsafe void destroy()
		{
			if (m_hf != null)
			{
				Module1.DeleteObject(m_hf);
				m_hf = null;
			}
		}
		
		//! TUFont()のデストラクタ
		private unsafe void finalizeNative()
		{
			if (m_hf != null)
			{
				Module1.DeleteObject(m_hf);
				m_hf = null;
			}
		}
		
		//! 代入演算子
		public unsafe void op_Assign(Font f)
		{
			try
			{
				m_iSize = f.m_iSize;
				// The old handle is freed, then f's handle is taken over and cleared in f before f
				// is disposed.
				destroy();
				m_hf = f.m_hf;
				f.m_hf = null;
			}
			catch (System.Exception tmp)
			{
				if (f != null)
				{
					f.Dispose();
				}
				throw tmp;
			}
			// f's handle was cleared above, so disposing f deletes nothing now owned by this font.
			if (f != null)
			{
				f.Dispose();
			}
		}
		
		//! コンストラクタ(Font(int,int) 内部用)
		public void Font_main(int type, int ss)
		{
			Font_main2(_getSize(type, ss));
		}
		
		//! コンストラクタ(Font(int,int) 内部用)
		public unsafe void Font_main2(int size)
		{
			// Sizes below 4 are raised to 4, as for a MEDIUM size computed from ss below 40.
			m_iSize = 4 > size ? 4 : size;
			m_hf = (HFONT__*)libGDI.createHFont(m_iSize, 0);
		}
		
		//! 文字列の幅を得る
		/*
		 * Measured in a memory DC with this font selected.
		 */
		public unsafe int getBBoxWidth(string str)
		{
			tagSIZE sz;
			HDC__* hDC = Module1.CreateCompatibleDC(null);
			Module1.SelectObject(hDC, m_hf);
			// The string is turned into an unmanaged byte buffer, which is released with
			// FreeHGlobal after the measurement.
			sbyte* s = TULib.toPointerChar(str);
			Module1.GetTextExtentPoint32A(hDC, s, Module1.lstrlenA(s), &sz);
			Marshal.FreeHGlobal((IntPtr)s);
			Module1.DeleteDC(hDC);
			return sz.cx;
		}

		//! フォントの大きさを取得する
		public int getHeight()
		{
			int r = m_iSize;
			return r;
		}
		
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]
				bool disposing)
		{
			// Both branches delete the handle only if present and null it, so repeated calls do
			// nothing.
			if (disposing)
			{
				destroy();
			}
			else
			{
				finalizeNative();
			}
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
