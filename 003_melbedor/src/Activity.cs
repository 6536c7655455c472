/// <summary>
/// Holds the shared graphics objects and window handles, and packs the 512-slot key table m_sbaKey
/// into one keypad bit mask, which DJCanvas.getKeypadState passes on to CanvasEx.scanKey. paint
/// hands drawing to whatever view TUScreen.s_vCurrent holds at the time of the call and draws
/// nothing while it is null.
/// </summary>
unsafe class Activity
{
	public readonly static Graphics	s_g   = new Graphics();
	public readonly static Graphics_GL s_gl  = new Graphics_GL();
	public readonly static Graphics3D	s_g3 = new Graphics3D();

	public static HINSTANCE__* s_hInstance;
	public static HWND__* s_hWnd;

	public static int _getKeypadState() {
		int k0 = (m_sbaKey[82] | m_sbaKey[1]) > 0 ? 1 : 0;
		int k1 = (m_sbaKey[79] | m_sbaKey[59]) > 0 ? 1 : 0;
		int k2 = (m_sbaKey[80] | m_sbaKey[60]) > 0 ? 1 : 0;
		int k3 = (m_sbaKey[81] | m_sbaKey[61]) > 0 ? 1 : 0;
		int k4 = (m_sbaKey[75] | m_sbaKey[62]) > 0 ? 1 : 0;
		int k5 = (m_sbaKey[76] | m_sbaKey[63]) > 0 ? 1 : 0;
		int k6 = (m_sbaKey[77] | m_sbaKey[64]) > 0 ? 1 : 0;
		int k7 = (m_sbaKey[71] | m_sbaKey[65]) > 0 ? 1 : 0;
		int k8 = (m_sbaKey[72] | m_sbaKey[66]) > 0 ? 1 : 0;
		int k9 = (m_sbaKey[73] | m_sbaKey[67]) > 0 ? 1 : 0;
		int kSelect = (m_sbaKey[28] | m_sbaKey[44] | m_sbaKey[284]) > 0 ? 1 : 0;
		int kSoft1 = (m_sbaKey[309] | m_sbaKey[45]) > 0 ? 1 : 0;
		int kSoft2 = m_sbaKey[78] > 0 ? 1 : 0;
		int kStar = (m_sbaKey[55] | m_sbaKey[40] | m_sbaKey[68]) > 0 ? 1 : 0;
		int kPound = (m_sbaKey[74] | m_sbaKey[4] | m_sbaKey[87]) > 0 ? 1 : 0;
		int kDown = m_sbaKey[336] > 0 ? 1 : 0;
		int kUp = m_sbaKey[328] > 0 ? 1 : 0;
		int kLeft = m_sbaKey[331] > 0 ? 1 : 0;
		int kRight = m_sbaKey[333] > 0 ? 1 : 0;
		// Each flag is 0 or 1 and every shift is distinct, so the sum equals a bitwise OR: digits
		// use bits 0–9, kStar 10, kPound 11, kLeft 16, kUp 17, kRight 18, kDown 19, kSelect 20,
		// kSoft1 21, kSoft2 22; e.g. only m_sbaKey[72] > 0 gives 1 << 8 = 256.
		int state = k0 + (k1 << 1) + (k2 << 2) + (k3 << 3) + (k4 << 4) + (k5 << 5) + (k6 << 6) + (k7 << 7) + (k8 << 8) + (k9 << 9) + (kSelect << 20) + (kSoft1 << 21) + (kSoft2 << 22) + (kStar << 10) + (kPound << 11) + (kDown << 19) + (kUp << 17) + (kLeft << 16) + (kRight << 18);
		return state;
	}
	public static void paint(Graphics g)
	{
		SurfaceViewEx localSurfaceViewEx = TUScreen.s_vCurrent;
		if (localSurfaceViewEx != null)
		{
			localSurfaceViewEx.paint(g);
		}
	}

	/// <summary>
	/// Any positive value in a slot counts as pressed in _getKeypadState.
	/// </summary>
	public static sbyte[]	m_sbaKey = new sbyte[512];
}
