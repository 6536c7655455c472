// Stand-in for Windows wininet: the HTTP calls of the code (open, connect, request, send, read,
// close) over System.Net, on the handle table of this folder. The host and port are the ones the
// caller's URL names; nothing here names an address of its own.
using System.IO;
using System.Net;
using System.Text;

internal static unsafe partial class Module1
{
	class InetConnect { public string m_host; public int m_port; }
	class InetRequest
	{
		public InetConnect m_c; public string m_verb; public string m_path;
		public MemoryStream m_answer = new MemoryStream();
	}

	static string ansi(sbyte* s, int n)
	{
		if (s == null) return null;
		if (n < 0) n = lstrlenA(s);
		return Encoding.GetEncoding(932).GetString((byte*)s, n);
	}

	public static void* InternetOpenA(sbyte* lpszAgent, uint dwAccessType, sbyte* lpszProxy, sbyte* lpszProxyBypass, uint dwFlags)
	{
		return newHandle(new object());
	}

	public static void* InternetConnectA(void* hInternet, sbyte* lpszServerName, ushort nServerPort, sbyte* lpszUserName, sbyte* lpszPassword, uint dwService, uint dwFlags, uint dwContext)
	{
		if (handleObject<object>(hInternet) == null) return null;
		InetConnect c = new InetConnect();
		c.m_host = ansi(lpszServerName, -1);
		c.m_port = nServerPort;
		return newHandle(c);
	}

	public static void* HttpOpenRequestA(void* hConnect, sbyte* lpszVerb, sbyte* lpszObjectName, sbyte* lpszVersion, sbyte* lpszReferrer, sbyte** lplpszAcceptTypes, uint dwFlags, uint dwContext)
	{
		InetConnect c = handleObject<InetConnect>(hConnect);
		if (c == null) return null;
		InetRequest r = new InetRequest();
		r.m_c = c;
		r.m_verb = (lpszVerb == null) ? "GET" : ansi(lpszVerb, -1);
		r.m_path = (lpszObjectName == null) ? "/" : ansi(lpszObjectName, -1);
		return newHandle(r);
	}

	// Sends the request with its body and keeps the whole answer for InternetReadFile; 0 when the
	// host is empty or not a valid name, the server cannot be reached or answers with an error.
	public static int HttpSendRequestA(void* hRequest, sbyte* lpszHeaders, uint dwHeadersLength, void* lpOptional, uint dwOptionalLength)
	{
		InetRequest r = handleObject<InetRequest>(hRequest);
		if (r == null) return 0;
		try
		{
			HttpWebRequest q = (HttpWebRequest)WebRequest.Create("http://" + r.m_c.m_host + ":" + r.m_c.m_port + r.m_path);
			q.Method = r.m_verb;
			q.Proxy = null;
			string hed = ansi(lpszHeaders, (int)dwHeadersLength);
			if (hed != null)
				foreach (string line in hed.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries))
				{
					int i = line.IndexOf(':');
					if (i <= 0) continue;
					string k = line.Substring(0, i).Trim(), v = line.Substring(i + 1).Trim();
					if (string.Compare(k, "Content-Type", true) == 0) q.ContentType = v;
					else q.Headers[k] = v;
				}
			if (r.m_verb != "GET")
			{
				byte[] body = new byte[dwOptionalLength];
				if (lpOptional != null) System.Runtime.InteropServices.Marshal.Copy((System.IntPtr)lpOptional, body, 0, body.Length);
				q.ContentLength = body.Length;
				using (Stream s = q.GetRequestStream()) s.Write(body, 0, body.Length);
			}
			using (WebResponse a = q.GetResponse())
			using (Stream s = a.GetResponseStream()) s.CopyTo(r.m_answer);
			r.m_answer.Position = 0;
			return 1;
		}
		catch (System.Exception e) when (e is WebException || e is System.UriFormatException)
		{
			return 0;
		}
	}

	public static int InternetReadFile(void* hFile, sbyte* lpBuffer, uint dwNumberOfBytesToRead, uint* lpdwNumberOfBytesRead)
	{
		InetRequest r = handleObject<InetRequest>(hFile);
		*lpdwNumberOfBytesRead = 0;
		if (r == null) return 0;
		byte[] b = new byte[dwNumberOfBytesToRead];
		int n = r.m_answer.Read(b, 0, b.Length);
		System.Runtime.InteropServices.Marshal.Copy(b, 0, (System.IntPtr)lpBuffer, n);
		*lpdwNumberOfBytesRead = (uint)n;
		return 1;
	}

	public static int InternetCloseHandle(void* hInternet)
	{
		return (freeHandle(hInternet) == null) ? 0 : 1;
	}
}
