/*
 * Provides a small graphics layer over Windows GDI and OpenGL. It holds vector and transform
 * values, fixed-point geometry primitives and groups, GDI-backed images, a Graphics class that
 * draws through either GDI or OpenGL, and frame and canvas bases that receive paint, soft-key and
 * IME events. 3D drawing flows from Graphics.renderObject3D through groups to each Primitive: its
 * transform is pushed onto the OpenGL matrix stack and its arrays are passed to TUOGL.drawArrays.
 * The static flag Graphics.s_bOGL picks the backend for most calls, and Canvas shares one static
 * Graphics, so these settings are global. A frame is drawn by setting the window DC through
 * Canvas._wm_paint, calling lock, drawing, and then calling unlock to show the result on the
 * window.
 */
using nsj;
using solvevan;
using System.Runtime.InteropServices;

namespace dratanix
{
    // The library's own classes, not the game's global ones of the same names.
    using TUBase = solvevan.TUBase;
    using TUJLib = solvevan.TUJLib;
    using TUOGL = solvevan.TUOGL;

    /// <summary>
    /// A mutable three-float vector. add, cross and normalize change this instance in place and
    /// return nothing, so a caller that needs the old value must first copy it with the copy
    /// constructor or op_Assign.
    /// </summary>
    public class Vector3D : Object
    {
        public float m_x;
        public float m_y;
        public float m_z;

        public Vector3D(Vector3D v)
        {
            m_x = v.m_x;
            m_y = v.m_y;
            m_z = v.m_z;
        }

        public Vector3D(float x, float y, float z)
        {
            m_x = x;
            m_y = y;
            m_z = z;
        }

        public Vector3D()
        {
        }

        public void op_Assign(Vector3D v)
        {
            m_x = v.m_x;
            m_y = v.m_y;
            m_z = v.m_z;
        }

        public void add(Vector3D v)
        {
            m_x = (float)((double)m_x + (double)v.m_x);
            m_y = (float)((double)m_y + (double)v.m_y);
            m_z = (float)((double)m_z + (double)v.m_z);
        }

        public void cross(Vector3D v)
        {
            // All three old components are copied before any is written, because each new
            // component needs two of the old ones. Writing m_x first and reading it again later
            // would corrupt m_y and m_z. Example: (1,0,0) crossed with (0,1,0) gives (0,0,1).
            float z;
            float x = m_x;
            float y = m_y;
            z = m_z;
            m_x = (float)((double)y * (double)v.m_z - (double)z * (double)v.m_y);
            m_y = (float)((double)z * (double)v.m_x - (double)x * (double)v.m_z);
            m_z = (float)((double)x * (double)v.m_y - (double)y * (double)v.m_x);
        }

        public float getX()
        {
            float x = m_x;
            return x;
        }

        public float getY()
        {
            float y = m_y;
            return y;
        }

        public float getZ()
        {
            float z = m_z;
            return z;
        }

        public void normalize()
        {
            // Squares are summed in double and the square root is taken once. Each component is
            // then divided by that length, so (3,4,0) becomes (0.6,0.8,0).
            double num = (double)m_x * (double)m_x + (double)m_y * (double)m_y + (double)m_z * (double)m_z;
            num = global::System.Math.Sqrt(num);
            m_x = (float)((float)m_x / num);
            m_y = (float)((float)m_y / num);
            m_z = (float)((float)m_z / num);
        }
    }

    /// <summary>
    /// Holds a translation, a list of rotations and a scale, which Graphics._reflectTransform later
    /// applies to the OpenGL modelview matrix. translate and rotate accumulate, while scale
    /// replaces the previous factors.
    /// </summary>
    public class Transform : Object
    {
        /// <summary>
        /// Rotations packed four floats at a time as angle, x, y, z, the argument order of
        /// glRotatef. The length stays a multiple of four while the array is filled only through
        /// rotate.
        /// </summary>
        public float[] m_fRotate;
        public float m_fScaleX;
        public float m_fScaleY;
        public float m_fScaleZ;
        public float m_fTranslateX;
        public float m_fTranslateY;
        public float m_fTranslateZ;

        public Transform(Transform obj)
        {
            op_Assign(obj);
        }

        /// <summary>
        /// A fresh transform is the identity: unit scale, zero translation and no rotations.
        /// </summary>
        public Transform()
        {
            m_fScaleX = 1f;
            m_fScaleY = 1f;
            m_fScaleZ = 1f;
            m_fRotate = new float[0];
        }

        public void op_Assign(Transform t)
        {
            // The rotation array is cloned so that the two transforms never share one array. The
            // copy constructor relies on this through op_Assign.
            m_fRotate = (float[])t.m_fRotate.Clone();
            m_fScaleX = t.m_fScaleX;
            m_fScaleY = t.m_fScaleY;
            m_fScaleZ = t.m_fScaleZ;
            m_fTranslateX = t.m_fTranslateX;
            m_fTranslateY = t.m_fTranslateY;
            m_fTranslateZ = t.m_fTranslateZ;
        }

        public void lookAt(Vector3D position, Vector3D look, Vector3D up)
        {
            // Passes the eye, target and up vectors straight to TUOGL.s_gluLookAt; none of this
            // transform's fields are read or changed.
            TUOGL.s_gluLookAt(position.m_x, position.m_y, position.m_z, look.m_x, look.m_y, look.m_z, up.m_x, up.m_y, up.m_z);
        }

        public void rotate(float x, float y, float z, float angle)
        {
            // Appends the angle first and then the axis, the order _reflectTransform reads back.
            // Each call adds one more rotation instead of replacing earlier ones, so two calls
            // leave eight floats.
            m_fRotate = TUJLib.arrayadd(m_fRotate, angle);
            m_fRotate = TUJLib.arrayadd(m_fRotate, x);
            m_fRotate = TUJLib.arrayadd(m_fRotate, y);
            m_fRotate = TUJLib.arrayadd(m_fRotate, z);
        }

        public void scale(float x, float y, float z)
        {
            // Unlike translate, this overwrites the factors: scale(2,2,2) after scale(3,3,3)
            // yields 2, not 6.
            m_fScaleX = (float)x;
            m_fScaleY = (float)y;
            m_fScaleZ = (float)z;
        }

        public void translate(float x, float y, float z)
        {
            // Offsets add up: translate(1,0,0) twice gives an X translation of 2.
            m_fTranslateX = (float)((double)m_fTranslateX + (double)x);
            m_fTranslateY = (float)((double)m_fTranslateY + (double)y);
            m_fTranslateZ = (float)((double)m_fTranslateZ + (double)z);
        }
    }

    /// <summary>
    /// Geometry for OpenGL drawing, kept as int arrays. Normals use fixed point with 4096 per unit.
    /// Float copies of colors and normals are built on demand and cached. The int getters drop or
    /// flag those caches because a caller may edit the int array they return.
    /// </summary>
    public class Primitive : DrawableObject3D
    {
        /// <summary>
        /// Primitive types double as vertices per element: 2 for a line, 3 for a triangle and 4 for
        /// a quad. The param values are bit flags OR-ed together. NORMAL_PER_VERTEX includes the
        /// NORMAL_PER_FACE bit, so tests must check the per-vertex pattern first.
        /// </summary>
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
        public int m_iPrimitiveType;
        public int m_iPrimitiveParam;

        /// <summary>
        /// n is the number of lines, faces or sprites, and each array is sized from it: three ints
        /// per vertex, two texture ints per vertex, and one normal triple per face or per vertex.
        /// Example: n = 2 quads with NORMAL_PER_FACE gives 24 vertex ints and 6 normal ints. A type
        /// outside 2 to 5 leaves every geometry array null.
        /// </summary>
        public Primitive(int type, int param, int n)
        {
            m_iPrimitiveType = (int)type;
            m_iPrimitiveParam = (int)param;
            m_iCnt = (int)n;
            // Type tag 6 is what renderObject3D switches on to treat this object as a Primitive.
            m_iType = 6;
            // COLOR_PER_PRIMITIVE is tested first, so when both color flags are set only one color
            // is kept.
            if ((param & 1024) != 0)
                m_color = new int[1];
            else
            if ((param & 2048) != 0)
                m_color = new int[n];
            switch (type)
            {
                case 2:
                    m_vertex = new int[n * 6];
                    break;
                case 3:
                    m_vertex = new int[n * 9];
                    // The full 768 pattern is compared first because a per-vertex value also
                    // carries the 512 bit and would otherwise be taken as per-face.
                    if ((param & 768) == 768)
                        m_normal = new int[n * 9];
                    else
                    if ((param & 512) == 512)
                        m_normal = new int[n * 3];
                    // Either texture bit is enough to allocate coordinates. m_texOrg holds pixel
                    // coordinates, and m_texture holds their 0-to-1 form, filled by
                    // getTexCoordArray_f.
                    if ((param & 12288) != 0)
                    {
                        m_texOrg = new int[n * 6];
                        m_texture = new float[n * 6];
                    }
                    break;
                case 4:
                    m_vertex = new int[n * 12];
                    if ((param & 768) == 768)
                        m_normal = new int[n * 12];
                    else
                    if ((param & 512) == 512)
                        m_normal = new int[n * 3];
                    if ((param & 12288) != 0)
                    {
                        m_texOrg = new int[n * 8];
                        m_texture = new float[n * 8];
                    }
                    break;
                case 5:
                    m_vertex = new int[n * 3];
                    // Each point sprite gets one position triple and eight sprite ints. _getMode
                    // maps this type to the same draw mode as quads.
                    m_pointsprite = new int[n * 8];
                    break;
            }
        }

        public Primitive()
        {
        }

        public void op_Assign(Primitive p)
        {
        }

        /// <summary>
        /// Only the texture's width and height are taken, for scaling coordinates in
        /// getTexCoordArray_f. Returns 1, or 0 for a null texture, which leaves the old size in
        /// place.
        /// </summary>
        public byte setTexture(Texture texture)
        {
            byte num;
            if (texture == null)
                num = 0;
            else
            {
                m_iTexH = texture.m_iTexH;
                m_iTexW = texture.m_iTexW;
                num = 1;
            }
            return num;
        }

        public int[] getColorArray()
        {
            // Dropping the float cache makes the next getColorArray_f rebuild from the int array,
            // which the caller may change through the returned reference.
            m_color_f = null;
            int[] color = m_color;
            return color;
        }

        public int[] getNormalArray()
        {
            // Same invalidation as getColorArray, applied to the cache used by getNormalArray_f.
            m_normal_f = null;
            int[] normal = m_normal;
            return normal;
        }

        /// <summary>
        /// Builds the float normals once and returns the cached array until getNormalArray clears
        /// it. Values are fixed point with 4096 as 1.0, so 4096 becomes 1.0 and -2048 becomes -0.5.
        /// </summary>
        public float[] getNormalArray_f()
        {
            if (m_normal_f == null)
            {
                if ((m_iPrimitiveParam & 768) == 768)
                {
                    m_normal_f = new float[m_normal.Length];
                    for (int length = m_normal.Length - 1; length >= 0; length--)
                        m_normal_f[length] = (float)((float)m_normal[length] / 4096.0);
                }
                else
                {
                    // Per-face normals hold one triple per face, so each triple is copied to every
                    // vertex of that face. m_iPrimitiveType is the vertex count per face: 3 for
                    // triangles and 4 for quads. For example, 2 quads have a 6-int m_normal array
                    // but need 24 floats here.
                    m_normal_f = new float[m_normal.Length * m_iPrimitiveType];
                    // length steps backward over face triples. Face f starts at 3f in m_normal and
                    // at 3f times the vertex count in the output. Example: the second quad's
                    // triple, at index 3, lands at 12, 15, 18 and 21.
                    for (int length = m_normal.Length - 3; length >= 0; length -= 3)
                    {
                        float nz;
                        float ny;
                        float nx = (float)((float)m_normal[length] / 4096.0);
                        ny = (float)((float)m_normal[length + 1] / 4096.0);
                        nz = (float)((float)m_normal[length + 2] / 4096.0);
                        for (int vertex = m_iPrimitiveType - 1; vertex >= 0; vertex--)
                        {
                            m_normal_f[length * m_iPrimitiveType + vertex * 3] = nx;
                            m_normal_f[length * m_iPrimitiveType + vertex * 3 + 1] = ny;
                            m_normal_f[length * m_iPrimitiveType + vertex * 3 + 2] = nz;
                        }
                    }
                }
            }
            float[] normal_f = m_normal_f;
            return normal_f;
        }

        /// <summary>
        /// Returns null when no colors were allocated. Otherwise each packed color is repeated for
        /// m_iPrimitiveType vertices as three floats, so the cache holds entries times vertex count
        /// times 3 floats. Two per-face triangle colors give 18 floats.
        /// </summary>
        public float[] getColorArray_f()
        {
            float[] color_f;
            if (m_color == null)
                color_f = null;
            else
            {
                if (m_color_f == null)
                {
                    m_color_f = new float[m_color.Length * m_iPrimitiveType * 3];
                    for (int length = m_color.Length - 1; length >= 0; length--)
                    {
                        int color = m_color[length];
                        float blue;
                        float green;
                        // Colors are read as 0xRRGGBB with red in the high byte: 0xFF8000 gives
                        // red 1.0, green about 0.502 and blue 0.
                        float red = (float)((float)(color >> 16) / 255.0);
                        green = (float)((float)(color >> 8 & 255) / 255.0);
                        blue = (float)((float)(color & 255) / 255.0);
                        int offset = length * m_iPrimitiveType * 3;
                        for (int vertex = 0; vertex < m_iPrimitiveType; vertex++)
                        {
                            m_color_f[offset + vertex * 3] = red;
                            m_color_f[offset + vertex * 3 + 1] = green;
                            m_color_f[offset + vertex * 3 + 2] = blue;
                        }
                    }
                }
                color_f = m_color_f;
            }
            return color_f;
        }

        public int[] getPointSpriteArray()
        {
            int[] pointsprite = m_pointsprite;
            return pointsprite;
        }

        public int getPrimitiveParam()
        {
            int primitiveParam = m_iPrimitiveParam;
            return primitiveParam;
        }

        public int getPrimitiveType()
        {
            int primitiveType = m_iPrimitiveType;
            return primitiveType;
        }

        /// <summary>
        /// If only float vertices exist, they are truncated to ints once. Either way, the float
        /// copy is then dropped so the int array is the one source. Returns null only when neither
        /// array exists.
        /// </summary>
        public int[] getVertexArray()
        {
            int[] vertex;
            if (m_vertex == null)
            {
                if (m_vertex_f == null)
                {
                    return null;
                }
                else
                {
                    int length = m_vertex_f.Length;
                    m_vertex = new int[length];
                    while (length-- > 0)
                        m_vertex[length] = (int)m_vertex_f[length];
                }
            }
            m_vertex_f = null;
            vertex = m_vertex;
            return vertex;
        }

        /// <summary>
        /// Recomputes only after getTextureCoordArray has flagged that the pixel coordinates may
        /// have changed; otherwise the last result is returned as is.
        /// </summary>
        public float[] getTexCoordArray_f()
        {
            float[] texture;
            if (m_bTextureCoord == 0)
                texture = m_texture;
            else
            {
                m_bTextureCoord = 0;
                // Even indices are u, divided by the width. Odd indices are v, computed as (height
                // - y) / height so the vertical axis is flipped. With a 64 by 32 texture, pixel
                // (16, 8) gives (0.25, 0.75).
                for (int length = m_texOrg.Length - 1; length >= 0; length--)
                {
                    if (length % 2 == 0)
                        m_texture[length] = (float)((double)(float)m_texOrg[length] / (double)(float)m_iTexW);
                    else
                        m_texture[length] = (float)((double)(float)(m_iTexH - m_texOrg[length]) / (double)(float)m_iTexH);
                }
                texture = m_texture;
            }
            return texture;
        }

        public int[] getTextureCoordArray()
        {
            // Handing out the mutable pixel coordinates sets the flag that makes
            // getTexCoordArray_f recompute.
            m_bTextureCoord = 1;
            int[] texOrg = m_texOrg;
            return texOrg;
        }

        /// <summary>
        /// Rescales the triple at index to length 4096, the fixed-point unit. The squares are
        /// computed in 64-bit, so large components do not overflow int. Results are truncated: (3,
        /// 4, 0) scales by 819.2 to (2457, 3276, 0).
        /// </summary>
        public static void normalize(int[] ary, int index)
        {
            double scale;
            long z;
            long y;
            long x = ary[index];
            y = ary[index + 1];
            z = ary[index + 2];
            scale = x * x + y * y + z * z;
            scale = global::System.Math.Sqrt(16777216.0 / scale);
            ary[index] = (int)(x * scale);
            ary[index + 1] = (int)(y * scale);
            ary[index + 2] = (int)(z * scale);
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
            int cnt = m_iCnt;
            return cnt;
        }

        /// <summary>
        /// Translates the primitive type into an OpenGL draw mode: lines give 1 (GL_LINES),
        /// triangles give 4 (GL_TRIANGLES), and every other type, point sprites included, gives 7
        /// (GL_QUADS).
        /// </summary>
        public int _getMode()
        {
            int num;
            switch (m_iPrimitiveType)
            {
                case 2:
                    num = 1;
                    break;
                case 3:
                    num = 4;
                    break;
                default:
                    num = 7;
                    break;
            }
            return num;
        }
    }

    /// <summary>
    /// A growable list of scene objects; renderObject3D draws its elements in insertion order. Type
    /// tag 7 selects that path.
    /// </summary>
    public class Group : DrawableObject3D
    {
        public Object3D[] m_oa;
        public int m_iNum;

        public Group()
        {
            // Starts with 256 slots; only the first m_iNum are in use.
            m_oa = new Object3D[256];
            m_iNum = 0;
            m_iType = 7;
        }

        public void addElement(Object3D obj)
        {
            Object3D[] oray = null;
            // When the array is full, capacity grows by 256 and existing entries are copied, so
            // the 257th add makes a 512-slot array. Null and duplicate objects are stored like any
            // other.
            if (m_oa.Length <= m_iNum)
            {
                oray = new Object3D[m_oa.Length + 256];
                nsj.System.arraycopy(m_oa, 0, oray, 0, (int)m_oa.Length);
                m_oa = oray;
            }
            m_oa[m_iNum] = obj;
            m_iNum = m_iNum + 1;
        }

        public Object3D getElement(int index)
        {
            // The index is not checked against m_iNum. An index past the count but inside capacity
            // returns null, and one past capacity throws.
            Object3D obj = m_oa[index];
            return obj;
        }

        public int getNumElements()
        {
            int num = m_iNum;
            return num;
        }
    }

    public class Lib3D : Object
    {
        /// <summary>
        /// Draws with the primitive's own color array. The getters also run for their side effects:
        /// float vertices are folded into ints, the color and normal float caches are dropped, and
        /// texture coordinates are flagged for recomputation.
        /// </summary>
        public static void drawArrays(Primitive pr)
        {
            TUOGL.drawArrays(pr._getMode(), pr.getVertexArray(), pr.getNormalArray(), pr.getTextureCoordArray(), pr.getColorArray());
        }
    }

    public partial class Image : Object
    {
        /// <summary>
        /// m_hBMP is the image's GDI bitmap. m_hDC and m_hDCAlpha are memory DCs created lazily by
        /// _getHDC and _getHDCAlpha and then kept.
        /// </summary>
        public unsafe global::HBITMAP__* m_hBMP;
        public unsafe global::HBITMAP__* m_hBMPAlpha;
        public unsafe global::HDC__* m_hDC;
        public unsafe global::HDC__* m_hDCAlpha;
        public int m_iWidth;
        public int m_iHeight;
        public int m_iBitCount;

        /// <summary>
        /// Always makes a 32-bit image; PalettedImage uses the same helper with 8 bits.
        /// </summary>
        public static Image createImage(int width, int height)
        {
            Image created = null;
            created = new Image();
            created._createImage(width, height, 32);
            Image image = created;
            return image;
        }

        public unsafe void* _getHBITMAP()
        {
            void* hBMP = m_hBMP;
            return hBMP;
        }

        public unsafe void* _getHDC()
        {
            // The first call creates a memory DC and selects the bitmap into it, and later calls
            // return that same DC. m_hBMP must therefore be set before the first call, since it is
            // selected only once.
            if (m_hDC == null)
            {
                m_hDC = (global::HDC__*)TUBase.createCompatibleDC();
                global::Module1.SelectObject(m_hDC, m_hBMP);
            }
            void* hDC = m_hDC;
            return hDC;
        }

        public unsafe void* _getHDCAlpha()
        {
            // Same lazy pattern, for the alpha bitmap returned by _getHBITMAPAlpha.
            if (m_hDCAlpha == null)
            {
                m_hDCAlpha = (global::HDC__*)TUBase.createCompatibleDC();
                global::Module1.SelectObject(m_hDCAlpha, (void*)_getHBITMAPAlpha());
            }
            void* hDCAlpha = m_hDCAlpha;
            return hDCAlpha;
        }

        public Image()
        {
        }
    }

    /// <summary>
    /// An 8-bit image. It has a 256-entry int palette when built from a size; the bitmap
    /// constructor leaves the palette null.
    /// </summary>
    public class PalettedImage : Image
    {
        public int[] m_sdwaPal;

        public PalettedImage(int width, int height)
        {
            _createImage((int)width, (int)height, (int)8);
            m_sdwaPal = new int[256];
        }

        public unsafe PalettedImage(global::HBITMAP__* hBMP)
        {
            // Takes the given bitmap handle as its own; no copy of the bitmap is made.
            m_hBMP = hBMP;
            // The image is its bitmap's size (0 x 0 when no bitmap was loaded).
            global::tagBITMAP bm = new global::tagBITMAP();
            global::Module1.GetObjectA(hBMP, sizeof(global::tagBITMAP), &bm);
            m_iWidth = bm.bmWidth;
            m_iHeight = bm.bmHeight;
        }

        public static PalettedImage createPalettedImage(int width, int height)
        {
            PalettedImage image = new PalettedImage(width, height);
            return image;
        }

        public static unsafe PalettedImage createPalettedImage(string pathName)
        {
            // Loads the file as a bitmap through TULib.loadBitmap and wraps the handle; the size
            // comes from the bitmap itself.
            PalettedImage image = new PalettedImage((global::HBITMAP__*)TULib.loadBitmap(pathName));
            return image;
        }

        public static PalettedImage createPalettedImage(sbyte[] data)
        {
            PalettedImage result = null;
            return result;
        }
    }

    public partial class Graphics : Object, Graphics3D, GraphicsOGL
    {
        /// <summary>
        /// OpenGL matrix-mode and capability values used by _setOrtho.
        /// </summary>
        private const uint GL_PROJECTION = 5889;
        private const uint GL_MODELVIEW = 5888;
        private const uint GL_DEPTH_TEST = 2929;

        public int m_iColor;
        /// <summary>
        /// m_hDC is the current drawing target, m_hDCO is the window DC from _wm_paint, and m_hDCC
        /// is the GDI back buffer created by lock. Drawing calls use m_hDC, so what they reach
        /// depends on lock and unlock.
        /// </summary>
        private unsafe global::HDC__* m_hDC;
        public unsafe global::HBITMAP__* m_hBMP;
        public int m_iSY;
        public int m_iSX;
        public byte m_b3D;
        public int m_bLightAMBIENT;
        public int m_bLightDIRECTIONAL;
        /// <summary>
        /// Nonzero selects the OpenGL path in every method that tests it. The flag is static, so it
        /// applies to all Graphics instances at once.
        /// </summary>
        public static byte s_bOGL;
        public unsafe global::HDC__* m_hDCC;
        public unsafe global::HDC__* m_hDCO;
        public Font m_font;
        /// <summary>
        /// Background color shared by all instances. It is set through Frame.setBackground and used
        /// by clearRect and _clearRect.
        /// </summary>
        public static int s_iBColor;
        public static int BLUE = 255;
        public static int GREEN = 65280;
        public static int WHITE = 16777215;
        public static int YELLOW = 16776960;

        /// <summary>
        /// Copies handles, not the GDI objects behind them, so both instances end up sharing the
        /// same DCs and bitmap.
        /// </summary>
        public unsafe Graphics(Graphics obj)
        {
            setHDC(obj.m_hDC);
            m_hDCC = obj.m_hDCC;
            m_hDCO = obj.m_hDCO;
            m_hBMP = obj.m_hBMP;
            m_iColor = obj.m_iColor;
            m_font = obj.m_font;
        }

        public unsafe Graphics(void* hDC)
        {
            setHDC((global::HDC__*)hDC);
            // Each construction replaces the global GrphBase.s_gi with a new GrphGDI, including
            // the one made for the static Canvas.s_g.
            GrphBase.s_gi = new GrphGDI();
            m_font = new Font(16);
        }

        public Graphics()
        {
            GrphBase.s_gi = new GrphGDI();
            m_font = new Font(16);
        }

        public void drawChars(char[] data, int x, int y, int off, int len)
        {
            // Draws len chars from data starting at off, at the current font height and color,
            // through the shared GrphBase.s_gi.
            GrphBase.s_gi.drawChars(data, (int)off, (int)len, (float)x, (float)y, (float)m_font.getHeight(), m_iColor);
        }

        public unsafe void drawImage(Image image, int x, int y)
        {
            // Uses a temporary memory DC holding the image's bitmap and copies the image 1:1 with
            // SRCCOPY. It always draws through GDI, whatever s_bOGL holds.
            global::HDC__* dC = global::Module1.CreateCompatibleDC(m_hDC);
            global::Module1.SelectObject(dC, image.m_hBMP);
            global::Module1.BitBlt(m_hDC, x, y, image.getWidth(), image.getHeight(), dC, 0, 0, 13369376u);
            global::Module1.DeleteDC(dC);
        }

        public unsafe void drawLine(int x1, int y1, int x2, int y2, int d, int rgb)
        {
            // The OpenGL path ignores the width d.
            if (s_bOGL != 0)
                libOpenGL.drawLine((int)x1, (int)y1, (int)x2, (int)y2, (int)rgb);
            else
            {
                // A solid pen of width d is selected only for this call. The old pen is put back
                // before the new one is deleted.
                global::HPEN__* hpen = global::Module1.CreatePen((int)0, (int)d, (uint)rgb);
                void* oldPen = global::Module1.SelectObject(m_hDC, hpen);
                global::Module1.MoveToEx(m_hDC, (int)x1, (int)y1, null);
                global::Module1.LineTo(m_hDC, (int)x2, (int)y2);
                // Drawing back to the start makes the stroke cover both end points, since LineTo
                // leaves out the pixel it ends on.
                global::Module1.LineTo(m_hDC, (int)x1, (int)y1);
                global::Module1.SelectObject(m_hDC, oldPen);
                global::Module1.DeleteObject(hpen);
            }
        }

        public virtual void drawLine(int x1, int y1, int x2, int y2, int d)
        {
            drawLine(x1, y1, x2, y2, d, m_iColor);
        }

        public virtual void drawLine(int x1, int y1, int x2, int y2)
        {
            drawLine(x1, y1, x2, y2, 1);
        }

        public void drawLineOfRGB(int x1, int y1, int x2, int y2, int rgb)
        {
            drawLine(x1, y1, x2, y2, 1, rgb);
        }

        public virtual void setFont(Font f)
        {
            m_font = f;
        }

        public void _clearRect()
        {
            // Clears to the shared background color. The GDI path fills the whole screen size
            // reported by TUBase.
            if (s_bOGL != 0)
                libOpenGL.clearRect(s_iBColor);
            else
                clearRect(0, 0, TUBase.s_getWidth(), TUBase.s_getHeight());
        }

        /// <summary>
        /// Both sizes are ignored. Dropping the back buffer is enough, because the next GDI lock
        /// recreates it at the current screen size.
        /// </summary>
        public void _wm_size(int y, int x)
        {
            _deleteDCC();
        }

        public unsafe void op_Assign(Graphics obj)
        {
            setHDC(obj.m_hDC);
            m_hDCC = obj.m_hDCC;
            m_hDCO = obj.m_hDCO;
            m_hBMP = obj.m_hBMP;
            m_iColor = obj.m_iColor;
            m_font = obj.m_font;
        }

        public void clearRect(int x, int y, int width, int height)
        {
            fillRect(x, y, width, height, s_iBColor);
        }

        public unsafe void drawString(string str, int x, int y)
        {
            // A null string draws nothing; otherwise the string is converted to a char pointer for
            // the pointer overload.
            if (str == null)
            {
            }
            else
            {
                sbyte* ip = TULib.toPointerChar(str);
                drawString(ip, x, y);
            }
        }

        public virtual unsafe void drawString(sbyte* str, int x, int y)
        {
            drawStringOfRGB(str, x, y, m_iColor);
        }

        public unsafe void drawStringOfRGB(string str, int x, int y, int rgb, Font f)
        {
            drawStringOfRGB(TULib.toPointerChar(str), x, y, rgb, f);
        }

        public unsafe void drawStringOfRGB(sbyte* str, int x, int y, int rgb, Font f)
        {
            // The OpenGL path needs the window DC; until m_hDCO is set, text falls back to GDI on
            // m_hDC.
            if (s_bOGL != 0 && m_hDCO != null)
                libOpenGL.drawString(m_hDCO, str, x, y, rgb, f.m_hf, f.getHeight());
            else
                libGDI.drawString(m_hDC, str, x, y, (uint)rgb, f.m_hf);
        }

        public unsafe void drawStringOfRGB(sbyte* str, int x, int y, int rgb)
        {
            drawStringOfRGB(str, x, y, rgb, m_font);
        }

        public virtual unsafe void fillRect(int x, int y, int width, int height, int rgb, int alpha)
        {
            if (s_bOGL != 0)
            {
                int screenHeight = TUBase.s_getHeight();
                // OpenGL's 2D view puts y = 0 at the bottom, so the rectangle's lower edge is
                // flipped. On a 240-high screen, y = 10 with height 20 becomes 210.
                libOpenGL.fillRect((int)x, (int)(screenHeight - y - height), (int)width, (int)height, (int)rgb, (int)alpha);
            }
            else
                libGDI.fillRect(m_hDC, x, y, width, height, (uint)rgb);
        }

        public virtual unsafe void fillRect(int x, int y, int width, int height, int rgb)
        {
            if (s_bOGL != 0)
            {
                int screenHeight = TUBase.s_getHeight();
                libOpenGL.fillRect((int)x, (int)(screenHeight - y - height), (int)width, (int)height, (int)rgb);
            }
            else
                libGDI.fillRect(m_hDC, x, y, width, height, (uint)rgb);
        }

        public virtual void fillRect(int x, int y, int width, int height)
        {
            fillRect(x, y, width, height, m_iColor);
        }

        public static int getColorOfName(int name)
        {
            int color = name;
            return color;
        }

        public static int getColorOfRGB(int r, int g, int b, int a)
        {
            // Packs red in the low byte, green next and blue above, each cut to 8 bits, so (255,
            // 128, 0) gives 0x0080FF. Alpha is added at bits 24 to 31, so an alpha of 128 or more
            // makes the result negative.
            int color = unchecked((int)((byte)r | (byte)g << 8 | (byte)b << 16)) + (a << 24);
            return color;
        }

        public static int getColorOfRGB(int r, int g, int b)
        {
            int color = unchecked((int)((byte)r | (byte)g << 8 | (byte)b << 16));
            return color;
        }

        public virtual unsafe void @lock()
        {
            // Must come before drawing a frame and be paired with unlock. In OpenGL mode it binds
            // the rendering context to the window DC and resets a 2D view of the current screen
            // size.
            if (s_bOGL != 0)
            {
                global::Module1.wglMakeCurrent(m_hDCO, (global::HGLRC__*)libOpenGL.getGLRC());
                _set2DView();
            }
            else
            {
                // The back buffer is created once and reused until _deleteDCC runs, for example on
                // a resize. It starts as a copy of what the window DC shows (m_hDC is not set before
                // the first frame), so partial repaints keep the rest of the frame.
                if (m_hDCC == null)
                {
                    m_hDCC = global::Module1.CreateCompatibleDC(m_hDCO);
                    m_hBMP = (global::HBITMAP__*)global::Module1.CreateCompatibleBitmap(m_hDCO, TUBase.s_getWidth(), TUBase.s_getHeight());
                    global::Module1.SelectObject(m_hDCC, m_hBMP);
                    global::Module1.BitBlt(m_hDCC, 0, 0, TUBase.s_getWidth(), TUBase.s_getHeight(), m_hDCO, 0, 0, 13369376u);
                }
                // All later drawing goes to the back buffer until unlock points m_hDC back at the
                // window.
                setHDC(m_hDCC);
            }
        }

        public virtual unsafe void unlock(byte forced)
        {
            // The soft-key label is drawn first so it becomes part of the frame being shown.
            // OpenGL mode then flushes, swaps and releases the context; GDI mode copies the back
            // buffer to the window.
            DJBase._drawLabel();
            if (s_bOGL != 0)
            {
                flushBuffer();
                global::Module1.SwapBuffers(m_hDCO);
                global::Module1.wglMakeCurrent(m_hDCO, null);
            }
            else
            {
                global::Module1.BitBlt(m_hDCO, 0, 0, TUBase.s_iWidth, TUBase.s_iHeight, m_hDC, 0, 0, 13369376u);
                setHDC(m_hDCO);
            }
        }

        public void setColor(int c)
        {
            m_iColor = c;
        }

        /// <summary>
        /// Always draws through GDI on the current target, even when s_bOGL is set.
        /// </summary>
        public virtual unsafe void setPixel(int x, int y, int color)
        {
            global::Module1.SetPixel(m_hDC, x, y, (uint)color);
        }

        public virtual unsafe void setPixel(int x, int y)
        {
            global::Module1.SetPixel(m_hDC, x, y, (uint)m_iColor);
        }

        public unsafe void _deleteDCC()
        {
            if (m_hDCC == null)
            {
            }
            else
            {
                // The DC is deleted before its bitmap, which cannot be deleted while a DC holds it.
                // m_hBMP is not cleared, so it must not be used again until lock creates a new one.
                global::Module1.DeleteDC(m_hDCC);
                global::Module1.DeleteObject(m_hBMP);
                m_hDCC = null;
            }
        }

        public unsafe void* _getDC()
        {
            void* hDCO = m_hDCO;
            return hDCO;
        }

        /// <summary>
        /// Also clears the two lighting flags, so they describe only the frame being built.
        /// </summary>
        public virtual void flushBuffer()
        {
            global::Module1.glFlush();
            m_bLightAMBIENT = 0;
            m_bLightDIRECTIONAL = 0;
        }

        /// <summary>
        /// Resets TUOGL.s_iMaterial to -1 before each object, then dispatches on m_iType. Type 6
        /// draws a Primitive; type 7 recurses into a Group's elements in order with the same
        /// transform. Null and other types are skipped. Each primitive pushes and pops its own
        /// matrix, so a group's transform is applied once per element and never compounds.
        /// </summary>
        public virtual void renderObject3D(DrawableObject3D obj, Transform transform)
        {
            Group group = null;
            if (obj == null)
            {
            }
            else
            {
                TUOGL.s_iMaterial = -1;
                switch (obj.m_iType)
                {
                    case 6:
                        _renderObject3D_Primitive((Primitive)obj, transform);
                        break;
                    case 7:
                        group = (Group)obj;
                        for (int num = 0; num < group.getNumElements(); num++)
                        {
                            renderObject3D((DrawableObject3D)group.getElement(num), transform);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Sets a centered orthographic projection of width by height; _setOrtho builds the exact
        /// box.
        /// </summary>
        public virtual void setParallelView(int width, int height)
        {
            m_iSY = height;
            m_iSX = width;
            m_b3D = 1;
            _setOrtho();
        }

        public virtual void setTransform(Transform t)
        {
        }

        public virtual unsafe void glTexSubImage2D(int target, int level, int xoffset, int yoffset, int width, int height, int format, int type, DirectBuffer pixels)
        {
            // The target, format and type ints are passed unchanged as OpenGL enums, with the
            // pixel pointer taken from the DirectBuffer.
            global::Module1.glTexSubImage2D((uint)target, level, xoffset, yoffset, width, height, (uint)format, (uint)type, pixels._getPtr());
        }

        public byte _drawArrays(Primitive pr)
        {
            byte num;
            // A nonzero blend mode draws the whole primitive in one color, the first entry of
            // m_color, faded by m_fTransparency, with no per-vertex colors. m_color is set only
            // when COLOR_PER_PRIMITIVE or COLOR_PER_FACE is in the param; without it the primitive
            // is drawn unblended.
            if (pr.m_iBlendMode != 0 && pr.m_color != null)
            {
                TUOGL.setBlend(1);
                _m_glColor4f(pr.m_color[0], pr.m_fTransparency);
                TUOGL.drawArrays(pr._getMode(), pr.getVertexArray(), pr.getNormalArray(), pr.getTextureCoordArray(), null);
            }
            else
                Lib3D.drawArrays(pr);
            // Blending is switched off under the same test that switched it on, so the blend state
            // does not carry into later draws. The return value is always 1.
            if (pr.m_iBlendMode != 0 && pr.m_color != null)
                TUOGL.setBlend(0);
            num = 1;
            return num;
        }

        public void _reflectTexture(Primitive pr)
        {
        }

        /// <summary>
        /// A null transform pushes nothing, and _renderObject3D_Primitive pops only for a non-null
        /// one, which keeps the stack balanced. Because OpenGL post-multiplies, vertices are scaled
        /// first, then rotated from the last-added rotation back to the first, then translated.
        /// </summary>
        public void _reflectTransform(Transform tr)
        {
            if (tr == null)
            {
            }
            else
            {
                global::Module1.glPushMatrix();
                global::Module1.glTranslatef(tr.m_fTranslateX, tr.m_fTranslateY, tr.m_fTranslateZ);
                for (int num = 0; num < tr.m_fRotate.Length; num += 4)
                {
                    global::Module1.glRotatef(tr.m_fRotate[num], tr.m_fRotate[num + 1], tr.m_fRotate[num + 2], tr.m_fRotate[num + 3]);
                }
                global::Module1.glScalef(tr.m_fScaleX, tr.m_fScaleY, tr.m_fScaleZ);
            }
        }

        public void _renderObject3D_Primitive(Primitive pr, Transform transform)
        {
            // With normals, lighting is on and the material is white, or the single primitive
            // color if there is one. Per-face colors are left to the color array. Without normals,
            // the current color is reset to white. Afterward, lighting and texturing are switched
            // off again; 3553 is GL_TEXTURE_2D and 3008 is GL_ALPHA_TEST.
            _reflectTransform(transform);
            _reflectTexture(pr);
            if (pr.m_normal != null)
            {
                TUOGL.setLighting(1);
                if (pr.m_color == null)
                    TUOGL.m_glMaterialfv(16777215);
                else
                if (pr.m_color.Length == 1)
                    TUOGL.m_glMaterialfv(pr.m_color[0]);
            }
            else
                _m_glColor3f(16777215);
            _drawArrays(pr);
            if (pr.m_normal != null)
                TUOGL.setLighting(0);
            if (pr.m_texture != null)
            {
                global::Module1.glDisable(3553);
                global::Module1.glBindTexture(3553, 0);
                global::Module1.glDisable(3008);
            }
            if (transform != null)
                global::Module1.glPopMatrix();
        }

        /// <summary>
        /// Called by lock in OpenGL mode. The 2D view maps one unit to one pixel, with y growing
        /// upward.
        /// </summary>
        public void _set2DView(int width, int height)
        {
            m_iSY = height;
            m_iSX = width;
            m_b3D = 0;
            _setOrtho();
        }

        public void _set2DView()
        {
            _set2DView(TUBase.s_getWidth(), TUBase.s_getHeight());
        }

        public unsafe void setHDC(global::HDC__* hDC)
        {
            // Every change of target goes through here, so GrphGDI.setHDC always receives the same
            // DC as m_hDC.
            m_hDC = hDC;
            GrphGDI.setHDC(hDC);
        }

        public void _setOrtho()
        {
            // In 3D mode the projection is a box centered on the origin, half the size each way,
            // with depth 0 to 32767. In 2D mode it is pixels counted from the bottom-left corner.
            // Halving uses integer division, so a 240-wide view spans -120 to 120. Both modes
            // reset the modelview and enable depth testing.
            global::Module1.glMatrixMode(GL_PROJECTION);
            global::Module1.glLoadIdentity();
            if (m_b3D != 0)
                global::Module1.glOrtho(-m_iSX / 2, m_iSX / 2, -m_iSY / 2, m_iSY / 2, 0.0, 32767.0);
            else
                global::Module1.gluOrtho2D(0.0, m_iSX, 0.0, m_iSY);
            global::Module1.glMatrixMode(GL_MODELVIEW);
            global::Module1.glLoadIdentity();
            global::Module1.glEnable(GL_DEPTH_TEST);
        }
    }

    public abstract class FrameBase : Object
    {
        /// <summary>
        /// Receives the shared Graphics when Canvas._wm_paint runs.
        /// </summary>
        public abstract void paint(Graphics g);
    }

    public abstract class Frame : FrameBase
    {
        public static int SOFT_KEY_1 = 0;
        public static int SOFT_KEY_2 = 1;
        public static int SOFT_KEY_3 = 2;
        public static int SOFT_KEY_4 = 3;
        /// <summary>
        /// The screen size is static and shared by all frames; getWidth and getHeight only read it.
        /// </summary>
        public static int m_iSizeY;
        public static int m_iSizeX;

        public int getWidth()
        {
            int m_iSizeX = Frame.m_iSizeX;
            return m_iSizeX;
        }

        public int getHeight()
        {
            int m_iSizeY = Frame.m_iSizeY;
            return m_iSizeY;
        }

        public void setBackground(int c)
        {
            // The background color is static in Graphics, so it applies to every frame.
            Graphics.s_iBColor = c;
        }

        public void setSoftLabel(int key, string label)
        {
            DJBase.setSoftLabel(key, label);
        }

        public Frame()
        {
        }
    }

    public abstract partial class Canvas : Frame, SoftListener
    {
        /// <summary>
        /// Key codes passed to processEvent as its param; KEY_PRESSED_EVENT and KEY_RELEASED_EVENT
        /// are the event types.
        /// </summary>
        public static int KEY_0 = 0;
        public static int KEY_1 = 1;
        public static int KEY_2 = 2;
        public static int KEY_3 = 3;
        public static int KEY_4 = 4;
        public static int KEY_5 = 5;
        public static int KEY_6 = 6;
        public static int KEY_7 = 7;
        public static int KEY_8 = 8;
        public static int KEY_9 = 9;
        public static int KEY_ASTERISK = 10;
        public static int KEY_POUND = 11;
        public static int KEY_SOFT3 = 12;
        public static int KEY_SOFT4 = 13;
        public static int KEY_LEFT = 16;
        public static int KEY_UP = 17;
        public static int KEY_RIGHT = 18;
        public static int KEY_DOWN = 19;
        public static int KEY_SELECT = 20;
        public static int KEY_SOFT1 = 21;
        public static int KEY_SOFT2 = 22;
        public static int MIN_OPTION_KEY = 26;
        public static int KEY_CLEAR = 32;
        public static int MAX_OPTION_KEY = 63;
        public static int KEY_PRESSED_EVENT = 0;
        public static int KEY_RELEASED_EVENT = 1;
        /// <summary>
        /// One Graphics shared by every canvas; getGraphics and _wm_paint both use it.
        /// </summary>
        public static Graphics s_g = new Graphics();
        /// <summary>
        /// The canvas that last called imeOn; callbackIME delivers text only to it.
        /// </summary>
        public static Canvas m_this;

        public Graphics getGraphics()
        {
            Graphics g = s_g;
            return g;
        }

        public unsafe void imeOn(string text, int displayMode, int inputMode)
        {
            // The IME is opened with the shared Graphics' font. Storing this canvas in m_this
            // routes the typed text back to its processIMEEvent.
            m_procIME = TUBase.imeOn(TULib.toPointerChar(text), s_g.m_font.m_hf, global::Module1.ac);
            m_this = this;
        }

        public virtual void processEvent(int type, int param)
        {
        }

        public int getKeypadState()
        {
            int keypadState = DJBase.getKeypadState();
            return keypadState;
        }

        public void repaint()
        {
            TUBase.s_repaint(0);
        }

        public virtual void _pressSoft(int key)
        {
            // Soft key 0 is reported as a press of KEY_SOFT1 and soft key 1 as a press of
            // KEY_SOFT2; other keys produce no event.
            if (key == 0)
            {
                processEvent(0, 21);
            }
            else if (key == 1)
                processEvent(0, 22);
        }

        public unsafe void _wm_paint(void* hDC)
        {
            // The window DC is stored before painting, because lock and unlock in GDI mode copy
            // from and to it.
            s_g.m_hDCO = (global::HDC__*)hDC;
            paint(s_g);
        }

        public virtual void processIMEEvent(int type, string text)
        {
        }

        public static unsafe void callbackIME(sbyte* s)
        {
            // The IME gives Shift_JIS; new string(sbyte*) alone would read UTF-8 off Windows.
            if (m_this != null)
                m_this.processIMEEvent(0, new string(s, 0, global::Module1.lstrlenA(s), global::System.Text.Encoding.GetEncoding(932)));
        }
    }
}
