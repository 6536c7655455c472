/// <summary>
/// The game's OpenGL calls: GL 1.1 and GLU functions of the host (Module1) with the game's
/// managed arrays pinned for the duration of each call.
/// </summary>
unsafe static class GL
{
	public const uint GL_LIGHT0 = 16384;
	public const uint GL_COLOR_MATERIAL = 2903;
	public const uint GL_DEPTH_TEST = 2929;
	public const uint GL_ALPHA_TEST = 3008;
	public const uint GL_TEXTURE_2D = 3553;
	public const uint GL_GREATER = 516;
	public const uint GL_AMBIENT = 4608;
	public const uint GL_DIFFUSE = 4609;
	public const uint GL_POSITION = 4611;
	public const uint GL_MODELVIEW = 5888;
	public const uint GL_PROJECTION = 5889;
	public const uint GL_TEXTURE_MAG_FILTER = 10240;
	public const uint GL_TEXTURE_MIN_FILTER = 10241;
	public const int GL_NEAREST = 9728;
	public const uint GL_PIXEL_MAP_I_TO_R = 3186;
	public const uint GL_COLOR_BUFFER_BIT = 16384;
	public const uint GL_DEPTH_BUFFER_BIT = 256;

	/// <summary>
	/// The pixel array is pinned only for the call, which is enough because GL reads the texel data
	/// before glTexImage2D returns; by the C# rules a null or empty array gives a null pointer.
	/// </summary>
	public static void glTexImage2D(uint target, int level, int internalformat, int width, int height, int border, uint format, uint type, sbyte[] pixels)
	{
		fixed (sbyte* p = pixels)
		{
			Module1.glTexImage2D(target, level, internalformat, width, height, border, format, type, p);
		}
	}

	public static void glBindTexture(uint target, uint texture) { Module1.glBindTexture(target, texture); }
	public static void glPixelTransferi(uint pname, int param) { Module1.glPixelTransferi(pname, param); }
	public static void glClear(uint mask) { Module1.glClear(mask); }
	public static void glLoadIdentity() { Module1.glLoadIdentity(); }
	public static void glEnable(uint cap) { Module1.glEnable(cap); }
	public static void glDisable(uint cap) { Module1.glDisable(cap); }
	/// <summary>
	/// The byte is the GLboolean: 0 stops depth writes and any other value allows them.
	/// </summary>
	public static void glDepthMask(byte flag) { Module1.glDepthMask(flag); }
	public static void glBlendFunc(uint sfactor, uint dfactor) { Module1.glBlendFunc(sfactor, dfactor); }
	/// <summary>
	/// Returns the first of range consecutive display-list names, for glNewList and glEndList to
	/// fill; glDeleteLists frees them with the same range.
	/// </summary>
	public static uint glGenLists(int range) { return Module1.glGenLists(range); }
	public static void glNewList(uint list, uint mode) { Module1.glNewList(list, mode); }
	public static void glCallList(uint list) { Module1.glCallList(list); }
	public static void glDeleteLists(uint list, int range) { Module1.glDeleteLists(list, range); }
	public static void glEndList() { Module1.glEndList(); }

	/// <summary>
	/// Multiplies the current matrix rather than replacing it, so the modelview matrix should be
	/// reset first, as setView's glLoadIdentity does.
	/// </summary>
	public static void gluLookAt(double ex, double ey, double ez, double cx, double cy, double cz, double ux, double uy, double uz)
	{
		Module1.gluLookAt(ex, ey, ez, cx, cy, cz, ux, uy, uz);
	}

	public static void glColor4f(float r, float g, float b, float a) { Module1.glColor4f(r, g, b, a); }

	/// <summary>
	/// GL copies the values during the call, so callers may pass temporary arrays such as the
	/// ambient, diffuse and sun arrays of Graphics3D. The array must hold as many floats as pname
	/// reads: four for GL_AMBIENT, GL_DIFFUSE and GL_POSITION.
	/// </summary>
	public static void glLightfv(uint light, uint pname, float[] param)
	{
		fixed (float* p = param)
		{
			Module1.glLightfv(light, pname, p);
		}
	}

	/// <summary>
	/// The map size is the array's length, so the whole array becomes the map.
	/// </summary>
	public static void glPixelMapfv(uint map, float[] values)
	{
		fixed (float* p = values)
		{
			Module1.glPixelMapfv(map, values.Length, p);
		}
	}

	/// <summary>
	/// A local variable does not move, so its address goes straight to the host without a fixed
	/// block.
	/// </summary>
	public static uint glGenTexture()
	{
		uint n = 0;
		Module1.glGenTextures(1, &n);
		return n;
	}

	public static void glTexParameteri(uint target, uint pname, int param) { Module1.glTexParameteri(target, pname, param); }
	public static void glAlphaFunc(uint func, float rf) { Module1.glAlphaFunc(func, rf); }
	/// <summary>
	/// Each push needs a matching pop, as renderPrimitive does when it has a Transform.
	/// </summary>
	public static void glPushMatrix() { Module1.glPushMatrix(); }
	public static void glPopMatrix() { Module1.glPopMatrix(); }
	public static void glTranslatef(float x, float y, float z) { Module1.glTranslatef(x, y, z); }
	public static void glRotatef(float angle, float x, float y, float z) { Module1.glRotatef(angle, x, y, z); }
	public static void glScalef(float x, float y, float z) { Module1.glScalef(x, y, z); }
	public static void glMatrixMode(uint mode) { Module1.glMatrixMode(mode); }
	public static void glViewport(int x, int y, int width, int height) { Module1.glViewport(x, y, width, height); }
	public static void glOrtho(double l, double r, double b, double t, double n, double f) { Module1.glOrtho(l, r, b, t, n, f); }
	public static void glFrustum(double l, double r, double b, double t, double n, double f) { Module1.glFrustum(l, r, b, t, n, f); }
	public static void glClearColor(float r, float g, float b, float a) { Module1.glClearColor(r, g, b, a); }
	/// <summary>
	/// Graphics_GL.unlock flushes here before SwapBuffers shows the frame.
	/// </summary>
	public static void glFlush() { Module1.glFlush(); }
}
