/*
 * Static helpers that turn packed integer colours, integer vertex data and flags into OpenGL
 * calls, made through the shared m_gl object or the Module1 functions. Colours arrive as 0xRRGGBB
 * or 0xAARRGGBB and are split into 0..1 floats, except that toGLColor swaps red and blue for
 * _glColor3f. The drawArrays overloads set client array pointers, draw, and switch some arrays off
 * again. Display lists, textures, blending and lighting get thin wrappers. m_gl must be assigned
 * before any method that uses it, and s_iMaterial caches the last material colour across calls.
 */
namespace solvevan {

    using global::System;
    using global::System.Diagnostics;
    using global::System.Runtime.InteropServices;

    using global::nsj;
    using global::RalteNex.j.awt;

    public partial class TUOGL : global::nsj.Object {
        /// <summary>
        /// Static and shared by every caller; it stays null until assigned.
        /// </summary>
        public static GL m_gl;
        /// <summary>
        /// Starts at 0, so an initial m_glMaterialfv(0) for black sets nothing.
        /// </summary>
        public static int s_iMaterial = 0;

        public static void _glPixelTransferi(int val) {
            // A nonzero val turns colour mapping on for later pixel transfers; zero turns it off.
            Module1.glPixelTransferi(0x0D10 /* GL_MAP_COLOR */, val);
        }

        public static void ClearLoadIdentity() {
            // Clears colour and depth together, then resets whichever matrix is current to
            // identity.
            m_gl.glClear(GL.GL_COLOR_BUFFER_BIT | GL.GL_DEPTH_BUFFER_BIT);
            m_gl.glLoadIdentity();
        }

        /// <summary>
        /// Reads the triple at 3i, scales each 0..1 value to 0..255 and packs the three as bits
        /// 16-23, 8-15 and 0-7. For example, i = 2 reads ca[6], ca[7] and ca[8]. The int overload
        /// then takes bits 16-23 as red.
        /// </summary>
        public static void m_glMaterialfv(float[] ca, int i) {
            i = i * 3;
            int cg, cr;
            int c = (int)(ca[i] * 255);
            i=i+1;cg = (int)(ca[i] * 255);
            i=i+1;cr = (int)(ca[i] * 255);
            m_glMaterialfv((c << 16) | (cg << 8) | (cr));
        }

        public static void drawArrays(int mode, int[] va, int[] na, int[] ta) {
            // Goes to the int[] overload with no colours.
            drawArrays(mode, va, na, ta, null);
        }

        /// <summary>
        /// Sets the lit material (ambient and diffuse) from 0xRRGGBB. The last one set is kept in
        /// s_iMaterial, so setting it again does nothing until s_iMaterial is reset to -1.
        /// </summary>
        public static void m_glMaterialfv(int rgb) {
            if (s_iMaterial == rgb) return;
            s_iMaterial = rgb;
            float[] ca = new float[]{((rgb >> 16) & 0xff) / (float)0xff,
                ((rgb >> 8) & 0xff) / (float)0xff,
                (rgb & 0xff) / (float)0xff, 1.0f};
            // Alpha is always 1.0.
            m_gl.glMaterialfv(GL.GL_FRONT_AND_BACK, GL.GL_AMBIENT_AND_DIFFUSE, ca, 0);
        }

        /// <summary>
        /// c is in GDI order, 0xBBGGRR with red in the low byte, as toGLColor gives it.
        /// </summary>
        public static void _glColor3f(int c) {
            libOpenGL.setColor3f(c);
        }

        /// <summary>
        /// Draws xyz vertices (3 floats each) with the optional arrays: normals (3 per vertex),
        /// texture coordinates (2 per vertex) and colours (RGB, 3 per vertex). A null array is not
        /// used; the arrays used are switched off again afterwards.
        /// </summary>
        public static void drawArrays(int mode, float[] vp, float[] np, float[] tp, float[] cp) {
            m_gl.glVertexPointer(3, GL.GL_FLOAT, 0, vp);
            m_gl.glEnableClientState(GL.GL_VERTEX_ARRAY);
            if (np != null) {
                m_gl.glNormalPointer(GL.GL_FLOAT, 0, np);
                m_gl.glEnableClientState(GL.GL_NORMAL_ARRAY);
            }
            if (tp != null) {
                m_gl.glTexCoordPointer(2, GL.GL_FLOAT, 0, tp);
                m_gl.glEnableClientState(GL.GL_TEXTURE_COORD_ARRAY);
            }
            if (cp != null) {
                m_gl.glColorPointer(3, GL.GL_FLOAT, 0, cp);
                m_gl.glEnableClientState(GL.GL_COLOR_ARRAY);
            }
            // The count is floats divided by 3, e.g. 12 floats draw 4 vertices.
            m_gl.glDrawArrays(mode, 0, vp.Length / 3);
            // The vertex array stays enabled for later calls.
            m_gl.glDisableClientState(GL.GL_NORMAL_ARRAY);
            m_gl.glDisableClientState(GL.GL_TEXTURE_COORD_ARRAY);
            m_gl.glDisableClientState(GL.GL_COLOR_ARRAY);
        }

        /// <summary>
        /// The integer arrays of a dratanix Primitive: normals in 4096ths, one per vertex or one
        /// per face; colours 0xRRGGBB, one per face or a single one for all; texture coordinates
        /// as they are. Per-face values are repeated for the getType(mode) vertices of the face.
        /// </summary>
        public static void drawArrays(int mode, int[] va, int[] na, int[] ta, int[] ca) {
            // n is the vertex count, and vf is the vertices per face taken from the mode.
            int n = va.Length / 3;
            int vf = getType(mode);
            float[] vp = new float[va.Length];
            float[] np = (na == null) ? null : new float[va.Length];
            float[] tp = (ta == null) ? null : new float[ta.Length];
            float[] cp = (ca == null) ? null : new float[va.Length];
            for (int i = 0; i < va.Length; i++) vp[i] = va[i];
            if (ta != null) for (int i = 0; i < ta.Length; i++) tp[i] = ta[i];
            for (int v = 0; v < n; v++) {
                for (int k = 0; k < 3; k++) {
                    // Normals are per vertex when na matches va in length, else per face. With
                    // GL_TRIANGLES and two face normals, vertex 4 uses face 4/3 = 1, i.e.
                    // na[3..5]. 4096 maps to 1.0.
                    if (na != null) np[v * 3 + k] = na[((na.Length == va.Length) ? v : v / vf) * 3 + k] / 4096.0f;
                    // Shifts of 16, 8 and 0 pick red, green and blue. 0xFF8000 gives 1.0, about
                    // 0.502 and 0. A one-element ca colours every vertex.
                    if (ca != null) cp[v * 3 + k] = ((ca[(ca.Length == 1) ? 0 : v / vf] >> (16 - 8 * k)) & 0xff) / (float)0xff;
                }
            }
            drawArrays(mode, vp, np, tp, cp);
        }

        public static void drawArrays(int mode, int first, int count,
                int vs, float[] vp, int ts, float[] tp, uint tid) {
            // Binds tid and sets linear min and mag filtering on it on every call. Texturing is
            // switched off after the draw, but the vertex array stays enabled.
            m_gl.glBindTexture(GL.GL_TEXTURE_2D, (int)tid);
            m_gl.glEnable(GL.GL_TEXTURE_2D);
            m_gl.glTexParameterf(GL.GL_TEXTURE_2D,
                    GL.GL_TEXTURE_MIN_FILTER, (float)GL.GL_LINEAR);
            m_gl.glTexParameterf(GL.GL_TEXTURE_2D,
                    GL.GL_TEXTURE_MAG_FILTER, (float)GL.GL_LINEAR);
            // vs is the float count per vertex and ts the float count per texture coordinate.
            m_gl.glVertexPointer(vs, GL.GL_FLOAT, 0, vp);
            m_gl.glEnableClientState(GL.GL_VERTEX_ARRAY);
            m_gl.glTexCoordPointer(ts, GL.GL_FLOAT, 0, tp);
            m_gl.glEnableClientState(GL.GL_TEXTURE_COORD_ARRAY);
            m_gl.glDrawArrays(mode, first, count);
            m_gl.glDisableClientState(GL.GL_TEXTURE_COORD_ARRAY);
            m_gl.glDisable(GL.GL_TEXTURE_2D);
        }

        public static void drawArrays(int mode, int first, int count,
                int vs, FloatBuffer vp, int ts, FloatBuffer tp, int tid) {
            // Same as the float[] overload, but with FloatBuffer data and an int texture name.
            m_gl.glBindTexture(GL.GL_TEXTURE_2D, tid);
            m_gl.glEnable(GL.GL_TEXTURE_2D);
            m_gl.glTexParameterf(GL.GL_TEXTURE_2D,
                    GL.GL_TEXTURE_MIN_FILTER, (float)GL.GL_LINEAR);
            m_gl.glTexParameterf(GL.GL_TEXTURE_2D,
                    GL.GL_TEXTURE_MAG_FILTER, (float)GL.GL_LINEAR);
            m_gl.glVertexPointer(vs, GL.GL_FLOAT, 0, vp);
            m_gl.glEnableClientState(GL.GL_VERTEX_ARRAY);
            m_gl.glTexCoordPointer(ts, GL.GL_FLOAT, 0, tp);
            m_gl.glEnableClientState(GL.GL_TEXTURE_COORD_ARRAY);
            m_gl.glDrawArrays(mode, first, count);
            m_gl.glDisableClientState(GL.GL_TEXTURE_COORD_ARRAY);
            m_gl.glDisable(GL.GL_TEXTURE_2D);
        }

        public static void drawArrays(int mode, int first, int count,
                int vs, FloatBuffer vp) {
            // Draws vertices only; no client state is switched off afterwards.
            m_gl.glVertexPointer(vs, GL.GL_FLOAT, 0, vp);
            m_gl.glEnableClientState(GL.GL_VERTEX_ARRAY);
            m_gl.glDrawArrays(mode, first, count);
        }

        public static void drawArrays(int mode, int first, int count,
                int vs, float[] vp) {
            m_gl.glVertexPointer(vs, GL.GL_FLOAT, 0, vp);
            m_gl.glEnableClientState(GL.GL_VERTEX_ARRAY);
            m_gl.glDrawArrays(mode, first, count);
        }

        public static void drawArraysVC(int mode, int first, int count,
                int vs, float[] vp,
                int cs, sbyte[] cp) {
            m_gl.glVertexPointer(vs, GL.GL_FLOAT, 0, vp);
            m_gl.glEnableClientState(GL.GL_VERTEX_ARRAY);
            // Colours are unsigned bytes, cs per vertex; only the colour array is switched off
            // afterwards.
            m_gl.glColorPointer(cs, GL.GL_UNSIGNED_BYTE, 0, cp);
            m_gl.glEnableClientState(GL.GL_COLOR_ARRAY);
            m_gl.glDrawArrays(mode, first, count);
            m_gl.glDisableClientState(GL.GL_COLOR_ARRAY);
        }

        /// <summary>
        /// Returns the vertices per face that drawArrays uses to repeat per-face values: 4 for
        /// quads, 3 for triangles and 2 for any other mode.
        /// </summary>
        public static int getType(int mode) {
            int vsz;
            if (mode == GL.GL_QUADS) {
                vsz = 4;
            } else if (mode == GL.GL_TRIANGLES) {
                vsz = 3;
            } else {
                vsz = 2;
            }
            return vsz;
        }

        public static void setBlend(byte val) {
            // Any nonzero val turns on alpha blending and stops depth writes; zero restores depth
            // writes and stops blending.
            if (val != 0) {
                Module1.glEnable(GL.GL_BLEND);
                Module1.glDepthMask((byte)0);
                Module1.glBlendFunc(GL.GL_SRC_ALPHA, GL.GL_ONE_MINUS_SRC_ALPHA);
            } else {
                Module1.glDepthMask((byte)1);
                Module1.glDisable(GL.GL_BLEND);
            }
        }

        /// <summary>
        /// a is 0..255, so 0x80 gives about 0.502.
        /// </summary>
        public static void setColorRGB(int rgb, int a) {
            Module1.glColor4f(((rgb >> 16) & 0xff) / (float)0xff,
                    ((rgb >> 8) & 0xff) / (float)0xff,
                    ((rgb) & 0xff) / (float)0xff,
                    a/(float)0xff);
        }

        public static void setColorRGB(int rgb) {
            Module1.glColor3f(((rgb >> 16) & 0xff) / (float)0xff,
                    ((rgb >> 8) & 0xff) / (float)0xff,
                    ((rgb) & 0xff) / (float)0xff);
        }

        public static void setColorARGB(int argb) {
            // The alpha byte is taken signed and converted by TUJLib.toUnsigned before use.
            sbyte unsigned = ((sbyte)(argb >> 24));
            setColorRGB(argb & 0xffffff, TUJLib.toUnsigned(unsigned));
        }

        public static void setLighting(byte val) {
            if (val != 0) {
                Module1.glEnable(GL.GL_LIGHTING);
            } else {
                Module1.glDisable(GL.GL_LIGHTING);
            }
        }

        public static int _glGenLists(int n) {
            int result = (int)Module1.glGenLists(n);
            return result;
        }

        public static void _glNewList(int n) {
            // With GL_COMPILE_AND_EXECUTE the commands also run while they are recorded.
            Module1.glNewList((uint)n, GL.GL_COMPILE_AND_EXECUTE);
        }

        public static void _glCallList(int n) {
            Module1.glCallList((uint)n);
        }

        public static void _glDeleteLists(int n) {
            // Deletes just the one list n.
            Module1.glDeleteLists((uint)n, (int)1);
        }

        public static void _glEndList() {
            Module1.glEndList();
        }

        /// <summary>
        /// Starts recording into a new list; the caller must end it with _glEndList before starting
        /// another.
        /// </summary>
        public static int s_glGenNew() {
            int id = _glGenLists(1);
            _glNewList(id);

            return id;
        }

        public static void _glDeleteTexture(int id) {
            uint[] buffers = null;
            // Id 0 is skipped with no GL call.
            if (id == 0) {
                return;
            }
            buffers = new uint[1];
            buffers[0] = (uint)id;
            m_gl.glDeleteTextures(1, buffers, 0);
        }

        public static int _glGenTexture() {
            uint[] buffers = null;
            buffers = new uint[1];
            m_gl.glGenTextures(1, buffers, 0);
            int n = (int)buffers[0];
            return n;
        }

        public static int _glGenBindTexture() {
            int n = _glGenTexture();
            // Binding means later texture calls act on the new name.
            m_gl.glBindTexture(GL.GL_TEXTURE_2D, n);

            return n;
        }

        public static void s_gluLookAt(float px, float py, float pz,
                float lx, float ly, float lz,
                float ux, float uy, float uz) {
            Module1.gluLookAt(px, py, pz,
                    lx, ly, lz,
                    ux, uy, uz);
        }

        /// <summary>
        /// Swaps red and blue and drops the top byte, e.g. 0x112233 becomes 0x332211, the order
        /// _glColor3f takes.
        /// </summary>
        public static int toGLColor(int c) {
            int t;
            int b, g, r;
            r = (c >> 16) & 0xff;
            g = (c >> 8) & 0xff;
            b = (c >> 0) & 0xff;
            t = (b << 16) | (g << 8) | (r << 0);
            return t;
        }

        /// <summary>
        /// Each 0..255 channel is divided by 255, as in setColorRGB.
        /// </summary>
        public static void _glColor4f(int argb) {
            // Alpha comes from bits 24-31, so 0x80FF0000 gives red 1.0 and alpha about 0.502.
            Module1.glColor4f(((argb >> 16) & 0xff) / (float)0xff,
                    ((argb >> 8) & 0xff) / (float)0xff,
                    ((argb >> 0) & 0xff) / (float)0xff,
                    ((argb >> 24) & 0xff) / (float)0xff);
        }

        public static void drawLine(int x1, int y1, int z,
                int x2, int y2, int clr) {
            float[] vp = null;

            // clr is 0xRRGGBB and is swapped into the order _glColor3f takes.
            _glColor3f(toGLColor(clr));

            vp = new float[]{x1, y1, z,
                x2, y2, z};
            // Both ends lie at depth z, and no normals, texture coordinates or colours are used.
            drawArrays(GL.GL_LINES, vp, null, null, null);

        }

        public static void fillRect(int x, int y, int z,
                int width, int height, int clr) {
            float[] vp = null;

            _glColor3f(toGLColor(clr));

            // Corners in order (x, y), (x, y+h), (x+w, y+h), (x+w, y); x=10, y=20, w=5, h=3 gives
            // (10,20), (10,23), (15,23), (15,20).
            vp = new float[]{x, y, z,
                x, y + height, z,
                x + width, y + height, z,
                x + width, y, z
            };
            drawArrays(GL.GL_QUADS, vp, null, null, null);
        }
    }
}
