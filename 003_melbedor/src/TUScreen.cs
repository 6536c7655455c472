/// <summary>
/// Keeps a stack of views in a static array, rebuilt on each push or pop, with s_vCurrent set to
/// the view that becomes active.
/// </summary>
internal class TUScreen
{
	public static byte s_bClose;

	public static SurfaceViewEx[] s_vStack = new SurfaceViewEx[0];

	public static SurfaceViewEx s_vCurrent;

	public unsafe TUScreen()
	{
	}

	public unsafe static void popCurrent()
	{
		SurfaceViewEx[] array = null;
		// Needs two or more entries. With three views the first two are kept and index 1 becomes
		// current, but with one entry the lookup of index -1 throws.
		int num = s_vStack.Length - 1;
		array = new SurfaceViewEx[num];
		for (int i = num - 1; i >= 0; i += -1)
		{
			array[i] = s_vStack[i];
		}
		s_vStack = array;
		setCurrent(s_vStack[num - 1]);
	}

	public unsafe static void pushCurrent(SurfaceViewEx v)
	{
		SurfaceViewEx[] array = null;
		int num = s_vStack.Length;
		array = new SurfaceViewEx[num + 1];
		for (int i = num - 1; i >= 0; i += -1)
		{
			array[i] = s_vStack[i];
		}
		array[num] = v;
		s_vStack = array;
		setCurrent(v);
	}

	public unsafe static void setCurrent(SurfaceViewEx v)
	{
		s_vCurrent = v;
	}
}
