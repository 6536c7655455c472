/*
 * Static helpers for the rest of the program: finding named records in a packed data stream,
 * growing and joining arrays, packing three 16-bit vector parts into a long, building line
 * rectangles and segment crossings, parsing text resources into lines and fields, formatting
 * numbers, and growing position/limit buffers. Text resources flow readResource → splitCRLF (ends
 * from scanCRLF) → per-line splitTSV (ends from scanTSV) → the toInt/toFloat/toString parsers,
 * with bytes decoded as code page 932. Several array helpers return one input as is when the other
 * is null, so a result can alias an argument. splitDT and getCalendar keep static state that every
 * call reuses.
 */
using System;

using nsj;
using NSJ_UTIL;

namespace solvevan
{
    using ByteBuffer = nsj.ByteBuffer;

    internal partial class TUJLib {

        /// <summary>
        /// シナリオなどを検索し、ファイル名が一致してるデータを返す
        /// </summary>
        /// <param name="dis">readint小を含むDataInputStream</param>
        /// <param name="fn">再生したいファイルの名称</param>
        /// <returns></returns>
        public static sbyte[] TUFile_readSBYTE(DataInputStream dis,string fn) {
            // Records are read in sequence: a one-byte name length, the name bytes, one skipped
            // byte, a four-byte int payload size, then the payload. A record whose name does not
            // match has its payload skipped by that size, so the stream must start at a record
            // boundary. On return the stream sits just after the returned payload.
            sbyte[] namba = null;
            sbyte[] r     = null;
            int     size  = 0;

		    while(true) {
			    // The single byte read here is the name length, so names hold 0 to 255 bytes.
			    namba = new sbyte[dis.read()];
                dis.read(namba);
                dis.skip((long)1);
                size  = dis.readInt();
			    // isEquals decodes the name and compares it with fn exactly, so case and trailing
			    // spaces count.
			    if(isEquals(fn,namba  ) != 0) break;
			    dis.skip(size);
		    }
		    r = new sbyte[size];
		    dis.read(r);

    	    return r;
        }

        /// <summary>
        /// Same record scan as TUFile_readSBYTE; the payload is then read as 16-bit values with
        /// readShort.
        /// </summary>
        public static short[] TUFile_readSWORD(DataInputStream dis,string fn) {
            sbyte[] namba = null;
            short[] r     = null;
            int     size  = 0;
            int     idx   = 0;

		    while(true) {
			    namba = new sbyte[dis.read()];
                dis.read(namba);
                dis.skip((long)1);
                size=dis.readInt();
			    if(isEquals(fn,namba) != 0)break;
			    dis.skip(size);
		    }
		    // The stored size counts bytes, so it is halved: a size of 10 yields 5 shorts, and
		    // with an odd size the last byte stays unread.
		    size = size  /2;
		    r    = new short[size];
		    for(idx=0;idx < size;idx++) {
			    r[idx] = dis.readShort();
		    }

    	    return r;
        }

        /// <summary>
        /// Same record scan; the payload is read as 32-bit ints.
        /// </summary>
        public static int[] TUFile_readSDWORD(DataInputStream dis,string fn ) {
            sbyte[] namba = null;
            int[]   r     = null;
            int     size  = 0;
            int     idx   = 0;

		    while(true) {
			    namba = new sbyte[dis.read()];
                dis.read(namba);
                dis.skip((long)1);
                size=dis.readInt();
			    if(isEquals(fn,namba) != 0)break;
			    dis.skip(size);
		    }

		    // Byte size divided by four: a size of 12 gives 3 ints, and any 1 to 3 leftover bytes
		    // stay unread.
		    size = size / 4;
		    r    = new int[size];

		    for(idx=0;idx < size;idx++) {
			    r[idx] = dis.readInt();
		    }
    	    return r;
        }

        //---------------------------------------------------------------------------------------
        // 配列コピー
        //---------------------------------------------------------------------------------------
    	public static int[] arraycopy(float[] src,
    				                  int     src_position,
    				                  int[]   dst,
    				                  int     dst_position,
    				                  int     length
    	                              ) {
    		// Each float goes through a C# cast, which truncates toward zero: 2.7 becomes 2 and
    		// -2.7 becomes -2. Exactly length elements are copied, so both ranges must hold that
    		// many.
    		while(length-- > 0) {
    			dst[dst_position] = (int)src[src_position];
    			dst_position++;
    			src_position++;
    		}
    		return dst;
    	}

        public static int[] arraycopy(int[] src,int src_p,int[] dst,int dst_p ) {
            //nsjではoffset指定が効かないので、自前でサイズを計算する。
            int me;
            // The copy length is the smaller of the two remaining spans: src length 5 from 1
            // leaves 4, dst length 3 from 0 leaves 3, so 3 elements are copied.
            if(src.Length - (int)src_p < dst.Length - (int)dst_p) me = src.Length - (int)src_p;
    		else                                                  me = dst.Length - (int)dst_p;

            nsj.System.arraycopy(src,(int)src_p,dst,(int)dst_p,me);

            return dst;
        }
        public static int[] arraycopy(int[] src,int[] dst) {
            // Both start at index 0, so min(src.Length, dst.Length) elements move and the rest of
            // dst keeps its values.
            return arraycopy(src,0,dst,0);
        }
        /// <summary>
        /// srcコピーしてlength個に拡張して返す
        /// </summary>
        /// <param name="src"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static int[] arraycopy(int[] src,int length) {
            int[] dst = null;

            // For src {1,2,3} and length 5 the result is {1,2,3,0,0}; with length 2 it is {1,2}.
            dst = new int[length];
            return arraycopy(src,dst);
        }
        /// <summary>
        /// srcのコピーを返す
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static int[] arraycopy(int[] src) {
            // The result is a new array, so writing to it leaves src unchanged.
            return arraycopy(src,src.Length);
        }

        public static sbyte[] arraycopy(sbyte[] src,int src_p,sbyte[] dst,int dst_p, int length ) {
            //dstがnullのとき、任意でlength大のものを作成する
            if(dst == null) dst   = new sbyte[length + (int)dst_p];

    	    nsj.System.arraycopy(src,(int)src_p,dst,(int)dst_p,length);
            return dst;
        }

        public static sbyte[] arraycopy(sbyte[] src,int src_p,sbyte[] dst,int dst_p ) {
    	    int me;
    	    // Same smaller-remaining-span rule as the int overload.
    	    if(src.Length - (int)src_p < dst.Length - (int)dst_p) me = src.Length - (int)src_p;
    	    else                                                  me = dst.Length - (int)dst_p;

    	    nsj.System.arraycopy(src,(int)src_p,dst,(int)dst_p,me);
            return dst;
        }
        public static sbyte[] arraycopy(sbyte[] src,sbyte[] dst) {
            return arraycopy(src,0,dst,0);
        }
        /// <summary>
        /// srcコピーしてlength個に拡張して返す
        /// </summary>
        /// <param name="src"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static sbyte[] arraycopy(sbyte[] src,int length) {
            sbyte[] dst = null;

            // New array: shorter length cuts src, longer length leaves zero bytes at the end.
            dst = new sbyte[length];
            return arraycopy(src,dst);
        }
        /// <summary>
        /// srcのコピーを返す
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static sbyte[] arraycopy(sbyte[] src) {
            return arraycopy(src,src.Length);
        }

        //---------------------------------------------------------------------------------------
        // 配列操作
        //---------------------------------------------------------------------------------------
        public static sbyte[] arrayadd(sbyte[] a,sbyte v) {
            // A null a counts as empty and gives {v}; otherwise a new array one longer than a
            // holds v in its last slot. Every call copies the whole array.
            int len = 1;
            sbyte[] r = null;

            // 追加データ分を含めた新たな配列を作成し、指定した配列をコピー
            if(a != null) len = len +  a.Length;

            r = arrayresize(a,len);

            // 追加データ
            r[len - 1] = v;

            return r;
        }
        
        public static int[] arrayadd(int[] a,float [] b,int idx,int len) {
        	// A null b returns a unchanged, and a null a counts as empty. b[idx..idx+len) is
        	// truncated to ints and placed after a's old elements: a {1}, b {2.9, 3.1}, idx 0, len
        	// 2 gives {1, 2, 3}.
        	if(b == null) return a;
        	if(a == null) a = new int[0];
        	int[] r = arrayresize(a,a.Length + len);
        	TUJLib.arraycopy(b,idx,r,a.Length,len);
        	return r;
        }
        
        public static int[] arrayadd(int[] a,float [] b) {
        	// Same as the idx/len overload over all of b: a {5}, b {1.5} gives {5, 1}.
        	if(b == null) return a;
        	if(a == null) a = new int[0];
        	int[] r = arrayresize(a,a.Length + b.Length);
        	TUJLib.arraycopy(b,0,r,a.Length,b.Length);
        	return r;
        }

        /// <summary>
        /// 配列a,bを合成して返す。
        /// </summary>
        /// <param name="a">float[] 追加先配列</param>
        /// <param name="b">float[] 追加元配列</param>
        /// <param name="idx">bのコピーを行う位置</param>
        /// <param name="len">bのコピー長</param>
        /// <returns></returns>
        public static float[] arrayadd(float[] a,float[] b,int idx,int len) {
            // With a null a the result is a fresh array from arrayresize_idx holding b from idx
            // on; with a null b, a itself is returned, not a copy.
            float[] r = null;

            if(a == null) {
                if(b == null) r = null;
                else          r = arrayresize_idx(b,idx,len);
            }
            else {
                if(b == null) r = a;
                else          {
                    //新しいサイズが+lenされた配列を作り、
                    r = arrayresize(a,a.Length + len);

                    // 元のサイズ分以降に idx～len分を追加していく
                    nsj.System.arraycopy(b,idx,r,a.Length,len);
                }
            }
            return r;
        }

        /// <summary>
        /// 配列aにbを加えた長い配列を返す。
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static float[] arrayadd(float[] a,float[] b) {
            // When one side is null the other is returned as the same instance, so a later change
            // to the result changes that input too; only when both exist is a new array of length
            // a.Length + b.Length built.
            float[] r = null;

            if(a == null) {
                if(b == null) r = null;
                else          r = b;
            }
            else {
                if(b == null) r = a;
                else          {
                    //新しいサイズが+b.Lengthされた配列を作り、
                    r = arrayresize(a,a.Length + b.Length);

                    // 元のサイズ分以降に ～b分を追加していく
                    nsj.System.arraycopy(b,0,r,a.Length,b.Length);
                }
            }
            return r;
        }
        /// <summary>
        /// For a {1.5} and v 2 the result is {1.5, 2}; a null a gives {v}.
        /// </summary>
        public static float[] arrayadd(float[] a,float v) {
            int len = 1;
            float[] r = null;

            // 追加データ分を含めた新たな配列を作成し、指定した配列をコピー
            if(a != null) len = len +  a.Length;

            r = arrayresize(a,len);

            // 追加データ
            r[len - 1] = v;

            return r;
        }

        /// <summary>
        /// 配列aとidx以降len分の配列bを合成して返す。
        /// </summary>
        /// <param name="a">int[] 追加先配列</param>
        /// <param name="b">int[] 追加元配列</param>
        /// <param name="idx">bのコピーを行う位置</param>
        /// <param name="len">bのコピー長</param>
        /// <returns></returns>
        public static int[] arrayadd(int[] a,int[] b,int idx,int len) {
            // A null a gives a fresh slice of b from idx via arrayresize_idx, a null b returns a
            // itself, and otherwise b's len elements from idx follow a's elements.
            int[] r = null;

            if(a == null) {
                if(b == null) r = null;
                else          r = arrayresize_idx(b,idx,len);
            }
            else {
                if(b == null) r = a;
                else          {
                    // This arrayresize uses Array.Resize, which leaves a as is when len is 0, so
                    // appending nothing returns the same instance.
                    r = arrayresize(a,a.Length + len);

                    // 元のサイズ分以降に～len分を追加していく
                    nsj.System.arraycopy(b,idx,r,a.Length,len);
                }
            }
            return r;
        }

        /// <summary>
        /// 配列aにbを加えた長い配列を返す。
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static int[] arrayadd(int[] a,int[] b) {
            // With b empty, arrayresize keeps a.Length and returns a itself; otherwise a new array
            // holds a then b.
            int[] r = null;

            if(a == null) {
                if(b == null) r = null;
                else          r = b;
            }
            else {
                if(b == null) r = a;
                else          {
                    r = arrayresize(a,a.Length + b.Length);

                    // 元のサイズ分以降に～b分を追加していく
                    nsj.System.arraycopy(b,0,r,a.Length,b.Length);
                }
            }
            return r;
        }
        public static int[] arrayadd(int[] a,int v) {
            int len = 1;
            int[] r = null;

            // 追加データ分を含めた新たな配列を作成し、指定した配列をコピー
            if(a != null) len = len +  a.Length;
            // A null a makes Array.Resize create a new array of length 1, so {v} is returned.
            r = arrayresize(a,len);

            // 追加データ
            r[len - 1] = v;

            return r;
        }

        public static void arrayfill(sbyte[] a,sbyte v) {
            // Every slot is overwritten from the last index down; an empty array is left as is.
            for(int i = a.Length - 1;i>=0;i--) {
                a[i] = v;
            }
        }

        /// <summary>
        /// 配列をsrcコピーして、length個に拡張して返す
        /// </summary>
        /// <param name="src"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[] arrayresize(float[] src,int length) {
            // Copies min(length, src.Length) elements into a new array; a null src or a longer
            // length leaves zeros.
            float[] d = null;

            d = new float[length];
            if(src != null) {
                int le;
                if(length < src.Length) le = length;
                else                    le = src.Length;

                nsj.System.arraycopy(src,0,d,0,le);
            }
            return d;
        }

        public static int[] arrayresize(int[] src,int length) {
            // Array.Resize copies min(old, new) elements into a new array and zero-fills the rest;
            // a null src becomes a new array of length, and an equal length keeps src itself, so
            // unlike the other arrayresize overloads the result can be the input.
            System.Array.Resize(ref src,length);
            return src;
        }
        /// <summary>
        /// 配列srcからlength個の配列を作り、srcコピーして返す
        /// </summary>
        /// <param name="src"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static int[] ei(int[] src,int length) {
    	    // Same result as arrayresize(int[],int), except that a new array is made every time,
    	    // even when length equals src.Length.
    	    int[] d = null;

    	    d = new int[length];
    	    if(src != null) {
    		    int le;
    		    if(length < src.Length) le = length;
    		    else                    le = src.Length;

    		    nsj.System.arraycopy(src,0,d,0,le);
    	    }
    	    return d;
        }

        /// <summary>
        /// 配列srcコピーしてlength個に拡張して返す
        /// </summary>
        /// <param name="src"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static short[] arrayresize(short[] src,int length) {
            short[] d = null;

            d = new short[length];
            if(src != null) {
                int le;
                if(length < src.Length) le = length;
                else                    le = src.Length;

                nsj.System.arraycopy(src,0,d,0,le);
            }
            return d;
        }
        /// <summary>
        /// 配列srcコピーしてlength個に拡張して返す
        /// </summary>
        /// <param name="src"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static sbyte[] arrayresize(sbyte[] src,int length) {
            sbyte[] d = null;

            d = new sbyte[length];
            if(src != null) {
                int le;
                if(length < src.Length) le = length;
                else                    le = src.Length;

                nsj.System.arraycopy(src,0,d,0,le);
            }
            return d;
        }

        /// <summary>
        /// Copies src from idx into the front of a new array of length. When length is at least
        /// src.Length, src.Length - idx elements are copied and the rest stays zero: src {1,2,3,4},
        /// idx 1, length 4 gives {2,3,4,0}. When length is smaller, length elements are copied from
        /// idx.
        /// </summary>
        public static int[] arrayresize_idx(int[] src,int idx,int length) {
            int[] d = null;

            d = new int[length];
            if(src != null) {
                int le;
                if(length < src.Length) le = length;
                else                    le = src.Length - idx;

                nsj.System.arraycopy(src,idx,d,0,le);
            }
            return d;
        }
        /// <summary>
        /// Same counts as the int version.
        /// </summary>
        public static float[] arrayresize_idx(float[] src,int idx,int length) {
            float[] d = null;

            d = new float[length];
            if(src != null) {
                int le;
                if(length < src.Length) le = length;
                else                    le = src.Length - idx;

                nsj.System.arraycopy(src,idx,d,0,le);
            }
            return d;
        }

        //---------------------------------------------------------------------------------------
        // 計算
        //---------------------------------------------------------------------------------------
        public static long addVector(int x0,int y0,int z0,int x1,int y1,int z1) {
            // Each sum is taken in int, then toLong keeps only its low 16 bits: x0 32767 plus x1 1
            // packs 0x8000, which getVectorX reads back as -32768.
            long r = toLong(x0 + x1,
                            y0 + y1,
                            z0 + z1);
            return r;
        }
        /// <summary>
        /// Unpacks both longs into three shorts, adds per component and repacks, so the same 16-bit
        /// wrap applies.
        /// </summary>
        public static long addVector(long v0,long v1) {
            long r = addVector(getVectorX(v0),
                               getVectorY(v0),
                               getVectorZ(v0),
                               getVectorX(v1),
                               getVectorY(v1),
                               getVectorZ(v1));
            return r;
        }

        /// <summary>
        /// Relative get and put move both positions forward by length, so each buffer needs that
        /// many elements left from its current position.
        /// </summary>
        public static FloatBuffer copyFloatBuffer(FloatBuffer src,FloatBuffer dst,int length) {
    	    while(length-- > 0) {
    		    dst.put(src.get());
    	    }
    	    return dst;
        }

        /// <summary>
        /// {{1,2},{3}} gives 3; an empty outer array gives 0.
        /// </summary>
        public static int countSByte(sbyte[][] sbj) {
    	    int idx;
    	    int r;

    	    r = 0;
    	    for(idx = sbj.Length - 1;idx >= 0;idx--) {
    		    r = r + sbj[idx].Length;
    	    }

    	    return r;
        }

        /// <summary>
        /// Each component is computed in int, then cut to 16 bits by toLong. Example (1,0,0) ×
        /// (0,1,0) gives (0,0,1).
        /// </summary>
        public static long crossVector(int x0,int y0,int z0,int x1,int y1,int z1) {
            long r = toLong(y0 * z1 - z0 * y1,
                            z0 * x1 - x0 * z1,
                            x0 * y1 - y0 * x1);
            return r;
        }
        public static long crossVector(long v0,long v1) {
            long r = crossVector(getVectorX(v0),
                                 getVectorY(v0),
                                 getVectorZ(v0),
                                 getVectorX(v1),
                                 getVectorY(v1),
                                 getVectorZ(v1));
            return r;
        }

        /// <summary>
        /// The gap is measured directly and again after adding 360 to the smaller angle, and the
        /// smaller gap is returned; both differences are cut to whole numbers by the int cast.
        /// Example a 10, b 350: direct gap 340, then a becomes 370 and the gap is 20, so 20 is
        /// returned.
        /// </summary>
        public static float diffAngle(float a,float b) {
            float abs2 = global::System.Math.Abs((int)(a - b));

            if(a < b) a = a + 360;
            else      b = b + 360;
            float abs3 = global::System.Math.Abs((int)(a - b));

            return (abs3 < abs2) ? abs3: abs2;
        }

        /// <summary>
        /// Returns whatever TULib.toSByteArray yields for s.
        /// </summary>
        public static sbyte[] getBytes(string s) {
    	    sbyte[] r = TULib.toSByteArray(s);
    	    return r;
        }

        public static int getSign(int n) {
            int r;

            if(n > 0) r =  1;
            else if(n < 0 ) r = -1;
            else r = 0;

            return r;
        }

        /// <summary>
        /// X is bits 0-15, where toLong(int,int,int) puts v0; the short cast restores the sign, so
        /// 0xFFFF reads as -1.
        /// </summary>
        public static short getVectorX(long v) {
            short r = (short)((int)v & 0xFFFF);
            return r;
        }
        public static short getVectorY(long v) {
            short r = (short)((int)(v >> 16) & 0xFFFF);
            return r;
        }
        /// <summary>
        /// Z is bits 32-47; bits 48-63 are ignored.
        /// </summary>
        public static short getVectorZ(long v) {
            short r = (short)((int)(v >> 32) & 0xFFFF);
            return r;
        }

        /// <summary>
        /// If one side is null the other is returned as the same instance. Otherwise the result is
        /// a new outer array whose rows are fresh copies, a's through jagresize and b's after them
        /// through jagcopy, so no row is shared with an input.
        /// </summary>
        public static float[][] jagadd(float[][] a,float[][] b ) {
            float[][] r = null;

            if(a == null) {
                if(b == null) r = null;
                else          r = b;
            }
            else {
                if(b == null) r = a;
                else          {
                    r = jagresize(a,a.Length +  b.Length);
                    jagcopy(b,0,r,a.Length,b.Length);
                }
            }
            return r;
        }

        public static int[][] jagadd(int[][] a,int[][] b ) {
            int[][] r = null;

            if(a == null) {
                if(b == null) r = null;
                else          r = b;
            }
            else {
                if(b == null) r = a;
                else          {
                    r = jagresize(a,a.Length +  b.Length);
                    jagcopy(b,0,r,a.Length,b.Length);
                }
            }
            return r;
        }

        /// <summary>
        /// Copies len rows from the last back to the first; each non-null source row becomes a new
        /// array in dst, and a null source row leaves that dst slot unchanged.
        /// </summary>
        public static void jagcopy(float[][]  src, int src_position, float[][] dst, int dst_position, int len) {
    	    int idx;
    	    int didx;
    	    while(len-- > 0) {
    		    idx = src_position + len;
    		    if(src[idx] != null) {
    			    int ln = src[idx].Length;

                    didx = dst_position + len;
    			    dst[didx]    = new float[ln];
    			    nsj.System.arraycopy(src[idx],0,dst[didx],0,ln);
    		    }
    	    }
        }

        public static void jagcopy(int[][]  src, int src_position, int[][] dst, int dst_position, int len) {
    	    int idx;
    	    int didx;
    	    while(len-- > 0) {
    		    idx = src_position + len;
    		    if(src[idx] != null) {
    			    int ln = src[idx].Length;

                    didx = dst_position + len;
    			    dst[didx]    = new int[ln];
    			    nsj.System.arraycopy(src[idx],0,dst[didx],0,ln);
    		    }
    	    }
        }

        /// <summary>
        /// 多次配列srcコピーしてlength個に拡張して返す
        /// </summary>
        /// <param name="src"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static float[][] jagresize(float[][] src,int length) {
            // The first min(length, src.Length) rows are deep copies and the rest stay null; a
            // null src gives all-null rows.
            float[][] d = null;

            d = new float[length][];
            if(src != null) {
                int le;
                if(length < src.Length) le = length;
                else                    le = src.Length;

                jagcopy(src,0,d,0,le);
            }
            return d;
        }

        /// <summary>
        /// 多次配列srcコピーしてlength個に拡張して返す
        /// </summary>
        /// <param name="src"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static int[][] jagresize(int[][] src,int length) {
            int[][] d = null;

            d = new int[length][];
            if(src != null) {
                int le;
                if(length < src.Length) le = length;
                else                    le = src.Length;

                jagcopy(src,0,d,0,le);
            }
            return d;
        }
        /// <summary>
        /// Rows whose length equals length are joined in order, and null comes back if none match.
        /// arrayadd returns its second argument itself when the first is null, so a single matching
        /// row is returned as that same row. Example rows {1,2},{3},{4,5} with length 2 give
        /// {1,2,4,5}.
        /// </summary>
        public static float[] JagToAry(float[][] src,int length) {
    	    int idx;
    	    float[]   r = null;

    	    for(idx = 0;idx < src.Length;idx++) {
    		    if(src[idx].Length == length ) {
    			    r = arrayadd(r,src[idx]);
    		    }
    	    }

    	    return r;
        }
        public static int[] JagToAry(int[][] src,int length) {
    	    int idx;
    	    int[]   r = null;

    	    for(idx = 0;idx < src.Length;idx++) {
    		    if(src[idx].Length == length ) {
    			    r = arrayadd(r,src[idx]);
    		    }
    	    }

    	    return r;
        }

        /// <summary>
        /// Allocates two bytes per short in native byte order and returns a short view over them,
        /// starting at position 0.
        /// </summary>
        public static ShortBuffer getShortBuffer(int length) {
            ByteBuffer buff = null;

    	    buff = ByteBuffer.allocateDirect(length * 2);
    	    buff.order(ByteOrder.nativeOrder());
    	    return buff.asShortBuffer();
        }
        /// <summary>
        /// Position is reset to 0 after the put so a reader sees the values from the start.
        /// </summary>
        public static ShortBuffer getShortBuffer(short[] sa) {
    	    ShortBuffer r   = null;

    	    r = getShortBuffer(sa.Length);
    	    r.put(sa);
    	    r.position(0);
    	    return r;
        }

        /// <summary>
        /// Four bytes per float, native byte order.
        /// </summary>
        public static FloatBuffer getFloatBuffer(int length) {
            ByteBuffer buff = null;

    	    buff = ByteBuffer.allocateDirect(length * 4);
    	    buff.order(ByteOrder.nativeOrder());
    	    return buff.asFloatBuffer();
        }
        public static FloatBuffer getFloatBuffer(float[] fa) {
    	    FloatBuffer r   = null;

    	    r = getFloatBuffer(fa.Length);
    	    r.put(fa);
    	    r.position(0);
    	    return r;
        }

        /// <summary>
        /// Builds the corners of a rectangle of width d centred on the segment: hdx and hdy are the
        /// direction scaled to length d / 2, and the perpendicular (-hdy, hdx) is added and
        /// subtracted at each end. Absolute puts leave fb's position unchanged, and a zero-length
        /// segment returns null without writing. Example (0,0) to (10,0), d 2: hdx 1, hdy 0, and
        /// slots 0-1, 2-3, 4-5, 6-7 hold (0,1), (0,-1), (10,1), (10,-1).
        /// </summary>
        public static FloatBuffer getPolygon_LineD(FloatBuffer fb,
    										       float       x0,
    										       float       y0,
    										       float       x1,
    										       float       y1,
    										       float       d
    						                       ) {
    	    float dx;
    	    float dy;
    	    float le;
    	    float hdx;
    	    float hdy;
    	    float d2;

    	    d2 = d;

    	    //線を描くためのアドレス算出
    	    dx  = x1 - x0;
    	    dy  = y1 - y0;
    	    le  = (float)(global::System.Math.Sqrt(dx*dx+dy*dy));
    	    if(le==0) return null;

    	    hdx = (float)(dx*d2/le/2);
    	    hdy = (float)(dy*d2/le/2);

    	    fb.put(0,(float)(x0 - hdy));
    	    // Slot 2 is derived from slot 0, so slot 0 must be written first; the same holds for 3
    	    // before 1, 4 before 6 and 7 before 5.
    	    fb.put(2,(float)(fb.get(0) + hdy*2));
    	    fb.put(3,(float)(y0 - hdx));
    	    fb.put(1,(float)(fb.get(3) + hdx*2));

    	    fb.put(4,(float)(x1 - hdy));
    	    fb.put(6,(float)(fb.get(4) + hdy*2));
    	    fb.put(7,(float)(y1 - hdx));
    	    fb.put(5,(float)(fb.get(7) + hdx*2));

    	    return fb;
        }

        /// <summary>
        /// Same rectangle, but hdx here holds the y-direction part and hdy the x-direction part,
        /// and the corners come out in another order: for (0,0) to (10,0), d 2, slots 0-1, 2-3,
        /// 4-5, 6-7 hold (0,-1), (0,1), (10,1), (10,-1). af needs 8 slots; a zero-length segment
        /// returns null without writing.
        /// </summary>
        public static float[] getPolygon_LineD(float[]    af,
    										   float      x0,
    										   float      y0,
    										   float      x1,
    										   float      y1,
    										   float      d
    						                      ) {
    	    float dx;
    	    float dy;
    	    float le;
    	    float hdx;
    	    float hdy;
    	    float d2;

    	    d2 = d;

    	    //線を描くためのアドレス算出
    	    dx  = x1 - x0;
    	    dy  = y1 - y0;
    	    le  = (float) (global::System.Math.Sqrt(dx*dx+dy*dy));
    	    if(le==0) return null;

    	    hdx = dy*d2/le/2;
    	    hdy = dx*d2/le/2;

    	    af[1] = (float)(y0 - hdy);
    	    af[3] = (float)(af[1] + hdy*2);
    	    af[2] = (float)(x0 - hdx);
    	    af[0] = (float)(af[2] + hdx*2);

    	    af[7] = (float)(y1 - hdy);
    	    af[5] = (float)(af[7] + hdy*2);
    	    af[4] = (float)(x1 - hdx);
    	    af[6] = (float)(af[4] + hdx*2);

    	    return af;
        }

        /// <summary>
        /// Coordinates arrive as (y, x) pairs. The first corner at each end gets 1 added before
        /// truncation when the first end's value is not whole (2.3 becomes 3), and idx and idx2 are
        /// decided from the first end only but applied to both. Opposite corners add the full
        /// offset and truncate after adding 0.5. Example y0 0, x0 0, y1 0, x1 10, d 2: hdx 1, hdy
        /// 0, rs {-1, 0, 1, 0, 1, 10, -1, 10}.
        /// </summary>
        public static int[] getPolygon_LineD(float y0,
    									     float x0,
    									     float y1,
    									     float x1,
    									     float d
    			                            ){
          int idx;
          int idx2;

    	  int[] rs = null;
    	  rs = new int[8];

    	  //線を描くためのアドレス算出
    	  float dx;
    	  float dy;
    	  dx  = x1 - x0;
    	  dy  = y1 - y0;
    	  float le;
    	  le  = (float)(global::System.Math.Sqrt(dx*dx+dy*dy));
    	  if(le==0) return null;

    	  float hdx;
    	  float hdy;
    	  hdx = dx*d/le/2;
    	  hdy = dy*d/le/2;

    	  idx = 0;
    	  idx2 = 0;
    	  if(((float)(int)(y0 - hdx)) != (y0 - hdx)) idx++;
    	  if(((float)(int)(x0 - hdy)) != (x0 - hdy)) idx2 += 1;
    	  rs[0] = (int)(y0 - hdx + idx); 		rs[2] = (int)((rs[0] + hdx*2) + 0.5);
    	  rs[3] = (int)(x0 - hdy + idx2); 		rs[1] = (int)((rs[3] + hdy*2) + 0.5);

    	  rs[6] = (int)(y1 - hdx + idx); 		rs[4] = (int)((rs[6] + hdx*2) + 0.5);
    	  rs[5] = (int)(x1 - hdy + idx2); 		rs[7] = (int)((rs[5] + hdy*2) + 0.5);

    	  return rs;
        }

        /// <summary>
        /// db needs 9 doubles: the two line equations fill slots 3-5 and 6-8 and the crossing goes
        /// to 0-2 in homogeneous form. On success db itself is returned and the point is
        /// get(1)/get(0), get(2)/get(0). Null means parallel lines, a crossing outside either
        /// segment, or, with vertex 0, a crossing at an end point. Example (0,0)-(2,2) and
        /// (0,2)-(2,0): slots 0, 1 and 2 hold 8, giving (1,1).
        /// </summary>
        public static DoubleBuffer getCrossOfSegment(
    										 DoubleBuffer db,
    										 byte         vertex,
    										 float        fx0,
    										 float        fy0,
    										 float        tx0,
    										 float        ty0,
    										 float        fx1,
    										 float        fy1,
    										 float        tx1,
    										 float        ty1
    		                             ) {
    	  float sx;
    	  float sy;

    	  // getLineEquation_point writes with relative puts, so this position makes the first call
    	  // fill 3-5 and the second 6-8.
    	  db.position(3);

    	  //１本目の線分の式
    	  getLineEquation_point(db,fx0,fy0,tx0,ty0);

    	  //２本目の線分の式
    	  getLineEquation_point(db,fx1,fy1,tx1,ty1);

    	  //交点の計算 平行線はnull返し
    	  if(getPointOfIntersection(db) == null) return null;
    	  sx = (float)(db.get(1)/db.get(0));
    	  sy = (float)(db.get(2)/db.get(0));

    	  //交点が線分上にあるかを調べ。なければnullを返す。
    	  if(((fx0-sx) * (tx0-sx) > 0))	   return null;
    	  else if(((fy0-sy) * (ty0-sy) > 0)) return null;
    	  else if(((fx1-sx) * (tx1-sx) > 0)) return null;
    	  else if(((fy1-sy) * (ty1-sy) > 0)) return null;

    	  //頂点を返さない場合は、交点のひとつが頂点ならnullを返す
    	  if (vertex == (byte)0) {
    		  if((sx == fx0) && (sy == fy0)) 	   return null;
    		  else if((sx == fx1) && (sy == fy1))  return null;
    		  else if((sx == tx0) && (sy == ty0))  return null;
    		  else if((sx == tx1) && (sy == ty1))  return null;
    	  }
    	  // 交点を返す
    	  return db;
        }

        /// <summary>
        /// Coefficients of a x + b y + c = 0 through both points, computed in double and written by
        /// relative puts, so the position advances by 3. Example (0,0) and (2,2): a -2, b 2, c 0,
        /// flipped to 2, -2, 0.
        /// </summary>
        public static DoubleBuffer getLineEquation_point(DoubleBuffer db,float x0,float y0,float x1,float y1) {
    	    double a;
    	    double b;
    	    double c;

    	    a = (double)y0 - y1;
    	    b = (double)x1 - x0;
    	    c = (double)x0 * y1 - x1 * y0;

    	    //y0=>0
    	    if(a < 0.0) {
    		    a *=-1.0;
    		    b *=-1.0;
    		    c *=-1.0;
    	    }
    	    db.put(a);
    	    db.put(b);
    	    db.put(c);

    	    return db;
        }

        /// <summary>
        /// Line through (x, y) with direction (v, w): a is w, b is -v, c is v*y - w*x, written at
        /// the current position with no sign normalisation. Example point (1,1), direction (1,0):
        /// 0, -1, 1, which is y = 1.
        /// </summary>
        public static DoubleBuffer getLineEquation_slant(DoubleBuffer db,float x,float y,float v,float w)
        {
            db.put(w);
    	    db.put(-v);
    	    db.put(v * y - w * x);

    	    return db;
        }

        /// <summary>
        /// Cramer's rule on the lines in slots 3-5 and 6-8: slot 0 gets a1*b2 - b1*a2 and slots 1
        /// and 2 the x and y numerators. Reads are absolute, so the relative writes from 0 never
        /// touch the coefficients; position ends at 3. A zero determinant returns null after slots
        /// 0-2 are written.
        /// </summary>
        public static DoubleBuffer getPointOfIntersection(DoubleBuffer db) {
            db.position(0);
            db.put(db.get(3)*db.get(7) - db.get(4)*db.get(6));
            db.put(db.get(4)*db.get(8) - db.get(5)*db.get(7));
            db.put(db.get(5)*db.get(6) - db.get(3)*db.get(8));

            if(db.get(0) == 0.0) return null;
            else                 return db;
        }

        public static DataInputStream openDataInputStreamScratchPad(int pos) {
            DataInputStream r = new DataInputStream(openFileInputStreamScratchPad(pos));
            return r;
        }

        /// <summary>
        /// Slot pos names the file "scratchpad_" + pos + ".bin", so pos 3 opens scratchpad_3.bin.
        /// </summary>
        public static FileInputStream openFileInputStreamScratchPad(int pos) {
            FileInputStream r = null;

            r = new FileInputStream("scratchpad_" + pos + ".bin");
            return r;
        }

        public static DataOutputStream openDataOutputStreamScratchPad(int pos)      {
            DataOutputStream r = new DataOutputStream(openFileOutputStreamScratchPad(pos));
            return r;
        }

        /// <summary>
        /// Same file name as openFileInputStreamScratchPad for the same pos.
        /// </summary>
        public static FileOutputStream openFileOutputStreamScratchPad(int pos) {
            FileOutputStream r = null;

            r = new FileOutputStream("scratchpad_" + pos + ".bin");
            return r;
        }

        /// <summary>
        /// Each line becomes a row of floats, one per field between control bytes.
        /// </summary>
        public static float[][] readResourceFloatJag(string fname) {
            float[][] r = null;
            r = toFloatJag(readResourceCRLF(fname));
            return r;
        }

        /// <summary>
        /// Each whole line is parsed as one int, not split into fields.
        /// </summary>
        public static int[] readResourceIntAry(string fname) {
            int[] r = null;
            r = toIntAry(readResourceCRLF(fname));
            return r;
        }

        /// <summary>
        /// 多重配列(STSV型式のリソースを読み込み、intのジャグ配列として返す
        /// </summary>
        /// <param name="fname"></param>
        /// <returns></returns>
        public static int[][] readResourceIntJag(string fname) {
            int[][] r = null;
            r = toIntJag(readResourceCRLF(fname));
            return r;
        }

        /// <summary>
        /// Each field is parsed as an int and cast to sbyte.
        /// </summary>
        public static sbyte[][] readResourceSByteJag(string fname) {
            sbyte[][] r = null;
            r = toSByteJag(readResourceCRLF(fname));
            return r;
        }

        /// <summary>
        /// Each line becomes one string, decoded as code page 932 with tabs kept.
        /// </summary>
        public static string[] readResourceStringAry(string fname) {
            string[] r = null;
            r = toStringAry(readResourceCRLF(fname));
            return r;
        }

        /// <summary>
        /// 多重配列(STSV型式のリソースを読み込み、stringのジャグ配列として返す
        /// </summary>
        /// <param name="fname"></param>
        /// <returns></returns>
        public static string[][] readResourceStringJag(string fname) {
            string[][] r = null;
            r = toStringJag(readResourceCRLF(fname));
            return r;
        }

        /// <summary>
        /// ソート済みインデックス配列を作る
        /// </summary>
        /// <param name="sba"></param>
        /// <returns></returns>
        public static int[] scanCRLF(sbyte[] sba) {
            // Returns the index just past each non-empty line: its CR or LF, or the scan end for a
            // last line without a break. CRLF counts as one break and blank lines give no entry.
            // Scanning stops at the first 0x1a byte. Example "ab\r\n\r\ncd" gives {2, 8}.
            int    p;
            int    r = 0;
            int[] rs = null;
            byte   crlf = 0;

            //1パス目:改行があったら、位置するインデックスを配列に入れる。
            rs = new int[sba.Length + 1];
            p  = 0;
            r  = 0;
            crlf = 0;
            for(p = 0;p < sba.Length && sba[p] != (sbyte)0x1a; p++) {
                if(sba[p] == (sbyte)0x0d) {
                    //CR (a blank line records no end)
                    if(crlf != 0) rs[r++] = p;
                    crlf  = 0;

                    //CRLF
                    if(p + 1 < sba.Length && sba[p + 1] == (sbyte)0x0a) {
                        p = p + 1;
                    }
                    continue;
                } else if(sba[p] == (sbyte)0x0a) {
                    //LF
                    if(crlf != 0) rs[r++] = p;
                    crlf  = 0;
                    continue;
                }
                crlf = (byte)1;
            }
            // An unterminated last line ends at p: sba.Length or the 0x1a byte.
            if(crlf != 0) {
                rs[r] = p;
                r++;
            }

            int[] rrs = arrayresize(rs,r);
            return rrs;
        }

        /// <summary>
        /// ソート済みインデックス配列を作る
        /// </summary>
        /// <param name="sba"></param>
        /// <returns></returns>
        public static int[] scanTSV(sbyte[] sba) {
            // Records the first position of each run of bytes below 32, then the data end if the
            // last byte is not a control byte. Two tabs in a row give one entry, and a control
            // byte at index 0 gives an entry at 0. Example "1\t2" gives {1, 3}; "1\t" gives {1}.
            int    p;
            int    r;
            int[] rs;
            byte  crlf;

            //1パス目:区切り文字があったら、位置するインデックスを配列に入れる。
            rs = new int[sba.Length + 1];
            for(p = 0,r=0,crlf=0;p < sba.Length;p++) {
                // toUnsigned keeps bytes 128-255 from being read as negative and so below 32;
                // Shift_JIS lead bytes fall in that range.
                if(toUnsigned(sba[p]) < 32) {
                    rs[r] = p;
                    r++;
                    crlf = 0;
                    while(p + 1 < sba.Length && toUnsigned(sba[p + 1]) < 32) {
                        p = p + 1;
                    }
                    continue;
                }
                crlf = 1;
            }
            if(crlf != 0) {
                rs[r] = p;
                r++;
            }

            int[] rrs = arrayresize(rs,r);
            return rrs;
        }

        /// <summary>
        /// Created once by getCalendar; every splitDT call resets its time.
        /// </summary>
        public static Calendar s_calendar;

        public static Calendar getCalendar() {
    	    if(s_calendar == null) s_calendar = Calendar.getInstance();
    	    return  s_calendar;
        }
        /// <summary>
        /// Every splitDT call overwrites and returns this same array, so a caller must copy values
        /// it keeps across calls.
        /// </summary>
        public static int[] s_r_splitDT = new int[7];

        /// <summary>
        /// dt(タイムスタンプ形式)の時刻値(by millsec)をYMDDChhmmssに分割し、int数列で返す。
        /// </summary>
        /// <param name="dt">タイムスタンプ</param>
        /// <param name="fr">タイムスタンプのフレームレート</param>
        /// <returns>int Year, int Month, int Date, int Hour, int Minute, int Sec, int Millisec (Calendar fields 1 to 7)</returns>
        public static int[] splitDT(long dt,int fr,int div) {
            // Slot 6 of the shared array is divided in place: 500 with div 10 becomes 50. div must
            // not be 0.
            int[] r = null;
            r = splitDT(dt,fr);
            r[6] = r[6] / div;
            return r;
        }
        /// <summary>
        /// dt(タイムスタンプ形式)の時刻値(by millsec)をYMDDChhmmssに分割し、int数列で返す。
        /// </summary>
        /// <param name="dt">タイムスタンプ</param>
        /// <param name="fr">タイムスタンプのフレームレート</param>
        /// <returns>int Year, int Month, int Date, int Hour, int Minute, int Sec, int Millisec (Calendar fields 1 to 7)</returns>
        public static int[] splitDT(long dt,int fr) {
            // dt counts frames at fr per second: dt * 1000 / fr gives milliseconds, truncated, so
            // dt 90 at fr 30 is 3000 and dt 1 at fr 30 is 33. The default zone's raw offset is
            // subtracted before setting the time. The year field minus 1969 maps 1970 to 1; field
            // 2 is shifted up by one.
            Calendar cate = null;
            cate = getCalendar();
            long   d;
            d = ((dt * 1000) / fr);
            cate.setTimeInMillis(d - NSJ_UTIL.TimeZone.getDefault().getRawOffset());

            s_r_splitDT[0] = cate.get(1) - 1969;
            s_r_splitDT[1] = cate.get(2) + 1;
            s_r_splitDT[2] = cate.get(3);
            s_r_splitDT[3] = cate.get(4);
            s_r_splitDT[4] = cate.get(5);
            s_r_splitDT[5] = cate.get(6);
            s_r_splitDT[6] = cate.get(7);

            int[] _r = s_r_splitDT;
            return _r;
        }

        /// <summary>
        /// Writes v right-aligned ending at idx across len cells (or down to index 0): digits, then
        /// one '-' when negative, then z. The idx cell always gets a digit, so 0 prints "0"; high
        /// digits beyond len cells are dropped. Example v -42, z ' ', len 5, idx 4 gives "  -42".
        /// </summary>
        public static char[] setInteger(char[] str,int v,[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U2)] char z,int len,int idx) {

            int    i;
            byte  mod;

            if(v < 0) mod = 1;
            else      mod = 0;

            v = global::System.Math.Abs(v);
            for(i = idx;i >= 0 && len > 0;i--) {
                // i != idx keeps the units cell from becoming padding when v is 0.
                if(v == 0 && i != idx) {
                    if(mod != 0) {
                        mod = 0;
                        str[i] = '-';
                    }
                    else {
                        str[i] = z;
                    }
                }
                else {
                    str[i] = (char)((int)'0' + (v % 10));
                    v = v / 10;
                }
                len = len - 1;
            }

            return str;
        }

        public static char[] setInteger(char[] str,int v) {
            // Digits are written right-aligned and stop at the first zero quotient, so a zero
            // value writes nothing and the cells to the left are left unchanged. A negative value
            // gets its '-' left of the digits.
            int i;
            int a = global::System.Math.Abs(v);
            for(i = str.Length - 1;i >=0  && a != 0;i--) {
                str[i] = (char)((Int32)'0' + (a % 10));
                a = a / 10;
            }
            // i is left of the highest digit, or -1 when the digits filled str, and then no sign
            // is written. Example 4 cells, v -7: '7' at 3, '-' at 2.
            if(v < 0 && i >= 0) str[i] = '-';
            return str;
        }

        /// <summary>
        /// Writes v right-aligned with a comma between groups of three digits, then '-' for
        /// negatives, then spaces while len lasts. len drops once per cell the digit loop passes,
        /// except the cell of the highest digit. Example 10 cells, v 1234567, len 10 gives "
        /// 1,234,567".
        /// </summary>
        public static char[] setNumber(char[] str,long v,int len) {
    	    int i;
    	    int c;
    	    byte mod;
    	    if(v < 0) {
    		    v = -v;
    		    mod = 1;
    	    }
    	    else mod = 0;

    	    for(i = str.Length - 1,c=0;i >=0; i--,c++,len--) {
    		    // Cells 3, 7, 11 from the right (c % 4 == 3) hold commas.
    		    if(c > 0 && c % 4 == 3) {
    			    str[i] = ',';
    			    continue;
    		    }
    		    str[i] = (char)((Int32)'0' + (v % 10));
    		    v = v / 10;
    		    // The loop stops right after the highest digit, so no comma precedes it; v 0 still
    		    // writes one '0'.
    		    if(v == 0) {
    			    i--;
    			    break;
    		    }
    	    }
    	    if(mod != 0 && i >= 0) {
    		    str[i] = '-';
    		    i--;
    	    }

    	    while(len > 0 && i >= 0) {
    		    str[i] = ' ';
    		    i--;
    		    len--;
    	    }

    	    return str;
        }

        /// <summary>
        /// Masking v0 as a long stops a negative v0 from sign-extending over the upper half:
        /// toLong(-1, 1) is 0x1FFFFFFFF.
        /// </summary>
        public static long toLong(int v0,int v1) {
            long v;
    	    v = v1;
    	    v = v << 32;
    	    // v1 fills the upper 32 bits and v0 the lower 32, as toInt(v, 0/1) reads them back.
    	    v = v | (v0 & 0xFFFFFFFFL);

    	    return v;
        }

        /// <summary>
        /// Packs the low 16 bits of v0, v1, v2 into bits 0-15, 16-31, 32-47, leaving 48-63 zero:
        /// (1, 2, 3) gives 0x300020001.
        /// </summary>
        public static long toLong(int v0,int v1,int v2) {
            long v;
    	    v = v2 & 0xFFFF;
    	    v = v << 16;
    	    v = v | (v1 & 0xFFFF);
    	    v = v << 16;
    	    v = v | (v0 & 0xFFFF);

    	    return v;
        }


        /// <summary>
        /// sa needs three slots from idx; 0x300020001 writes 1, 2, 3.
        /// </summary>
        public static void toShortArray(short[] sa,int idx,long v) {
            sa[idx] = (short)(v & 0xFFFF);
    	    idx = idx + 1;
    	    sa[idx] = (short)((v >> 16) & 0xFFFF);
    	    idx = idx + 1;
    	    sa[idx] = (short)((v >> 32) & 0xFFFF);
        }
        /// <summary>
        /// Same layout with absolute puts, so sb's position stays.
        /// </summary>
        public static void setShortBuffer(ShortBuffer sb,int idx,long v) {
            sb.put(idx,(short)(v & 0xFFFF));
    	    idx = idx + 1;
    	    sb.put(idx,(short)((v >> 16) & 0xFFFF));
    	    idx = idx + 1;
    	    sb.put(idx,(short)((v >> 32) & 0xFFFF));
        }

        public static int toInt(sbyte[] ca) {
            int r;
    	    r = toInt(toString(ca));
    	    return r;
        }

        public static int toInt(char[] ca) {
            int r;
    	    r = toInt(new string(ca));
    	    return r;
        }

        /// <summary>
        /// Whitespace is trimmed first. Only a lowercase "0x" at the start selects base 16, whose
        /// parser accepts that prefix, so "0x1F" gives 31; anything else is decimal, so " 42 "
        /// gives 42.
        /// </summary>
        public static int toInt(string str) {
            int    r;
            str  = str.Trim();
            int flag = 0;
            if (str.IndexOf("0x") == 0)
            {
                flag = 1;
            }
            if (flag != 0)
            {
                r = System.Convert.ToInt32(str,16);
            }
            else
            {
                r = System.Convert.ToInt32(str);
            }

    	    return r;
        }

        /// <summary>
        /// idx 0 gives the low 32 bits, any other value the high 32 bits, inverting
        /// toLong(int,int).
        /// </summary>
        public static int toInt(long v,int idx) {
        int r;
    	if(idx == 0) r = (int)(v & 0xFFFFFFFF);
    	else         r = (int)(v >> 32);
    	return r;
        }

        /// <summary>
        /// sbaを行毎に分割し、縦に並べた配列を作る。
        /// 改行コードは、CRLFのほか、CRの場合もあるため、注意すること。
        /// </summary>
        /// <param name="sba"></param>
        /// <returns></returns>
        public static sbyte[][] splitCRLF(sbyte[] sba) {

            // Each non-empty line becomes a byte row without its break bytes; ends come from
            // scanCRLF and starts are found by skipping CR and LF. Example "ab\r\n\r\ncd" gives
            // "ab" and "cd"; bytes from 0x1a on are not returned.
            sbyte[] charray;
            int i;
            int tab;
            int idx;
            int[] rs = null;
            sbyte[][] r = null;

            rs = scanCRLF(sba);
            int len = rs.Length;

            r = new sbyte[len][];
            for(i = 0,tab=0;i < len;i++) {
                // Consecutive CR and LF bytes are skipped, so blank lines are merged and give no
                // empty rows (scanCRLF records no end for them).
                while(tab < sba.Length && (sba[tab] == (sbyte)0x0d || sba[tab] == (sbyte)0x0a)) {
                    tab = tab + 1;
                }
                // With r[i] null, arraycopy allocates exactly rs[i] - tab bytes.
                r[i] = arraycopy(sba,tab,r[i],0,(int)rs[i] - tab);
                tab  = rs[i] + 1;
            }
            return r;
        }

        /// <summary>
        /// sbaを制御文字毎に分割し、縦に並べた配列を作る。
        /// 改行コードがCRLFのみの場合は、splitCRLF()を使うこと。
        /// </summary>
        /// <param name="sba"></param>
        /// <returns></returns>
        public static sbyte[][] splitTSV(sbyte[] sba) {

            // Cuts sba at each control-byte run using scanTSV's positions: a leading control byte
            // gives an empty first field, a trailing run adds none, and two tabs count as one
            // separator. Example "1\t2" gives "1" and "2".
            sbyte[] charray;
            int i;
            int tab;
            int idx;
            int[] rs = null;
            sbyte[][] r = null;

            rs = scanTSV(sba);
            int len = rs.Length;

            r = new sbyte[len][];
            for(i = 0,tab=0;i < len;i++) {
                r[i] = arraycopy(sba,tab,r[i],0,(int)rs[i] - tab);
                tab  = rs[i] + 1;

                // scanTSV recorded only a run's first byte, so the rest is skipped here.
                while(tab < sba.Length && toUnsigned(sba[tab]) < 32) {
                    tab = tab + 1;
                }
            }
            return r;
        }

        /// <summary>
        /// Left-pads n with c up to p characters, counting the sign, and the padding goes before
        /// the '-': 42, p 5, "0" gives "00042"; -5, p 4, "0" gives "00-5". Longer numbers are not
        /// cut.
        /// </summary>
        public static string IntToString(int n,int p,string c) {
            string r = null;
    	    r = "";
    	    if(n < 0) p--;
    	    int i;
    	    for(i = getKeta(n);i < p ;i++) {
    		    r = r + c;
    	    }
    	    r = r + n;

    	    return r;
        }

        /// <summary>
        /// Same padding with full-width digits, highest first: 42, p 4, " " gives "  ４２".
        /// </summary>
        public static string IntToStringZ(int n,int p,string c) {
            string r = null;
            int i;

            r = "";
    	    if(n < 0) p--;
    	    int ln  = getKeta(n);
    	    for(i = ln;i < p; i++) {
    		    r = r + c;
    	    }
    	    for(i=ln - 1;i>=0 ;i--) {
    		    r = r + NumToZen(getNumKeta(n,i));
    	    }

    	    return r;
        }
        /// <summary>
        /// 0 to 8 map to full-width digits; any other value, 9 included, gives "９".
        /// </summary>
        public static string NumToZen(int n) {
        string r;

    	switch(n) {
          case 0:
            r = "０";
    	    break;
          case 1:
    	    r = "１";
    	    break;
          case 2:
    	    r = "２";
    	    break;
          case 3:
            r = "３";
    	    break;
          case 4:
    	    r = "４";
    	    break;
          case 5:
    	    r = "５";
    	    break;
          case 6:
            r = "６";
    	    break;
          case 7:
    	    r = "７";
    	    break;
          case 8:
    	    r = "８";
    	    break;
          default:
    	    r = "９";
    	    break;
        }
    	return r;
        }

        /// <summary>
        /// k counts from 0 at the units: n 4321, k 2 gives 3. % keeps the sign, so negative n gives
        /// a negative digit.
        /// </summary>
        public static int getNumKeta(int n,int k) {
        int i;
    	for(i=0;i<k ;i++) {
    		n = n / 10;
    	}
    	int r = n % 10;

    	return r;
        }

        /// <summary>
        /// Digits of |n|, 0 counting as one and 12 or more reported as 12: -1234 gives 4.
        /// </summary>
        public static int getKeta(long n) {
            if(n < 0L) n = -n;
            int r;

            if (n < 10) r = 1;
            else if (n < 100) r = 2;
            else if(n < 1000) r = 3;
            else if(n < 10000) r = 4;
            else if(n < 100000) r = 5;
            else if(n < 1000000) r = 6;
            else if(n < 10000000) r = 7;
            else if(n < 100000000) r = 8;
            else if(n < 1000000000) r = 9;
            else if(n < 10000000000L) r = 10;
            else if(n < 100000000000L) r = 11;
            else r = 12;

            return r;
        }

        /// <summary>
        /// An IOException becomes a null result, so callers check for null.
        /// </summary>
        public static DataInputStream openScratchpadDataInputStream(int pos) {
            DataInputStream r = null;
    	    try {
    		    r = s_openScratchpadDIS(pos);
    	    }
            catch(IOException) {
    		    r=null;
    	    }
    	    return r;
        }

        /// <summary>
        /// リソースに登録されているデータファイルを呼び出す。
        /// </summary>
        /// <param name="name">リソースのファイル名</param>
        /// <returns></returns>
        public static sbyte[] readResource(string name) {
             InputStream  iss = null;
            sbyte[]  r   = null;
            iss = s_openResourceIS(name);
            r  = readInputStream(iss);
            iss.close();
            return r;
        }

        /// <summary>
        /// リソースを取り出して、CRLFで区切った文字配列のジャグ配列をかえす
        /// </summary>
        /// <param name="name">ファイル名称</param>
        /// <returns>CRLFで区切った文字配列のジャグ配列</returns>
        public static sbyte[][] readResourceCRLF(string name) {
            // Splits into non-empty lines, the first step of every readResource*Ary and *Jag
            // helper.
            sbyte[][] r = null;
            r = splitCRLF(readResource(name));
            return r;
        }

    	/// <summary>
    	/// -1 becomes 255; toUnsigned does the same but returns an int.
    	/// </summary>
    	public static byte uns(sbyte sb) {	
    		byte r = (byte)sb;
    		return r;
    	}

        //---------------------------------------------------------------------------------------
        // 内部関数
        //---------------------------------------------------------------------------------------
        public static DataInputStream s_openScratchpadDIS(int pos) {
            DataInputStream r = null;
            // Slot pos is the file that openDataOutputStreamScratchPad(pos) writes.
            r = openDataInputStreamScratchPad(pos);
          	return r;
        }

        public static InputStream s_openResourceIS(string name) {
            InputStream r;
            r = Connector.openInputStream("resource:///" + name);
          	return r;
        }

        /// <summary>
        /// Sized from available() at the call and filled by one read.
        /// </summary>
        public static sbyte[] readInputStream(InputStream  @is) {
            sbyte[]  r   = null;
            DataInputStream dis  = null;

    	    int fsize;
            dis = new DataInputStream(@is);

    	    fsize = dis.available();
    	    r = new sbyte[fsize];

    	    dis.read(r);

    	    return r;
        }

        /// <summary>
        /// Makes room for size elements after the current limit and returns a buffer whose position
        /// and limit frame that region. Null bb gives capacity add with limit size. If limit plus
        /// size fits, bb itself comes back positioned at the old limit; otherwise a new buffer of
        /// capacity plus add receives bb up to its limit. Example capacity 8, limit 6, size 4, add
        /// 16: new capacity 24, position 6, limit 10. Callers must keep the returned buffer.
        /// </summary>
        public static ByteBuffer secureByteBuffer(ByteBuffer bb,int size,int add) {
            int add_best;
            int cap_before = 0;
            int lim_before = 0;
            int cap_best;
            ByteBuffer r = null;
            ByteBuffer r2 = null;

            //配列が存在しないときは、必要領域を確保するのみ
            if(bb == null) {
                r = ByteBuffer.allocate(add);
                r.limit(size);
        	    return r;
            }

            //これからしようとするサイズ
            cap_before = bb.capacity();
            lim_before = bb.limit();

            // そのままでいけるとき
            if((lim_before  + size) <= cap_before) {
                bb.position(lim_before);
                bb.limit(lim_before + size);
            	return bb;
            }

            // 新規に領域を作っていったん移す
            bb.position(0);
            cap_best = (int)(cap_before + add);
            r2 = ByteBuffer.allocate(cap_best).put(bb);
            r2.limit(bb.limit() + size);
            return r2;
        }

        /// <summary>
        /// Same growth rules as secureByteBuffer, for floats.
        /// </summary>
        public static FloatBuffer secureFloatBuffer(FloatBuffer fb,int size,int add) {
            int add_best;
            int cap_before = 0;
            int lim_before = 0;
            int cap_best;
            FloatBuffer r = null;
            FloatBuffer r2 = null;

            if(fb == null) {
                r = FloatBuffer.allocate(add);
                r.limit(size);
        	    return r;
            }

            //これからしようとするサイズ
            cap_before = fb.capacity();
            lim_before = fb.limit();

            // そのままでいけるとき
            if((lim_before  + size) <= cap_before) {
                fb.position(lim_before);
                fb.limit(lim_before + size);
            	return fb;
            }

            // 新規に領域を作っていったん移す
            fb.position(0);
            cap_best = (int)(cap_before + add);
            r2 = FloatBuffer.allocate(cap_best).put(fb);
            r2.limit(fb.limit() + size);

            return r2;
        }

        /// <summary>
        /// Same growth rules as secureByteBuffer, for ints.
        /// </summary>
        public static IntBuffer secureIntBuffer(
    										  IntBuffer ib,
    										  int       size,
    										  int       add
    						                  ) {
            int     add_best;
            int     cap_before = 0;
            int     lim_before = 0;
            int     cap_best;
            IntBuffer r;
            IntBuffer r2 = null;

            //配列が存在しないときは、必要領域を確保するのみ
            if(ib == null) {
                r = IntBuffer.allocate(add);
                r.limit(size);
        	    return r;
            }

            //これからしようとするサイズ
            cap_before = ib.capacity();
            lim_before = ib.limit();

            // そのままでいけるとき
            if((lim_before  + size) <= cap_before) {
                ib.position(lim_before);
                ib.limit(lim_before + size);
            	return ib;
            }

            // 新規に領域を作っていったん移す
            ib.position(0);
            cap_best = (int)cap_before + add;
            r2 = IntBuffer.allocate(cap_best).put(ib);
            r2.limit(ib.limit() + size);
            return r2;
        }

        /// <summary>
        /// Same growth rules as secureByteBuffer, for longs.
        /// </summary>
        public static LongBuffer secureLongBuffer(LongBuffer lb,int size, int add) {
            int     add_best;
            int     cap_before = 0;
            int     lim_before = 0;
            int     cap_best;
            LongBuffer    r;
            LongBuffer    r2 = null;

            //配列が存在しないときは、必要領域を確保するのみ
            if(lb == null) {
                r = LongBuffer.allocate(add);
                r.limit(size);
        	    return r;
            }

            //これからしようとするサイズ
            cap_before = lb.capacity();
            lim_before = lb.limit();

            // そのままでいけるとき
            if((lim_before  + size) <= cap_before) {
                lb.position(lim_before);
                lb.limit(lim_before + size);
            	return lb;
            }

            // 新規に領域を作っていったん移す
            lb.position(0);
            cap_best = (int)cap_before + add;
            r2 = LongBuffer.allocate(cap_best).put(lb);
            r2.limit(lb.limit() + size);
            return r2;
        }

        /// <summary>
        /// Same growth rules as secureByteBuffer, for shorts.
        /// </summary>
        public static ShortBuffer secureShortBuffer(ShortBuffer sb,int size,int add) {
            int add_best;
            int cap_before = 0;
            int lim_before = 0;
            int cap_best;
            ShortBuffer r = null;
            ShortBuffer r2 = null;

            if(sb == null) {
                r = ShortBuffer.allocate(add);
                r.limit(size);
	            return r;
            }
            //これからしようとするサイズ
            cap_before = sb.capacity();
            lim_before = sb.limit();

            // そのままでいけるとき
            if((lim_before  + size) <= cap_before) {
                sb.position(lim_before);
                sb.limit(lim_before + size);
            	return sb;
            }

            // 新規に領域を作っていったん移す
            sb.position(0);
            cap_best = (int)cap_before + add;
            r2 = ShortBuffer.allocate(cap_best).put(sb);
            r2.limit(sb.limit() + size);
            return r2;
        }

        /// <summary>
        /// A two-byte Shift_JIS character becomes one char, so the result can be shorter than sba.
        /// </summary>
        public static char[] toCharArray(sbyte[] sba) {
            char[]  r = null;
            r = toCharArray(toString(sba));
            return r;
        }

        public static char[] toCharArray(string s) {
            char[]  r = null;

            if(s == null) r = null;
            else          r = s.ToCharArray();
            return r;
        }

        public static float toFloat(sbyte[] ca) {
            float r;
            r = toFloat(toString(ca));
            return r;
        }

        /// <summary>
        /// Convert.ToSingle uses the current culture's number format.
        /// </summary>
        public static float toFloat(string str) {
            float r;
            r = System.Convert.ToSingle(str.Trim());
            return r;
        }

        /// <summary>
        /// The cast keeps the low 8 bits: "200" gives -56.
        /// </summary>
        public static sbyte toSByte(sbyte[] sba) {
            sbyte r = (sbyte)toInt(sba);
            return r;
        }

        /// <summary>
        /// The size chars from index count (callers pass index and count).
        /// </summary>
        public static string toString(char[] ca,int count,int size) {
            string r;

            r = new string(ca,count,size);
            return r;
        }

        /// <summary>
        /// Shift_JIS bytes to a string.
        /// </summary>
        public static string toString(sbyte[] sba) {
            // BlockCopy copies bits unchanged, so -1 becomes 255 before decoding.
            byte[] ba = new byte[sba.Length];
            global::System.Buffer.BlockCopy(sba, 0, ba, 0, sba.Length);
            return System.Text.Encoding.GetEncoding(932).GetString(ba);
        }

        /// <summary>
        /// 1 when the Shift_JIS bytes sba spell s, else 0.
        /// </summary>
        public static byte isEquals(string s,sbyte[] sba) {
            // C# string equality is ordinal; the TUFile_read* scans test the byte with != 0.
            return (byte)(s == toString(sba) ? 1 : 0);
        }

        public static float[] toFloatAry(sbyte[][] sbj) {
            int i;
            float[] rs = null;

            int len = sbj.Length;
            rs = new float[len];
            for(i = 0;i < len;i++) {
                rs[i] = toFloat(sbj[i]);
            }
            return rs;
        }

        public static int[] toIntAry(sbyte[][] sbj) {
            int i;
            int[] rs = null;

            int len = sbj.Length;
            rs = new int[len];
            for(i = 0;i < len;i++) {
                rs[i] = toInt(sbj[i]);
            }
            return rs;
        }

        public static sbyte[] toSByteAry(sbyte[][] sbj) {
            int i;
            sbyte[] rs = null;

            int len = sbj.Length;
            rs = new sbyte[len];
            for(i = 0;i < len;i++) {
                rs[i] = toSByte(sbj[i]);
            }
            return rs;
        }

        /// <summary>
        /// Each line is split at control bytes and parsed, so rows may differ in length.
        /// </summary>
        public static float[][] toFloatJag(sbyte[][] sbj) {
            int i;
            float[][] rs = null;

            int len = sbj.Length;

            rs = new float[len][];
            for(i = 0;i < len;i++) {
                rs[i] = toFloatAry(splitTSV(sbj[i]));
            }
            return rs;
        }

        public static int[][] toIntJag(sbyte[][] sbj) {
            int i;
            int[][] rs = null;

            int len = sbj.Length;

            rs = new int[len][];
            for(i = 0;i < len;i++) {
                rs[i] = toIntAry(splitTSV(sbj[i]));
            }
            return rs;
        }

        public static sbyte[][] toSByteJag(sbyte[][] sbj) {
            int i;
            sbyte[][] rs = null;

            int len = sbj.Length;

            rs = new sbyte[len][];
            for(i = 0;i < len;i++) {
                rs[i] = toSByteAry(splitTSV(sbj[i]));
            }
            return rs;
        }

        public static string[] toStringAry(sbyte[][] sbj){
            int i;
            string[] rs = null;

            int len = sbj.Length;

            rs = new string[len];
            for(i = 0;i < len;i++) {
                rs[i] = toString(sbj[i]);
            }
            return rs;
        }
        /// <summary>
        /// Line breaks and tabs both separate entries here.
        /// </summary>
        public static string[] toStringAry(sbyte[] sba) {
            string[] r = toStringAry(splitTSV(sba));

            return r;
        }

        public static string[][] toStringJag(sbyte[][] sbj){
            int i;
            string[][] rs = null;

            int len = sbj.Length;

            rs = new string[len][];
            for(i = 0;i < len;i++) {
                rs[i] = toStringAry(splitTSV(sbj[i]));
            }
            return rs;
        }

        /// <summary>
        /// -1 gives 255, -128 gives 128.
        /// </summary>
        public static int toUnsigned(sbyte sb) {
            int r = sb;
    	    if(r < 0) r = r + 256;
    	    return r;
        }

        /// <summary>
        /// Writes the array from bb._array() to file fn, then closes it.
        /// </summary>
        public static unsafe void writeFile(sbyte* fn,ByteBuffer bb) {
            FileOutputStream fos = null;

            fos = new FileOutputStream(fn);
            fos.write(bb._array());
            fos.close();
        }
    }
}
