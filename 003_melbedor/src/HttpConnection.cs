unsafe partial class HttpConnection
{
    static public int POST = 0;
    public void* m_hInternet;
    public void* m_hHttpSession;
    public void* m_hHttpRequest;
    public readonly DataOutputStream m_dos = new DataOutputStream();
    public readonly DataInputStream m_dis = new DataInputStream();
    /// <summary>
    /// Unlike the sbyte* overload, a failed init does not throw here.
    /// </summary>
    public HttpConnection(J_String url)
    {
        J_String furl = new J_String(url);
        init(furl);
    }

    public HttpConnection(sbyte* url)
    {
        m_dos = new DataOutputStream();
        m_dis = new DataInputStream();

        J_String furl = null;
        furl = new J_String(url);

        J_String url2 = new J_String(furl);
        // A zero from init means the connection could not be set up.
        if (init(url2) == 0) throw new IOException();
    }

    public void setRequestMethod(int a)
    {
    }

    public void setRequestProperty(sbyte* a, sbyte* b)
    {
    }

    /// <summary>
    /// Returns the shared member stream; every call gives the same object.
    /// </summary>
    public InputStream openInputStream()
    {
        InputStream i = m_dis;

        return i;
    }

    public OutputStream openOutputStream()
    {
        OutputStream o = m_dos;

        return o;
    }

    /// <summary>
    /// Gives a new wrapper that shares the handle and the buffer of m_dis.
    /// </summary>
    public DataInputStream openDataInputStream()
    {
        DataInputStream o = new DataInputStream(m_dis);
        return o;
    }

    public DataOutputStream openDataOutputStream()
    {
        DataOutputStream o = m_dos;

        return o;
    }


    /// <summary>
    /// Request, session and internet handles are closed in that order, reverse to how they are
    /// opened.
    /// </summary>
    public void close()
    {
        Module1.InternetCloseHandle(m_hHttpRequest);
        Module1.InternetCloseHandle(m_hHttpSession);
        Module1.InternetCloseHandle(m_hInternet);
    }
}
