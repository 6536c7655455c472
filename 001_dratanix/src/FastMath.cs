/*
 * Turns a horizontal and vertical movement into a direction in degrees.
 */
using nsj;
using System;

namespace dratanix
{
	//! 各種算術演算を行うユーティリティクラス
	public class FastMath : nsj.Object
	{
		//! 方向を求める
		/*
		 * ベクトルの角度を求めます。引数aが横方向の移動量、引数bが縦方向の移動量を表す。
		 * 単位がラジアンのarctanを行い、度単位に変換します。
		 * 返り値は0-360度の時計回りです。(東が0度)。
		 */
		public static float atan2(float a, float b)
		{
			float r = (float) (global::System.Math.Atan2(b, a) * 180.0 / 3.141592653589793);
			// Negative angles gain a full turn: a=0, b=-1 gives -90, then 270.
			if (r < 0.0)
			{
				r = r + 360.0f;
			}
			return r;
		}
	}
}
