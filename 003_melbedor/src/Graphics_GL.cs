/// <summary>
/// The OpenGL surface of the canvas: m_hDC is the DC of the GL context Module1.g_hRC. @lock makes
/// the context current on it for a frame and unlock shows the frame (the GL path of the library's
/// Graphics.@lock/unlock).
/// </summary>
unsafe class Graphics_GL : Graphics
{
	public override void @lock()
	{
		Module1.wglMakeCurrent(m_hDC, Module1.g_hRC);
	}

	public override void unlock(byte forced)
	{
		GL.glFlush();
		Module1.SwapBuffers(m_hDC);
	}
}
