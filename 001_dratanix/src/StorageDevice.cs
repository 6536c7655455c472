/*
 * Lazily creates and returns one shared StorageDevice and one shared Folder held in static fields;
 * the device name and access token arguments are not read.
 */
using System;
using nsj;
using dratanix;

namespace dratanix
{
	//! データを格納する媒体
	public class StorageDevice : nsj.Object
	{
		public static StorageDevice s_o;
		public static Folder s_folder;
		
		//! フォルダを取得する
		/*!
		 * @param accessToken アクセストークン
		 * @retval フォルダのデータ
		 */
		public Folder getFolder(DoJaAccessToken accessToken)
		{
			if (s_folder == null)
			{
				s_folder = new Folder();
			}
			return s_folder;
		}
		
		//! インスタンスを取得する
		public static StorageDevice getInstance(string deviceName)
		{
			if (s_o == null)
			{
				s_o = new StorageDevice();
			}
			return s_o;
		}
	}
}
