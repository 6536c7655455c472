using System;
using nsj;
using solvevan;


namespace dratanix
{
	//! フォルダのクラス
	public class Folder : nsj.Object
	{
		//! ファイルを作る
		/*!
		 * @param fileName ファイル名
		 * @retval ファイルのデータ
		 */
		public File createFile(string fileName)
		{
			File r = null;
			// Names are relative to the working directory, so "a.dat" becomes "Storage/a.dat"; the
			// Storage folder must already exist.
			r = new File("Storage/" + fileName);
			return r;
		}
		
		//! ファイルを取得する
		/*!
		 * @param fileName ファイル名
		 * @retval ファイルのデータ
		 */
		public File getFile(string fileName)
		{
			File r = null;
			// Same mapping as createFile; the file itself is only touched when open() is called.
			r = new File("Storage/" + fileName);
			return r;
		}
	}
}
