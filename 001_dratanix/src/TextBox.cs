using nsj;
using System;

namespace dratanix
{
	//! テキスト入力ボックスのクラス
	/*
	 * ボックスの様な物にタッチパネルで文字を入力する機能を提供します。
	 */
	public class TextBox : nsj.Object
	{
		//! 隠しテキスト
		public static int DISPLAY_PASSWORD = 1;
		//! 通常テキスト
		public static int DISPLAY_ANY = 0;
		//! 数値
		public static int NUMBER = 0;
		//! アルファベット
		public static int ALPHA = 1;
		//! カタカナ
		public static int KANA = 2;
		
		//! コンストラクタ
		public TextBox()
		{
		}
	}
}
