/// <summary>
/// Connects the canvas to the Win32 host: getGraphics returns the shared Activity.s_gl, repaint
/// marks the whole window for repainting without erasing, getKeypadState reads Activity's key
/// table, and _wm_size stores the new size in Frame and passes it on to both graphics objects. IME
/// text goes through callbackIME to the canvas in m_this, if one is set.
/// </summary>
unsafe abstract class DJCanvas : Frame
{
	public static DJCanvas	m_this;

	//---------------------------------------------------------------------
	public Graphics getGraphics() {
		return Activity.s_gl;
	}

	//---------------------------------------------------------------------
	public void repaint() {
		Module1.InvalidateRect(Activity.s_hWnd, null, 0);
	}

	//---------------------------------------------------------------------
	public int getKeypadState() {
		int state = Activity._getKeypadState();
		return state;
	}

	//---------------------------------------------------------------------
	public virtual void processIMEEvent(sbyte* s) {
	}

	//--------------------------------------------------------------IME
	public static void callbackIME(sbyte* s) {
		if(m_this != null)
		{
			m_this.processIMEEvent(s);
		}
	}

	//---------------------------------------------------------------------
	public void _wm_size(int y, int x) {
		Frame.m_iSizeY = y;
		Frame.m_iSizeX = x;

		Activity.s_g._wm_size(y, x);
		Activity.s_gl._wm_size(y, x);
	}
}
