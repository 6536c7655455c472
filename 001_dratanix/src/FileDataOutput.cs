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
		/*
		 * The handle belongs to the FileEntity, so only this stream's use of it ends.
		 */
		public unsafe void close()
		{
			m_h = null;
		}
		
		//! 排出
		/*
		 * WriteFile writes through, so nothing is held back here.
		 */
		public void flush()
		{
		}
		
		//! １バイト出力
		/*!
		 * @param v 1バイト分のデータ(int型)
		 */
		public void writeByte(int v)
		{
			_writeBE(v, 1);
		}
		
		//! 整数を上位バイトから出力
		public void _writeBE(long v, int size)
		{
			sbyte[] b = new sbyte[size];
			for (int i = size - 1; i >= 0; i--)
			{
				b[i] = (sbyte)v;
				v = v >> 8;
			}
			write(b, 0, size);
		}
		
		public void writeShort(int v)
		{
			_writeBE(v, 2);
		}
		
		public void writeInt(int v)
		{
			_writeBE(v, 4);
		}
		
		public void writeLong(long v)
		{
			_writeBE(v, 8);
		}
		
		public unsafe void write(sbyte[] b, int off, int len)
		{
			uint n;
			if (len > 0)
			{
				fixed (sbyte* p = &b[off])
				{
					Module1.WriteFile(m_h, p, (uint)len, &n, null);
				}
			}
		}
	}
}
