// Stand-in for Windows wininet: InternetCloseHandle over the handle table. (The code opens no
// internet handle of its own yet.)
internal static unsafe partial class Module1
{
	public static int InternetCloseHandle(void* hInternet)
	{
		System.IDisposable o = freeHandle(hInternet) as System.IDisposable;
		if (o == null) return 0;
		o.Dispose();
		return 1;
	}
}
