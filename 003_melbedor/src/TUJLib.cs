/*
 * Static helpers used across the program: packing two ints into a long, growing and joining arrays
 * by copying, run-length packing of sbyte and short arrays, integer 2D and 3D vector, angle and
 * line geometry, and reading tab-separated number files into arrays. The add and resize helpers
 * build a new array whenever they grow one, so callers must keep the returned reference; several
 * of them return an operand unchanged when the other one is null. Lines travel as long triples (A,
 * B, C) meaning A*y + B*x + C = 0, and intersections as (divisor, y numerator, x numerator);
 * getLineEquation_point_yx, getPointOfIntersection, getCrossOfSegment and the rectangle tests pass
 * these to each other. getLine_CenterVectorLen and getPolygon_LineD write into shared static
 * buffers, so each call overwrites what the previous call returned. File data flows from
 * readFileBytes through BytesToJStringArray into lines, which are split on tabs and handed to
 * parseInt or parseFloat.
 */
using System.Runtime.InteropServices;
using System;



internal partial class TUJLib {
	
	/// <summary>
	/// Eight-int output buffer of getPolygon_LineD, created on its first call and then reused;
	/// every call overwrites it and returns the same reference, so a caller must copy the values
	/// before calling again.
	/// </summary>
	static public int[] m_getPolygon_LineD;
	/// <summary>
	/// Four-int buffer reused by getLine_CenterVectorLen; getPolygon_CenterVectorLenD reads it
	/// right away, before anything else can overwrite it.
	/// </summary>
	static public int[] m_getLine_CenterVectorLen = new int[4];
	
	/// <summary>
	/// v1 becomes the high 32 bits and v0 the low 32 bits, e.g. toLong(-1, 2) = 0x00000002FFFFFFFF.
	/// </summary>
	static public long toLong (int v0, int v1) {
		long s = v1;
		
		s = s << 32;
		// The mask is needed because v0 is sign-extended when widened; without it a negative v0
		// would set all 32 high bits and wipe out v1.
		s = s | (v0 & 0xFFFFFFFFL);
		
		return s;
	}
	
	
	/// <summary>
	/// idx 0 gives the low word; any other idx gives the high word. The (int) casts keep 32 bits,
	/// so toInt(toLong(a, b), 0) == a and toInt(toLong(a, b), 1) == b.
	/// </summary>
	static public int toInt (long v, int idx) {
		int s;
		
		if (idx == 0) {
			s = (int) (v & 0xFFFFFFFFL);
		} else {
			s = (int) (v >> 32);
		}
		return s;
	}
	
	
	/// <summary>
	/// Unpacks, adds a to one half and repacks. In the default unchecked context an overflow wraps
	/// inside that half and never carries into the other one.
	/// </summary>
	static public long addInt (long v, int idx, int a) {
		int lo = toInt(v, 0);
		int hi = toInt(v, 1);
		
		if (idx == 0) {
			lo += a;
		} else {
			hi += a;
		}
		return toLong(lo, hi);
	}
	
	
	/// <summary>
	/// Copies every char of wca2 into wca1 from off and returns the index just past the last copy,
	/// so calls can be chained; wca1 needs at least off + wca2.Length elements or indexing throws.
	/// </summary>
	static public int strcat (char[] wca1, int off, char[] wca2) {
		int i;
		
		for (i = 0; i < wca2.Length; i++) {
			wca1[off] = wca2[i];
			off++;
		}
		return off;
	}
	
	
	static public void ArraysFill (int[] a, int val) {
		int i;
		
		for (i = a.Length - 1; i >= 0; i--) {
			a[i] = val;
		}
	}
	
	
	/// <summary>
	/// The abs overloads negate anything not above zero; for the minimum long or int value,
	/// negation in an unchecked context gives back the same negative number.
	/// </summary>
	static public long abs (long n) {
		return (n > 0) ? n : -n;
	}
	
	
	static public float abs (float n) {
		return (n > 0) ? n : -n;
	}
	
	
	static public int abs (int n) {
		return (n > 0) ? n : -n;
	}
	
	
	/// <summary>
	/// A null array counts as empty, so arrayadd(null, v) gives a one-element array; arrayresize
	/// allocates a fresh array, leaving the input untouched.
	/// </summary>
	static public string[] arrayadd (string[] a, string v) {
		int n;
		string[] b = null;
		
		n = 1;
		if (a != null) {
			n += a.Length;
		}
		b = arrayresize(a, n);
		b[n - 1] = v;
		
		return b;
	}
	
	
	static public J_String[] arrayadd (J_String[] a, J_String v) {
		int n;
		J_String[] b = null;
		
		n = 1;
		if (a != null) {
			n += a.Length;
		}
		b = arrayresize(a, n);
		b[n - 1] = v;
		
		return b;
	}
	
	
	static public short[] arrayadd (short[] a, short v) {
		int n;
		short[] b = null;
		
		n = 1;
		if (a != null) {
			n += a.Length;
		}
		b = arrayresize(a, n);
		b[n - 1] = v;
		
		return b;
	}
	
	
	static public int[] arrayadd (int[] a, int v) {
		int n;
		int[] b = null;
		
		n = 1;
		if (a != null) {
			n += a.Length;
		}
		// arrayresize_copy always allocates a new array and accepts null, so the caller's array is
		// never changed.
		b = arrayresize_copy(a, n);
		b[n - 1] = v;
		
		return b;
	}
	
	
	/// <summary>
	/// Appends len elements of b starting at idx. With a null a the result is just that slice; with
	/// a null b, a itself is returned rather than a copy; both null give null.
	/// </summary>
	static public float[] arrayadd (float[] a, float[] b, int idx, int len) {
		float[] s;
		float[] c = null;
		
		if (a == null) {
			if (b == null) {
				s = null;
			} else {
				s = arrayresize_idx(b, idx, len);
			}
		} else if (b == null) {
			s = a;
		} else {
			c = arrayresize(a, a.Length + len);
			JSystem.arraycopy(b, idx, c, a.Length, len);
			s = c;
		}
		return s;
	}
	
	
	static public float[] arrayadd (float[] a, float v) {
		int n;
		float[] b = null;
		
		n = 1;
		if (a != null) {
			n += a.Length;
		}
		b = arrayresize(a, n);
		b[n - 1] = v;
		
		return b;
	}
	
	
	/// <summary>
	/// Appends a pair at the end; Array.Resize treats a null array as empty, so {1, 2} becomes {1,
	/// 2, v0, v1} and null becomes {v0, v1}.
	/// </summary>
	static public int[] arrayadd (int[] a, int v0, int v1) {
		int n;
		int[] b = null;
		
		n = 2;
		if (a != null) {
			n += a.Length;
		}
		b = arrayresize(a, n);
		b[n - 2] = v0;
		b[n - 1] = v1;
		
		return b;
	}
	
	
	/// <summary>
	/// Same result as arrayadd(int[], int), but grown through Array.Resize instead of
	/// arrayresize_copy.
	/// </summary>
	static public int[] arrayappend (int[] a, int v) {
		int n;
		int[] b = null;
		
		n = 1;
		if (a != null) {
			n += a.Length;
		}
		b = arrayresize(a, n);
		b[n - 1] = v;
		
		return b;
	}
	
	
	/// <summary>
	/// Appends len floats of b from idx, each truncated toward zero by arraycopy, e.g. a = {5}, b =
	/// {1.7, -2.9}, idx 0, len 2 gives {5, 1, -2}; a null b returns a as it is.
	/// </summary>
	static public int[] arrayadd (int[] a, float[] b, int idx, int len) {
		int[] c = null;
		
		if (b == null) return a;
		
		if (a == null) {
			a = new int[0];
		}
		c = arrayresize(a, a.Length + len);
		arraycopy(b, idx, c, a.Length, len);
		
		return c;
	}
	
	
	static public int[] arrayadd (int[] a, float[] b) {
		int[] c = null;
		
		if (b == null) return a;
		
		if (a == null) {
			a = new int[0];
		}
		c = arrayresize(a, a.Length + b.Length);
		
		return arraycopy(b, 0, c, a.Length, b.Length);
	}
	
	
	/// <summary>
	/// Plain concatenation: a null operand returns the other array by reference, both null return
	/// null, otherwise a new array holds a followed by b. The sbyte, long and int overloads below
	/// follow the same rule.
	/// </summary>
	static public float[] arrayadd (float[] a, float[] b) {
		float[] s;
		float[] c = null;
		
		if (a == null) {
			s = b;
		} else if (b == null) {
			s = a;
		} else {
			c = arrayresize(a, a.Length + b.Length);
			JSystem.arraycopy(b, 0, c, a.Length, b.Length);
			s = c;
		}
		return s;
	}
	
	
	static public sbyte[] arrayadd (sbyte[] a, sbyte[] b) {
		sbyte[] s;
		sbyte[] c = null;
		
		if (a == null) {
			s = b;
		} else if (b == null) {
			s = a;
		} else {
			c = arrayresize(a, a.Length + b.Length);
			JSystem.arraycopy(b, 0, c, a.Length, b.Length);
			s = c;
		}
		return s;
	}
	
	
	static public long[] arrayadd (long[] a, long[] b) {
		long[] s;
		long[] c = null;
		
		if (a == null) {
			s = b;
		} else if (b == null) {
			s = a;
		} else {
			c = arrayresize(a, a.Length + b.Length);
			JSystem.arraycopy(b, 0, c, a.Length, b.Length);
			s = c;
		}
		return s;
	}
	
	
	static public int[] arrayadd (int[] a, int[] b, int idx, int len) {
		int[] s;
		int[] c = null;
		
		if (a == null) {
			if (b == null) {
				s = null;
			} else {
				s = arrayresize_idx(b, idx, len);
			}
		} else if (b == null) {
			s = a;
		} else {
			c = arrayresize(a, a.Length + len);
			JSystem.arraycopy(b, idx, c, a.Length, len);
			s = c;
		}
		return s;
	}
	
	
	static public int[] arrayadd (int[] a, int[] b) {
		int[] s;
		int[] c = null;
		
		if (a == null) {
			s = b;
		} else if (b == null) {
			s = a;
		} else {
			c = arrayresize(a, a.Length + b.Length);
			JSystem.arraycopy(b, 0, c, a.Length, b.Length);
			s = c;
		}
		return s;
	}
	
	
	/// <summary>
	/// Copies length floats into ints with (int) casts, which truncate toward zero; a length of
	/// zero or less copies nothing. Returns dst so it can be used in an expression.
	/// </summary>
	static public int[] arraycopy (float[] src, int src_position, int[] dst, int dst_position, int length) {
		while (length-- > 0) {
			dst[dst_position] = (int) src[src_position];
			dst_position++;
			src_position++;
		}
		return dst;
	}
	
	
	/// <summary>
	/// Array.Resize creates an array of the new length, copies the common prefix and zero-fills any
	/// new slots; a null src gives a new zero-filled array.
	/// </summary>
	static public uint[] arrayresize (uint[] src, int length) {
		System.Array.Resize<uint>(ref src, length);
		return src;
	}
	
	
	static public int[] arrayresize (int[] src, int length) {
		System.Array.Resize<int>(ref src, length);
		return src;
	}
	
	
	/// <summary>
	/// The resize overloads below share one pattern: allocate length slots and copy min(length,
	/// src.Length) elements, so shrinking cuts off the tail and growing leaves default values at
	/// the end; a null src gives an array of defaults.
	/// </summary>
	static public JObject[] arrayresize (JObject[] src, int length) {
		JObject[] s = null;
		
		s = new JObject[length];
		if (src != null) {
			JSystem.arraycopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	static public string[] arrayresize (string[] src, int length) {
		string[] s = null;
		
		s = new string[length];
		if (src != null) {
			JSystem.arraycopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	static public J_String[] arrayresize (J_String[] src, int length) {
		J_String[] s = null;
		
		s = new J_String[length];
		if (src != null) {
			JSystem.arraycopy((JObject[]) src, 0, (JObject[]) s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	static public System.ValueType[] arrayresize (System.ValueType[] src, int length) {
		System.ValueType[] s = null;
		
		s = new System.ValueType[length];
		if (src != null) {
			JSystem.arraycopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	static public byte[] arrayresize (byte[] src, int length) {
		byte[] s = null;
		
		s = new byte[length];
		if (src != null) {
			JSystem.arraycopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	/// <summary>
	/// Fills the whole new array with v first and then copies the old prefix over it, so only the
	/// added tail keeps v: src {1, 2}, length 4, v 9 gives {1, 2, 9, 9}.
	/// </summary>
	static public float[] arrayresize (float[] src, int length, float v) {
		int i;
		float[] s = null;
		
		s = new float[length];
		for (i = 0; i < length; i++) {
			s[i] = v;
		}
		if (src != null) {
			JSystem.arraycopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	static public float[] arrayresize (float[] src, int length) {
		float[] s = null;
		
		s = new float[length];
		if (src != null) {
			JSystem.arraycopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	static public long[] arrayresize (long[] src, int length, long v) {
		int i;
		long[] s = null;
		
		s = new long[length];
		for (i = 0; i < length; i++) {
			s[i] = v;
		}
		if (src != null) {
			JSystem.arraycopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	static public long[] arrayresize (long[] src, int length) {
		long[] s = null;
		
		s = new long[length];
		if (src != null) {
			JSystem.arraycopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	static public int[] arrayresize (int[] src, int length, int v) {
		int i;
		int[] s = null;
		
		s = new int[length];
		for (i = 0; i < length; i++) {
			s[i] = v;
		}
		if (src != null) {
			JSystem.arraycopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	static public int[] arrayresize_copy (int[] src, int length) {
		int[] s = null;
		
		s = new int[length];
		if (src != null) {
			JSystem.arraycopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	/// <summary>
	/// v is cast to short for every slot, keeping only its low 16 bits.
	/// </summary>
	static public short[] arrayresize (short[] src, int length, int v) {
		int i;
		short[] s = null;
		
		s = new short[length];
		for (i = 0; i < length; i++) {
			s[i] = (short) v;
		}
		if (src != null) {
			JSystem.arraycopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	static public short[] arrayresize (short[] src, int length) {
		short[] s = null;
		
		s = new short[length];
		if (src != null) {
			JSystem.arraycopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	/// <summary>
	/// v is cast to sbyte, keeping only its low 8 bits.
	/// </summary>
	static public sbyte[] arrayresize (sbyte[] src, int length, int v) {
		int i;
		sbyte[] s = null;
		
		s = new sbyte[length];
		for (i = 0; i < length; i++) {
			s[i] = (sbyte) v;
		}
		if (src != null) {
			JSystem.arraycopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	static public sbyte[] arrayresize (sbyte[] src, int length) {
		sbyte[] s = null;
		
		s = new sbyte[length];
		if (src != null) {
			JSystem.arraycopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	/// <summary>
	/// Copies from src starting at idx into the front of a new array of length elements; callers
	/// keep idx + length within src.
	/// </summary>
	static public float[] arrayresize_idx (float[] src, int idx, int length) {
		float[] s = null;
		
		s = new float[length];
		if (src != null) {
			JSystem.arraycopy(src, idx, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	static public int[] arrayresize_idx (int[] src, int idx, int length) {
		int[] s = null;
		
		s = new int[length];
		if (src != null) {
			JSystem.arraycopy(src, idx, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	/// <summary>
	/// Reverses a in place through a temporary copy and returns the same array: for {1, 2, 3}, a[2]
	/// = b[0] = 1, a[1] = b[1] = 2, a[0] = b[2] = 3, giving {3, 2, 1}.
	/// </summary>
	static public int[] arrayreverse (int[] a) {
		int i, n;
		int[] b = null;
		
		n = a.Length;
		b = new int[n];
		JSystem.arraycopy(a, 0, b, 0, n);
		for (i = n - 1; i >= 0; i--) {
			a[i] = b[n - i - 1];
		}
		return a;
	}
	
	
	/// <summary>
	/// Joins two jagged arrays; jagresize and jagcopy copy every row of both into new row arrays,
	/// so the result shares no rows with a or b.
	/// </summary>
	static public float[][] jagadd (float[][] a, float[][] b) {
		float[][] s;
		float[][] c = null;
		
		if (a == null) {
			s = b;
		} else if (b == null) {
			s = a;
		} else {
			c = jagresize(a, a.Length + b.Length);
			jagcopy(b, 0, c, a.Length, b.Length);
			s = c;
		}
		return s;
	}
	
	
	static public int[][] jagadd (int[][] a, int[][] b) {
		int[][] s;
		int[][] c = null;
		
		if (a == null) {
			s = b;
		} else if (b == null) {
			s = a;
		} else {
			c = jagresize(a, a.Length + b.Length);
			jagcopy(b, 0, c, a.Length, b.Length);
			s = c;
		}
		return s;
	}
	
	
	/// <summary>
	/// Makes a new outer array and deep-copies the first rows into it; slots beyond the copied rows
	/// stay null.
	/// </summary>
	static public char[][] jagresize (char[][] src, int length) {
		char[][] s = null;
		
		s = new char[length][];
		if (src != null) {
			jagcopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	static public float[][] jagresize (float[][] src, int length) {
		float[][] s = null;
		
		s = new float[length][];
		if (src != null) {
			jagcopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	static public int[][] jagresize (int[][] src, int length) {
		int[][] s = null;
		
		s = new int[length][];
		if (src != null) {
			jagcopy(src, 0, s, 0, (length < src.Length ? length: src.Length));
		}
		return s;
	}
	
	
	/// <summary>
	/// Walks from the last row to the first as len counts down, allocating a new row for each
	/// non-null source row and copying its contents; a null source row leaves the destination slot
	/// unchanged.
	/// </summary>
	static public void jagcopy (char[][] src, int src_position, char[][] dst, int dst_position, int len) {
		int si, di, n;
		
		while (len-- > 0) {
			si = len + src_position;
			if (src[si] == null) continue;
			n = src[si].Length;
			di = len + dst_position;
			dst[di] = new char[n];
			JSystem.arraycopy(src[si], 0, dst[di], 0, n);
		}
	}
	
	
	static public void jagcopy (float[][] src, int src_position, float[][] dst, int dst_position, int len) {
		int si, di, n;
		
		while (len-- > 0) {
			si = len + src_position;
			if (src[si] == null) continue;
			n = src[si].Length;
			di = len + dst_position;
			dst[di] = new float[n];
			JSystem.arraycopy(src[si], 0, dst[di], 0, n);
		}
	}
	
	
	static public void jagcopy (int[][] src, int src_position, int[][] dst, int dst_position, int len) {
		int si, di, n;
		
		while (len-- > 0) {
			si = len + src_position;
			if (src[si] == null) continue;
			n = src[si].Length;
			di = len + dst_position;
			dst[di] = new int[n];
			JSystem.arraycopy(src[si], 0, dst[di], 0, n);
		}
	}
	
	
	/// <summary>
	/// Scales v to length l with rounded components and adds it into p in place, returning p, or
	/// null when either array is null: p = {0, 0}, v = {3, 4}, l = 10 gives {6, 8}.
	/// </summary>
	static public int[] addVector (int[] p, int[] v, float l) {
		if (p == null || v == null) return null;
		
		return addVector(p, getVector_Len(v, l));
	}
	
	
	static public int[] addVector (int pz, int py, int px, int vz, int vy, int vx, int l) {
		return addVector(pz, py, px, getVector_Len(vz, vy, vx, (float) l));
	}
	
	
	static public int[] addVector (int[] p, int[] v, int l) {
		if (p == null || v == null) return null;
		
		return addVector(p, getVector_Len(v, (float) l));
	}
	
	
	/// <summary>
	/// Builds a new z, y, x array, so none of the inputs are changed.
	/// </summary>
	static public int[] addVector (int pz, int py, int px, int[] v) {
		int[] s = null;
		
		s = new int[3];
		s[0] = pz + v[0];
		s[1] = py + v[1];
		s[2] = px + v[2];
		
		return s;
	}
	
	
	/// <summary>
	/// Adds v into p in place and returns p; the loop runs over p's length, so v must be at least
	/// as long.
	/// </summary>
	static public int[] addVector (int[] p, int[] v) {
		int i;
		
		for (i = 0; i < p.Length; i++) {
			p[i] += v[i];
		}
		
		return p;
	}
	
	
	/// <summary>
	/// Scales v to length l as unrounded floats in a new array, then adds p into that array, so
	/// neither p nor v changes.
	/// </summary>
	static public float[] addVector_f (int[] p, int[] v, float l) {
		if (p == null || v == null) return null;
		
		return addVector_f(p, getVector_Len_f(v, l));
	}
	
	
	/// <summary>
	/// The reverse of addVector: p is added into v, v is changed and returned, and the loop runs
	/// over v's length.
	/// </summary>
	static public float[] addVector_f (int[] p, float[] v) {
		int i;
		
		for (i = 0; i < v.Length; i++) {
			v[i] += p[i];
		}
		
		return v;
	}
	
	
	/// <summary>
	/// Compares directions regardless of length: both vectors are divided by their GCD, and 2 means
	/// the same direction, 1 opposite, 0 otherwise. {2, 4, 6} and {-1, -2, -3} reduce to {1, 2, 3}
	/// and {-1, -2, -3} and give 1. reduction changes the caller's arrays, and only the first three
	/// elements are compared.
	/// </summary>
	static public int compareVector (int[] a, int[] b) {
		int s;
		
		a = reduction(a);
		b = reduction(b);
		
		if (a[0] == b[0] && a[1] == b[1] && a[2] == b[2]) {
			s = 2;
		} else if (a[0] == -b[0] && a[1] == -b[1] && a[2] == -b[2]) {
			s = 1;
		} else {
			s = 0;
		}
		return s;
	}
	
	
	/// <summary>
	/// Keeps all of a, then adds each value of b that is not found in a. Only a is searched, so
	/// repeats within b remain: a = {1, 2}, b = {2, 3, 3} gives {1, 2, 3, 3}.
	/// </summary>
	static public int[] composeArray (int[] a, int[] b) {
		int i, n;
		int[] s = null;
		
		s = new int[a.Length + b.Length];
		JSystem.arraycopy(a, 0, s, 0, a.Length);
		n = a.Length;
		
		for (i = 0; i < b.Length; i++) {
			if (searchIndex(a, b[i]) == -1) {
				s[n] = b[i];
				n++;
			}
		}
		
		return arrayresize(s, n);
	}
	
	
	/// <summary>
	/// Run-length packing: values are written as they are, and right after two equal values come
	/// one or more count entries, each 127 meaning 127 more copies, ending with a count of 0 to 126
	/// further copies. {5, 5, 5, 5, 7} packs to {5, 5, 2, 7}; an empty input gives an empty array.
	/// </summary>
	static public sbyte[] compressSB (sbyte[] src) {
		int idx, cnt;
		sbyte[] s = null;
		int v, i, last;
		int len = src.Length;
		
		s = new sbyte[len * 2];
		idx = 0;
		last = 0;
		// cnt -2 means nothing has been written yet, -1 means the last entry written is a plain
		// value, and 0 or more counts extra copies of last after a written pair.
		cnt = -2;
		
		for (i = 0; i < len; i++) {
			v = src[i];
			if (cnt >= 0) {
				if (last == v) {
					cnt++;
					// At 127 extra copies a full count entry is written and counting restarts at
					// 0, so a final count never reaches 127 and decompressSB can tell the two
					// kinds apart.
					if (cnt == 127) {
						s[idx] = 127;
						idx++;
						cnt = 0;
					}
					continue;
				}
				// A different value ends the run: its count is written, even when 0, so the
				// unpacker knows the pair's counts are over, and then the new value is written as
				// a plain value.
				s[idx] = (sbyte) cnt;
				idx++;
				s[idx] = (sbyte) v;
				idx++;
				cnt = -1;
				continue;
			}
			// A new value is compared with the entry just written, which at this point is always a
			// plain value; a match starts a run.
			if (cnt != -2 && s[idx - 1] == v) {
				cnt = 0;
				last = v;
			} else {
				cnt = -1;
			}
			s[idx] = (sbyte) v;
			idx++;
		}
		
		// A run that ends the input writes its final count only when it is above zero, so {7, 7}
		// packs to {7, 7}; decompressSB treats a missing count as zero.
		if (cnt > 0) {
			s[idx] = (sbyte) cnt;
			idx++;
		}
		
		return arrayresize(s, idx);
	}
	
	
	/// <summary>
	/// Same packing as compressSB for shorts, with 32767 as the count limit; the buffer is twice
	/// the input length, as there.
	/// </summary>
	static public short[] compressSW (short[] src) {
		int idx, cnt;
		short[] s = null;
		
		// Forces a full garbage collection before the buffer of twice the input length is
		// allocated.
		System.GC.Collect();
		
		int v, i, last;
		int len = src.Length;
		
		s = new short[len * 2];
		idx = 0;
		last = 0;
		cnt = -2;
		
		for (i = 0; i < len; i++) {
			v = src[i];
			if (cnt >= 0) {
				if (last == v) {
					cnt++;
					if (cnt == 32767) {
						s[idx] = 32767;
						idx++;
						cnt = 0;
					}
					continue;
				}
				s[idx] = (short) cnt;
				idx++;
				s[idx] = (short) v;
				idx++;
				cnt = -1;
				continue;
			}
			if (cnt != -2 && s[idx - 1] == v) {
				cnt = 0;
				last = v;
			} else {
				cnt = -1;
			}
			s[idx] = (short) v;
			idx++;
		}
		
		if (cnt > 0) {
			s[idx] = (short) cnt;
			idx++;
		}
		
		return arrayresize(s, idx);
	}
	
	
	/// <summary>
	/// Two passes over the packed data: the first adds up the output size, the second fills an
	/// array of exactly that size. state below zero means the previous entry was no plain value to
	/// compare, either at the start or just after a run's counts.
	/// </summary>
	static public sbyte[] decompressSB (sbyte[] src) {
		int i, j, n, k, size, state;
		sbyte[] s = null;
		sbyte v;
		int len = src.Length;
		
		size = 0;
		state = -2;
		for (i = 0; i < len; i++, size++) {
			// A pair of equal consecutive plain values means count entries follow; any other value
			// just adds one to size.
			if (state < 0 || src[i - 1] != src[i]) {
				state = 0;
				continue;
			}
			// Each 127 entry adds 127 copies; the first entry that is not 127 is the final count
			// and is consumed here too. For {5, 5, 2, 7}: 1 + 1 + 2 + 1 = 5.
			while (++i < len && src[i] == 127) {
				size += 127;
			}
			if (i < len) {
				size += src[i];
			}
			state = -1;
		}
		
		s = new sbyte[size];
		state = -2;
		k = 0;
		for (i = 0; i < len; i++) {
			s[k] = src[i];
			k++;
			if (state < 0 || src[i - 1] != src[i]) {
				state = 0;
				continue;
			}
			v = src[i];
			while (++i < len && src[i] == 127) {
				for (j = 0; j < 127; j++) {
					s[k] = v;
					k++;
				}
			}
			// Packed data may end right after a pair or after 127 entries with no final count;
			// that run then has nothing more to add.
			if (i >= len) break;
			for (n = 0; n < src[i]; n++) {
				s[k] = v;
				k++;
			}
			state = -1;
		}
		
		return s;
	}
	
	
	/// <summary>
	/// Same two-pass unpacking as decompressSB, with 32767 as the full count entry, and a forced
	/// collection before the output array is allocated.
	/// </summary>
	static public short[] decompressSW (short[] src) {
		int i, j, n, k, size, state;
		short[] s = null;
		short v;
		int len = src.Length;
		
		size = 0;
		state = -2;
		for (i = 0; i < len; i++, size++) {
			if (state < 0 || src[i - 1] != src[i]) {
				state = 0;
				continue;
			}
			while (++i < len && src[i] == 32767) {
				size += 32767;
			}
			if (i < len) {
				size += src[i];
			}
			state = -1;
		}
		
		System.GC.Collect();
		s = new short[size];
		state = -2;
		k = 0;
		for (i = 0; i < len; i++) {
			s[k] = src[i];
			k++;
			if (state < 0 || src[i - 1] != src[i]) {
				state = 0;
				continue;
			}
			v = src[i];
			while (++i < len && src[i] == 32767) {
				for (j = 0; j < 32767; j++) {
					s[k] = v;
					k++;
				}
			}
			if (i >= len) break;
			for (n = 0; n < src[i]; n++) {
				s[k] = v;
				k++;
			}
			state = -1;
		}
		
		return s;
	}
	
	
	/// <summary>
	/// Removes repeated (y, x) pairs and keeps the first of each in input order: {1, 2, 3, 4, 1, 2}
	/// gives {1, 2, 3, 4}. Only the idx values already kept are searched, and a must have an even
	/// length.
	/// </summary>
	static public int[] eraseRepeat2 (int[] a) {
		int i, idx;
		int[] s = null;
		
		if (a == null) return null;
		
		s = new int[a.Length];
		
		idx = 0;
		
		for (i = 0; i < a.Length; i += 2) {
			if (searchIndex2(s, a[i + 0], a[i + 1], idx) < 0) {
				s[idx] = a[i + 0];
				idx++;
				s[idx] = a[i + 1];
				idx++;
			}
		}
		
		return arrayresize(s, idx);
	}
	
	
	/// <summary>
	/// Keeps the first occurrence of each value in input order, searching only the j values already
	/// kept: {3, 1, 3, 2, 1} gives {3, 1, 2}.
	/// </summary>
	static public int[] eraseRepeat (int[] a) {
		int i, j;
		int[] s = null;
		
		s = new int[a.Length];
		
		j = 0;
		
		for (i = 0; i < a.Length; i++) {
			if (searchIndex(s, a[i], j) < 0) {
				s[j] = a[i];
				j++;
			}
		}
		
		return arrayresize(s, j);
	}
	
	
	/// <summary>
	/// Erases repeated groups.
	/// </summary>
	/// <param name="a">The array.</param>
	/// <param name="n">The group size.</param>
	/// <returns>Array keeping the first of each equal group of n values.</returns>
	static public int[] eraseRepeatN (int[] a, int n) {
		int i, j, k;
		int[] s = null;
		
		s = new int[a.Length];
		
		j = 0;
		
		for (i = 0; i < a.Length; i += n) {
			// Searches only the j values already kept, group by group; a.Length must be a multiple
			// of n.
			if (searchIndexN(s, a, i, n, j) < 0) {
				for (k = 0; k < n; k++) {
					s[j] = a[i + k];
					j++;
				}
			}
		}
		
		return arrayresize(s, j);
	}
	
	
	/// <summary>
	/// Returns each value that occurs at least cnt times, once, in order of first appearance: {4,
	/// 1, 4, 2, 4, 1} with cnt 2 gives {4, 1}; a cnt of 0 or less returns every distinct value.
	/// </summary>
	static public int[] getManyList (int[] a, int cnt) {
		int i;
		int[] s = null;
		
		s = new int[0];
		
		for (i = 0; i < a.Length; i++) {
			if (getCount(a, a[i]) >= cnt) {
				s = arrayadd(s, a[i]);
			}
		}
		
		return eraseRepeat(s);
	}
	
	
	static public int getCount (int[] a, int v) {
		int i;
		int n = 0;
		
		for (i = 0; i < a.Length; i++) {
			if (a[i] == v) {
				n++;
			}
		}
		return n;
	}
	
	
	/// <summary>
	/// Searches a value.
	/// </summary>
	/// <param name="a">The array.</param>
	/// <param name="x">The value.</param>
	/// <param name="s">The number of elements to search.</param>
	/// <returns>Index of the value, or -1.</returns>
	static public int searchIndex (int[] a, int x, int s) {
		int i;
		
		for (i = 0; i < s; i++) {
			if (a[i] == x) {
				return i;
			}
		}
		return -1;
	}
	
	
	/// <summary>
	/// Searches a value.
	/// </summary>
	/// <param name="a">The array.</param>
	/// <param name="x">The value.</param>
	/// <returns>Index of the value, or -1.</returns>
	static public int searchIndex (int[] a, int x) {
		return searchIndex(a, x, a.Length);
	}
	
	
	/// <summary>
	/// Searches a y, x pair.
	/// </summary>
	/// <param name="a">The array.</param>
	/// <param name="y">The y value.</param>
	/// <param name="x">The x value.</param>
	/// <param name="s">The number of elements to search.</param>
	/// <returns>Index of the pair, or -1.</returns>
	static public int searchIndex2 (int[] a, int y, int x, int s) {
		int i;
		
		for (i = 0; i < s; i += 2) {
			if (a[i] == y && a[i + 1] == x) {
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// A null array gives -2, apart from -1 for not found.
	/// </summary>
	static public int searchIndex2 (int[] a, int y, int x) {
		int i;
		
		if (a == null) return -2;
		
		for (i = 0; i < a.Length; i += 2) {
			if (a[i] == y && a[i + 1] == x) {
				return i;
			}
		}
		return -1;
	}
	
	
	/// <summary>
	/// Searches a group of four values.
	/// </summary>
	/// <param name="a">The array.</param>
	/// <param name="x0">The first value.</param>
	/// <param name="x1">The second value.</param>
	/// <param name="x2">The third value.</param>
	/// <param name="x3">The fourth value.</param>
	/// <param name="s">The number of elements to search.</param>
	/// <returns>Index of the group, or -1.</returns>
	static public int searchIndex4 (int[] a, int x0, int x1, int x2, int x3, int s) {
		int i;
		
		for (i = 0; i < s; i += 4) {
			if (a[i] == x0 && a[i + 1] == x1 && a[i + 2] == x2 && a[i + 3] == x3) {
				return i;
			}
		}
		return -1;
	}
	
	
	/// <summary>
	/// Searches a group of n values.
	/// </summary>
	/// <param name="a">The array.</param>
	/// <param name="b">The array holding the group.</param>
	/// <param name="bi">Index of the group in b.</param>
	/// <param name="n">The group size.</param>
	/// <param name="s">The number of elements to search.</param>
	/// <returns>Index of the group, or -1.</returns>
	static public int searchIndexN (int[] a, int[] b, int bi, int n, int s) {
		int i, j;
		
		for (i = 0; i < s; i += n) {
			for (j = 0; j < n; j++) {
				if (a[i + j] != b[bi + j]) break;
				if (j + 1 == n) {
					return i;
				}
			}
		}
		return -1;
	}
	
	
	/// <summary>
	/// Searches a value in one column of rows.
	/// </summary>
	/// <param name="a">The array.</param>
	/// <param name="size">The row size.</param>
	/// <param name="clm">The column.</param>
	/// <param name="x">The value.</param>
	/// <returns>Row index, or -1.</returns>
	static public int searchIndexColumn (int[] a, int size, int clm, int x) {
		int i;
		
		for (i = 0; i * size < a.Length; i++) {
			if (a[i * size + clm] == x) {
				return i;
			}
		}
		return -1;
	}
	
	
	/// <summary>
	/// Gets the difference of two angles folded into 0 to 90 degrees.
	/// </summary>
	/// <param name="a">The Angle in Degrees.</param>
	/// <param name="b">The Angle in Degrees.</param>
	/// <returns>The difference in degrees.</returns>
	static public int diffAngle90 (int a, int b) {
		// The circle difference from 0 to 180 is folded twice, by % 180 and then min(c, 180 - c):
		// a = 10, b = 200 gives 170, then min(170, 10) = 10.
		int c = diffAngle360(a, b) % 180, d;
		if (c < (180 - c)) {
			d = c;
		} else {
			d = 180 - c;
		}
		return d;
	}
	
	
	/// <summary>
	/// Gets the difference of two angles folded into 0 to 90 degrees.
	/// </summary>
	/// <param name="a">The Angle in Degrees.</param>
	/// <param name="b">The Angle in Degrees.</param>
	/// <returns>The difference in degrees.</returns>
	static public float diffAngle90f (float a, float b) {
		float c = diffAngle360f(a, b), d;
		// A single subtraction of 180 does the work of % 180, as diffAngle360f never returns more
		// than 180.
		if (c >= 180) c -= 180;
		if (c < (180 - c)) {
			d = c;
		} else {
			d = 180 - c;
		}
		return d;
	}
	
	
	/// <summary>
	/// Gets the difference of two angles on the circle.
	/// </summary>
	/// <param name="a">The Angle in Degrees.</param>
	/// <param name="b">The Angle in Degrees.</param>
	/// <returns>The difference in degrees.</returns>
	static public int diffAngle360 (int a, int b) {
		// For angles from 0 to 360, d is the direct gap and c the gap after adding 360 to the
		// smaller angle; the smaller one wins: 350 and 10 give d = 340, c = 20, result 20.
		int c, d = abs(a - b);
		
		if (a < b) {
			a += 360;
		} else {
			b += 360;
		}
		c = abs(a - b);
		
		return (d < c) ? d : c;
	}
	
	
	/// <summary>
	/// Gets the difference of two angles on the circle.
	/// </summary>
	/// <param name="a">The Angle in Degrees.</param>
	/// <param name="b">The Angle in Degrees.</param>
	/// <returns>The difference in degrees.</returns>
	static public float diffAngle360f (float a, float b) {
		float c, d, e = abs(a - b);
		
		if (a < b) {
			a += 360;
		} else {
			b += 360;
		}
		d = abs(a - b);
		
		return (e < d) ? e : d;
	}
	
	
	static public void fillArray (int[] a, int val) {
		int i;
		
		for (i = a.Length - 1; i >= 0; i--) {
			a[i] = val;
		}
	}
	
	
	/// <summary>
	/// Gets the angle in degrees.
	/// </summary>
	/// <param name="w">Difference x.</param>
	/// <param name="v">Difference y.</param>
	/// <returns>The angle in degrees.</returns>
	static public float getAngle (int w, int v) {
		return getAngle_f(w, v);
	}
	
	
	/// <summary>
	/// Gets the angle in degrees.
	/// </summary>
	/// <param name="y0">First y coordinate.</param>
	/// <param name="x0">First x coordinate.</param>
	/// <param name="y1">Second y coordinate.</param>
	/// <param name="x1">Second x coordinate.</param>
	/// <returns>The angle in degrees.</returns>
	static public float getAngle (int y0, int x0, int y1, int x1) {
		// The y difference is passed as the first argument and the x difference as the second.
		return getAngle(y1 - y0, x1 - x0);
	}
	
	
	/// <summary>
	/// Gets the angle in degrees.
	/// </summary>
	/// <param name="w">Difference x.</param>
	/// <param name="v">Difference y.</param>
	/// <returns>The angle in degrees.</returns>
	static public float getAngle_f (float w, float v) {
		float n;
		
		// w == 0 is handled apart: 0 when v is positive, 180 otherwise, which includes v == 0.
		if (w == 0) {
			if (v > 0) {
				n = 0;
			} else {
				n = 180;
			}
		} else if (w < 0) {
			// Negating both parts turns the vector half a turn so w is positive before
			// FastMath.atan2, and the 180 is added back.
			w = -w;
			v = -v;
			n = FastMath.atan2(v, w) + 180;
		} else {
			n = FastMath.atan2(v, w);
		}
		return n;
	}
	
	
	/// <summary>
	/// Gets the angle in radians.
	/// </summary>
	/// <param name="w">Difference x.</param>
	/// <param name="v">Difference y.</param>
	/// <returns>The angle in radians.</returns>
	static public float getAngleR_f (float w, float v) {
		float n = getAngle_f(w, v) * (float)Math.PI / 180;
		
		return n;
	}
	
	
	/// <summary>
	/// Gets the angle in radians.
	/// </summary>
	/// <param name="w">Difference x.</param>
	/// <param name="v">Difference y.</param>
	/// <returns>The angle in radians.</returns>
	static public double getAngleRd (int w, int v) {
		double n;
		
		if (w == 0) {
			if (v > 0) {
				n = 0;
			} else {
				n = Math.PI;
			}
		} else if (w < 0) {
			w = -w;
			v = -v;
			// Here the arguments go to Module1.atan2 as (w, v), the reverse of the order
			// getAngle_f uses with FastMath.atan2.
			n = Module1.atan2(w, v) + Math.PI;
		} else {
			n = Module1.atan2(w, v);
		}
		return n;
	}
	
	
	/// <summary>
	/// Gets the sixteen-way direction of an angle.
	/// </summary>
	/// <param name="d">The Angle in Degrees.</param>
	/// <returns>The direction index.</returns>
	static public int getAngle16from360 (int d) {
		// Adds half a sector, 360 / 16 / 2 = 11 in integer division, then scales to sectors: d =
		// 10 gives 21 * 16 / 360 = 0, d = 12 gives 1. From 349 up to 359 the result is 16, with no
		// wrap to 0.
		int n = (d + (360 / 16 / 2)) * 16 / 360;
		
		return n;
	}
	
	
	/// <summary>
	/// Gets the angle of a vector in 0 to 360 degrees.
	/// </summary>
	/// <param name="y">Difference y.</param>
	/// <param name="x">Difference x.</param>
	/// <returns>The angle, or -1 for a zero vector.</returns>
	static public int getAngleYX360 (int y, int x) {
		// The cast truncates the angle; the -1 for a zero vector passes through unchanged.
		return (int) getAngleYX360f(y, x);
	}
	
	
	/// <summary>
	/// Gets the angle of a vector in 0 to 360 degrees.
	/// </summary>
	/// <param name="v">Vector.</param>
	/// <returns>The angle, or -1 for a zero vector.</returns>
	static public int getAngleYX360 (int[] v) {
		return getAngleYX360(v[0], v[1]);
	}
	
	
	/// <summary>
	/// Gets the angle of a vector in 0 to 360 degrees.
	/// </summary>
	/// <param name="y">Difference y.</param>
	/// <param name="x">Difference x.</param>
	/// <returns>The angle, or -1 for a zero vector.</returns>
	static public float getAngleYX360f (float y, float x) {
		float s;
		
		if (y == 0 && x == 0) {
			//error
			s = -1;
		} else {
			float a, n;
			// The second zero test catches float underflow, where y * y + x * x comes out 0 for
			// tiny nonzero inputs.
			n = (float) (y * y + x * x);
			
			if (n == 0) {
				s = -1;
			} else {
				float g = (float) (x / Math.sqrt(n));
				a = FastMath.acos(g);
				// acos of x over the length only covers half a turn; for negative y the mirror
				// value 360 - a places the vector in the other half.
				if (y >= 0) {
					s = a;
				} else {
					s = 360 - a;
				}
			}
		}
		return s;
	}
	
	
	static public float getAngleYX360f (float[] v) {
		return getAngleYX360f(v[0], v[1]);
	}
	
	
	/// <summary>
	/// Gets the angle of a vector in 0 to 360 degrees.
	/// </summary>
	/// <param name="y">Difference y.</param>
	/// <param name="x">Difference x.</param>
	/// <returns>The angle, or -1 for a zero vector.</returns>
	static public float getAngleYX360f (int y, int x) {
		float s;
		
		if (y == 0 && x == 0) {
			//error
			s = -1;
		} else {
			float a;
			// Dividing both parts by their positive GCD keeps the direction but shrinks the int
			// squares: (3000, 4000) becomes (3, 4), so n = 25.
			int g = getGCD(y, x);
			
			y = y / g;
			x = x / g;
			float n;
			
			n = y * y + x * x;
			
			if (n == 0) {
				s = -1;
			} else {
				float gk = (float) (x / Math.sqrt(n));
				a = FastMath.acos(gk);
				
				if (y >= 0) {
					s = a;
				} else {
					s = 360 - a;
				}
			}
		}
		return s;
	}
	
	
	static public float getAngleYX360f (int[] v) {
		return getAngleYX360f(v[0], v[1]);
	}
	
	
	/// <summary>
	/// Gets the midpoint of two points.
	/// </summary>
	/// <param name="a">First point.</param>
	/// <param name="b">Second point.</param>
	/// <returns>The midpoint.</returns>
	static public float[] getCenter (int[] a, int[] b) {
		float[] s = null;
		
		s = new float[2];
		
		// Averages in float so odd sums keep the half: (1, 2) and (2, 5) give (1.5, 3.5). Only the
		// first two components are used.
		s[0] = ((float) a[0] + (float) b[0]) / 2;
		s[1] = ((float) a[1] + (float) b[1]) / 2;
		
		return s;
	}
	
	
	/// <summary>
	/// Gets the greatest common divisor.
	/// </summary>
	/// <param name="a">The values.</param>
	/// <returns>The greatest common divisor of the first two or three values.</returns>
	static public int getGCD (int[] a) {
		// a must hold at least two values; a third, when present, is folded in, and anything after
		// it is ignored.
		int s, g = getGCD(a[0], a[1]);
		
		if (a.Length == 2) {
			s = g;
		} else {
			s = getGCD(g, a[2]);
		}
		
		return s;
	}
	
	
	/// <summary>
	/// Gets the greatest common divisor.
	/// </summary>
	/// <param name="a">The First value.</param>
	/// <param name="b">The Second value.</param>
	/// <returns>The Greatest common divisor.</returns>
	static public long getGCD (long a, long b) {
		long s;
		
		a = abs(a);
		b = abs(b);
		
		// gcd(0, 0) returns 1, so callers such as reduction never divide by zero.
		if (a == 0) {
			if (b == 0) {
				s = 1;
			} else {
				s = b;
			}
		} else if (b == 0) {
			s = a;
		} else if (a == 1 || b == 1) {
			s = 1;
		} else if (a == b) {
			s = a;
		} else {
			long k;
			
			// Subtraction-based Euclid on positive values: each step replaces the pair by
			// (smaller, difference) until the difference equals the smaller value. 12 and 18 go to
			// (12, 6), then 6 == min, giving 6; 3 and 5 go to (3, 2), (2, 1), giving 1.
			while (true) {
				k = getGCD_main(a, b);
				
				if (k >= 0) break;
				a = System.Math.Min(a, b);
				b = -k;
			}
			s = k;
		}
		
		return s;
	}
	
	
	/// <summary>
	/// Gets the greatest common divisor.
	/// </summary>
	/// <param name="a">The First value.</param>
	/// <param name="b">The Second value.</param>
	/// <returns>The Greatest common divisor.</returns>
	static public int getGCD (int a, int b) {
		return (int) getGCD((long) a, (long) b);
	}
	
	
	/// <summary>
	/// One step: returns the difference when it equals the smaller value, since that difference is
	/// then the GCD, and otherwise the negated difference to show that the loop must continue.
	/// </summary>
	static public long getGCD_main (long a, long b) {
		long d = abs(a - b), s;
		
		if (d == System.Math.Min(a, b)) {
			s = d;
		} else {
			s = -d;
		}
		
		return s;
	}
	
	
	/// <summary>
	/// Divides the values by their greatest common divisor.
	/// </summary>
	/// <param name="a">The Value.</param>
	/// <returns>The same array, reduced.</returns>
	static public int[] reduction (int[] a) {
		// Changes a in place and returns it; a needs at least two elements. The GCD is always
		// positive, so the signs are kept.
		int i, g = getGCD(a), n = a.Length;
		
		for (i = 0; i < n; i++) {
			a[i] /= g;
		}
		
		// When exactly one of the last two values is 0, the other is cut to its sign, so {0, -7}
		// ends as {0, -1}.
		if (a[n - 1] == 0 && a[n - 2] != 0) {
			a[n - 2] /= abs(a[n - 2]);
		}
		
		if (a[n - 2] == 0 && a[n - 1] != 0) {
			a[n - 1] /= abs(a[n - 1]);
		}
		
		return a;
	}
	
	/// <summary>
	/// Returns the two ends of a segment centred at (y, x) running along (w, v), each at distance
	/// l, as {y + dy, x + dx, y - dy, x - dx} in the shared buffer: (10, 10) with (3, 4) and l = 5
	/// gives {13, 14, 7, 6}.
	/// </summary>
	static public int[] getLine_CenterVectorLen (int y, int x, int w, int v, int l) {
		int[] s = null;
		int[] yx;
		
		yx = null;
		yx = getVector_Len(w, v, l);
		
		s = m_getLine_CenterVectorLen;
		s[0] = y + yx[0];
		s[1] = x + yx[1];
		s[2] = y - yx[0];
		s[3] = x - yx[1];
		
		return s;
	}
	
	
	/// <summary>
	/// Builds the segment and then a band d wide around it; the result is the shared
	/// m_getPolygon_LineD buffer, or null when the segment's ends coincide.
	/// </summary>
	static public int[] getPolygon_CenterVectorLenD (int y, int x, int w, int v, int l, int d) {
		int[] s = null;
		
		s = getLine_CenterVectorLen(y, x, w, v, l);
		s = getPolygon_LineD(s[0], s[1], s[2], s[3], d);
		
		return s;
	}
	
	
	/// <summary>
	/// Makes a four-corner band around the segment from (y0, x0) to (y1, x1), widened by d / 2 on
	/// each side, as y, x pairs in order around it: start side A, start side B, end side B, end
	/// side A. For (0, 0) to (0, 10) with d = 4: (-2, 0), (2, 0), (2, 10), (-2, 10).
	/// </summary>
	static public int[] getPolygon_LineD (float y0, float x0, float y1, float x1, float d) {
		int[] s = null;
		
		if (m_getPolygon_LineD == null) {
			m_getPolygon_LineD = new int[8];
		}
		s = m_getPolygon_LineD;
		
		float hx, hy, hl;
		float h, w;
		int ixw, iyh;
		
		hx = x1 - x0;
		hy = y1 - y0;
		hl = (float) Math.sqrt(hx * hx + hy * hy);
		
		if (hl == 0) return null;
		
		// (w, -h) is the half-width step: it is perpendicular to the segment direction (hy, hx),
		// as hx * hy - hy * hx = 0.
		w = hx * d / hl / 2;
		h = hy * d / hl / 2;
		
		iyh = 0;
		ixw = 0;
		// When a corner value is not whole, one is added after the truncating cast; the same
		// increments are used at the far end so both ends round alike.
		if ((int) (y0 - w) != y0 - w) {
			iyh++;
		}
		if ((int) (x0 - h) != x0 - h) {
			ixw++;
		}
		
		s[0] = (int) (y0 - w + iyh);
		// The opposite corner is measured from the rounded one by the full width, adding 0.5
		// before truncation.
		s[2] = (int) (s[0] + w * 2 + 0.5);
		s[3] = (int) (x0 - h + ixw);
		s[1] = (int) (s[3] + h * 2 + 0.5);
		
		s[6] = (int) (y1 - w + iyh);
		s[4] = (int) (s[6] + w * 2 + 0.5);
		s[5] = (int) (x1 - h + ixw);
		s[7] = (int) (s[5] + h * 2 + 0.5);
		
		return s;
	}
	
	
	/// <summary>
	/// Scales to length l and rounds each part half away from zero: (0, 3, 4) with l = 10 has
	/// length 5 and gives (0, 6, 8).
	/// </summary>
	static public int[] getVector_Len (int vz, int vy, int vx, float l) {
		int[] s = null;
		
		s = new int[3];
		
		float v = getLength_f(vz, vy, vx);
		s[0] = sisyagonyu(vz * l / v);
		s[1] = sisyagonyu(vy * l / v);
		s[2] = sisyagonyu(vx * l / v);
		
		return s;
	}
	
	
	static public int[] getVector_Len (int[] v, float l) {
		int i;
		int[] s = null;
		
		s = new int[v.Length];
		
		float len = getLength_f(v);
		
		for (i = 0; i < v.Length; i++) {
			s[i] = sisyagonyu(v[i] * l / len);
		}
		
		return s;
	}
	
	
	/// <summary>
	/// Works out each part's size as sqrt(part squared * l squared / squared length), then restores
	/// its sign from the part and from l, and truncates rather than rounds: (1, 1) with l = 10
	/// gives (7, 7); a negative l flips the direction.
	/// </summary>
	static public int[] getVector_Len (int y, int x, int l) {
		int[] s = null;
		
		s = new int[2];
		
		float v;
		int vi = y * y + x * x;
		
		v = (float) l * (float) l;
		s[0] = (int) ((float) Math.sqrt((float) y * y * v / vi) * getSign(y) * getSign(l));
		s[1] = (int) ((float) Math.sqrt((float) x * x * v / vi) * getSign(x) * getSign(l));
		
		return s;
	}
	
	
	
	/// <summary>
	/// Same scaling as getVector_Len but kept as floats, without rounding.
	/// </summary>
	static public float[] getVector_Len_f (int[] v, float l) {
		int i;
		float[] s = null;
		
		s = new float[v.Length];
		
		float len = getLength_f(v);
		
		for (i = 0; i < v.Length; i++) {
			s[i] = (float) v[i] * l / len;
		}
		
		return s;
	}
	
	
	/// <summary>
	/// Rounds to the nearest integer.
	/// </summary>
	/// <param name="f">The value.</param>
	/// <returns>The rounded value.</returns>
	static public int sisyagonyu (float f) {
		int i = (int) f;
		int ee;
		
		if (((double) f - i) >= 0.5) {
			ee = i + 1;
		} else if (((double) f - i) <= (-0.5)) {
			ee = i - 1;
		} else {
			ee = i;
		}
		return ee;
	}
	
	
	static public int getLength (int z0, int y0, int x0, int z1, int y1, int x1) {
		int s;
		long a;
		long b = z1 - z0;
		
		// The y-x length is truncated to int before the z part is added, so the result can fall
		// below the truncated exact length: differences (1, 2, 2) give 2.
		a = getLength(y0, x0, y1, x1);
		s = (int) Math.sqrt(b * b + a * a);
		
		return s;
	}
	
	
	static public int getLength (int y0, int x0, int y1, int x1) {
		int s;
		long a, b;
		// The squares are taken in long, so large differences do not overflow the product; the
		// root is truncated.
		b = y1 - y0;
		a = x1 - x0;
		s = (int) Math.sqrt(b * b + a * a);
		
		return s;
	}
	
	
	/// <summary>
	/// Length yx.
	/// </summary>
	/// <param name="fy">From y.</param>
	/// <param name="fx">From x.</param>
	/// <param name="ty">To y.</param>
	/// <param name="tx">To x.</param>
	/// <returns>The length.</returns>
	static public int lengthYX (
		int fy, int fx,
		int ty, int tx
	) {
		// Like getLength, but the squares are taken in int.
		int s, a, b;
		a = (fy - ty);
		b = (fx - tx);
		s = (int) Math.sqrt(a * a + b * b);
		
		return s;
	}
	
	
	
	/// <summary>
	/// Gets the length of a vector.
	/// </summary>
	/// <param name="vz">Difference z.</param>
	/// <param name="vy">Difference y.</param>
	/// <param name="vx">Difference x.</param>
	/// <returns>The length.</returns>
	static public float getLength_f (int vz, int vy, int vx) {
		return getLength_f(0, 0, 0, vz, vy, vx);
	}
	
	
	/// <summary>
	/// Gets the length of a vector.
	/// </summary>
	/// <param name="v">The vector.</param>
	/// <returns>The length.</returns>
	static public float getLength_f (int[] v) {
		int i;
		int[] a = null;
		
		// Measures from a zero point with the same number of parts as v.
		a = new int[v.Length];
		for (i = 0; i < v.Length; i++) {
			a[i] = 0;
		}
		return getLength_f(a, v);
	}
	
	
	/// <summary>
	/// Gets the length between two points.
	/// </summary>
	/// <param name="a">Point 0.</param>
	/// <param name="b">Point 1.</param>
	/// <returns>The length.</returns>
	static public float getLength_f (int[] a, int[] b) {
		float s;
		int[] a1 = null, b1 = null;
		float a0, b0;
		
		// Only two or three parts are handled: with three, the first is combined with the float
		// length of the other two, so (0, 0, 0) and (2, 3, 6) give sqrt(4 + 45) = 7. Parts after
		// the third are ignored.
		if (a.Length == 2) {
			float wdt, hgt;
			
			wdt = a[0] - b[0];
			hgt = a[1] - b[1];
			s = (float) Math.sqrt(wdt * wdt + hgt * hgt);
		} else {
			a1 = new int[2];
			b1 = new int[2];
			
			a1[0] = a[1];
			a1[1] = a[2];
			b1[0] = b[1];
			b1[1] = b[2];
			
			a0 = a[0] - b[0];
			b0 = getLength_f(a1, b1);
			
			s = (float) Math.sqrt(a0 * a0 + b0 * b0);
		}
		return s;
	}
	
	
	/// <summary>
	/// Gets the length between two points.
	/// </summary>
	/// <param name="z0">First z coordinate.</param>
	/// <param name="y0">First y coordinate.</param>
	/// <param name="x0">First x coordinate.</param>
	/// <param name="z1">Second z coordinate.</param>
	/// <param name="y1">Second y coordinate.</param>
	/// <param name="x1">Second x coordinate.</param>
	/// <returns>The length.</returns>
	static public float getLength_f (int z0, int y0, int x0, int z1, int y1, int x1) {
		float s;
		float a;
		long b = z1 - z0;
		
		// Unlike the int overload, the y-x part stays a float here and is not truncated.
		a = getLength_f(y0, x0, y1, x1);
		s = (float) Math.sqrt(b * b + a * a);
		
		return s;
	}
	
	
	/// <summary>
	/// Gets the length between two points.
	/// </summary>
	/// <param name="y0">First y coordinate.</param>
	/// <param name="x0">First x coordinate.</param>
	/// <param name="y1">Second y coordinate.</param>
	/// <param name="x1">Second x coordinate.</param>
	/// <returns>The length.</returns>
	static public float getLength_f (int y0, int x0, int y1, int x1) {
		float s;
		long a, b;
		b = y1 - y0;
		a = x1 - x0;
		s = (float) Math.sqrt(b * b + a * a);
		
		return s;
	}
	
	
	/// <summary>
	/// Length yx.
	/// </summary>
	/// <param name="fy">From y.</param>
	/// <param name="fx">From x.</param>
	/// <param name="ty">To y.</param>
	/// <param name="tx">To x.</param>
	/// <returns>The length, cut to a whole number.</returns>
	static public float lengthYX_f (
		int fy, int fx,
		int ty, int tx
	) {
		float s;
		int a, b;
		a = (fy - ty);
		b = (fx - tx);
		s = (int) Math.sqrt(a * a + b * b);
		
		return s;
	}
	
	
	/// <summary>
	/// Gets the sign.
	/// </summary>
	/// <param name="n">The value.</param>
	/// <returns>1, -1 or 0.</returns>
	static public int getSign (float n) {
		int s;
		
		// Values within 0.01 of zero count as zero, so 0.005 gives 0.
		if (n > 0.01f) {
			s = 1;
		} else if (n < -0.01f) {
			s = -1;
		} else {
			s = 0;
		}
		return s;
	}
	
	
	/// <summary>
	/// Gets the sign.
	/// </summary>
	/// <param name="n">The value.</param>
	/// <returns>1, -1 or 0.</returns>
	static public int getSign (int n) {
		int s;
		
		if (n > 0) {
			s = 1;
		} else if (n < 0) {
			s = -1;
		} else {
			s = 0;
		}
		return s;
	}
	
	
	static public int getInnerProduct (int y0, int x0, int y1, int x1) {
		int s = y0 * y1 + x0 * x1;
		
		return s;
	}
	
	
	/// <summary>
	/// Coefficients of A*y + B*x + C = 0 through both points; (0, 0) and (2, 4) give 4y - 2x = 0.
	/// If A is negative all three are negated, so A is never negative and both point orders give
	/// the same triple whenever A is not 0.
	/// </summary>
	static public long[] getLineEquation_point_yx (int y0, int x0, int y1, int x1) {
		long[] s = null;
		
		s = new long[3];
		s[0] = (long) x1 - x0;//y
		s[1] = (long) y0 - y1;//x
		s[2] = (long) x0 * y1 - (long) x1 * y0;
		
		if (s[0] < 0) {
			s[0] = -s[0];
			s[1] = -s[1];
			s[2] = -s[2];
		}
		return s;
	}
	
	
	/// <summary>
	/// The line through (y, x) whose coefficients of y and x are w and v; C is chosen so that the
	/// point satisfies the equation.
	/// </summary>
	static public long[] getLineEquation_slant_yx (int y, int x, long w, long v) {
		long[] s = null;
		
		s = new long[3];
		s[0] = w;//y
		s[1] = v;//x
		s[2] = -w * y - v * x;
		
		return s;
	}
	
	
	/// <summary>
	/// Returns A*y + B*x + C and A squared + B squared in int, so the signed distance is s[0] /
	/// sqrt(s[1]) without a root or division here.
	/// </summary>
	static public int[] getPerpendicularLength2 (int y, int x, int[] a) {
		int[] s = null;
		
		s = new int[2];
		s[0] = a[0] * y + a[1] * x + a[2];
		s[1] = a[0] * a[0] + a[1] * a[1];
		
		return s;
	}
	
	
	/// <summary>
	/// Cross product of the two triples, giving the point as (divisor, y numerator, x numerator):
	/// lines y - 1 = 0 and x - 2 = 0 give (-1, -1, -2), that is y = 1, x = 2. A divisor of 0 means
	/// parallel or the same line.
	/// </summary>
	static public long[] getPointOfIntersection (long[] a, long[] b) {
		long[] s = null;
		
		s = new long[3];
		s[0] = a[1] * b[0] - a[0] * b[1];
		s[1] = a[2] * b[1] - a[1] * b[2];
		s[2] = a[0] * b[2] - a[2] * b[0];
		
		
		// Null only when the divisor is 0 and both numerators are nonzero; other cases with a 0
		// divisor still return an array, so callers must check s[0].
		if (s[0] == 0 && s[1] != 0 && s[2] != 0) {
			return null;
		}
		
		return s;
	}
	
	
	/// <summary>
	/// Tests the segment against the rectangle's four edges in turn; arrayadd skips null results,
	/// so the answer is null for no crossing, or three longs per crossing, as from
	/// getCrossOfSegment. A corner hit can be listed twice.
	/// </summary>
	static public long[] getCrossOfRect (
		int rfy, int rfx, int rty, int rtx,
		int lfy, int lfx, int lty, int ltx
	) {
		long[] s = null;
		
		s = null;
		s = arrayadd(s, getCrossOfSegment(
			rfy, rfx,
			rfy, rtx,
			lfy, lfx, lty, ltx
		));
		s = arrayadd(s, getCrossOfSegment(
			rfy, rfx,
			rty, rfx,
			lfy, lfx, lty, ltx
		));
		s = arrayadd(s, getCrossOfSegment(
			rfy, rtx,
			rty, rtx,
			lfy, lfx, lty, ltx
		));
		s = arrayadd(s, getCrossOfSegment(
			rty, rfx,
			rty, rtx,
			lfy, lfx, lty, ltx
		));
		
		return s;
	}
	
	
	static public long[] getCrossOfSegment (
		int fy0, int fx0,
		int ty0, int tx0,
		int fy1, int fx1,
		int ty1, int tx1
	) {
		long[] rslt, vldm0, vldm1, vrdm0, vrdm1 = null;
		long[] lp1, lp0;
		int x, y, r0, r1, ix0, ix1, iy0, iy1;
		
		vldm0 = null;
		vldm1 = null;
		vrdm0 = null;
		vrdm1 = null;
		
		lp0 = null;
		lp1 = null;
		
		// A shared endpoint is returned at once as {1, y, x}, before any line arithmetic.
		if (
			fy0 == fy1 &&
			fx0 == fx1
		) {
			vldm0 = new long[3];
			
			vldm0[0] = 1;
			vldm0[1] = fy0;
			vldm0[2] = fx0;
			return vldm0;
		} else if (
			fy0 == ty1 &&
			fx0 == tx1
		) {
			vldm1 = new long[3];
			
			vldm1[0] = 1;
			vldm1[1] = fy0;
			vldm1[2] = fx0;
			return vldm1;
		} else if (
			ty0 == fy1 &&
			tx0 == fx1
		) {
			vrdm0 = new long[3];
			
			vrdm0[0] = 1;
			vrdm0[1] = ty0;
			vrdm0[2] = tx0;
			return vrdm0;
		} else if (
			ty0 == ty1 &&
			tx0 == tx1
		) {
			vrdm1 = new long[3];
			
			vrdm1[0] = 1;
			vrdm1[1] = ty0;
			vrdm1[2] = tx0;
			return vrdm1;
		}
		
		lp0 = TUJLib.getLineEquation_point_yx(
			fy0, fx0, ty0, tx0
		);
		lp1 = TUJLib.getLineEquation_point_yx(
			fy1, fx1, ty1, tx1
		);
		
		rslt = TUJLib.getPointOfIntersection(
			lp0, lp1
		);
		
		if (rslt == null) return null;//Not cross
		
		// The point where the lines meet must also lie within the circle around each segment's
		// integer midpoint, with radius half the segment's truncated length, which keeps only
		// points on both segments.
		iy0 = (fy0 + ty0) / 2;
		ix0 = (fx0 + tx0) / 2;
		r0 = TUJLib.getLength(
			iy0, ix0,
			fy0, fx0
		);
		iy1 = (fy1 + ty1) / 2;
		ix1 = (fx1 + tx1) / 2;
		r1 = TUJLib.getLength(
			iy1, ix1,
			fy1, fx1
		);
		
		// A zero divisor means parallel or the same line. The integer divisions below round the
		// point toward zero just for the circle tests; the unreduced triple is returned. Example:
		// (0, 0)-(0, 4) and (-2, 2)-(2, 2) give {16, 0, 32}, the point (0, 2).
		if (rslt[0] == 0) return null;//Not cross
		
		y = (int) (rslt[1] / rslt[0]);
		x = (int) (rslt[2] / rslt[0]);
		if (TUJLib.isPointInCircle(
			y, x,
			iy0, ix0, r0
		) == 0) return null;//Not cross
		if (TUJLib.isPointInCircle(
			y, x,
			iy1, ix1, r1
		) == 0) return null;//Not cross
		
		return rslt;
	}
	
	
	/// <summary>
	/// Each array holds one segment as fy, fx, ty, tx.
	/// </summary>
	static public long[] getCrossOfSegment (int[] a0, int[] a1) {
		long[] s;
		
		s = getCrossOfSegment (
			a0[0], a0[1],
			a0[2], a0[3],
			a1[0], a1[1],
			a1[2], a1[3]
		);
		return s;
	}
	
	
	/// <summary>
	/// Counts the decimal digits of |n|; 0 gives 1, and any value of 100000000000 or more gives 12.
	/// </summary>
	static public int getKeta (long n) {
		int s;
		
		if (n < 0) {
			n = -n;
		}
		
		if (n < 10) {
			s = 1;
		} else if (n < 100) {
			s = 2;
		} else if (n < 1000) {
			s = 3;
		} else if (n < 10000) {
			s = 4;
		} else if (n < 100000) {
			s = 5;
		} else if (n < 1000000) {
			s = 6;
		} else if (n < 10000000) {
			s = 7;
		} else if (n < 100000000) {
			s = 8;
		} else if (n < 1000000000) {
			s = 9;
		} else if (n < 10000000000L) {
			s = 10;
		} else if (n < 100000000000L) {
			s = 11;
		} else {
			s = 12;
		}
		
		return s;
	}
	
	
	/// <summary>
	/// Digit k counted from the right, 0 being the ones: n = 4719, k = 2 gives 47 % 10 = 7. A
	/// negative n gives a negative digit, as % keeps the sign.
	/// </summary>
	static public int getNumKeta (int n, int k) {
		int i;
		for (i = 0; i < k; i++) {
			n /= 10;
		}
		return (n % 10);
	}
	
	
	/// <summary>
	/// Gets the drawing width of the characters.
	/// </summary>
	/// <param name="str">The Character String.</param>
	/// <param name="f">The Font.</param>
	/// <returns>The width.</returns>
	static public int getWidth (char[] str, DJFont f) {
		int s = 0, rh;
		int i;
		
		if (str == null) return 0;
		
		rh = f.getHeight();
		for (i = str.Length - 1; i >= 0; i--) {
			if (isHankaku(str[i]) != 0) {
				s += rh / 2;
			} else {
				s += rh;
			}
		}
		
		return s;
	}
	
	
	/// <summary>
	/// Gets the drawing width of the string.
	/// </summary>
	/// <param name="str">The Character String.</param>
	/// <param name="f">The Font.</param>
	/// <returns>The width.</returns>
	static public int getWidth (J_String str, DJFont f) {
		int s;
		// Each encoded byte counts half the font height, so a character encoded in two bytes
		// counts a full height.
		int size = str.getBytes().Length;
		
		s = size * f.getHeight() / 2;
		return s;
	}
	
	
	/// <summary>
	/// Gets whether the character is half-width.
	/// </summary>
	/// <param name="wc">The Character.</param>
	/// <returns>Hankaku is 1.</returns>
	static public byte isHankaku ([MarshalAs(UnmanagedType.U2)] char wc) {
		byte s;
		
		// Codes from 256 to 0xFF60 count as full-width; everything below 256 or above 0xFF60
		// returns 1.
		if (
			wc >= 256 &&
			wc <= 0xFF60
		) {
			s = 0;
		} else {
			s = 1;
		}
		
		return s;
	}
	
	
	/// <summary>
	/// Both vectors are made into lines through the origin, which always meet there, so they are
	/// parallel when the intersection's divisor is 0.
	/// </summary>
	static public byte isParallel (int[] v0, int[] v1) {
		byte s;
		long[] w0;
		long[] w1;
		
		w0 = null;
		w1 = null;
		w0 = getLineEquation_point_yx(0, 0, v0[0], v0[1]);
		w1 = getLineEquation_point_yx(0, 0, v1[0], v1[1]);
		// Both lines pass through the origin, so both C values are 0 and both numerators come out
		// 0; getPointOfIntersection therefore never returns null here. A zero vector gives an
		// all-zero line and is reported as parallel.
		if (getPointOfIntersection(w0, w1)[0] == 0) {
			s = 1;
		} else {
			s = 0;
		}
		
		
		return s;
	}
	
	
	static public byte isPointInCircle (int y, int x, int cy, int cx, int r) {
		byte s;
		
		// Uses the truncated integer distance, so a point just under r + 1 away still counts as
		// inside: r = 2 and distance 2.83 give 1.
		if (getLength(y, x, cy, cx) <= r) {
			s = 1;
		} else {
			s = 0;
		}
		return s;
	}
	
	
	/// <summary>
	/// Gets the foot of the perpendicular from p to the line through f and t.
	/// </summary>
	/// <param name="p">The point.</param>
	/// <param name="f">From.</param>
	/// <param name="t">to.</param>
	/// <returns>The foot as divisor, y and x, or null.</returns>
	static public long[] getPointOfSlant (int[] p, int[] f, int[] t) {
		long[] r = null;
		long[] r2 = null;
		
		r = getLineEquation_point_yx(
			f[0], f[1],
			t[0], t[1]
		);
		
		r2 = getLineEquation_slant_yx(
			p[0], p[1],
			-r[1], r[0]
		);
		
		long[] v = getPointOfIntersection(r, r2);
		
		return v;
	}
	
	
	static public long[] getPointOfSlant_yx (
		int y, int x,
		int fy, int fx,
		int ty, int tx
	) {
		int[] p, f, t;
		
		p = null;
		f = null;
		p = new int[2];
		f = new int[2];
		t = new int[2];
		
		p[0] = y;
		p[1] = x;
		f[0] = fy;
		f[1] = fx;
		t[0] = ty;
		t[1] = tx;
		
		return getPointOfSlant(p, f, t);
	}
	
	
	static public byte isLineInRectangle_yx (
		int lfy, int lfx,
		int lty, int ltx,
		int rfy, int rfx,
		int rty, int rtx
	) {
		byte s;
		
		// A quick rejection with rfy <= rty and rfx <= rtx assumed: 0 only when both ends lie
		// beyond the same side; a segment that passes outside a corner still returns 1.
		if (
			lfy < rfy &&
			lty < rfy
		) {
			s = 0;
		} else if (
			lfy > rty &&
			lty > rty
		) {
			s = 0;
		} else if (
			lfx < rfx &&
			ltx < rfx
		) {
			s = 0;
		} else if (
			lfx > rtx &&
			ltx > rtx
		) {
			s = 0;
		} else {
			s = 1;
		}
		
		return s;
	}
	
	
	static public byte isLineInRectangle2_yx (
		int lfy, int lfx,
		int lty, int ltx,
		int rfy, int rfx,
		int rty, int rtx
	) {
		byte s;
		
		// 1 when either end lies inside the rectangle (edges included, corners in any order) or
		// the segment crosses one of its edges.
		if (
			isPointInRectangle_yx(
				lfy, lfx,
				rfy, rfx, rty, rtx
			) == 0
			&&
			isPointInRectangle_yx(
				lty, ltx,
				rfy, rfx, rty, rtx
			) == 0
			&&
			isCrossOfRectangle(
				lfy, lfx,
				lty, ltx,
				rfy, rfx, rty, rtx
			) == 0
		) {
			s = 0;
		} else {
			s = 1;
		}
		
		return s;
	}
	
	
	static public byte isPolygonInRectangle_yx (
		int[] pyx, int idx, int len,
		int rfy, int rfx,
		int rty, int rtx
	) {
		int i, li, ri;
		
		// len is the corner count, read as y, x pairs from idx; edge i runs to corner (i + 1) %
		// len, so the closing edge is tested too. Only the edges are tested.
		for (i = 0; i < len; i++) {
			li = (i + 1) % len;
			ri = idx + i * 2;
			li = idx + li * 2;
			if (
				isLineInRectangle2_yx (
					pyx[ri + 0], pyx[ri + 1],
					pyx[li + 0], pyx[li + 1],
					rfy, rfx,
					rty, rtx
				) != 0
			) {
				return 1;
			}
		}
		
		return 0;
	}
	
	
	static public byte isCrossOfRectangle (
		int lfy, int lfx,
		int lty, int ltx,
		int rfy, int rfx,
		int rty, int rtx
	) {
		byte s;
		
		if (
			getCrossOfSegment(
				lfy, lfx,
				lty, ltx,
				rfy, rfx,
				rfy, rtx
			) == null
			&&
			getCrossOfSegment(
				lfy, lfx,
				lty, ltx,
				rfy, rfx,
				rty, rfx
			) == null
			&&
			getCrossOfSegment(
				lfy, lfx,
				lty, ltx,
				rfy, rtx,
				rty, rtx
			) == null
			&&
			getCrossOfSegment(
				lfy, lfx,
				lty, ltx,
				rty, rfx,
				rty, rtx
			) == null
		) {
			s = 0;
		} else {
			s = 1;
		}
		
		return s;
	}
	
	
	static public byte isPointInRectangle (int[] p, int[] f, int[] t) {
		int i;
		byte s;
		
		for (i = 0; i < p.Length; i++) {
			// Per axis the point must lie between the smaller and larger corner value, edges
			// included, so the corners may come in any order; p's length sets the number of axes.
			if ((f[i] < t[i] ? f[i] : t[i]) > p[i]) {
				s = 0;
				return 0;
			}
			if ((f[i] > t[i] ? f[i] : t[i]) < p[i]) {
				s = 0;
				return 0;
			}
		}
		
		s = 1;
		return s;
	}
	
	
	static public byte isPointInRectangle_yx (
		int y, int x,
		int fy, int fx,
		int ty, int tx
	) {
		int[] p, f, t;
		byte s;
		
		p = null;
		f = null;
		t = null;
		p = new int[2];
		f = new int[2];
		t = new int[2];
		
		p[0] = y;
		p[1] = x;
		f[0] = fy;
		f[1] = fx;
		t[0] = ty;
		t[1] = tx;
		
		s = isPointInRectangle(p, f, t);
		return s;
	}
	
	
	static public byte isPointInRectangle_zyx (
		int z, int y, int x,
		int fz, int fy, int fx,
		int tz, int ty, int tx
	) {
		int[] p, f, t;
		byte s;
		
		p = null;
		f = null;
		t = null;
		p = new int[3];
		f = new int[3];
		t = new int[3];
		
		p[0] = z;
		p[1] = y;
		p[2] = x;
		f[0] = fz;
		f[1] = fy;
		f[2] = fx;
		t[0] = tz;
		t[1] = ty;
		t[2] = tx;
		
		s = isPointInRectangle(p, f, t);
		return s;
	}
	
	
	/// <summary>
	/// Gets the cross product of a point against a segment.
	/// </summary>
	/// <param name="y">The Axis.</param>
	/// <param name="x">The Axis.</param>
	/// <param name="vyx">Segment arrangement.</param>
	/// <param name="idx">Index.</param>
	/// <returns>The cross product.</returns>
	static public int getCrossPointVector2 (
		int y, int x,
		int[] vyx, int idx
	) {
		// The four values from idx are one edge, fy, fx, ty, tx, so for a polygon stored as y, x
		// pairs they span consecutive corners.
		return getCrossPointVector2 (
			y, x,
			vyx[idx + 0], vyx[idx + 1],
			vyx[idx + 2], vyx[idx + 3]
		);
	}
	
	
	/// <summary>
	/// Gets the cross product of a point against a segment.
	/// </summary>
	/// <param name="y">The Axis.</param>
	/// <param name="x">The Axis.</param>
	/// <param name="fy">From.</param>
	/// <param name="fx">From.</param>
	/// <param name="ty">to.</param>
	/// <param name="tx">to.</param>
	/// <returns>The cross product.</returns>
	static public int getCrossPointVector2 (
		int y, int x,
		int fy, int fx,
		int ty, int tx
	) {
		// Cross product of (t - f) and (p - f): its sign tells the side, and 0 means collinear.
		// With f = (0, 0), t = (0, 4), p = (1, 2) gives 4 and p = (-1, 2) gives -4.
		int s =
			(tx - fx) * (y - fy) -
			(ty - fy) * (x - fx);
		
		return s;
	}
	
	
	/// <summary>
	/// A convex-polygon test: every edge's cross product must share the sign of the first, so
	/// either winding order works. A zero result, the point being collinear with an edge's line,
	/// returns 1 at once.
	/// </summary>
	static public byte isPointInPolygon (int y, int x, int[] pyx, int idx, int len) {
		int v = getCrossPointVector2(y, x, pyx, idx), i;
		int r;
		
		if (v == 0) {
			return 1;
		}
		
		for (i = 1; i < len - 1; i++) {
			r = getCrossPointVector2(y, x, pyx, idx + i * 2);
			if (r == 0) {
				return 1;
			}
			if (v > 0 && r < 0) {
				return 0;
			}
			if (v < 0 && r > 0) {
				return 0;
			}
		}
		
		// The closing edge, from the last corner back to the first.
		r = getCrossPointVector2(
			y, x,
			pyx[idx + len * 2 - 2 + 0], pyx[idx + len * 2 - 2 + 1],
			pyx[idx + 0], pyx[idx + 1]
		);
		if (v > 0 && r < 0) {
			return 0;
		}
		if (v < 0 && r > 0) {
			return 0;
		}
		
		return 1;
	}
	
	
	static public byte isPointOnLine (int[] p, int[] f, int[] t) {
		long[] v = null;
		int i;
		
		// The box test comes first; after it, the point counts only when the foot of the
		// perpendicular from p is exactly p. p must have two parts, as v holds only y and x.
		if (isPointInRectangle(p, f, t) == 0)
			return 0;
		v = getPointOfSlant(p, f, t);
		
		if (v == null)
			return 0;
		
		for (i = 0; i < p.Length; i++) {
			int m;
			
			m = (int) (v[i + 1] / v[0]);
			
			// Rejects a foot whose coordinate is not a whole number, where the long division would
			// have truncated. For p = (0, 2) on (0, 0)-(0, 4), v = (-16, 0, -32) gives (0, 2), so
			// 1.
			if (v[0] * m != v[i + 1]) {
				return 0;
			}
			if (
				p[i] != v[i + 1] / v[0]
			) {
				return 0;
			}
		}
		
		return 1;
	}
	
	
	static public byte isPointOnLine_yx (
		int y, int x,
		int fy, int fx,
		int ty, int tx
	) {
		int[] p, f, t;
		byte s;
		
		p = null;
		f = null;
		t = null;
		p = new int[2];
		f = new int[2];
		t = new int[2];
		
		p[0] = y;
		p[1] = x;
		f[0] = fy;
		f[1] = fx;
		t[0] = ty;
		t[1] = tx;
		
		s = isPointOnLine(p, f, t);
		
		return s;
	}
	
	
	static public int m_strlen (sbyte[] a, int off, int len) {
		int i;
		
		// Stops at the first zero byte, at len, or at the end of the array, whichever comes first.
		for (i = 0; off + i < a.Length && i < len; i++) {
			if (a[off + i] == 0) {
				break;
			}
		}
		
		return i;
	}
	
	
	/// <summary>
	/// Compares bytes as signed values, so bytes of 0x80 and above sort before ASCII. Equal zero
	/// bytes end the compare as equal, and the count-th equal byte returns 0; a count of 0 or less
	/// compares the whole overlap.
	/// </summary>
	static public int m_strncmp (sbyte[] str1, int idx1, sbyte[] str2, int idx2, int count) {
		int i;
		int r;
		int s1, s2;
		
		r = 0;
		s1 = str1.Length - idx1;
		s2 = str2.Length - idx2;
		
		for (i = 0; i < ((
			s1 < s2 ?
			s1: s2
		)); i++) {
			if (str1[idx1 + i] < str2[idx2 + i]) {
				return -1;
			} else if (str1[idx1 + i] > str2[idx2 + i]) {
				return 1;
			} else if (str1[idx1 + i] == 0) {
				return 0;
			}
			if (i + 1 == count) {
				return 0;
			}
		}
		
		// When one side runs out first, the longer side's next byte decides: 0 means equal,
		// otherwise the longer is greater. "ab" against "abc" gives -1.
		if (s1 < s2) {
			if (str2[idx2 + i] == 0) {
			} else {
				r = -1;
			}
		} else if (s1 > s2) {
			if (str1[idx1 + i] == 0) {
			} else {
				r = 1;
			}
		}
		
		return r;
	}
	
	
	static public int searchCRLF (sbyte[] sba, int idx) {
		int i, icount;
		int length;
		
		length = sba.Length;
		
		i = idx;
		// Returns the number of bytes from idx to the first CR or LF, or to the end.
		for (i = idx; i < length; i++) {
			if (sba[i] == TUJ.CR || sba[i] == TUJ.LF)
				break;
		}
		
		icount = i - idx;
		
		return icount;
	}
	
	
	static public J_String[] BytesToJStringArray (sbyte[] sba) {
		int i;
		J_String[] s = null;
		int icount;
		
		if (sba == null) return null;
		
		s = new J_String[0];
		
		i = 0;
		while (i < sba.Length) {
			icount = searchCRLF(sba, i);
			
			// A blank line ends the scan, so lines after it are dropped: "1\t2\r\n3\n\n4" gives
			// "1\t2" and "3". A null input gives null and an empty one an empty array.
			if (icount <= 0) {
				break;
			} else {
				s = arrayadd(s,
					new J_String(sba, i, icount)
				);
			}
			i += icount;
			if (i >= sba.Length) break;
			// CR, LF or CR LF each end one line; a lone CR followed by text is still a single
			// break.
			if (sba[i] == TUJ.CR) i++;
			if (i < sba.Length && sba[i] == TUJ.LF) i++;
		}
		
		return s;
	}
	
	
	static public float[] parseFloat (J_String[] sa) {
		int i;
		float[] s = null;
		
		int x = sa.Length;
		s = new float[x];
		for (i = x - 1; i >= 0; i--) {
			J_String trim = default;
			// Each entry is trimmed before parsing; parse errors surface from Float.parseFloat.
			sa[i].trim(ref trim);
			s[i] = Float.parseFloat(trim._toString());
		}
		
		return s;
	}
	
	
	static public int[] parseInt (J_String[] sa) {
		int i;
		int[] s = null;
		
		int x = sa.Length;
		s = new int[x];
		for (i = x - 1; i >= 0; i--) {
			J_String trim = default;
			sa[i].trim(ref trim);
			s[i] = Integer.parseInt(trim);
		}
		
		return s;
	}
	
	
	static public int[] StringToArray (J_String str) {
		int[] s = null;
		
		// Tab-separated whole numbers; an empty field, as between two tabs, reaches parseInt as an
		// empty string.
		s = parseInt(split(str, TUJ.Tab));
		
		return s;
	}
	
	
	static public float[] StringToArrayf (J_String str) {
		float[] s = null;
		
		s = parseFloat(split(str, TUJ.Tab));
		
		return s;
	}
	
	
	static public int[] readFileArray (J_String fn) {
		int i;
		J_String[] lines = null;
		int[] s = null;
		
		lines = null;
		s = new int[0];
		lines = TUJLib.BytesToJStringArray(readFileBytes(fn));
		// A null from readFileBytes turns into null here.
		if (lines == null) return null;
		for (i = 0; i < lines.Length; i++) {
			// All rows go into one flat array, so row boundaries are lost; readFileJag keeps one
			// row per line.
			s = arrayadd(s, StringToArray(lines[i]));
		}
		return s;
	}
	
	
	static public int[][] readFileJag (J_String fn) {
		int i;
		J_String[] lines = null;
		int[][] s = null;
		lines = TUJLib.BytesToJStringArray(readFileBytes(fn));
		if (lines == null) return null;
		int x = lines.Length;
		s = new int[x][];
		for (i = 0; i < lines.Length; i++) {
			s[i] = StringToArray(lines[i]);
		}
		return s;
	}
	
	
	static public float[][] readFileJagf (J_String fn) {
		int i;
		J_String[] lines = null;
		float[][] s = null;
		lines = TUJLib.BytesToJStringArray(readFileBytes(fn));
		if (lines == null) return null;
		int x = lines.Length;
		s = new float[x][];
		for (i = 0; i < lines.Length; i++) {
			s[i] = StringToArrayf(lines[i]);
		}
		return s;
	}
	
	
	static public J_String[] readFileTextJS (string fn) {
		J_String[] s = BytesToJStringArray(readFileBytes(fn));
		
		return s;
	}
	
	
	static public string[] BytesToStringArray (sbyte[] sba) {
		int i;
		string[] s = null;
		J_String[] js = BytesToJStringArray(sba);
		
		if (js == null) return null;
		
		s = new string[js.Length];
		for (i = 0; i < js.Length; i++) {
			s[i] = js[i]._toString();
		}
		
		return s;
	}
	
	
	static public string[] readFileText (string fn) {
		string[] s = BytesToStringArray(readFileBytes(fn));
		
		return s;
	}
	
	
	static public sbyte[] readFileBytes (J_String fn) {
		return readFileBytes(fn._toString());
	}
	
	
	static public sbyte[] readFileBytes (string fn) {
		sbyte[] byte_array0 = null;
		sbyte[] byte_array1 = null;
		//
		//	Read.
		//
		byte_array0 = null;
		DataInputStream fin = null;
		int rsize;
		byte_array1 = new sbyte[0];
		
		try {
			// Reads in 64 KiB chunks; each chunk is cut to the bytes actually read and appended to
			// byte_array1.
			byte_array0 = new sbyte[1024 * 64];
			fin = Connector.openDataInputStream(fn);
			do {
				rsize = fin.read(byte_array0);
				if (rsize < 0) rsize = 0;
				byte_array0 = arrayresize(byte_array0, rsize);
				byte_array1 = arrayadd(byte_array1, byte_array0);
			} while (rsize == 1024 * 64);
			fin.close();
		} catch (IOException e) {
			throw (e);
		} catch (System.Exception) {
			return null;
		}
		
		return (byte_array1);
	}
	
	
	/// <summary>
	/// Selection sort of rows of size ints by column clm into a new array, leaving a unchanged. The
	/// strict comparisons keep the first of equal rows, so ties stay in input order. size 2, clm 1,
	/// {7, 3, 8, 1, 9, 3} ascending gives {8, 1, 7, 3, 9, 3}. A trailing partial row is dropped.
	/// </summary>
	static public int[] sortAry (int[] a, int size, int clm, byte desc) {
		int i, j, v;
		int[] o = null;
		int[] y;
		byte[] v2 = null;
		
		o = new int[0];
		y = new int[a.Length / size];
		v2 = new byte[y.Length];
		
		for (i = 0; i < y.Length; i++) {
			v = -1;
			for (j = 0; j < y.Length; j++) {
				// v2 marks rows already moved to the output.
				if (v2[j] != 0) continue;
				if (v < 0) {
					v = j;
					continue;
				}
				if (desc != 0) {
					if (a[v * size + clm] < a[j * size + clm])
						v = j;
				} else {
					if (a[j * size + clm] < a[v * size + clm])
						v = j;
				}
			}
			v2[v] = 1;
			o = arrayadd(o, a, v * size, size);
		}
		
		return o;
	}
	
	/// <summary>
	/// Appends four values, filling the new slots from the end backwards; a null array counts as
	/// empty.
	/// </summary>
	static public int[] arrayadd (int[] a, int v0, int v1, int v2, int v3) {
		int n;
		int[] b = null;
		
		n = 4;
		if (a != null) {
			n += a.Length;
		}
		b = arrayresize(a, n);
		n--;
		b[n] = v3;
		n--;
		b[n] = v2;
		n--;
		b[n] = v1;
		n--;
		b[n] = v0;
		
		return b;
	}
	
	
	/// <summary>
	/// Grows the array twice, once for the pair and once for v2.
	/// </summary>
	static public int[] arrayadd (int[] a, int v0, int v1, int v2) {
		int[] b = null;
		
		b = arrayadd(a, v0, v1);
		b = arrayappend(b, v2);
		
		return b;
	}
	
	
	static public int countChar (J_String s, int ch) {
		int i, n = 0;
		
		// Each hit restarts the search one past it, so i counts every occurrence: "a\tb\t" has two
		// tabs.
		for (i = 0; (n = s.indexOf(ch, n)) >= 0; i++) {
			n++;
		}
		
		return i;
	}
	
	
	/// <summary>
	/// Split.
	/// </summary>
	/// <param name="s">String.</param>
	/// <param name="regex">The separating character.</param>
	/// <returns>
	/// Array separated at each separating character.
	/// </returns>
	static public J_String[] split (J_String s, int regex) {
		int i, a, n = 0;
		J_String[] r = null;
		// There is always one more piece than separators, so a leading or trailing separator gives
		// an empty piece: "a\tb\t" gives "a", "b" and "".
		int cc = (countChar(s, regex) + 1);
		
		r = new J_String[cc];
		for (i = 0; i < cc; i++) {
			a = s.indexOf(regex, n);
			// The last piece runs to the end of the string.
			if (a < 0) a = s.length();
			
			J_String s0 = default;
			s.substring(ref s0, n, a);
			r[i] = s0;
			n = a + 1;
		}
		
		return r;
	}
	
	
	/// <summary>
	/// Subtracts v1 from v0 in place and returns v0, as does the int overload.
	/// </summary>
	static public float[] subVector (float[] v0, float[] v1) {
		int i;
		
		for (i = 0; i < v0.Length; i++) {
			v0[i] -= v1[i];
		}
		
		return v0;
	}
	
	
	static public int[] subVector (int[] v0, int[] v1) {
		int i;
		
		for (i = 0; i < v0.Length; i++) {
			v0[i] -= v1[i];
		}
		
		return v0;
	}
	
	
	/// <summary>
	/// Rounds the square root up: the cast truncates it, and if its square is still below a, one is
	/// added. a = 10 gives 3, then 9 &lt; 10, so 4; a = 9 gives 3.
	/// </summary>
	static public int sqrti_sqw_up (long a) {
		int s = (int) Math.sqrt(a);
		
		if ((long) s * s < a) {
			s++;
		}
		
		return s;
	}
	
	
	static public int toBitFromASB(sbyte[] asb, int n) {
		int r;
		// Bit n is counted from the lowest bit of byte n / 8, so n = 10 reads bit 2 of byte 1; n
		// outside the array gives -1.
		if (asb.Length * 8 <= n || n < 0) {
			r = -1;
		} else {
			r = toBitFromSBYTE(asb[n / 8], (n % 8));
		}
		return r;
	}
	
	
	static public int toBitFromSBYTE(sbyte sb, int n) {
		n = (1 << n);
		// Masking the unsigned value and dividing by the mask gives 0 or 1: sbyte -128 with n = 7
		// gives 128 & 128 = 128, then 1.
		int r = ((toUnsigned(sb) & n) / n);
		return r;
	}
	
	
	static public int toByteAry (
		sbyte[] sba, int idx, J_String s, int len
	) {
		sbyte[] sb;
		sb = s.getBytes();
		// At most len bytes of the encoded text are copied; the return value is how many were.
		len = (len < sb.Length ? len: sb.Length);
		JSystem.arraycopy(sb, 0, sba, idx, len);
		
		sb = null;
		return len;
	}
	
	
	static public int toByteAry (
		sbyte[] sba, int idx, string s, int len
	) {
		J_String js = new J_String();
		js.op_Assign(s);
		
		return toByteAry(sba, idx, js, len);
	}
	
	
	static public sbyte[] toByteAryNull (
		sbyte[] sba, int idx, string s, int len
	) {
		int n;
		n = toByteAry(sba, idx, s, len);
		
		// The zero terminator is written only when the text is shorter than len; text that fills
		// len exactly gets none.
		if (n < len) {
			sba[idx + n] = (sbyte) 0;
		}
		
		return sba;
	}
	
	
	static public sbyte[] toByteAryNull (
		sbyte[] sba, int idx, J_String s, int len
	) {
		int n;
		n = toByteAry(sba, idx, s, len);
		
		if (n < len) {
			sba[idx + n] = (sbyte) 0;
		}
		
		return sba;
	}
	
	
	static public int toUnsigned (sbyte sb) {
		int i = (int) sb;
		// Maps negative sbytes onto 128 to 255: -1 gives 255.
		if (i < 0) {
			i += 0x100;
		}
		return (int) i;
	}
}


/// <summary>
/// Control characters of the text resources: lines end in CR, LF or CR LF, fields are split by tabs.
/// </summary>
static class TUJ
{
	public const int CR = 13;
	public const int LF = 10;
	public const int Tab = 9;
}
