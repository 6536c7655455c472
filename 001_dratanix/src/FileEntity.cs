/*
 * Wraps one native file handle opened through TULib.CreateFileA and hands that same handle to each
 * input or output stream it creates. close releases the handle, so streams taken from this entity
 * must not be read or written after it.
 */
using System;
using nsj;

using solvevan;


namespace dratanix
{
	//! ファイルのデータのクラス
	/*
	 * ファイルにアクセスする機能を提供します。
	 */
	public class FileEntity : nsj.Object
	{
		public unsafe void* m_h;
		//! コンストラクタ
		/*!
		 * @param dwDesiredAccess アクセスの方法
		 * @param dwCreationDisposition 作成方法
		 */
		public unsafe FileEntity(string sFileName, uint dwDesiredAccess, uint dwCreationDisposition)
		{
			m_h = TULib.CreateFileA(sFileName, dwDesiredAccess, dwCreationDisposition);
		}
		
		//! 終了処理
		public unsafe void close()
		{
			Module1.CloseHandle(m_h);
		}
		
		//! 入力データストリームを作る
		/*!
		 * @retval データを読み込むデータストリーム
		 */
		public unsafe FileDataInput openDataInput()
		{
			FileDataInput p;
			// The stream receives the same handle pointer.
			p = new FileDataInput(m_h);
			return p;
		}
		
		//! 出力データストリームを作る
		/*!
		 * @retval データを書き込むデータストリーム
		 */
		public unsafe FileDataOutput openDataOutput()
		{
			FileDataOutput p;
			p = new FileDataOutput(m_h);
			return p;
		}
	}
}
