/// <summary>
/// Abstract view contract: subclasses answer timer ticks, mouse moves, wheel turns and button
/// presses, and paint themselves onto a Graphics.
/// </summary>
internal abstract class SurfaceViewEx : SurfaceView
{
	public byte m_bWaitingPaint;

	public abstract int wm_timer();

	public abstract void wm_MouseMove();

	public abstract void wm_MouseWheelDown();

	public abstract void wm_MouseWheelUp();

	public abstract void wm_LButtonDown();

	public abstract void wm_RButtonDown();

	public abstract void paint(Graphics g);

	public SurfaceViewEx()
	{
	}
}
