using System.Runtime.CompilerServices;
using System;

unsafe class ByteBuffer : Buffer
{
    public sbyte[] m_a;

    /// <summary>
    /// Wraps the caller's array without copying it.
    /// </summary>
    public ByteBuffer(sbyte[] a)
    {
        m_a = a;
    }

    /// <summary>
    /// The wrapped bytes themselves, as InputStream._getPtr gives its content.
    /// </summary>
    public sbyte[] _getPtr()
    {
        return m_a;
    }

    public static ByteBuffer wrap(sbyte[] a)
    {
        ByteBuffer ret;

        ret = new ByteBuffer(a);

        return ret;
    }
}
