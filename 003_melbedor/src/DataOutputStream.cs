using System.Runtime.CompilerServices;

unsafe class DataOutputStream : OutputStream
{

    public DataOutputStream(DataOutputStream obj)
    {
        m_h = obj.m_h;
        m_ca = obj.m_ca;
    }

    public DataOutputStream()
    {
    }

    /// <summary>
    /// The handle is cleared after closing, so the stream keeps no stale handle.
    /// </summary>
    public void close()
    {
        Module1.CloseHandle(m_h);
        m_h = null;
    }
}
