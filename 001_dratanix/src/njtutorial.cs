/*
 * Declares a small 3D object hierarchy: Object3D carries a type and texture fields, Texture
 * derives from it, and DrawableObject3D adds blend-mode constants plus vertex, normal, colour and
 * point-sprite arrays in int and float forms.
 */
namespace dratanix {
public class Object3D : nsj.Object {
	public static int TYPE_PRIMITIVE;
	public static int TYPE_GROUP;
	public Object3D() {
	}
	static Object3D() {
		TYPE_GROUP=7;
		TYPE_PRIMITIVE=6;
	}
	/// <summary>
	/// Whatever the stream holds, the result is a new Texture, returned as an Object3D.
	/// </summary>
	public static Object3D createInstance(nsj.InputStream @is)
	{
		Object3D obj;
		obj=new Texture(@is);
		return obj;
	}
	public int m_iType;
	public int m_iTexH;
	public int m_iTexW;
	public float[] m_texture;
	public int[] m_texOrg;
	public byte m_bTextureCoord;
}
public class Texture : Object3D {
	public Texture ( nsj.InputStream @is ){
	}
}
public class DrawableObject3D : Object3D {
	public static int BLEND_ADD;
	public static int BLEND_ALPHA;
	public static int BLEND_NORMAL;
	public DrawableObject3D() {
	}
	static DrawableObject3D() {
		BLEND_NORMAL=0;
		BLEND_ALPHA=32;
		BLEND_ADD=64;
	}
	public int m_iBlendMode;
	public int m_iCnt;
	public float m_fTransparency;
	public int[] m_color;
	public float[] m_color_f;
	public int[] m_normal;
	public float[] m_normal_f;
	public int[] m_vertex;
	public float[] m_vertex_f;
	public int[] m_pointsprite;
}
}
