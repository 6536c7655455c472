/*
 * Wraps the native OpenGL calls in an object whose methods take Java-style ints and arrays, so the
 * ported code can call gl* through TUOGL.m_gl. Each enum or bitmask arrives as an int and is cast
 * to uint before the native call. Client array pointers go through pin, with one pinned slot per
 * array kind. The array-and-offset calls (glMaterialfv, glGenTextures, glDeleteTextures) pin only
 * for the length of the call, because the native function is done with the memory when it returns.
 */
namespace RalteNex.j.awt {

    using global::System.Runtime.InteropServices;

    /// <summary>
    /// A JOGL-style GL object (solvevan.TUOGL.m_gl): each call forwards to the gl* function of
    /// the same name. Arrays passed to the *Pointer calls stay pinned until that pointer is set
    /// again, so glDrawArrays can read them.
    /// </summary>
    public unsafe class GL : global::nsj.Object {
        public const int GL_LINES = 0x0001;
        public const int GL_TRIANGLES = 0x0004;
        public const int GL_QUADS = 0x0007;
        public const int GL_DEPTH_BUFFER_BIT = 0x0100;
        public const int GL_COLOR_BUFFER_BIT = 0x4000;
        public const int GL_SRC_ALPHA = 0x0302;
        public const int GL_ONE_MINUS_SRC_ALPHA = 0x0303;
        public const int GL_FRONT_AND_BACK = 0x0408;
        public const int GL_LIGHTING = 0x0B50;
        public const int GL_BLEND = 0x0BE2;
        public const int GL_TEXTURE_2D = 0x0DE1;
        public const int GL_AMBIENT_AND_DIFFUSE = 0x1602;
        public const int GL_UNSIGNED_BYTE = 0x1401;
        public const int GL_FLOAT = 0x1406;
        public const int GL_COMPILE_AND_EXECUTE = 0x1301;
        public const int GL_LINEAR = 0x2601;
        public const int GL_TEXTURE_MAG_FILTER = 0x2800;
        public const int GL_TEXTURE_MIN_FILTER = 0x2801;
        public const int GL_VERTEX_ARRAY = 0x8074;
        public const int GL_NORMAL_ARRAY = 0x8075;
        public const int GL_COLOR_ARRAY = 0x8076;
        public const int GL_TEXTURE_COORD_ARRAY = 0x8078;

        // Pinned arrays of the vertex, normal, colour and texture-coordinate pointers.
        private GCHandle[] m_gha = new GCHandle[4];

        /// <summary>
        /// Slot n is 0 for vertices, 1 for normals, 2 for colours and 3 for texture coordinates.
        /// The old handle is freed first, so a slot holds at most one pin, and a null array only
        /// frees the slot and returns a null pointer. For example, glVertexPointer(3, GL_FLOAT, 0,
        /// a) followed by glVertexPointer(3, GL_FLOAT, 0, b) unpins a and pins b.
        /// </summary>
        private void* pin(int n, global::System.Array a) {
            if (m_gha[n].IsAllocated) m_gha[n].Free();
            if (a == null) return null;
            m_gha[n] = GCHandle.Alloc(a, GCHandleType.Pinned);
            return (void*)m_gha[n].AddrOfPinnedObject();
        }

        public void glClear(int mask) { Module1.glClear((uint)mask); }
        public void glLoadIdentity() { Module1.glLoadIdentity(); }
        public void glEnable(int cap) { Module1.glEnable((uint)cap); }
        public void glDisable(int cap) { Module1.glDisable((uint)cap); }
        public void glBindTexture(int target, int texture) { Module1.glBindTexture((uint)target, (uint)texture); }
        /// <summary>
        /// The parameters set here (filters) take enum values, so the integer form is the same.
        /// </summary>
        public void glTexParameterf(int target, int pname, float param) { Module1.glTexParameteri((uint)target, (uint)pname, (int)param); }
        public void glEnableClientState(int array) { Module1.glEnableClientState((uint)array); }
        public void glDisableClientState(int array) { Module1.glDisableClientState((uint)array); }
        public void glDrawArrays(int mode, int first, int count) { Module1.glDrawArrays((uint)mode, first, count); }

        public void glVertexPointer(int size, int type, int stride, float[] p) { Module1.glVertexPointer(size, (uint)type, stride, pin(0, p)); }
        /// <summary>
        /// The FloatBuffer form does not touch slot 0, so a float[] pinned by an earlier vertex
        /// call stays pinned until the next float[] or null vertex call. The same holds for slot 3
        /// and texture coordinates.
        /// </summary>
        public void glVertexPointer(int size, int type, int stride, global::nsj.FloatBuffer p) { Module1.glVertexPointer(size, (uint)type, stride, p._getPtr()); }
        public void glNormalPointer(int type, int stride, float[] p) { Module1.glNormalPointer((uint)type, stride, pin(1, p)); }
        public void glColorPointer(int size, int type, int stride, float[] p) { Module1.glColorPointer(size, (uint)type, stride, pin(2, p)); }
        /// <summary>
        /// This overload shares slot 2 with the float[] overload, so a call to either one frees the
        /// other's pin.
        /// </summary>
        public void glColorPointer(int size, int type, int stride, sbyte[] p) { Module1.glColorPointer(size, (uint)type, stride, pin(2, p)); }
        public void glTexCoordPointer(int size, int type, int stride, float[] p) { Module1.glTexCoordPointer(size, (uint)type, stride, pin(3, p)); }
        public void glTexCoordPointer(int size, int type, int stride, global::nsj.FloatBuffer p) { Module1.glTexCoordPointer(size, (uint)type, stride, p._getPtr()); }

        public void glMaterialfv(int face, int pname, float[] param, int offset) {
            // param is pinned only while glMaterialfv runs, which is enough because that function
            // copies the values. &param[offset] throws IndexOutOfRangeException when offset is
            // outside the array, and also for an empty array.
            fixed (float* p = &param[offset]) Module1.glMaterialfv((uint)face, (uint)pname, p);
        }
        public void glGenTextures(int n, uint[] textures, int offset) {
            // The n generated names are written into textures from index offset on, and
            // glDeleteTextures below reads its n names the same way.
            fixed (uint* p = &textures[offset]) Module1.glGenTextures(n, p);
        }
        public void glDeleteTextures(int n, uint[] textures, int offset) {
            fixed (uint* p = &textures[offset]) Module1.glDeleteTextures(n, p);
        }
    }
}
