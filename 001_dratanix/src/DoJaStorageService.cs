using nsj;
using System;

namespace dratanix
{
	//! DoJaが使用するストレージサービスを表すクラス
	public class DoJaStorageService : nsj.Object
	{
		//! コンテンツ同士で共有できるように設定する
		public static int SHARE_CONTENTS_PROVIDER = 16;
		//! コンテンツ内でのみ使用できるように設定する
		public static int SHARE_APPLICATION = 8;
		public static DoJaAccessToken s_dat;
		
		//! アクセストークンを取得する
		/*!
		 * @param access アクセスの方法
		 * @param share 他のJAR間での共有の設定
		 * @retval アクセストークン
		 */
		public static DoJaAccessToken getAccessToken(int access, int share)
		{
			// access and share are ignored; every caller gets the same token.
			if (s_dat == null)
			{
				s_dat = new DoJaAccessToken();
			}
			return s_dat;
		}
	}
}
