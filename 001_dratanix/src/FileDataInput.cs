using System;
using nsj;

namespace dratanix
{
	//! ファイルのデータを読み込むクラス(FileEntityのデータを参照する)
	public class FileDataInput : nsj.Object
	{
		/// <summary>
		/// Raw file handle shared with the owning FileEntity; this stream never closes it.
		/// </summary>
		public unsafe void* m_h;
		
		//! コンストラクタ
		public unsafe FileDataInput(void* h)
		{
			m_h = h;
		}
		
		//! 終了処理
		public void close()
		{
		}
	}
}
