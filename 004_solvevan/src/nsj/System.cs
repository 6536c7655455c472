/*
 * Gives Java-style static arraycopy overloads, each passing its arguments unchanged to Array.Copy.
 * Array.Copy throws on null arrays or a range outside either array. When source and destination
 * are the same array, it copies as if through a temporary, so overlapping ranges come out right.
 * The global:: prefix is needed because this class, named System, hides the System namespace
 * inside nsj.
 */
using System;

namespace nsj
{
	public class System: Object
	{
	public static void arraycopy(String[] src, int src_position, String[] dst, int dst_position, int length)
	{
	global::System.Array.Copy(src,src_position,dst,dst_position,length);
	}
	/// <summary>
	/// Object here is nsj.Object, so only arrays of nsj reference types convert to this overload.
	/// </summary>
	public static void arraycopy(Object[] src, int src_position, Object[] dst, int dst_position, int length)
	{
	global::System.Array.Copy(src,src_position,dst,dst_position,length);
	}
	public static void arraycopy(char[] src, int src_position, char[] dst, int dst_position, int length)
	{
	global::System.Array.Copy(src,src_position,dst,dst_position,length);
	}
	/// <summary>
	/// ValueType[] holds boxed values; a primitive array such as int[] does not convert to it and
	/// needs its own overload.
	/// </summary>
	public static void arraycopy(ValueType[] src, int src_position, ValueType[] dst, int dst_position, int length)
	{
	global::System.Array.Copy(src,src_position,dst,dst_position,length);
	}
	public static void arraycopy(byte[] src, int src_position, byte[] dst, int dst_position, int length)
	{
	global::System.Array.Copy(src,src_position,dst,dst_position,length);
	}
	public static void arraycopy(double[] src, int src_position, double[] dst, int dst_position, int length)
	{
	global::System.Array.Copy(src,src_position,dst,dst_position,length);
	}
	public static void arraycopy(Single[] src, int src_position, Single[] dst, int dst_position, int length)
	{
	global::System.Array.Copy(src,src_position,dst,dst_position,length);
	}
	public static void arraycopy(uint[] src, int src_position, uint[] dst, int dst_position, int length)
	{
	global::System.Array.Copy(src,src_position,dst,dst_position,length);
	}
	public static void arraycopy(int[] src, int src_position, int[] dst, int dst_position, int length)
	{
	global::System.Array.Copy(src,src_position,dst,dst_position,length);
	}
	public static void arraycopy(long[] src, int src_position, long[] dst, int dst_position, int length)
	{
	global::System.Array.Copy(src,src_position,dst,dst_position,length);
	}
	/// <summary>
	/// Has its own name because Int32[] is int[], and a second arraycopy with this signature would
	/// clash with the int[] one.
	/// </summary>
	public static void arraycopyInt32(Int32[] src, int src_position, Int32[] dst, int dst_position, int length)
	{
	global::System.Array.Copy(src,src_position,dst,dst_position,length);
	}
	public static void arraycopy(Int16[] src, int src_position, Int16[] dst, int dst_position, int length)
	{
	global::System.Array.Copy(src,src_position,dst,dst_position,length);
	}
	public static void arraycopy(sbyte[] src, int src_position, sbyte[] dst, int dst_position, int length)
	{
	global::System.Array.Copy(src,src_position,dst,dst_position,length);
	}
	}


}
