/*
 * Reads big-endian values from the byte buffer it shares with the stream it wraps. The wrapper
 * copies the handle and the buffer reference but not the position, so it starts reading at 0.
 */
using System.Runtime.CompilerServices;
unsafe class DataInputStream : InputStream
{

    public DataInputStream(DataInputStream obj)
    {
        m_h = obj.m_h;
        m_ca = obj.m_ca;
    }

    public DataInputStream(InputStream @in)
    {
        m_h = @in.m_h;
        m_ca = @in.m_ca;
    }

    public DataInputStream() { }

    /// <summary>
    /// Big-endian reads, as DataOutputStream writes; past the end they throw EOFException.
    /// </summary>
    public sbyte readByte()
    {
        if (available() <= 0) throw new EOFException();

        return m_ca[m_iPos++];
    }

    public short readShort()
    {
        // The low byte is cast to byte so its sign does not spread into the high byte; bytes 0x12
        // and 0xFF give 0x12FF.
        return (short)((readByte() << 8) | (byte)readByte());
    }

    public int readInt()
    {
        // The ushort cast keeps the low half from sign-extending, the same rule as in readShort.
        return (readShort() << 16) | (ushort)readShort();
    }

    public long readLong()
    {
        return ((long)readInt() << 32) | (uint)readInt();
    }

    public void read(short[] v)
    {
        for (int i = 0; i < v.Length; i++) v[i] = readShort();
    }

}
