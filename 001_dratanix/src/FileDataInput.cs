/*
 * Reads big-endian integers from a raw handle borrowed from a FileEntity. Each typed reader has
 * _readBE fill a buffer of its size through readFully, then fold the bytes into a long.
 */
using System;
using nsj;

namespace dratanix
{
	//! ファイルのデータを読み込むクラス(FileEntityのデータを参照する)
	public class FileDataInput : nsj.Object
	{
		public unsafe void* m_h;
		
		//! コンストラクタ
		public unsafe FileDataInput(void* h)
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
		
		//! n バイトを読み込む(足りなければ EOFException)
		public unsafe void readFully(sbyte[] b)
		{
			uint n = 0;
			if (b.Length > 0)
			{
				fixed (sbyte* p = b)
				{
					Module1.ReadFile(m_h, p, (uint)b.Length, &n, null);
				}
			}
			// Fewer bytes than requested raises EOFException.
			if (n < (uint)b.Length)
			{
				throw new nsj.EOFException();
			}
		}
		
		//! 整数を上位バイトから読み込む
		public long _readBE(int size)
		{
			sbyte[] b = new sbyte[size];
			readFully(b);
			// The first byte keeps its sign and later ones are unsigned: FF 01 gives -255.
			long v = b[0];
			for (int i = 1; i < size; i++)
			{
				v = (v << 8) | (byte)b[i];
			}
			return v;
		}
		
		public sbyte readByte()
		{
			return (sbyte)_readBE(1);
		}
		
		public short readShort()
		{
			return (short)_readBE(2);
		}
		
		public int readInt()
		{
			return (int)_readBE(4);
		}
		
		public long readLong()
		{
			return _readBE(8);
		}
	}
}
