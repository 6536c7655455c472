using nsj;
using solvevan;
using System;

/*
 * DoJaのアクセストークンのクラスを実装しています。
 */
namespace dratanix
{
	//! アクセストークンのクラス
	public class DoJaAccessToken : nsj.Object
	{
		//! コンストラクタ
		public DoJaAccessToken()
		{
		}
	}
}
