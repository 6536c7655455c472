using System;
using nsj;

namespace dratanix
{
	//! 出力するデータストリームのクラス
	/*
	 * ファイルにバイナリのデータを出力します。
	 */
	public class FileDataOutput : nsj.Object
	{
		/// <summary>
		/// Raw file handle borrowed from the owning FileEntity; closing this stream leaves it open.
		/// </summary>
		public unsafe void* m_h;
		
		//! コンストラクタ
		/*!
		 * @param h ファイルのハンドル
		 */
		public unsafe FileDataOutput(void* h)
		{
			m_h = h;
		}
		
		//! 終了処理
		public void close()
		{
		}
		
		//! 排出
		public void flush()
		{
		}
		
		//! １バイト出力
		/*!
		 * @param v 1バイト分のデータ(int型)
		 */
		public void writeByte(int v)
		{
		}
	}
}
