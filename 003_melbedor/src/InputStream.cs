using System.Runtime.CompilerServices;

unsafe partial class InputStream
{
    public void* m_h;
    public sbyte[] m_ca;
    public int m_iPos;

    public InputStream(InputStream obj)
    {
    }
    public InputStream()
    {
    }

    /// <summary>
    /// The content is read on first use, and the result is kept in m_ca.
    /// </summary>
    public sbyte[] _getPtr()
    {
        if (m_ca == null)
        {
            _ReadFile();
        }

        sbyte[] p = m_ca;
        return p;
    }


    /// <summary>
    /// The handle is not cleared afterwards, so a second close passes the same handle again.
    /// </summary>
    public void close()
    {
        if (m_h != null)
        {
            Module1.CloseHandle(m_h);
        }
    }
}
