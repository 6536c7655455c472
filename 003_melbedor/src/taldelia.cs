/*
 * Turns BMP bytes into OpenGL textures and holds the geometry data that is drawn with them. BMP
 * reads the header fields and pixel bytes. Object3D._createTextureData converts those into a
 * TextureData with a pixel layout and, for 8-bit images, four palette maps. The GL upload is
 * deferred until enable() runs with a context current. TUOGL wraps GL calls and keeps the last
 * TextureData bound in the static s_td, so pixel maps are reloaded only when the texture changes.
 * Primitive and its subclasses keep vertex, normal, colour and texture-coordinate arrays in
 * integer and float forms, and each getter rebuilds whichever form was dropped.
 */
using System;

/// <summary>
/// Reads fields at fixed offsets, assuming a 14-byte file header followed by a 40-byte info header,
/// so pixel or palette data starts at 54; the array length is not checked before reads.
/// </summary>
class BMP
{
	public sbyte[] m_sba = null;

	public BMP(J_String fn)
	{
		m_sba = TUJLib.readFileBytes(fn);
	}
	//========
	public BMP(InputStream @is)
	{
		m_sba = @is._getPtr();
	}
	//========
	public BMP(sbyte[] sba)
	{
		m_sba = sba;
	}

	/// <summary>
	/// Maps a signed byte to 0..255, for example -1 becomes 255.
	/// </summary>
	public int toUnsigned(int idx)
	{
		int ret;
		ret = (int)this.m_sba[idx];
		if ((int)ret < 0) {
			ret = ret + 256;
		}
		return (int)ret;
	}

	/// <summary>
	/// Little-endian 32-bit read; the top byte is taken signed, so the result's sign comes from it.
	/// For example, bytes 0x10,0,0,0 give 16.
	/// </summary>
	public int toInt(int offset)
	{
		int ret;
		ret = toUnsigned(offset);
		offset = offset + 1;
		ret = ret + toUnsigned(offset) * 256;
		offset = offset + 1;
		ret = ret + toUnsigned(offset) * 65536;
		offset = offset + 1;
		ret = ret + (int)this.m_sba[offset] * 16777216;
		return (int)ret;
	}

	/// <summary>
	/// Little-endian 16-bit read with the high byte signed, as in toInt.
	/// </summary>
	public short toShort(int offset)
	{
		short ret;
		ret = (short)toUnsigned(offset);
		offset = offset + 1;
		ret = (short)((int)ret + (int)this.m_sba[offset] * 256);
		return (short)ret;
	}

	public int getWidth()
	{
		return (int)toInt(18);
	}

	public int getHeight()
	{
		return (int)toInt(22);
	}

	public int getBitsPixel()
	{
		return (int)toShort(28);
	}

	public int getClrUsed()
	{
		return (int)toInt(46);
	}

	/// <summary>
	/// A stored count of 0 falls back to TUL.pow_2 of the bit depth.
	/// </summary>
	public int getClrUsedCount()
	{
		int used = getClrUsed();
		if ((int)used != 0) {
			return used;
		}
		return (int)TUL.pow_2((int)(getBitsPixel()));
	}

	/// <summary>
	/// Entries are 4 bytes in blue, green, red order, so t 0..2 selects B, G, R. For example, n=2,
	/// t=1 reads byte 2*4+54+1 = 63.
	/// </summary>
	public int getPalette(int n, int t)
	{
		return (int)toUnsigned(n * 4 + 54 + t);
	}

	/// <summary>
	/// Packs the entry as 0x00RRGGBB, with blue in the low byte and red shifted by 16.
	/// </summary>
	public int getPalette(int n)
	{
		return (int)((((int)(getPalette(n, 0)) | (int)((int)(getPalette(n, 1)) << 8)) | (int)((int)(getPalette(n, 2)) << 16)));
	}

	/// <summary>
	/// Copies everything from the pixel start to the end of the byte array, so any trailing bytes
	/// in the file come along.
	/// </summary>
	public sbyte[] getBits()
	{
		sbyte[] ret = null;
		int len;
		int start;
		start = getBitsIndex();
		len = m_sba.Length - start;
		ret = new sbyte[len];
		JSystem.arraycopy(m_sba, (int)start, ret, (int)0, (int)len);
		return ret;
	}

	/// <summary>
	/// The start is derived from the header layout rather than read from the file. For 8 bpp with
	/// 256 colours it is 256*4+54 = 1078; above 8 bpp there is no palette and it is 54.
	/// </summary>
	public int getBitsIndex()
	{
		if ((int)getBitsPixel() <= 8) {
			return (int)(getClrUsedCount() * 4 + 54);
		}
		return (int)54;
	}

	/// <summary>
	/// Writes c as 0x00RRGGBB back in B, G, R byte order; the fourth byte of the entry is left as
	/// it was.
	/// </summary>
	public void setPalette(int n, int c)
	{
		this.m_sba[n * 4 + 54] = (sbyte)(c & 255);
		this.m_sba[n * 4 + 55] = (sbyte)(c >> 8 & 255);
		this.m_sba[n * 4 + 56] = (sbyte)(c >> 16);
	}
}

/// <summary>
/// Int stack that reallocates its array on every push and pop.
/// </summary>
class TUVector: JObject
{
	public int[] m_i;

	public TUVector()
	{
		m_i = new int[0];
	}

	/// <summary>
	/// Returns 0 for an empty stack instead of throwing.
	/// </summary>
	public int last()
	{
		int idx = m_i.Length - 1;
		if ((int)idx >= 0) {
			return (int)this.m_i[idx];
		}
		return (int)0;
	}

	public int element(int i)
	{
		return (int)this.m_i[i];
	}

	/// <summary>
	/// Returns the element left on top after removal, not the removed one. For example, push 5,
	/// push 7, then pop gives 5.
	/// </summary>
	public int pop()
	{
		m_i = (int[])TUJLib.arrayresize((int[])m_i, m_i.Length - 1);
		return (int)last();
	}

	public void push(int v)
	{
		m_i = (int[])TUJLib.arrayresize((int[])m_i, m_i.Length + 1);
		this.m_i[m_i.Length - 1] = (int)v;
	}

	public int size()
	{
		return (int)m_i.Length;
	}
}

partial class TextureData: JObject
{
	public int m_internalFormat;
	
	public int m_width;
	
	public int m_height;
	
	public int m_border;
	
	public int m_pixelFormat;
	
	public int m_pixelType;
	
	public ByteBuffer m_buffer;

	public float[] m_faMapR = null;

	public float[] m_faMapG = null;

	public float[] m_faMapB = null;

	public float[] m_faMapA = null;

	/// <summary>
	/// 0 means no GL name has been generated yet; enable() tests it to upload only once.
	/// </summary>
	public int m_iTexNo = 0;

	public TextureData(int internalFormat, int width, int height, int border, int pixelFormat, int pixelType, ByteBuffer buffer)
	{
		this.m_internalFormat = (int)internalFormat;
		this.m_width = (int)width;
		this.m_height = (int)height;
		this.m_border = (int)border;
		this.m_pixelFormat = (int)pixelFormat;
		this.m_pixelType = (int)pixelType;
		this.m_buffer = (ByteBuffer)buffer;
	}

	/// <summary>
	/// Uploads level 0 into whatever texture is bound, so the texture must be bound (and its pixel
	/// maps set) first.
	/// </summary>
	public void _TexImage2D()
	{
		GL.glTexImage2D(3553, 0, (int)this.m_internalFormat, (int)this.m_width, (int)this.m_height, (int)this.m_border, (uint)this.m_pixelFormat, (uint)this.m_pixelType, m_buffer._getPtr());
	}

	// Loads the texture into GL once, with the GL context current; a paletted texture goes
	// through the palette maps that bindTexture sets.
	public byte enable()
	{
		if (m_iTexNo != 0) {
			return 1;
		}
		// If no name is generated, it returns 0 and m_iTexNo stays 0, so a later call tries again.
		m_iTexNo = (int)GL.glGenTexture();
		if (m_iTexNo == 0) {
			return 0;
		}
		// Binding comes first because the upload targets the bound texture and passes through the
		// pixel maps that bindTexture loads.
		TUOGL.bindTexture(this);
		// Only level 0 is uploaded, so both filters are set to non-mipmap modes; the GL default
		// minification filter expects mipmaps.
		GL.glTexParameteri(GL.GL_TEXTURE_2D, GL.GL_TEXTURE_MIN_FILTER, GL.GL_NEAREST);
		GL.glTexParameteri(GL.GL_TEXTURE_2D, GL.GL_TEXTURE_MAG_FILTER, GL.GL_NEAREST);
		_TexImage2D();
		return 1;
	}
}

partial class TUOGL: JObject
{
	public static int s_iMaterial = 0;

	/// <summary>
	/// The TextureData whose pixel maps were last loaded into GL.
	/// </summary>
	public static TextureData s_td = null;

	/// <summary>
	/// The GL bind happens on every call, but the pixel maps are reloaded only when td differs from
	/// s_td, because they are global GL state.
	/// </summary>
	public static void bindTexture(TextureData td)
	{
		GL.glBindTexture(3553, (uint)td.m_iTexNo);
		if ((object)TUOGL.s_td == (object)td) {
			return;
		}
		TUOGL.s_td = td;
		setPixelTransfer((TextureData)td);
	}

	public static void _glPixelTransferi(int val)
	{
		GL.glPixelTransferi(3344, (int)val);
	}

	// A paletted texture maps its indices through its four palette maps; other textures load
	// their colours as they are.
	public static void setPixelTransfer(TextureData td)
	{
		// Only the red map is tested; _createTextureData sets all four maps together or none.
		if (td.m_faMapR == null) {
			_glPixelTransferi(0);
			return;
		}
		GL.glPixelMapfv(GL.GL_PIXEL_MAP_I_TO_R, td.m_faMapR);
		// The I-to-G, I-to-B and I-to-A map targets follow I-to-R consecutively in GL, hence +1,
		// +2 and +3.
		GL.glPixelMapfv(GL.GL_PIXEL_MAP_I_TO_R + 1, td.m_faMapG);
		GL.glPixelMapfv(GL.GL_PIXEL_MAP_I_TO_R + 2, td.m_faMapB);
		GL.glPixelMapfv(GL.GL_PIXEL_MAP_I_TO_R + 3, td.m_faMapA);
		_glPixelTransferi(1);
	}

	// c is a COLORREF (0x00BBGGRR), as toGLColor gives it.
	public static void _glColor3f(int c)
	{
		solvevan.TUOGL._glColor3f(c);
	}

	// c is 0xRRGGBB; the library's TUOGL keeps the material last set in its s_iMaterial.
	public static void m_glMaterialfv(int c)
	{
		solvevan.TUOGL.m_glMaterialfv(c);
	}

	// Draws va (x, y, z per vertex) as mode with the optional per-vertex normals (3), texture
	// coordinates (2) and colours (3); a primitive without vertices draws nothing.
	public static void drawArrays(int mode, float[] va, float[] na, float[] ta, float[] ca)
	{
		// Fewer than three floats means not even one vertex.
		if (va == null || va.Length < 3) {
			return;
		}
		solvevan.TUOGL.drawArrays(mode, va, na, ta, ca);
	}

	public static void ClearLoadIdentity()
	{
		GL.glClear(16640);
		GL.glLoadIdentity();
	}

	/// <summary>
	/// Reads the i-th RGB triple (3 floats per entry) and packs it as 0xRRGGBB. For example, i=2
	/// reads ca[6..8]; (1.0, 0.5, 0) becomes 255, 127, 0, which is 0xFF7F00.
	/// </summary>
	public static void m_glMaterialfv(float[] ca, int i)
	{
		i = i * 3;
		int b;
		int g;
		int color = (int)(ca[i] * 255.0);
		i = i + 1;
		g = (int)(ca[i] * 255.0);
		i = i + 1;
		b = (int)(ca[i] * 255.0);
		TUOGL.m_glMaterialfv((int)(color << 16 | (g << 8 | b)));
	}

	/// <summary>
	/// While enabled, depth writes are turned off and are turned back on when disabled; callers
	/// pair on and off around translucent drawing.
	/// </summary>
	public static void setBlend(byte val)
	{
		if ((int)val != 0) {
			GL.glEnable(3042);
			GL.glDepthMask((int)0);
			GL.glBlendFunc(770, 771);
			return /* void */;
		}
		GL.glDepthMask((int)1);
		GL.glDisable(3042);
	}

	public static void setLighting(byte val)
	{
		if ((int)val != 0) {
			GL.glEnable(2896);
			return /* void */;
		}
		GL.glDisable(2896);
	}

	public static int _glGenLists(int n)
	{
		return (int)GL.glGenLists((int)n);
	}

	public static void _glNewList(int n)
	{
		GL.glNewList((uint)n, 4865);
	}

	public static void _glCallList(int n)
	{
		GL.glCallList((uint)n);
	}

	public static void _glDeleteLists(int n)
	{
		GL.glDeleteLists((uint)n, (int)1);
	}

	public static void _glEndList()
	{
		GL.glEndList();
	}

	/// <summary>
	/// Allocates one list name and starts recording into it; the caller must end it with
	/// _glEndList. _glDeleteLists later frees exactly that one name.
	/// </summary>
	public static int s_glGenNew()
	{
		int n = _glGenLists((int)1);
		_glNewList((int)n);
		return (int)n;
	}

	public static void s_gluLookAt(float px, float py, float pz, float lx, float ly, float lz, float ux, float uy, float uz)
	{
		GL.gluLookAt(px, py, pz, lx, ly, lz, ux, uy, uz);
	}

	/// <summary>
	/// Swaps red and blue, turning 0xRRGGBB into 0x00BBGGRR; for example, 0x123456 becomes
	/// 0x563412. r is not masked, so the input's top byte must be zero.
	/// </summary>
	public static int toGLColor(int c)
	{
		int ret;
		int r = c >> 16;
		int g = c >> 8 & 255;
		int b = c & 255;
		ret = (int)(b << 16 | (g << 8 | r));
		return (int)ret;
	}

	/// <summary>
	/// Both endpoints share depth z; mode 1 is GL_LINES, as _getMode notes.
	/// </summary>
	public static void drawLine(int x1, int y1, int z, int x2, int y2, int clr)
	{
		float[] vertex = null;
		TUOGL._glColor3f((int)TUOGL.toGLColor((int)clr));
		vertex = new float[6];
		vertex[0] = (float)x1;
		vertex[1] = (float)y1;
		vertex[2] = (float)z;
		vertex[3] = (float)x2;
		vertex[4] = (float)y2;
		vertex[5] = (float)z;
		drawArrays((int)1, vertex, null, null, null);
	}

	/// <summary>
	/// Corners run (x,y), (x,y+h), (x+w,y+h), (x+w,y) and make one quad (mode 7) at depth z.
	/// </summary>
	public static void fillRect(int x, int y, int z, int width, int height, int clr)
	{
		float[] vertex = null;
		TUOGL._glColor3f((int)TUOGL.toGLColor((int)clr));
		vertex = new float[12];
		vertex[0] = (float)x;
		vertex[1] = (float)y;
		vertex[2] = (float)z;
		vertex[3] = (float)x;
		vertex[4] = (float)(y + height);
		vertex[5] = (float)z;
		vertex[6] = (float)(x + width);
		vertex[7] = (float)(y + height);
		vertex[8] = (float)z;
		vertex[9] = (float)(x + width);
		vertex[10] = (float)y;
		vertex[11] = (float)z;
		drawArrays((int)7, vertex, null, null, null);
	}
}

/// <summary>
/// Thin holder whose enable() passes to the shared TextureData, so every Texture over the same data
/// uploads it once.
/// </summary>
class Texture: JObject
{
	public TextureData m_data;

	public Texture(TextureData data)
	{
		this.m_data = (TextureData)data;
	}

	public byte enable()
	{
		return (byte)m_data.enable();
	}
}

class Vector3D
{
    public float m_x,  m_y,
				 m_z;
	public Vector3D(Vector3D v)
	{
		this.m_x = (float)v.m_x;
		this.m_y = (float)v.m_y;
		this.m_z = (float)v.m_z;
	}

	public Vector3D(float x, float y, float z)
	{
		this.m_x = (float)x;
		this.m_y = (float)y;
		this.m_z = (float)z;
	}

	public Vector3D()
	{
	}

	public void op_Assign(Vector3D v)
	{
		this.m_x = (float)v.m_x;
		this.m_y = (float)v.m_y;
		this.m_z = (float)v.m_z;
	}

	public void add(Vector3D v)
	{
		this.m_x += v.m_x;
		this.m_y += v.m_y;
		this.m_z += v.m_z;
	}

	/// <summary>
	/// Replaces this with this × v. The old components are saved first because m_x is overwritten
	/// before m_y and m_z use it. For example, (1,0,0)×(0,1,0) gives (0,0,1).
	/// </summary>
	public void cross(Vector3D v)
	{
		float x = this.m_x;
		float y = this.m_y;
		float z = this.m_z;
		this.m_x = y * v.m_z - z * v.m_y;
		this.m_y = z * v.m_x - x * v.m_z;
		this.m_z = x * v.m_y - y * v.m_x;
	}

	public float getX()
	{
		return (float)this.m_x;
	}

	public float getY()
	{
		return (float)this.m_y;
	}

	public float getZ()
	{
		return (float)this.m_z;
	}

	/// <summary>
	/// The length is computed in double. A zero vector divides by zero and gives non-finite
	/// components.
	/// </summary>
	public void normalize()
	{
		double abs = (double)this.m_x * this.m_x + (double)this.m_y * this.m_y + (double)this.m_z * this.m_z;
		abs = System.Math.Sqrt((double)(abs));
		this.m_x = (float)((float)(this.m_x / abs));
		this.m_y = (float)((float)(this.m_y / abs));
		this.m_z = (float)((float)(this.m_z / abs));
	}
}


// ■Transform (ローカル座標用)
class Transform
{
    /// <summary>
    /// Each rotate call appends four values (angle, x, y, z), so the length stays a multiple of
    /// four and the rotations accumulate in call order.
    /// </summary>
    public float[] m_fRotate = null;	// ローカル座標 回転角 [0]は角度
    public float m_fScaleX, m_fScaleY, m_fScaleZ;
    public float m_fTranslateX, m_fTranslateY, m_fTranslateZ;
	public Transform(Transform obj)
	{
	}
	public Transform()
	{
		this.m_fScaleX = 1.0f;
		this.m_fScaleY = 1.0f;
		this.m_fScaleZ = 1.0f;
		this.m_fRotate = new float[0];
	}

	public void op_Assign(Transform t)
	{
	}

	/// <summary>
	/// Goes straight to gluLookAt on the current matrix and does not touch the stored fields.
	/// </summary>
	public void lookAt(Vector3D position, Vector3D look, Vector3D up)
	{
		TUOGL.s_gluLookAt((float)position.m_x, (float)position.m_y, (float)position.m_z, (float)look.m_x, (float)look.m_y, (float)look.m_z, (float)up.m_x, (float)up.m_y, (float)up.m_z);
	}

	public void rotate(float x, float y, float z, float angle)
	{
		this.m_fRotate = (float[])TUJLib.arrayadd(m_fRotate, angle);
		this.m_fRotate = (float[])TUJLib.arrayadd(m_fRotate, (float)x);
		this.m_fRotate = (float[])TUJLib.arrayadd(m_fRotate, (float)y);
		this.m_fRotate = (float[])TUJLib.arrayadd(m_fRotate, (float)z);
	}

	/// <summary>
	/// Scale replaces the previous values, while translate below adds to the stored offsets.
	/// </summary>
	public void scale(float x, float y, float z)
	{
		this.m_fScaleX = x;
		this.m_fScaleY = y;
		this.m_fScaleZ = z;
	}

	public void translate(float x, float y, float z)
	{
        this.m_fTranslateX += x;
        this.m_fTranslateY += y;
        this.m_fTranslateZ += z;
	}
};


// class Light: 光源

class Light
{
	public static int AMBIENT = 128;
	public static int DIRECTIONAL = 129;

	public int m_iMode;
    public float m_fIntensity;
    public int m_iColor;
	/// <summary>
	/// setVector copies components into this fixed instance, so the caller's vector is never
	/// shared.
	/// </summary>
	public readonly Vector3D m_v = new Vector3D();

	public void op_Assign(Light obj)
	{
	}

// メソッド

    //===========================================================
    // 光の色を設定する
    //-----------------------------------------------------------
    // 引数:   rgb : 色
    // 返値: なし
    //===========================================================
	public void setColor(int rgb)
	{
		m_iColor = rgb;
	}

    //===========================================================
    // 光の強さを設定する
    //-----------------------------------------------------------
    // 引数:   intensity : 光の強さ1.0～
    // 返値: なし
    //===========================================================
	public void setIntensity(float intensity)
	{
		m_fIntensity = intensity;
	}

    //===========================================================
    // 光の種類を設定する
    //-----------------------------------------------------------
    // 引数:   modeがLight.DIRECTIONALかLight.AMBIENTかを指定
    // 返値: なし
    //===========================================================
	public void setMode(int mode)
	{
		m_iMode = mode;
	}

	public void setVector(Vector3D v)
	{
		m_v.op_Assign(v);
	}
};


// ■Object3D
// ■■height width が2のべき乗以外の時の演算がけっこう重い！
// ・・・というかwidth,heightがぴったりになるように画像を用意するのが一番
class Object3D:JObject
{
	public static int TYPE_PRIMITIVE = 6;		// プリミティブ
	public static int TYPE_GROUP = 7;			// グループ
	public Texture m_jotex;             // テクスチャ用メンバ
    public int m_iType;
    public int m_iTexH,		// テクスチャの高さ
	           m_iTexW;			// テクスチャの幅
	public float[] m_texture;
	public int[] m_texOrg;
	public byte m_bTextureCoord;

// メソッド

	public static Object3D createInstance(InputStream @is, int[] tc, int[] cc)
	{
		Object3D djo = null;
		if (@is == null)
		{
			return null;
		}
		else
		{
			djo = new Object3D();
			djo.m_jotex = new Texture(_createTextureData(djo, @is, tc, cc));
			return djo;
		}
	}

	/// <summary>
	/// Passes a zeroed key, so black pixels (and black palette entries) become transparent, and
	/// 24-bit images take the 4-byte path.
	/// </summary>
	public static Object3D createInstance(InputStream @is)
	{
		int[] a = new int[3];
		return createInstance(@is, a, null);
	}

	/// <summary>
	/// tc is the transparent key as R,G,B. cc holds a match colour R,G,B in [0..2] and its
	/// replacement R,G,B in [3..5]; a null tc skips keying.
	/// </summary>
	public static TextureData _createTextureData(Object3D o3d, InputStream @is, int[] tc, int[] cc)
	{
		BMP bmp = null;
		int i, j;
		int height, width;
		int bpp, bytePerPixel;
		sbyte[] tex = null;
		sbyte[] tmp = null;
		int pixelFormat;
		int pixelType = 5121;		// GL_UNSIGNED_BYTE; gl.h
		int internalFormat;
		ByteBuffer buffer;
		TextureData texture = null;

        float[] pMapR = null, 
			      pMapG = null, 
			      pMapB = null, 
			      pMapA = null;

		bmp = new BMP(@is);
		height = bmp.getHeight();
		width = bmp.getWidth();
		// m_iTexH and m_iTexW get the sizes returned by TUL.toPow2, not the bitmap's own size;
		// getTexCoordArray_f later divides by them.
		height = TUL.toPow2(height);
		width = TUL.toPow2(width);
		o3d.m_iTexH = height;
		o3d.m_iTexW = width;
		pixelFormat = 32992;	// GL_BGR_EXT; gl.h
		pMapR = null;
		pMapG = null;
		pMapB = null;
		pMapA = null;
		// The internal format is given as a component count: 3 for colour only, 4 when alpha is
		// present.
		internalFormat = 3;
		bpp = bmp.getBitsPixel();
		bytePerPixel = bpp / 8;
		tex = bmp.getBits();
		// Rebuilds a 24-bit image as tightly packed BGRA. Alpha starts at 0 in the new array and
		// is set to 255 for each pixel that does not match the key. The key test runs before the
		// colour replacement, so a pixel's original colour decides transparency.
		if ((bpp == 24) && (tc != null))
		{
			pixelFormat = 32993;	// GL_BGRA_EXT
			internalFormat = 4;
			bytePerPixel = 4;
			tmp = new sbyte[bmp.getHeight() * bmp.getWidth() * 4];
			i = bmp.getHeight() - 1;
			while (i >= 0)
			{
				j = bmp.getWidth() - 1;
				while (j >= 0)
				{
                    int idx, src;
					
                    idx = i * bmp.getWidth() + j;
                    // A source row is padded to a multiple of four bytes.
                    src = i * ((bmp.getWidth() * 3 + 3) & ~3) + j * 3;
					tmp[idx * 4] = tex[src];
					tmp[idx * 4 + 1] = tex[src + 1];
					tmp[idx * 4 + 2] = tex[src + 2];
					if ((tc[2] != (tex[src] & 255)) ||
						(tc[1] != (tex[src + 1] & 255)) ||
						(tc[0] != (tex[src + 2] & 255)))
						tmp[idx * 4 + 3] = (sbyte)-1;
                    // texture area color convert
					if (cc != null &&
					    cc[2] == (tex[src] & 255) &&
					    cc[1] == (tex[src + 1] & 255) &&
					    cc[0] == (tex[src + 2] & 255))
					{
						tmp[idx * 4] = (sbyte)cc[5];
						tmp[idx * 4 + 1] = (sbyte)cc[4];
						tmp[idx * 4 + 2] = (sbyte)cc[3];
					}
					j = j - 1;
				}
				i = i - 1;
			}

			tex = tmp;
		}
		if (bpp == 32)
		{
			pixelFormat = 32993;	// GL_BGRA_EXT
			internalFormat = 4;
		}
		else if (bpp == 8)
		{
            int num;
			
			pixelFormat = 6400;		// GL_COLOR_INDEX
			internalFormat = 4;
			num = bmp.getClrUsedCount();
			pMapR = new float[256];
			pMapG = new float[256];
			pMapB = new float[256];
			pMapA = new float[256];
			i = 0;
			while (i < num && i < pMapR.Length)
			{
				pMapR[i] = (float)bmp.getPalette(i, 2) / 255;
				pMapG[i] = (float)bmp.getPalette(i, 1) / 255;
				pMapB[i] = (float)bmp.getPalette(i, 0) / 255;
				pMapA[i] = 1.0f;
				if (tc != null)
				{
					if ((bmp.getPalette(i, 2) == tc[0]) &&
						(bmp.getPalette(i, 1) == tc[1]) &&
						(bmp.getPalette(i, 0) == tc[2]))
						pMapA[i] = 0.0f;
				}
				i = i + 1;
			}
		}
        //バイナリからバッファを作る
		int components = (pixelFormat == 32993) ? 4 : (pixelFormat == 6400) ? 1 : 3;
		// Each row is padded to four bytes to match GL's default unpack alignment; for example,
		// width 5 in BGR is 15 bytes, becoming 16 times height. checked makes oversized dimensions
		// throw OverflowException.
		int bufLen = checked(((width * components + 3) & ~3) * height);
		if (height != bmp.getHeight() ||
			width != bmp.getWidth() ||
			tex.Length < bufLen)
		{
			// The new buffer is zero-filled. One block of at most the original pixel byte count is
			// copied to its start, so any extra rows or columns from rounding stay zero.
			tmp = new sbyte[System.Math.Max(bufLen, checked(height * width * bytePerPixel))];
			int srcLen = checked(bmp.getWidth() * bmp.getHeight() * bytePerPixel);
			JSystem.arraycopy(tex, 0, tmp, 0, System.Math.Min(System.Math.Min(srcLen, tex.Length), tmp.Length));
			buffer = ByteBuffer.wrap(tmp);
		}
		else
		{
			buffer = ByteBuffer.wrap(tex);
		}
        //テクスチャデータを作成する
		texture = new TextureData(internalFormat, width, height, 0, pixelFormat, pixelType, buffer);
        // パレット情報
		texture.m_faMapR = pMapR;
		texture.m_faMapG = pMapG;
		texture.m_faMapB = pMapB;
		texture.m_faMapA = pMapA;
		return texture;
	}
}

class DJTexture: Object3D
{
	/// <summary>
	/// Shallow copy: the result shares o3's Texture and coordinate arrays. o3 must not be null.
	/// </summary>
	public static DJTexture _createInstance(Object3D o3)
	{
		DJTexture djo = null;
		djo = new DJTexture();
		djo.m_iType = o3.m_iType;
		djo.m_jotex = o3.m_jotex;
		djo.m_iTexH = o3.m_iTexH;
		djo.m_iTexW = o3.m_iTexW;
		djo.m_texture = o3.m_texture;
		djo.m_texOrg = o3.m_texOrg;
		djo.m_bTextureCoord = o3.m_bTextureCoord;
		return djo;
	}

	public static DJTexture _createInstance(InputStream @is, int[] tc, int[] cc)
	{
		return DJTexture._createInstance(Object3D.createInstance(@is, tc, cc));
	}

	public static DJTexture _createInstance(InputStream @is)
	{
		return DJTexture._createInstance(Object3D.createInstance(@is));
	}
};

class TUTexture: JObject
{
	public DJTexture m_djt;
	public byte m_bEnable;
    
	/// <summary>
	/// alpha becomes the transparent key and replace becomes the colour-replacement array, as
	/// _createTextureData reads them.
	/// </summary>
	public TUTexture(BMP bmp, int[] alpha, int[] replace)
	{
		this.m_djt = DJTexture._createInstance(new ByteArrayInputStream(bmp.m_sba), alpha, replace);
	}

	public TUTexture(String fn)
	{
		InputStream temp = null;
        temp = Connector.openInputStream(fn);
		m_djt = DJTexture._createInstance(temp);
		temp.close();
	}

	/// <summary>
	/// Performs the GL upload on first use and needs a current context. A failure returns null and
	/// leaves m_bEnable at 0, so the next call retries.
	/// </summary>
	public DJTexture getDJTexture()
	{
		if (m_bEnable != 0)
			return (DJTexture)m_djt;
		if (m_djt.m_jotex.enable() == 0)
			return (DJTexture)null;
		m_bEnable = 1;
		return m_djt;
	}
}

//========================================
// ■DrawableObject3D (描画可能オブジェクト)
//
class DrawableObject3D:Object3D
{
	public static int BLEND_ADD = 64;
	public static int BLEND_ALPHA = 32;
	public static int BLEND_NORMAL = 0;

	public int m_iBlendMode;		// ブレンドモード
	public int m_iCnt;			// 頂点数
	public float m_fTransparency;

	/// <summary>
	/// Integer and float forms of the same data; Primitive's getters keep one form and rebuild the
	/// other on request.
	/// </summary>
	public int[] m_color,		// 色
	           m_normal,		// 法線ベクトル s3.12固定少数
	           m_vertex;		// 座標(頂点座標)

	public float[] m_color_f,
	           m_normal_f,
	           m_vertex_f;

    public int[] m_pointsprite; // ポイントスプライト用
}


//========================================
//
// ■Primitive (プリミティブ描画可能オブジェクト)
class Primitive: DrawableObject3D
{
	public static int PRIMITIVE_LINES = 2;
	public static int PRIMITIVE_TRIANGLES = 3;
	public static int PRIMITIVE_QUADS = 4;
	public static int PRIMITIVE_POINT_SPRITES = 5;
	public static int TEXTURE_COLORKEY = 16;
	public static int COLOR_PER_PRIMITIVE = 1024;
	public static int COLOR_PER_FACE = 2048;
	public static int NORMAL_NONE = 0;
	public static int NORMAL_PER_FACE = 512;
	public static int NORMAL_PER_VERTEX = 768;
	public static int TEXTURE_COORD_PER_VERTEX = 12288;
	public static int POINT_SPRITE_PER_PRIMITIVE = 4096;
	public static int POINT_SPRITE_PER_VERTEX = 12288;
	public int m_iPrimitiveType;		// プリミティブの種類
	public int m_iPrimitiveParam;		// プリミティブのオプション

//コンストラクタ

	public Primitive(int type, int param, int n)
	{
		m_iPrimitiveType = (int)type;
		m_iPrimitiveParam = (int)param;
		m_iCnt = (int)n;
		m_iType = (int)6;

		if ((param & 1024) != 0) {
			m_color = new int[1];
		} else if ((param & 2048) != 0) {
			m_color = new int[n];
		}
		int i = type;
		i = i - 2;
		switch (i) {
		case 0:
			m_vertex = new int[n * 6];
			return;
		case 1:
			m_vertex = new int[n * 9];
			if ((param & 768) == 768) {
				m_normal = new int[n * 9];
			} else if ((param & 512) == 512) {
				m_normal = new int[n * 3];
			}
			if ((param & 12288) != 0) {
				m_texOrg = new int[n * 6];
				m_texture = new float[n * 6];
			}
			break;
		case 2:
			m_vertex = new int[n * 12];
			if ((param & 768) == 768) {
				m_normal = new int[n * 12];
			} else if ((param & 512) == 512) {
				m_normal = new int[n * 3];
			}
			if ((param & 12288) != 0) {
				m_texOrg = new int[n * 8];
				m_texture = new float[n * 8];
			}	break;
		case 3:
			m_vertex = new int[n * 3];
			m_pointsprite = new int[n * 8];
			break;
		default:
			break;
		}
	}
	public Primitive()
	{
	}

	public void op_Assign(Primitive p)
	{
	}
//メソッド

    //===========================================================
    // テクスチャを設定する
    //-----------------------------------------------------------
    // 引数:   texture
    // 返値: 設定できたら1、textureがnullなら0
    //===========================================================
	public byte setTexture(DJTexture texture)
	{
		byte ret;
		if (texture == null)
		{
			ret = 0;
		}
		else
		{
			m_jotex = texture.m_jotex;
			m_iTexH = texture.m_iTexH;
			m_iTexW = texture.m_iTexW;
			ret = 1;
		}
		return (byte)ret;
	}

	/// <summary>
	/// Clearing the float cache makes the next getColorArray_f rebuild from the int array the
	/// caller may edit; getNormalArray does the same for normals.
	/// </summary>
	public int[] getColorArray()
	{
		this.m_color_f = null;
		return this.m_color;
	}

	public int[] getNormalArray()
	{
		this.m_normal_f = null;
		return this.m_normal;
	}

	/// <summary>
	/// Converts s3.12 fixed point by dividing by 4096, so 4096 becomes 1.0 and -2048 becomes -0.5.
	/// Per-face normals are repeated once per vertex, since the primitive type equals vertices per
	/// face. For triangle face k, i = 3k writes floats 9k..9k+8.
	/// </summary>
	public float[] getNormalArray_f()
	{
		int i;
		if (m_normal_f == null)
		{
			if ((m_iPrimitiveParam & (256 + 512)) == (256 + 512))		// PER_VERTEX
			{
				m_normal_f = new float[m_normal.Length];
				i = m_normal.Length - 1;
				while (i >= 0)
				{
					m_normal_f[i] = (float)m_normal[i] / 4096;
					i = i - 1;
				}
			}
            // PER_FACE
			else
			{
                
				m_normal_f = new float[m_normal.Length * m_iPrimitiveType];
				i = m_normal.Length - 3;
				while (i >= 0)
				{
                    float x, y, z;
                    int j;
					x = (float)m_normal[i] / 4096;
					y = (float)m_normal[i + 1] / 4096;
					z = (float)m_normal[i + 2] / 4096;
					j = m_iPrimitiveType - 1;
					while (j >= 0)
					{
						m_normal_f[i * m_iPrimitiveType + j * 3] = x;
						m_normal_f[i * m_iPrimitiveType + j * 3 + 1] = y;
						m_normal_f[i * m_iPrimitiveType + j * 3 + 2] = z;
						j = j - 1;
					}
                    i = i - 3;
				}
			}
		}
		return (float[])m_normal_f;
	}

	/// <summary>
	/// Unpacks 0xRRGGBB to 0..1 floats and repeats each colour once per vertex of its face. For
	/// example, 0xFF8000 gives 1.0, about 0.502, and 0. It returns null when no colours were
	/// allocated.
	/// </summary>
	public float[] getColorArray_f()
	{
		int i, j;
		int t;
		int p;
		float r, g, b;

		if (m_color != null)
		{
			if (m_color_f == null)
			{
				m_color_f = new float[m_color.Length * m_iPrimitiveType * 3];
				i = m_color.Length - 1;
				while (i >= 0)
				{
					t = m_color[i];
					r = (float)(t >> 16) / 255;
					g = (float)(t >> 8 & 255) / 255;
					b = (float)(t & 255) / 255;
					p = i * m_iPrimitiveType * 3;
					j = 0;
					while (j < m_iPrimitiveType)
					{
						m_color_f[p + j * 3] = r;
						m_color_f[p + j * 3 + 1] = g;
						m_color_f[p + j * 3 + 2] = b;
						j = j + 1;
					}
					i = i - 1;
				}
			}
			return (float[])m_color_f;
		}
		else
			return null;
	}

	public int[] getPointSpriteArray()
	{
		return (int[])m_pointsprite;
	}

	public int getPrimitiveParam()
	{
		return (int)m_iPrimitiveParam;
	}

	public int getPrimitiveType()
	{
		return (int)m_iPrimitiveType;
	}

	/// <summary>
	/// If only floats exist, they are truncated toward zero into ints. The float form is then
	/// dropped, so edits made through the returned array are picked up by the next getVertexArrayf.
	/// </summary>
	public int[] getVertexArray()
	{
		int i;
		if (m_vertex == null)
		{
			if (m_vertex_f == null)
			{
				return null;
			}
			m_vertex = new int[m_vertex_f.Length];
			i = m_vertex_f.Length;
			while (i-- > 0)
			{
				m_vertex[i] = (int)m_vertex_f[i];
			}
		}
		m_vertex_f = null;
		return (int[])m_vertex;
	}

	/// <summary>
	/// After getTextureCoordArray has been called, the cached floats are recomputed from pixel
	/// coordinates: u = x/texW, and v = (texH - y)/texH, so y=0 maps to 1. For example, with a
	/// 64×64 texture, (16,16) becomes (0.25, 0.75).
	/// </summary>
	public float[] getTexCoordArray_f()
	{
		if (m_bTextureCoord == 0)
		{
			return (float[])m_texture;
		}
		else
		{
			m_bTextureCoord = 0;
			for (int i = m_texOrg.Length - 1; i >= 0; i = i - 1)
			{
				if (i % 2 == 0)
				{
					m_texture[i] = (float)((float)m_texOrg[i] / m_iTexW);
				}
				else
				{
					m_texture[i] = (float)(((float)(m_iTexH - m_texOrg[i]) / m_iTexH));
				}
			}
            return (float[])m_texture;
		}
	}

	public int[] getTextureCoordArray()
	{
		// The caller may edit the returned ints, so the flag forces getTexCoordArray_f to
		// recompute.
		m_bTextureCoord = 1;
		return (int[])m_texOrg;
	}

	/// <summary>
	/// Rescales the triple at index to length 4096, which is 1.0 in s3.12, using long squares to
	/// avoid int overflow. For example, (3,4,0) gives scale 819.2, producing (2457, 3276, 0). The
	/// vector must not be zero.
	/// </summary>
	public static void normalize(int[] ary, int index)
	{
		float len;
		long x, y, z;
		x = (int)ary[index];
		y = (int)ary[index + 1];
		z = (int)ary[index + 2];
		len = (float)((x * x) + (y * y) + (z * z));
		len = (float)System.Math.Sqrt((double)(float)(4096.0 * 4096.0 / len));
		ary[index] = (int)(x * len);
		ary[index + 1] = (int)(y * len);
		ary[index + 2] = (int)(z * len);
   	}

	public void setBlendMode(int mode)
	{
		m_iBlendMode = mode;
	}

	public void setTransparency(float v)
	{
		m_fTransparency = v;
	}

	public int size()
	{
		return m_iCnt;
	}

	/// <summary>
	/// Goes through TUOGL.bindTexture so the texture's pixel maps are loaded too; without a texture
	/// it does nothing.
	/// </summary>
	public void _BindTexture()
	{
		if (m_jotex != null)
		{
			TUOGL.bindTexture(m_jotex.m_data);
		}
	}

	/// <summary>
	/// Any type other than 2 or 3, including point sprites, falls through to quads.
	/// </summary>
	public int _getMode()
	{
		int mode;
		int i = m_iPrimitiveType;
		if (i == 2)
		{
			mode = 1;		// GL_LINES
			return (int)mode;
		}
		else if (i == 3)
		{
			mode = 4;		// GL_TRIANGLES
			return (int)mode;
		}
		mode = 7;		// GL_QUADS
		return (int)mode;
	}
};


// PrimitiveEx

class PrimitiveEx: Primitive
{
	/// <summary>
	/// Holds the result of the last setTexture(TUTexture) call: 1 on success, 0 on failure.
	/// </summary>
	public byte m_bSetTexture = 0;

	public PrimitiveEx(int type, int param, int n):base(type, param, n)
	{
	}

	/// <summary>
	/// Mirror of getVertexArray: it builds floats from ints if needed and then drops the int form.
	/// </summary>
	public float[] getVertexArrayf()
	{
		int i;
		if (m_vertex_f == null)
		{
			if (m_vertex == null)
			{
				return null;
			}
			m_vertex_f = new float[m_vertex.Length];
			i = m_vertex.Length;
			while (i-- > 0)
			{
				m_vertex_f[i] = (float)m_vertex[i];
			}
		}
		m_vertex = null;
		return (float[])m_vertex_f;
	}

	/// <summary>
	/// Copies len floats from src starting at idx into the start of the float vertex array,
	/// converting from ints first when needed.
	/// </summary>
	public void setVertexArray(float[] src, int idx, int len)
	{
		JSystem.arraycopy(src, (int)idx, getVertexArrayf(), (int)0, (int)len);
	}

	/// <summary>
	/// Triggers the texture's GL upload; if that fails, setTexture receives null and returns 0.
	/// </summary>
	public byte setTexture(TUTexture tut)
	{
		return m_bSetTexture = (byte)setTexture(tut.getDJTexture());
	}
};


// class Group: グループ化可能オブジェクト

class Group: DrawableObject3D
{
	/// <summary>
	/// Slots from m_iNum onward are null; getElement does not check the index against the count.
	/// </summary>
	public Object3D[] m_oa;		// Object3Dの配列で管理
	public int m_iNum;		// 要素数
//
// コンストラクタ

	public Group()
	{
		m_oa = new Object3D[256];
		m_iNum = 0;
		m_iType = 7;

    }
// メソッド

	public void addElement(Object3D obj)
	{
		Object3D[] oary = null;
		// When full, capacity grows by 256 and the existing references are copied over.
		if (m_oa.Length <= this.m_iNum)
		{
			oary = new Object3D[m_oa.Length + 256];
			JSystem.arraycopy((JObject[])m_oa, (int)0, (JObject[])oary, (int)0, (int)m_oa.Length);
			m_oa = oary;
		}
		m_oa[m_iNum] = obj;
		m_iNum = m_iNum + 1;
	}

	public Object3D getElement(int index)
	{
		return m_oa[index];
	}

	public int getNumElements()
	{
		return m_iNum;
	}
};


// GroupEx

class GroupEx: Group
{
	/// <summary>
	/// Adds nothing to Group; Group's constructor still runs, setting type 7 and a capacity of 256.
	/// </summary>
	public GroupEx()
	{
	}
}
