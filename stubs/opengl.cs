// Stand-in for Windows' OpenGL (opengl32, wgl, glu). The gl* calls go to Debian's Mesa offscreen
// library libOSMesa.so.8, which renders for real; a wgl context is an OSMesa context with an
// offscreen buffer the size of the DC's window (or bitmap), and SwapBuffers copies that buffer
// into the window. The glu* functions are computed here (libGLU calls through GLVND, not OSMesa).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

/// <summary>
/// Each wgl handle holds one OSMesa context in a GLContext; wglMakeCurrent sizes that context's
/// buffer to the DC's bitmap and records it in s_glCurrent, and SwapBuffers reads the buffer of
/// whichever context is recorded there. A context must therefore be made current on a DC before its
/// frame can be shown.
/// </summary>
internal class GLContext
{
	public IntPtr m_ctx;
	public IntPtr m_buf;
	public int m_iWidth, m_iHeight;
}

internal static unsafe partial class Module1
{
	const string OSMESA = "libOSMesa.so.8";

	[DllImport(OSMESA)] static extern IntPtr OSMesaCreateContextExt(uint format, int depthBits, int stencilBits, int accumBits, IntPtr sharelist);
	[DllImport(OSMESA)] static extern byte OSMesaMakeCurrent(IntPtr ctx, IntPtr buffer, uint type, int width, int height);
	[DllImport(OSMESA)] static extern void OSMesaDestroyContext(IntPtr ctx);
	[DllImport(OSMESA)] static extern void OSMesaPixelStore(int pname, int value);

	static GLContext s_glCurrent;

	// OSMESA_BGRA: the buffer's bytes are in System.Drawing's 32-bit order.
	public static HGLRC__* wglCreateContext(HDC__* hdc)
	{
		// The hdc is ignored here. Windows builds the context for the pixel format set on that DC,
		// while this stub always asks OSMesa for 24 depth bits, 8 stencil bits and no accumulation
		// bits.
		IntPtr ctx = OSMesaCreateContextExt(0x1, 24, 8, 0, IntPtr.Zero);
		if (ctx == IntPtr.Zero) return null;
		return (HGLRC__*)newHandle(new GLContext { m_ctx = ctx });
	}

	// The buffer follows the size of what the DC draws on.
	public static int wglMakeCurrent(HDC__* hdc, HGLRC__* hglrc)
	{
		GLContext c = handleObject<GLContext>(hglrc);
		if (c == null)
		{
			s_glCurrent = null;
			return hglrc == null ? 1 : 0;
		}
		Bitmap b = dc(hdc).bitmap();
		if (c.m_buf == IntPtr.Zero || c.m_iWidth != b.Width || c.m_iHeight != b.Height)
		{
			if (c.m_buf != IntPtr.Zero) Marshal.FreeHGlobal(c.m_buf);
			c.m_iWidth = b.Width;
			c.m_iHeight = b.Height;
			c.m_buf = Marshal.AllocHGlobal(b.Width * b.Height * 4);
		}
		if (OSMesaMakeCurrent(c.m_ctx, c.m_buf, 0x1401, c.m_iWidth, c.m_iHeight) == 0) return 0;
		OSMesaPixelStore(0x11, 0);  // OSMESA_Y_UP off: row 0 is the top, as in a Bitmap
		s_glCurrent = c;
		return 1;
	}

	public static int wglDeleteContext(HGLRC__* hglrc)
	{
		GLContext c = freeHandle(hglrc) as GLContext;
		if (c == null) return 0;
		if (s_glCurrent == c) s_glCurrent = null;
		OSMesaDestroyContext(c.m_ctx);
		if (c.m_buf != IntPtr.Zero) Marshal.FreeHGlobal(c.m_buf);
		return 1;
	}

	// Copies the current context's rendering into what the DC draws on; a window shows it at once.
	public static int SwapBuffers(HDC__* hdc)
	{
		GLContext c = s_glCurrent;
		GdiDC d = dc(hdc);
		if (c == null || d == null) return 0;
		glFinish();
		Bitmap b = d.bitmap();
		d.release();
		// Unlike Windows, where the default framebuffer follows the window's size, this buffer is
		// resized only in wglMakeCurrent. After a resize with no new wglMakeCurrent, only the
		// overlap is copied, so the frame is cropped or part of the window keeps its old pixels.
		int w = System.Math.Min(b.Width, c.m_iWidth), h = System.Math.Min(b.Height, c.m_iHeight);
		BitmapData bd = b.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
		for (int y = 0; y < h; y++)
		{
			Buffer_MemoryCopy((byte*)c.m_buf + y * c.m_iWidth * 4, (byte*)bd.Scan0 + y * bd.Stride, w * 4);
		}
		b.UnlockBits(bd);
		if (d.m_wnd != null) d.m_wnd.present();
		return 1;
	}

	static void Buffer_MemoryCopy(byte* src, byte* dst, int n)
	{
		System.Buffer.MemoryCopy(src, dst, n, n);
	}

	public static void gluOrtho2D(double left, double right, double bottom, double top)
	{
		glOrtho(left, right, bottom, top, -1.0, 1.0);
	}

	// The viewing matrix of eye, centre and up, multiplied onto the current matrix.
	public static void gluLookAt(double eyeX, double eyeY, double eyeZ, double centerX, double centerY, double centerZ,
		double upX, double upY, double upZ)
	{
		double fx = centerX - eyeX, fy = centerY - eyeY, fz = centerZ - eyeZ;
		double fl = System.Math.Sqrt(fx * fx + fy * fy + fz * fz);
		fx /= fl; fy /= fl; fz /= fl;
		double sx = fy * upZ - fz * upY, sy = fz * upX - fx * upZ, sz = fx * upY - fy * upX;
		double sl = System.Math.Sqrt(sx * sx + sy * sy + sz * sz);
		sx /= sl; sy /= sl; sz /= sl;
		double ux = sy * fz - sz * fy, uy = sz * fx - sx * fz, uz = sx * fy - sy * fx;
		float* m = stackalloc float[16];
		m[0] = (float)sx; m[4] = (float)sy; m[8] = (float)sz; m[12] = 0;
		m[1] = (float)ux; m[5] = (float)uy; m[9] = (float)uz; m[13] = 0;
		m[2] = (float)-fx; m[6] = (float)-fy; m[10] = (float)-fz; m[14] = 0;
		m[3] = 0; m[7] = 0; m[11] = 0; m[15] = 1;
		glMultMatrixf(m);
		glTranslatef((float)-eyeX, (float)-eyeY, (float)-eyeZ);
	}

	[DllImport(OSMESA)] public static extern void glAlphaFunc(uint func, float reference);
	[DllImport(OSMESA)] public static extern void glBegin(uint mode);
	[DllImport(OSMESA)] public static extern void glBindTexture(uint target, uint texture);
	[DllImport(OSMESA)] public static extern void glBitmap(int width, int height, float xorig, float yorig, float xmove, float ymove, byte* bitmap);
	[DllImport(OSMESA)] public static extern void glBlendFunc(uint sfactor, uint dfactor);
	[DllImport(OSMESA)] public static extern void glCallList(uint list);
	[DllImport(OSMESA)] public static extern void glClear(uint mask);
	[DllImport(OSMESA)] public static extern void glClearColor(float red, float green, float blue, float alpha);
	[DllImport(OSMESA)] public static extern void glColor3f(float red, float green, float blue);
	[DllImport(OSMESA)] public static extern void glColor4f(float red, float green, float blue, float alpha);
	[DllImport(OSMESA)] public static extern void glColorPointer(int size, uint type, int stride, void* pointer);
	[DllImport(OSMESA)] public static extern void glDeleteLists(uint list, int range);
	[DllImport(OSMESA)] public static extern void glDeleteTextures(int n, uint* textures);
	[DllImport(OSMESA)] public static extern void glDepthMask(byte flag);
	[DllImport(OSMESA)] public static extern void glDisable(uint cap);
	[DllImport(OSMESA)] public static extern void glDisableClientState(uint array);
	[DllImport(OSMESA)] public static extern void glDrawArrays(uint mode, int first, int count);
	[DllImport(OSMESA)] public static extern void glEnable(uint cap);
	[DllImport(OSMESA)] public static extern void glEnableClientState(uint array);
	[DllImport(OSMESA)] public static extern void glEnd();
	[DllImport(OSMESA)] public static extern void glEndList();
	[DllImport(OSMESA)] public static extern void glFinish();
	[DllImport(OSMESA)] public static extern void glFlush();
	[DllImport(OSMESA)] public static extern void glFrustum(double left, double right, double bottom, double top, double zNear, double zFar);
	[DllImport(OSMESA)] public static extern uint glGenLists(int range);
	[DllImport(OSMESA)] public static extern void glGenTextures(int n, uint* textures);
	[DllImport(OSMESA)] public static extern void glLightfv(uint light, uint pname, float* param);
	[DllImport(OSMESA)] public static extern void glLoadIdentity();
	[DllImport(OSMESA)] public static extern void glMaterialfv(uint face, uint pname, float* param);
	[DllImport(OSMESA)] public static extern void glMatrixMode(uint mode);
	[DllImport(OSMESA)] public static extern void glMultMatrixf(float* m);
	[DllImport(OSMESA)] public static extern void glNewList(uint list, uint mode);
	[DllImport(OSMESA)] public static extern void glNormalPointer(uint type, int stride, void* pointer);
	[DllImport(OSMESA)] public static extern void glOrtho(double left, double right, double bottom, double top, double zNear, double zFar);
	[DllImport(OSMESA)] public static extern void glPixelMapfv(uint map, int mapsize, float* values);
	[DllImport(OSMESA)] public static extern void glPixelStorei(uint pname, int param);
	[DllImport(OSMESA)] public static extern void glPixelTransferi(uint pname, int param);
	[DllImport(OSMESA)] public static extern void glPopMatrix();
	[DllImport(OSMESA)] public static extern void glPushMatrix();
	[DllImport(OSMESA)] public static extern void glRasterPos2i(int x, int y);
	[DllImport(OSMESA)] public static extern void glRotatef(float angle, float x, float y, float z);
	[DllImport(OSMESA)] public static extern void glScalef(float x, float y, float z);
	[DllImport(OSMESA)] public static extern void glTexCoordPointer(int size, uint type, int stride, void* pointer);
	[DllImport(OSMESA)] public static extern void glTexImage2D(uint target, int level, int internalformat, int width, int height, int border, uint format, uint type, void* pixels);
	[DllImport(OSMESA)] public static extern void glTexParameteri(uint target, uint pname, int param);
	[DllImport(OSMESA)] public static extern void glTexSubImage2D(uint target, int level, int xoffset, int yoffset, int width, int height, uint format, uint type, void* pixels);
	[DllImport(OSMESA)] public static extern void glTranslatef(float x, float y, float z);
	[DllImport(OSMESA)] public static extern void glVertex2i(int x, int y);
	[DllImport(OSMESA)] public static extern void glVertexPointer(int size, uint type, int stride, void* pointer);
	[DllImport(OSMESA)] public static extern void glViewport(int x, int y, int width, int height);
}
