/// <summary>
/// The program's start: its window, GL context, window procedure and timer chain.
/// </summary>
unsafe partial class Module1
{
	/// <summary>
	/// The GL context of the window, made current on Activity.s_gl.m_hDC for 3D drawing.
	/// </summary>
	public static HGLRC__* g_hRC;

	/// <summary>
	/// The IME callback: the entered text goes to the canvas that opened the input.
	/// </summary>
	public static IMECALLBACK ac;
}
