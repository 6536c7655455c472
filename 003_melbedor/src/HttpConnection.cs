unsafe partial class HttpConnection
{
    static public int POST = 0;
    /// <summary>
    /// WinINet handles: the root from InternetOpenA, the connection from InternetConnectA and the
    /// request from HttpOpenRequestA. close releases them.
    /// </summary>
    public void* m_hInternet;
    public void* m_hHttpSession;
    public void* m_hHttpRequest;
    /// <summary>
    /// m_dos has no file handle, so anything written to it collects in its m_ca and becomes the
    /// request body. m_dis receives the response bytes.
    /// </summary>
    public readonly DataOutputStream m_dos = new DataOutputStream();
    public readonly DataInputStream m_dis = new DataInputStream();
    /// <summary>
    /// Unlike the sbyte* constructor, this one does not throw when init returns 0.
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
        // Throws IOException when any of the three handles could not be opened.
        if (init(url2) == 0) throw new IOException();
    }

    /// <summary>
    /// Opens the WinINet handles for a POST to url (http://host[:port]/path); 0 when one cannot be
    /// opened.
    /// </summary>
    public int init(J_String url)
    {
        // System.Uri parses the URL. PathAndQuery keeps the query string, and Port falls back to
        // the scheme's default, such as 80 for http.
        System.Uri u = new System.Uri(url._toString());
        J_String host = new J_String();
        J_String path = new J_String();
        J_String verb = new J_String();

        host.op_Assign(u.Host);
        path.op_Assign(u.PathAndQuery);
        verb.op_Assign("POST");
        // 0 is INTERNET_OPEN_TYPE_PRECONFIG, 3 INTERNET_SERVICE_HTTP.
        m_hInternet = Module1.InternetOpenA(null, 0, null, null, 0);
        if (m_hInternet == null) return 0;
        m_hHttpSession = Module1.InternetConnectA(m_hInternet, host._toCP(), (ushort)u.Port, null, null, 3, 0, 0);
        if (m_hHttpSession == null) return 0;
        // Null version, referrer and accept types let WinINet use its defaults.
        m_hHttpRequest = Module1.HttpOpenRequestA(m_hHttpSession, verb._toCP(), path._toCP(), null, null, null, 0, 0);
        if (m_hHttpRequest == null) return 0;

        return 1;
    }

    /// <summary>
    /// Sends what was written to m_dos as the request body and reads the whole answer into m_dis.
    /// </summary>
    public void connect()
    {
        // Sends once, then reads 4096-byte chunks and grows m_dis.m_ca by each one until
        // InternetReadFile reports 0 bytes; a 10000-byte answer is read as 4096, 4096, 1808 and
        // then 0.
        sbyte[] buf = new sbyte[4096];
        uint n = 0;
        int l;

        // fixed over a null array gives a null pointer and the length is 0 then, so an empty body
        // is sent when nothing was written.
        fixed (sbyte* p = m_dos.m_ca) Module1.HttpSendRequestA(m_hHttpRequest, null, 0, p, (m_dos.m_ca == null) ? 0 : (uint)m_dos.m_ca.Length);
        // Starting from an empty array means Length is defined before the first append, even when
        // the response is empty.
        m_dis.m_ca = new sbyte[0];
        do
        {
            fixed (sbyte* p = buf) Module1.InternetReadFile(m_hHttpRequest, p, (uint)buf.Length, &n);
            l = m_dis.m_ca.Length;
            System.Array.Resize(ref m_dis.m_ca, l + (int)n);
            System.Array.Copy(buf, 0, m_dis.m_ca, l, (int)n);
        } while (n > 0);
    }

    public void setRequestMethod(int a)
    {
    }

    public void setRequestProperty(sbyte* a, sbyte* b)
    {
    }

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
    /// Call this after connect: the new wrapper copies m_dis.m_ca as it is at that moment, connect
    /// replaces that array, and the wrapper's own position starts at 0.
    /// </summary>
    public DataInputStream openDataInputStream()
    {
        DataInputStream o = new DataInputStream(m_dis);
        return o;
    }

    /// <summary>
    /// Everything written here must come before connect, which sends m_dos.m_ca.
    /// </summary>
    public DataOutputStream openDataOutputStream()
    {
        DataOutputStream o = m_dos;

        return o;
    }


    /// <summary>
    /// Closes the request, then the session, then the root handle, children before their parent.
    /// </summary>
    public void close()
    {
        Module1.InternetCloseHandle(m_hHttpRequest);
        Module1.InternetCloseHandle(m_hHttpSession);
        Module1.InternetCloseHandle(m_hInternet);
    }
}
