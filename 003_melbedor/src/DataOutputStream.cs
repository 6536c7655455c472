/*
 * Writes big-endian values by splitting them into single bytes for OutputStream.write, which
 * either sends them to the file or keeps them in memory.
 */
using System.Runtime.CompilerServices;

unsafe class DataOutputStream : OutputStream
{

    public DataOutputStream(OutputStream obj)
    {
        // Shares the handle, and bytes appended later are resized into a new array, so the source
        // stream's m_ca does not see them.
        m_h = obj.m_h;
        m_ca = obj.m_ca;
    }

    public DataOutputStream()
    {
    }

    /// <summary>
    /// Big-endian writes, as DataInputStream reads them.
    /// </summary>
    public void writeByte(int v)
    {
        write(new sbyte[] { (sbyte)v }, 0, 1);
    }

    public void writeShort(int v)
    {
        // writeByte keeps only the low 8 bits, so 0x1234 writes 0x12 and then 0x34.
        writeByte(v >> 8);
        writeByte(v);
    }

    public void writeInt(int v)
    {
        writeShort(v >> 16);
        writeShort(v);
    }

    public void writeLong(long v)
    {
        writeInt((int)(v >> 32));
        writeInt((int)v);
    }
}
