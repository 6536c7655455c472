/*
 * Small helpers for powers of two, a stateful pseudo-random generator, byte-order swapping,
 * Shift_JIS conversion, and opening files and bitmaps. toByteArray turns strings into Shift_JIS
 * bytes, and toPointerChar copies those into null-terminated unmanaged buffers for the ANSI calls.
 * The string overloads of the file and bitmap helpers go through toPointerChar. RND_get keeps its
 * state in RND_type and RND_count between calls, and RND_getAry builds on it.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace solvevan
{
	public unsafe class TULib
	{
		public static int RND_type;
		public static int RND_count;
		public static int pow_2(int n) {
			int r, p;

			// Returns 0 for negative n and otherwise doubles 1 n times, so n 3 gives 8.
			if (n < 0) {
				p = 0;
			} else {
				r = 1;
				for (;;) {
					n = n - 1;
					if (n < 0) break;
					r *= 2;
				}
				p = r;
			}
			return p;
		}
		public static int toPow2(float v) {
			int r;
			int n = (int)v;
			// Fractions round up first: 2.5 becomes 3, then 4, while a whole 4.0 stays 4.
			if ((float)n == v) {
				r = toPow2(n);
			} else {
				r = toPow2((int)(v + 1));
			}
			return r;
		}
		public static int toPow2(int v) {
			int p;
			// This test holds for powers of two and also for 0, which is returned as is.
			if ((v & (v - 1)) == 0) {
				p = v;
			} else {
				int f = 0;
				int n;
				// Counts how many right shifts empty v; for 5 that is 3 shifts (f ends at 4), giving
				// 1 << 3 = 8, so values between powers round up.
				do {
					n = v >> f;
					f = f + 1;
				} while (n > 0);
				p = 1 << (f - 1);
			}
			return p;
		}
		public static int RND_get(int n) {
			int r;
			if (n <= 1) {
				r = 0;
			} else {
				// The state is reset only when RND_count leaves 1..2047. Starting from 0 and 0
				// with n 10, RND_type becomes 10, RND_count becomes 1, n1 is 1561650080 and the
				// result is 0, and RND_count then moves on to 11.
				if ((RND_count < 1) || (RND_count > 2047)) {
					RND_count = RND_count % 2047;
					RND_type = RND_type + n;
				}
				if ((RND_type < 0) || (RND_type > 65535)) {
					RND_type = RND_type % 65535;
				}
				RND_count++;
				// RND_type stays within 0..65535 and RND_count is positive, so n1 and the result
				// are never negative.
				int n1 = (1561650090 - RND_type) / RND_count;
				RND_count = RND_count + n;
				r = (n1 % n);
			}
			return r;
		}
		public static int[] RND_getAry(int n) {
			int[] l = null;
			l = new int[n];
			int i;
			// The array starts as 0..n-1 and afterwards entries are only swapped, so the result is
			// a permutation of 0..n-1; n 0 gives an empty array.
			for (i = 0; i < n; i++) {
				l[i] = i;
			}
			for (i = 0; i < n; i++) {
				int r = RND_get(n);
				int t = l[r];
				l[r] = l[i];
				l[i] = t;
			}
			return l;
		}
		public static void* CreateFileA(string sFileName, uint dwDesiredAccess, uint dwCreationDisposition) {
			return CreateFileA(toPointerChar(sFileName), dwDesiredAccess, dwCreationDisposition);
		}
		public static void* CreateFileA(sbyte* sFileName, uint dwDesiredAccess, uint dwCreationDisposition) {
			void* r;

			// Opens with no sharing, no security attributes and no template, and returns the raw
			// handle from the call.
			void* f = Module1.CreateFileA(sFileName, dwDesiredAccess, 0, null, dwCreationDisposition, 128, null);
			r = f;
			return r;
		}
		public static void* CreateFile_read(string fn) {
			return CreateFileA(fn, 0x80000000, 3);
		}
		public static void* CreateFile_read(sbyte* fn) {
			return CreateFileA(fn, 0x80000000, 3);
		}
		public static void* CreateFile_write(string fn) {
			return CreateFileA(fn, 0x40000000, 2);
		}
		public static void* CreateFile_write(sbyte* fn) {
			return CreateFileA(fn, 0x40000000, 2);
		}
		public static void* loadBitmap(sbyte* fn) {
			return Module1.LoadImageA(null, fn, 0, 0, 0, 0x2010);
		}
		public static void* loadBitmap(string fn) {
			return loadBitmap(toPointerChar(fn));
		}
		/// <summary>
		/// Reverses all eight bytes: each 32-bit half is byte-reversed and the two halves trade
		/// places.
		/// </summary>
		public static ulong swapHighLow(ulong v) {
			ulong r;
			int v1 = (int)(v >> 32);
			int v0 = (int)(v & 0xffffffff);
			r = swapHighLow(v1) | (ulong)swapHighLow(v0) << 32;
			return r;
		}
		public static ulong swapHighLow(long v) {
			ulong uv;
			uv = (ulong)v;
			ulong r;
			int v1 = (int)(uv >> 32);
			int v0 = (int)(uv & 0xffffffff);
			r = swapHighLow(v1) | (ulong)swapHighLow(v0) << 32;
			return r;
		}
		public static uint swapHighLow(int v) {
			unchecked {
				uint uv;
				uv = (uint)v;
				uint r;
				short v1 = (short)(uv >> 16);
				short v0 = (short)(uv & 0xffff);
				// 0x12345678 splits into 0x1234 and 0x5678, which become 0x3412 and 0x7856, giving
				// 0x78563412.
				r = swapHighLow(v1) | (uint)swapHighLow(v0) << 16;
				return r;
			}
		}
		public static ushort swapHighLow(short v) {
			ushort uv;
			uv = (ushort)v;
			ushort r;
			r = (ushort)((uv >> 8) | (ushort)(uv & 0xff) << 8);
			return r;
		}
		public static int isZen(sbyte c) {
			byte b;
			b = (byte)c;
			int r;
			// These are the Shift_JIS lead-byte ranges, so 1 means c starts a two-byte character.
			if (((b >= 0x81) && (b <= 0x9f)) || ((b >= 0xe0) && (b <= 0xfc))) {
				r = 1;
			} else {
				r = 0;
			}
			return r;
		}
		public static byte[] toByteArray(string s) {
			byte[] bx;
			bx = Encoding.GetEncoding(932/* Shift_JIS */).GetBytes(s);
			return bx;
		}
		public static sbyte[] toSByteArray(string s) {
			byte[] bx = null;
			sbyte[] sy;
			bx = toByteArray(s);
			sy = new sbyte[bx.Length];
			// Each byte keeps its bit pattern, so values above 0x7f become negative.
			for (int i = bx.Length - 1; i >= 0; i--) {
				sy[i] = (sbyte)bx[i];
			}
			return sy;
		}
		public static sbyte* toPointerChar(string s) {
			sbyte* pc;
			// The buffer comes from the unmanaged heap and must be released with
			// Marshal.FreeHGlobal by the caller. It holds the Shift_JIS bytes and a 0, as the
			// ANSI calls read them (StringToHGlobalAnsi gives UTF-8 off Windows); null stays null.
			if (s == null) return null;
			byte[] bx = toByteArray(s);
			IntPtr ip = Marshal.AllocHGlobal(bx.Length + 1);
			Marshal.Copy(bx, 0, ip, bx.Length);
			Marshal.WriteByte(ip, bx.Length, 0);
			pc = (sbyte*)ip.ToPointer();
			return pc;
		}
		public static sbyte* toPointerChar(char[] ca, int index, int count) {
			// The returned buffer is unmanaged, as with the string overload, and is the caller's
			// to free.
			return toPointerChar(new string(ca, index, count));
		}
	}
}
