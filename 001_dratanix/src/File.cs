using System;
using nsj;
using solvevan;


namespace dratanix
{
	//! ファイルを表すクラス
	/*
	 * ファイルにアクセスするための機能を提供します。
	 */
	public class File : nsj.Object
	{
		//! 読み込みのみ
		public static int MODE_READ_ONLY = 0;
		//! 書き込みのみ
		public static int MODE_WRITE_ONLY = 1;
		//! 読み書き
		public static int MODE_READ_WRITE = 2;
		public string m_sFileName;
		
		//! コンストラクタ
		public File(string fileName)
		{
			m_sFileName = fileName;
		}
		
		//! オープンする
		/*!
		 * @param mode モード
		 * @retval ディスクリプタ
		 */
		public FileEntity open(int mode)
		{
			uint dwCreationDisposition;
			uint dwDesiredAccess;
			switch (mode)
			{
				case 0: 
					// Read-only mode opens an existing file, so the file must already exist.
					dwDesiredAccess = 0x80000000u; // GENERIC_READ
					dwCreationDisposition = 3u; // OPEN_EXISTING
					break;
				
				case 1: 
					// Write-only mode creates the file or truncates it to zero length.
					dwDesiredAccess = 0x40000000u; // GENERIC_WRITE
					dwCreationDisposition = 2u; // CREATE_ALWAYS
					break;
				
				case 2: 
					// Read-write mode opens the file or creates it, keeping existing contents.
					dwDesiredAccess = 0xC0000000u; // GENERIC_READ | GENERIC_WRITE
					dwCreationDisposition = 4u; // OPEN_ALWAYS
					break;
				
				// Any unknown mode opens for reading and writing and truncates the file.
				default: 
					dwDesiredAccess = 0xC0000000u; // GENERIC_READ | GENERIC_WRITE
					dwCreationDisposition = 2u; // CREATE_ALWAYS
					break;
				
			}
			FileEntity r = null;
			r = new FileEntity(m_sFileName, dwDesiredAccess, dwCreationDisposition);
			return r;
		}
	}
}
