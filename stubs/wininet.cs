// Stand-in for Windows wininet (HTTP requests) over System.Net. The server is the one the caller
// names, unless the setting STANDIN_HTTP_SERVER (an environment variable such as
// http://127.0.0.1:8080) is given: then its scheme, host and port take the caller's place.
using System.IO;
using System.Net;
using System;
using System.Text;

internal class InetHandle
{
	public string m_sHost, m_sVerb, m_sPath;
	public int m_iPort;
	public byte[] m_baAnswer;
	public int m_iPos;
}

internal static unsafe partial class Module1
{
	static string ansi(sbyte* s)
	{
		return s == null ? null : Encoding.GetEncoding(932).GetString((byte*)s, lstrlenA(s));
	}

	public static void* InternetOpenA(sbyte* lpszAgent, uint dwAccessType, sbyte* lpszProxy, sbyte* lpszProxyBypass, uint dwFlags)
	{
		return newHandle(new InetHandle());
	}

	public static void* InternetConnectA(void* hInternet, sbyte* lpszServerName, ushort nServerPort, sbyte* lpszUserName,
		sbyte* lpszPassword, uint dwService, uint dwFlags, uint dwContext)
	{
		if (handleObject<InetHandle>(hInternet) == null) return null;
		return newHandle(new InetHandle { m_sHost = ansi(lpszServerName), m_iPort = nServerPort });
	}

	public static void* HttpOpenRequestA(void* hConnect, sbyte* lpszVerb, sbyte* lpszObjectName, sbyte* lpszVersion,
		sbyte* lpszReferrer, sbyte** lplpszAcceptTypes, uint dwFlags, uint dwContext)
	{
		InetHandle c = handleObject<InetHandle>(hConnect);
		if (c == null) return null;
		return newHandle(new InetHandle { m_sHost = c.m_sHost, m_iPort = c.m_iPort, m_sVerb = lpszVerb != null ? ansi(lpszVerb) : "GET", m_sPath = ansi(lpszObjectName) });
	}

	// Sends the request with its "Name: value" header lines and body; the answer is kept for
	// InternetReadFile. 0 when no server answers.
	public static int HttpSendRequestA(void* hRequest, sbyte* lpszHeaders, uint dwHeadersLength, void* lpOptional, uint dwOptionalLength)
	{
		InetHandle r = handleObject<InetHandle>(hRequest);
		if (r == null) return 0;
		UriBuilder u = new UriBuilder("http", r.m_sHost, r.m_iPort, "");
		string setting = System.Environment.GetEnvironmentVariable("STANDIN_HTTP_SERVER");
		if (!string.IsNullOrEmpty(setting)) u = new UriBuilder(setting);
		HttpWebRequest q = (HttpWebRequest)WebRequest.Create(u.Uri.GetLeftPart(System.UriPartial.Authority) + r.m_sPath);
		q.Method = r.m_sVerb;
		if (lpszHeaders != null)
		{
			foreach (string line in Encoding.GetEncoding(932).GetString((byte*)lpszHeaders, (int)dwHeadersLength).Split('\n'))
			{
				int c = line.IndexOf(':');
				if (c <= 0) continue;
				string name = line.Substring(0, c).Trim(), value = line.Substring(c + 1).Trim();
				if (string.Equals(name, "Content-Type", System.StringComparison.OrdinalIgnoreCase)) q.ContentType = value;
				else q.Headers[name] = value;
			}
		}
		try
		{
			if (lpOptional != null && dwOptionalLength > 0)
			{
				byte[] body = new byte[dwOptionalLength];
				System.Runtime.InteropServices.Marshal.Copy((System.IntPtr)lpOptional, body, 0, body.Length);
				using (Stream s = q.GetRequestStream()) s.Write(body, 0, body.Length);
			}
			using (WebResponse a = q.GetResponse()) r.m_baAnswer = readAll(a);
		}
		catch (WebException e)
		{
			if (e.Response == null) return 0;
			using (WebResponse a = e.Response) r.m_baAnswer = readAll(a);
		}
		r.m_iPos = 0;
		return 1;
	}

	static byte[] readAll(WebResponse a)
	{
		using (Stream s = a.GetResponseStream())
		using (MemoryStream m = new MemoryStream())
		{
			s.CopyTo(m);
			return m.ToArray();
		}
	}

	// The answer in pieces; *lpdwNumberOfBytesRead is 0 at its end.
	public static int InternetReadFile(void* hFile, void* lpBuffer, uint dwNumberOfBytesToRead, uint* lpdwNumberOfBytesRead)
	{
		InetHandle r = handleObject<InetHandle>(hFile);
		*lpdwNumberOfBytesRead = 0;
		if (r == null || r.m_baAnswer == null) return 0;
		int n = System.Math.Min((int)dwNumberOfBytesToRead, r.m_baAnswer.Length - r.m_iPos);
		System.Runtime.InteropServices.Marshal.Copy(r.m_baAnswer, r.m_iPos, (System.IntPtr)lpBuffer, n);
		r.m_iPos += n;
		*lpdwNumberOfBytesRead = (uint)n;
		return 1;
	}

	public static int InternetCloseHandle(void* hInternet)
	{
		return freeHandle(hInternet) is InetHandle ? 1 : 0;
	}
}
