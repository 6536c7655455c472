/// <summary>
/// Empty base class with no state, extended by SurfaceViewEx.
/// </summary>
internal class SurfaceView
{
	public SurfaceView()
	{
	}
}
