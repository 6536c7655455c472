/*
 * Keeps per-block counters for a grid of blocks in parallel static arrays. Block n is by *
 * Sub.m_iBX + bx, and each block owns a fixed stride in each array: two cursor bytes in m_sb, four
 * in/out counts in m_sw, one land value in m_swLV, eight destination slots each in m_swaDH and
 * m_swaDO, and two values in m_swaValue. init must run first, because size() reads m_swLV's length
 * and init_d walks that count. The H and O destination lists are rings of up to eight entries read
 * through the cursors in m_sb, with -1 marking a free slot. restore decays the four counts on each
 * call, and compress and decompress swap three of the arrays for packed copies made by TUJLib.
 */
using System;

internal class Block {
    /// <summary>
    /// Two entries per block: the H destination cursor at n * 2 and the O cursor at n * 2 + 1, kept
    /// in 0..7 by incDIH and incDIO.
    /// </summary>
    public static sbyte[] m_sb;

    /// <summary>
    /// Packed copy of m_sb made by compress, replaced by an empty array once decompress has used
    /// it.
    /// </summary>
    public static sbyte[] m_sbC;

    /// <summary>
    /// Four entries per block: H in, H out, O in and O out at n * 4 through n * 4 + 3.
    /// </summary>
    public static short[] m_sw;

    public static short[] m_swC;

    /// <summary>
    /// One land value per block; its length is the block count that size() reports.
    /// </summary>
    public static short[] m_swLV;

    public static short[] m_swLVC;

    /// <summary>
    /// Eight H destination slots per block at n * 8 through n * 8 + 7; a negative entry means the
    /// slot is empty.
    /// </summary>
    public static short[] m_swaDH;

    public static short[] m_swaDO;

    /// <summary>
    /// Two entries per block: HP at n * 2 and OP at n * 2 + 1.
    /// </summary>
    public static short[] m_swaValue;

    /// <summary>
    /// Allocates fresh live arrays for n blocks but keeps any packed copies already present; only
    /// null ones become empty arrays.
    /// </summary>
    public static void init(int n) {
        m_sb = new sbyte[n * 2];

        m_sw = new short[n * 4];

        m_swLV = new short[n];

        m_swaDH = new short[n * 8];

        m_swaDO = new short[n * 8];

        m_swaValue = new short[n * 2];

        if (m_sbC == null) {
            m_sbC = new sbyte[0];
        }

        if (m_swC == null) {
            m_swC = new short[0];
        }

        if (m_swLVC == null) {
            m_swLVC = new short[0];
        }

        // init_d needs m_swLV allocated above, since size() reads its length.
        init_d();
    }

    /// <summary>
    /// Empties every destination slot and resets both cursors of every block to 0.
    /// </summary>
    public static void init_d() {
        for (int block = 0; block < size(); block++) {
            for (int slot = 0; slot < 8; slot++) {
                m_swaDH[block * 8 + slot] = -1;

                m_swaDO[block * 8 + slot] = -1;
            }

            m_sb[block * 2] = 0;

            m_sb[block * 2 + 1] = 0;
        }
    }

    /// <summary>
    /// Puts d into the first free slot of block (by, bx). With all eight slots taken the call does
    /// nothing, and no check for an equal entry is made, so d can appear twice. Example: Sub.m_iBX
    /// 10, by 2 and bx 3 give block 23 and slots 184 to 191.
    /// </summary>
    public static void addDestinationH(int by, int bx, int d) {
        int start = (by * Sub.m_iBX + bx) * 8;

        for (int slot = 0; slot < 8; slot++) {
            if (m_swaDH[start + slot] < 0) {
                m_swaDH[start + slot] = (short)d;

                break;
            }
        }
    }

    public static void addDestinationO(int by, int bx, int d) {
        int start = (by * Sub.m_iBX + bx) * 8;

        for (int slot = 0; slot < 8; slot++) {
            if (m_swaDO[start + slot] < 0) {
                m_swaDO[start + slot] = (short)d;

                break;
            }
        }
    }

    public static void addHIn(int by, int bx, int v) {
        addHIn(by * Sub.m_iBX + bx, v);
    }

    /// <summary>
    /// The sum is cast to short, so a total past 32767 wraps to a negative value.
    /// </summary>
    public static void addHIn(int n, int v) {
        m_sw[n * 4] = (short)(m_sw[n * 4] + v);
    }

    public static void addHOut(int by, int bx, int v) {
        addHOut(by * Sub.m_iBX + bx, v);
    }

    public static void addHOut(int n, int v) {
        m_sw[n * 4 + 1] = (short)(m_sw[n * 4 + 1] + v);
    }

    public static void addOIn(int by, int bx, int v) {
        addOIn(by * Sub.m_iBX + bx, v);
    }

    public static void addOIn(int n, int v) {
        m_sw[n * 4 + 2] = (short)(m_sw[n * 4 + 2] + v);
    }

    public static void addOOut(int by, int bx, int v) {
        addOOut(by * Sub.m_iBX + bx, v);
    }

    public static void addOOut(int n, int v) {
        m_sw[n * 4 + 3] = (short)(m_sw[n * 4 + 3] + v);
    }

    public static void addHP(int by, int bx, int v) {
        addHP(by * Sub.m_iBX + bx, v);
    }

    public static void addHP(int n, int v) {
        m_swaValue[n * 2] = (short)(m_swaValue[n * 2] + v);
    }

    public static void addOP(int by, int bx, int v) {
        addOP(by * Sub.m_iBX + bx, v);
    }

    public static void addOP(int n, int v) {
        m_swaValue[n * 2 + 1] = (short)(m_swaValue[n * 2 + 1] + v);
    }

    /// <summary>
    /// Packs only m_sb, m_sw and m_swLV and leaves the live arrays in place; the destination and
    /// value arrays are never packed.
    /// </summary>
    public static void compress() {
        m_sbC = TUJLib.compressSB(m_sb);

        m_swC = TUJLib.compressSW(m_sw);

        m_swLVC = TUJLib.compressSW(m_swLV);
    }

    /// <summary>
    /// Replaces the three live arrays with the unpacked copies and then drops the packed ones, so
    /// each decompress needs a compress before it.
    /// </summary>
    public static void decompress() {
        m_sb = TUJLib.decompressSB(m_sbC);

        m_sw = TUJLib.decompressSW(m_swC);

        m_swLV = TUJLib.decompressSW(m_swLVC);

        freeCompressArea();
    }

    /// <summary>
    /// Clears every slot of block n equal to di in both lists, leaving holes. The cursors do not
    /// move, so getDestinationH can stop on such a hole and stays there until the slot is filled
    /// again.
    /// </summary>
    public static void delDestination(int n, int di) {
        for (int slot = 7; slot >= 0; slot--) {
            if (m_swaDH[n * 8 + slot] == di) {
                m_swaDH[n * 8 + slot] = -1;
            }

            if (m_swaDO[n * 8 + slot] == di) {
                m_swaDO[n * 8 + slot] = -1;
            }
        }
    }

    /// <summary>
    /// Same removal for all blocks, scanning the whole flat arrays.
    /// </summary>
    public static void delDestination(int di) {
        for (int i = m_swaDH.Length - 1; i >= 0; i--) {
            if (m_swaDH[i] == di) {
                m_swaDH[i] = -1;
            }
        }

        for (int i = m_swaDO.Length - 1; i >= 0; i--) {
            if (m_swaDO[i] == di) {
                m_swaDO[i] = -1;
            }
        }
    }

    /// <summary>
    /// Swaps the packed arrays for empty ones and forces a garbage collection.
    /// </summary>
    public static void freeCompressArea() {
        m_sbC = new sbyte[0];

        m_swC = new short[0];

        m_swLVC = new short[0];

        GC.Collect();
    }

    public static int getDestinationIdxH(int n) {
        int result = m_sb[n * 2];

        return result;
    }

    public static int getDestinationIdxO(int n) {
        int result = m_sb[n * 2 + 1];

        return result;
    }

    /// <summary>
    /// Returns the entry under the H cursor and advances the cursor only when that entry is a
    /// destination. On an empty slot it returns the negative value and the cursor stays put.
    /// Example: with the cursor at 7 and a destination in slot 7, the destination is returned and
    /// the cursor wraps to 0.
    /// </summary>
    public static int getDestinationH(int n) {
        int destination = m_swaDH[n * 8 + getDestinationIdxH(n)];

        if (destination >= 0) {
            incDIH(n);
        }

        return destination;
    }

    public static int getDestinationO(int n) {
        int destination = m_swaDO[n * 8 + getDestinationIdxO(n)];

        if (destination >= 0) {
            incDIO(n);
        }

        return destination;
    }

    /// <summary>
    /// t of 0 selects the H list; any other t selects the O list.
    /// </summary>
    public static int getDestination(int n, int t) {
        int destination;

        if (t == 0) {
            destination = getDestinationH(n);
        } else {
            destination = getDestinationO(n);
        }

        return destination;
    }

    /// <summary>
    /// Addition binds tighter than &amp;, so this is (x + 1) &amp; 7, and 7 becomes 8 &amp; 7 = 0.
    /// </summary>
    public static void incDIH(int n) {
        m_sb[n * 2] = (sbyte)(m_sb[n * 2] + 1 & 7);
    }

    public static void incDIO(int n) {
        m_sb[n * 2 + 1] = (sbyte)(m_sb[n * 2 + 1] + 1 & 7);
    }

    /// <summary>
    /// Unlike getDestinationH, this advances the cursor on every call, whatever the slot holds.
    /// </summary>
    public static int getDIH(int n) {
        int index = m_sb[n * 2];

        incDIH(n);

        return index;
    }

    public static int getDIO(int n) {
        int index = m_sb[n * 2 + 1];

        incDIO(n);

        return index;
    }

    public static int getLandValue(int n) {
        int result = m_swLV[n];

        return result;
    }

    public static int getHIn(int by, int bx) {
        int result = getHIn(by * Sub.m_iBX + bx);

        return result;
    }

    public static int getHIn(int n) {
        int result = m_sw[n * 4];

        return result;
    }

    public static int getHOut(int n) {
        int result = m_sw[n * 4 + 1];

        return result;
    }

    public static int getOIn(int by, int bx) {
        int result = getOIn(by * Sub.m_iBX + bx);

        return result;
    }

    public static int getOIn(int n) {
        int result = m_sw[n * 4 + 2];

        return result;
    }

    public static int getOOut(int n) {
        int result = m_sw[n * 4 + 3];

        return result;
    }

    public static int getHP(int by, int bx) {
        int result = getHP(by * Sub.m_iBX + bx);

        return result;
    }

    public static int getHP(int i) {
        int result = m_swaValue[i * 2];

        return result;
    }

    public static int getOP(int by, int bx) {
        int result = getOP(by * Sub.m_iBX + bx);

        return result;
    }

    public static int getOP(int i) {
        int result = m_swaValue[i * 2 + 1];

        return result;
    }

    /// <summary>
    /// Returns 1 when HP is at least OP, so ties, including both zero, give 1.
    /// </summary>
    public static byte isHouse(int n) {
        byte result;

        if (m_swaValue[n * 2] >= m_swaValue[n * 2 + 1]) {
            result = 1;
        } else {
            result = 0;
        }

        return result;
    }

    public static int resHInRest(int by, int bx) {
        int result = resHInRest(by * Sub.m_iBX + bx);

        return result;
    }

    /// <summary>
    /// Room left before the count reaches 16 per value point. HP 3 and HIn 40 give 48 - 40 = 8; the
    /// result is negative once the count exceeds that.
    /// </summary>
    public static int resHInRest(int n) {
        int result = m_swaValue[n * 2] * 16 - getHIn(n);

        return result;
    }

    public static int resHOutRest(int by, int bx) {
        int result = resHOutRest(by * Sub.m_iBX + bx);

        return result;
    }

    public static int resHOutRest(int n) {
        int result = getHP(n) * 16 - getHOut(n);

        return result;
    }

    public static int resOInRest(int by, int bx) {
        int result = resOInRest(by * Sub.m_iBX + bx);

        return result;
    }

    /// <summary>
    /// The O versions scale OP by 16 in the same way.
    /// </summary>
    public static int resOInRest(int n) {
        int result = getOP(n) * 16 - getOIn(n);

        return result;
    }

    public static int resOOutRest(int by, int bx) {
        int result = resOOutRest(by * Sub.m_iBX + bx);

        return result;
    }

    public static int resOOutRest(int n) {
        int result = m_swaValue[n * 2 + 1] * 16 - getOOut(n);

        return result;
    }

    /// <summary>
    /// Each count loses a 32nd of itself, then a 32nd of its block's value, then 1, with a floor of
    /// -1. i &gt;&gt; 1 pairs entries 4n and 4n + 1 with HP at 2n, and entries 4n + 2 and 4n + 3
    /// with OP at 2n + 1. Example: a count of 100 with a value of 64 goes to 97, then 95, then 94;
    /// a count of 0 with a value of 0 ends at -1.
    /// </summary>
    public static void restore() {
        for (int i = size() * 4 - 1; i >= 0; i--) {
            m_sw[i] = (short)(m_sw[i] - (m_sw[i] >> 5));

            m_sw[i] = (short)(m_sw[i] - (m_swaValue[i >> 1] >> 5));

            m_sw[i] = (short)(m_sw[i] - 1);

            if (m_sw[i] < -1) {
                m_sw[i] = -1;
            }
        }
    }

    /// <summary>
    /// Only sets bits; setLandValue is the way to clear them.
    /// </summary>
    public static void orLandValue(int n, int v) {
        m_swLV[n] = (short)(m_swLV[n] | (short)v);
    }

    public static void setDestinationH(int n, int d) {
        // Written at the cursor, which moves on past a destination, as getDestinationH does; a
        // back-off count stays under the cursor to be stepped on the next call.
        m_swaDH[n * 8 + getDestinationIdxH(n)] = (short)d;

        if (d >= 0) {
            incDIH(n);
        }
    }

    public static void setDestinationO(int n, int d) {
        m_swaDO[n * 8 + getDestinationIdxO(n)] = (short)d;

        if (d >= 0) {
            incDIO(n);
        }
    }

    /// <summary>
    /// v is stored unmasked, and getDestinationH adds it straight to n * 8, so it must be 0..7 to
    /// stay inside block n's slots.
    /// </summary>
    public static void setDestinationIdxH(int n, int v) {
        m_sb[n * 2] = (sbyte)v;
    }

    public static void setDestinationIdxO(int n, int v) {
        m_sb[n * 2 + 1] = (sbyte)v;
    }

    public static void setLandValue(int n, int v) {
        m_swLV[n] = (short)v;
    }

    public static void setHIn(int n, int v) {
        m_sw[n * 4] = (short)v;
    }

    public static void setHOut(int n, int v) {
        m_sw[n * 4 + 1] = (short)v;
    }

    public static void setOIn(int n, int v) {
        m_sw[n * 4 + 2] = (short)v;
    }

    public static void setOOut(int n, int v) {
        m_sw[n * 4 + 3] = (short)v;
    }

    /// <summary>
    /// Block count taken from m_swLV, so this works only after init.
    /// </summary>
    public static int size() {
        int result = m_swLV.Length;

        return result;
    }
}
