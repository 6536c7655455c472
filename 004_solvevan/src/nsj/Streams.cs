using System;

namespace nsj
{
	/// <summary>
	/// Reads the bytes a connection received, from m_iPos on.
	/// </summary>
	public class InputStream: Object
	{
	public sbyte[] m_ca;
	public int m_iPos;
	public InputStream(sbyte[] ca)
	{
	m_ca=ca;
	}
	/// <summary>
	/// Copies up to b.Length bytes and returns their count, or -1 when none are left.
	/// </summary>
	public int read(sbyte[] b)
	{
	int n=m_ca.Length-m_iPos;
	if(n<=0)
	return(-1);
	if(n>b.Length)
	n=b.Length;
	System.arraycopy(m_ca,m_iPos,b,0,n);
	m_iPos=m_iPos+n;
	return(n);
	}
	/// <summary>
	/// Drops the bytes; a read after close throws.
	/// </summary>
	public void close()
	{
	m_ca=null;
	}
	}

	/// <summary>
	/// Collects the bytes to send until close.
	/// </summary>
	public class OutputStream: Object
	{
	public sbyte[] m_ca=new sbyte[0];
	public byte m_bClosed;
	public void write(sbyte[] b)
	{
	if(m_bClosed!=0)
	throw new IOException();
	sbyte[] ca=new sbyte[m_ca.Length+b.Length];
	System.arraycopy(m_ca,0,ca,0,m_ca.Length);
	System.arraycopy(b,0,ca,m_ca.Length,b.Length);
	m_ca=ca;
	}
	public void close()
	{
	m_bClosed=1;
	}
	}

	/// <summary>
	/// What Connector.open returns; the caller casts it to the kind it opened.
	/// </summary>
	public interface Connection
	{
	}

	public class Connector: Object
	{
	public static int READ=1;
	public static int WRITE=2;
	public static int READ_WRITE=3;
	/// <summary>
	/// Opens an HTTP connection to url; mode and timeouts are not used.
	/// </summary>
	public static Connection open(string url, int mode, byte timeouts)
	{
	Connection c=new HttpConnectionImpl(url);
	return(c);
	}
	}
}

namespace nsj
{
	/// <summary>
	/// A POST to url (http://host[:port]/path) over the WinINet calls: openOutputStream collects
	/// the body, connect sends it with the request properties as headers and reads the whole
	/// answer, openInputStream gives it.
	/// </summary>
	public unsafe class HttpConnectionImpl: Object, dratanix.HttpConnection
	{
	public string m_sUrl;
	public string m_sMethod="POST";
	public string m_sHeaders="";
	public OutputStream m_os=new OutputStream();
	public InputStream m_is=new InputStream(new sbyte[0]);
	public HttpConnectionImpl(string url)
	{
	m_sUrl=url;
	}
	public void setRequestMethod(string method)
	{
	m_sMethod=method;
	}
	public void setRequestProperty(string key, string value)
	{
	m_sHeaders=m_sHeaders+key+": "+value+"\r\n";
	}
	public OutputStream openOutputStream()
	{
	return(m_os);
	}
	public InputStream openInputStream()
	{
	return(m_is);
	}
	/// <summary>
	/// Throws IOException when the URL is malformed or the server cannot be reached.
	/// </summary>
	public void connect()
	{
	global::System.Uri u;
	if(!global::System.Uri.TryCreate(m_sUrl,global::System.UriKind.Absolute,out u))
	throw new IOException();
	sbyte* host=solvevan.TULib.toPointerChar(u.Host);
	sbyte* path=solvevan.TULib.toPointerChar(u.PathAndQuery);
	sbyte* verb=solvevan.TULib.toPointerChar(m_sMethod);
	sbyte* hed=solvevan.TULib.toPointerChar(m_sHeaders);
	// 0 is INTERNET_OPEN_TYPE_PRECONFIG, 3 INTERNET_SERVICE_HTTP.
	void* hi=Module1.InternetOpenA(null,0,null,null,0);
	void* hs=Module1.InternetConnectA(hi,host,(ushort)u.Port,null,null,3,0,0);
	void* hr=Module1.HttpOpenRequestA(hs,verb,path,null,null,null,0,0);
	int ok;
	fixed(sbyte* p=m_os.m_ca)
	ok=Module1.HttpSendRequestA(hr,hed,(uint)Module1.lstrlenA(hed),p,(uint)m_os.m_ca.Length);
	sbyte[] buf=new sbyte[4096];
	sbyte[] ca=new sbyte[0];
	uint n=0;
	while(ok!=0)
	{
	fixed(sbyte* p=buf)
	Module1.InternetReadFile(hr,p,(uint)buf.Length,&n);
	if(n==0)
	break;
	sbyte[] ca2=new sbyte[ca.Length+(int)n];
	System.arraycopy(ca,0,ca2,0,ca.Length);
	System.arraycopy(buf,0,ca2,ca.Length,(int)n);
	ca=ca2;
	}
	Module1.InternetCloseHandle(hr);
	Module1.InternetCloseHandle(hs);
	Module1.InternetCloseHandle(hi);
	foreach(global::System.IntPtr ip in new global::System.IntPtr[]{(global::System.IntPtr)host,(global::System.IntPtr)path,(global::System.IntPtr)verb,(global::System.IntPtr)hed})
	global::System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
	if(ok==0)
	throw new IOException();
	m_is=new InputStream(ca);
	}
	public void close()
	{
	m_is.close();
	m_os.close();
	}
	}
}
