using System.Runtime.CompilerServices;
unsafe class DataInputStream : InputStream
{

    /// <summary>
    /// Copies the handle and the buffer by reference, so both streams share one OS handle.
    /// </summary>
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
    /// Closes the handle without checking it for null.
    /// </summary>
    public void close()
    {
        Module1.CloseHandle(m_h);
    }

}
