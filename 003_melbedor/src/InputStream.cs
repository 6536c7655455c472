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
    /// Reads the whole file of m_h into m_ca and starts reading at its beginning.
    /// </summary>
    public void _ReadFile()
    {
        uint n = Module1.GetFileSize(m_h, null);
        uint r = 0;

        m_ca = new sbyte[n];
        fixed (sbyte* p = m_ca) Module1.ReadFile(m_h, p, n, &r, null);
        m_iPos = 0;
    }

    /// <summary>
    /// The next byte as 0-255, or -1 at the end.
    /// </summary>
    public int read()
    {
        if (available() <= 0) return (-1);

        return (byte)m_ca[m_iPos++];
    }

    /// <summary>
    /// Fills b from the current position; returns the bytes read, or -1 at the end.
    /// </summary>
    public int read(sbyte[] b)
    {
        int n = available();

        if (n <= 0 && b.Length > 0) return (-1);
        if (n > b.Length) n = b.Length;
        System.Array.Copy(m_ca, m_iPos, b, 0, n);
        m_iPos += n;

        return n;
    }

    public long skip(long n)
    {
        if (n > available()) n = available();
        m_iPos += (int)n;

        return n;
    }

    public int available()
    {
        int n = _getPtr().Length - m_iPos;

        return n;
    }

    /// <summary>
    /// The handle is cleared afterwards, so a second close (a stream and the DataInputStream
    /// that wraps it share one handle) does nothing.
    /// </summary>
    public void close()
    {
        if (m_h != null)
        {
            Module1.CloseHandle(m_h);
        }
        m_h = null;
    }
}
