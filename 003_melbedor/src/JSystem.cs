/*
 * Java-style arraycopy overloads for each element type in use. Each one forwards to Array.Copy
 * with the same argument order: source, source index, destination, destination index and count.
 */
using System;

unsafe class JSystem
{
    public static void arraycopy(System.String[] src, int src_position, System.String[] dst, int dst_position, int length)
    {
        // Copies references only, so both arrays then point to the same string objects.
        // Overlapping ranges in one array are copied as if through a temporary buffer, and ranges
        // out of bounds throw.
        Array.Copy(src, src_position, dst, dst_position, length);
    }

    public static void arraycopy(JObject[] src, int src_position, JObject[] dst, int dst_position, int length)
    {
        // Copies the references, not the objects, so both arrays then share the same elements.
        Array.Copy(src, src_position, dst, dst_position, length);
    }


    public static void arraycopy(System.ValueType[] src, int src_position, System.ValueType[] dst, int dst_position, int length)
    {
        // A System.ValueType[] holds boxed values, and the boxes are shared between the arrays
        // rather than cloned.
        Array.Copy(src, src_position, dst, dst_position, length);
    }

    public static void arraycopy(char[] src, int src_position, char[] dst, int dst_position, int length)
    {
        Array.Copy(src, src_position, dst, dst_position, length);
    }

    public static void arraycopy(byte[] src, int src_position, byte[] dst, int dst_position, int length)
    {
        Array.Copy(src, src_position, dst, dst_position, length);
    }

    public static void arraycopy(sbyte[] src, int src_position, sbyte[] dst, int dst_position, int length)
    {
        // Used for the byte buffers of the streams and of J_String, where sbyte holds raw bytes.
        Array.Copy(src, src_position, dst, dst_position, length);
    }

    public static void arraycopy(System.Single[] src, int src_position, System.Single[] dst, int dst_position, int length)
    {
        Array.Copy(src, src_position, dst, dst_position, length);
    }

    public static void arraycopy(System.Int32[] src, int src_position, System.Int32[] dst, int dst_position, int length)
    {
        Array.Copy(src, src_position, dst, dst_position, length);
    }

    public static void arraycopy(System.UInt32[] src, int src_position, System.UInt32[] dst, int dst_position, int length)
    {
        Array.Copy(src, src_position, dst, dst_position, length);
    }

    public static void arraycopy(System.Int16[] src, int src_position, System.Int16[] dst, int dst_position, int length)
    {
        Array.Copy(src, src_position, dst, dst_position, length);
    }

    public static void arraycopy(long[] src, int src_position, long[] dst, int dst_position, int length)
    {
        Array.Copy(src, src_position, dst, dst_position, length);
    }

    /// <summary>
    /// Does the same as the Int32 overload under its own name.
    /// </summary>
    public static void arraycopyInt(int[] src, int src_position, int[] dst, int dst_position, int length)
    {
        Array.Copy(src, src_position, dst, dst_position, length);
    }
}
