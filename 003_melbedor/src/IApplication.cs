/// <summary>
/// Keeps the current application in s_o and copies the window size into TUBase.
/// </summary>
unsafe class IApplication : Activity
{
	public static IApplication s_o;
	public static int LAUNCH_BROWSER = 1;

	public static IApplication getCurrentApp()
	{
		return s_o;
	}

	public static void _wm_size(int height, int width)
	{
		TUBase.s_iHeight = height;
		TUBase.s_iWidth = width;
	}
}
