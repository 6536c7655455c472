/*
 * Holds a BMP image as bytes in a ByteBuffer and reads header fields at their fixed offsets. The
 * image is either built empty from a size and bit depth or read from a stream or resource. Each
 * pixel is one palette index byte: putPixel looks its colour up in the palette at byte 54, adding
 * the colour if it is missing. getBB32 turns the indices into 4 bytes per pixel by copying palette
 * entries.
 */
namespace solvevan {
    using global::System;
    using global::System.Diagnostics;
    using global::System.Runtime.InteropServices;


    using global::nsj;

    internal class TUBMP : global::nsj.Object {
        public ByteBuffer m_bb;
        public ByteBuffer m_bb32;

        public TUBMP(int width, int height, int bitspixel) {
            // Counts the pixel bytes plus the 14-byte file header, the 40-byte info header and a
            // 1024-byte palette of 256 four-byte entries; 16x16 at 8 bits gives 256 + 1078 = 1334.
            int szfile = width*height*bitspixel/8 + (14 + 40 + 1024);
            m_bb = ByteBuffer.allocateDirect(szfile);
            m_bb.put(0, (sbyte)(int)'B');// Header.bfType
            m_bb.put(1, (sbyte)(int)'M');// Header.bfType
            m_bb.putInt(2, szfile);      // Header.bfSize
            m_bb.putInt(10, 14 + 40 + 1024);// Header.bfOffBits
            m_bb.putInt(14, 40);       // Header.biSize
            m_bb.putInt(18, width);      // Header.biWidth
            m_bb.putInt(22, height);     // Header.biHeight
            m_bb.putShort(26, (short)1);   // Header.biPlanes
            m_bb.putShort(28, (short)bitspixel);  // Header.biBitCount
            m_bb.putInt(30, 0);        // Header.biCompression
            m_bb.putInt(34, width*height);    // Header.biSizeImage
            m_bb.putInt(38, 0);        // Header.biXPelsPerMeter
            m_bb.putInt(42, 0);        // Header.biYPelsPerMeter
        }

        public TUBMP(global::InputStream @is) {
            m_bb = ByteBuffer.wrap(TUJLib.readInputStream(@is));
            // Leaves the position at the first pixel byte, as given by the header's pixel-data
            // offset.
            m_bb.position(getOffBits());
        }

        public TUBMP(string rfn) {
            m_bb = ByteBuffer.wrap(TUJLib.readResource(rfn));
            m_bb.position(getOffBits());
        }

        /// <summary>
        /// Appends bgra as the next entry and raises both counts; with 3 entries in use it goes to
        /// byte 66, the counts become 4 and 3 is returned.
        /// </summary>
        public int addPalette(int bgra) {
            int count = getClrUsed();

            m_bb.putInt(46, count+1);   // the number of used/important colors
            m_bb.putInt(50, count+1);   // the number of used/important colors

            m_bb.putInt(count*4+54, bgra);

            return count;
        }

        public ByteBuffer getBB32() {
            if (getBitsPixel() == 32) return m_bb;

            // Converted once; later calls reuse m_bb32 with its position rewound to 0.
            if (m_bb32 == null) {
                int w = getWidth();
                int h = getHeight();
    
                m_bb32 = ByteBuffer.allocateDirect(w*h*4);
    
                // Each pixel row of the file is padded to a multiple of 4 bytes.
                for (int j=0; j < h; j++) {
                    for (int i=0; i < w; i++) {
                        // One index byte per pixel, with a row stride of w rounded up to 4: w = 5
                        // gives 8, so pixel (i, j) is at 8j + i.
                        int n = getBit(j * ((w + 3) & ~3) + i);
                        m_bb32.put((sbyte)getPalette(n, 0));
                        m_bb32.put((sbyte)getPalette(n, 1));
                        m_bb32.put((sbyte)getPalette(n, 2));
                        m_bb32.put((sbyte)getPalette(n, 3));
                    }
                }
            }

            m_bb32.position(0);
            return m_bb32;
        }

        public int getBit(int index) {
            return toUnsigned(index + getOffBits());
        }

        public int getBitsPixel() {
            return getShort(28);
        }

        public int getClrUsed() {
            return getInt(46);
        }

        public int getClrUsedCount() {
            int n=getClrUsed();
            // Zero means the full palette for the bit depth, taken from TULib.pow_2.
            if (n != 0) return n;
  
            return TULib.pow_2(getBitsPixel());
        }

        public int getHeight() {
            return getInt(22);
        }

        /// <summary>
        /// Little-endian; the top byte is read signed, so the result can be negative. Bytes 10 00
        /// 00 00 give 16.
        /// </summary>
        public int getInt(int index) {
            int ret;
            ret = toUnsigned(index++);
            ret += toUnsigned(index++) << 8;
            ret += toUnsigned(index++) << 16;
            ret += m_bb.@get(index++) << 24;
            return ret;
        }

        public int getOffBits() {
            return m_bb.getInt(10);
        }

        public int getPalette(int n,int t) {
            return toUnsigned(n*4+54+t);
        }

        public int getPalette(int n) {
            return m_bb.getInt(n*4+54);
        }

        /// <summary>
        /// Linear search over the entries in use; each colour not found is appended, growing the
        /// palette.
        /// </summary>
        public int getPaletteCode(int bgra) {
            for (int i=0; i < getClrUsed(); i++) {
                if (getPalette(i) == bgra) return i;
            }

            return addPalette(bgra);
        }

        public short getShort(int index) {
            short ret;
            ret = (short)toUnsigned(index++);
            ret += (short)(m_bb.@get(index++) << 8);
            return ret;
        }

        public int getWidth() {
            return getInt(18);
        }

        public void putPixel(int index,int bgra) {
            // The index goes at 1078 + index, after a fixed 256-entry palette, not at the offset
            // getOffBits reads.
            m_bb.put(index+1078, (sbyte)getPaletteCode(bgra));
        }

        public int toUnsigned(int index) {
            int ret = m_bb.@get(index);
            // Signed bytes -128..-1 become 128..255, e.g. -1 gives 255.
            if (ret<0) ret+=256;
            return ret;
        }

    }
}
