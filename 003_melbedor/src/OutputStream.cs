unsafe partial class OutputStream
{
    public void* m_h;
    public sbyte[] m_ca;

    public OutputStream(OutputStream obj)
    {
    }
    public OutputStream()
    {
    }

    /// <summary>
    /// Both overloads write the whole array through the ranged write.
    /// </summary>
    public void write(short[] dt)
    {
        write(dt, 0, dt.Length);
    }

    public void write(sbyte[] dt)
    {
        write(dt, 0, dt.Length);
    }

    /// <summary>
    /// Writes to the file of m_h; with no file the bytes are kept in m_ca (a request body).
    /// </summary>
    public void write(sbyte[] dt, int off, int len)
    {
        uint n = 0;

        if (m_h == null)
        {
            int l = (m_ca == null) ? 0 : m_ca.Length;
            System.Array.Resize(ref m_ca, l + len);
            System.Array.Copy(dt, off, m_ca, l, len);
            return;
        }
        fixed (sbyte* p = dt) Module1.WriteFile(m_h, p + off, (uint)len, &n, null);
    }

    /// <summary>
    /// Each short goes high byte first, as DataOutputStream.writeShort.
    /// </summary>
    public void write(short[] dt, int off, int len)
    {
        sbyte[] a = new sbyte[len * 2];

        for (int i = 0; i < len; i++)
        {
            a[i * 2] = (sbyte)(dt[off + i] >> 8);
            a[i * 2 + 1] = (sbyte)dt[off + i];
        }
        write(a, 0, a.Length);
    }

    /// <summary>
    /// The handle is cleared after closing, so the stream keeps no stale handle.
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
