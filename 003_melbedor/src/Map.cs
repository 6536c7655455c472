/*
 * Keeps the terrain grid in static arrays: one tile type per cell and one height per cell corner,
 * so heights have one more row and column than types. Height readers interpolate between corners,
 * while road helpers classify tile type codes and pick next directions and offset pairs. Road
 * cells between crossings store crossing indices in RoadCross, written by setRoadCrossingFollow
 * when driven from Crossing and read back through getCrossingShortest. init must run before any
 * accessor, and compress and decompress swap the live arrays with packed copies.
 */
using System;
/// <summary>
/// Map grid with tile types and height data.
///
/// Original class: taldelia/Map
/// </summary>
class Map {
    
    /// <summary>
    /// Grid size in cells (m_my rows, m_mx columns) and m_ms, the map units per cell edge.
    /// </summary>
    public static int m_my;
    public static int m_mx;
    public static int m_ms;
    /// <summary>
    /// Counts of m_gs-sized blocks covering the map, set by init_gs.
    /// </summary>
    public static int m_gy;
    public static int m_gx;
    public static int m_gs;

    public static int m_bms;
    public static int m_puy;
    public static int m_pux;
    public static int m_rfy;
    public static int m_rfx;
    public static int m_rty;
    public static int m_rtx;
    /// <summary>
    /// Tile types, row-major with stride m_mx. m_aSLv holds corner heights with stride m_mx + 1;
    /// m_aTyC and m_aSLC hold their compressed forms.
    /// </summary>
    public static sbyte[] m_aTyp;
    public static sbyte[] m_aTyC;
    public static short[] m_aSLv;
    public static short[] m_aSLC;

    /// <summary>
    /// Sets the sizes, drops the old arrays before allocating new ones, and sets every corner
    /// height to 80. m_puy and m_pux round up to multiples of 8, so 20 rows give 3. Returns 1 when
    /// both arrays exist and 0 otherwise.
    /// </summary>
    public static byte init(int my, int mx, int ms, int gs)
    {
        m_my = my;
        m_mx = mx;
        m_ms = ms;
        m_bms = 800 / ms;
        m_puy = (my + 7) / 8;
        m_pux = (mx + 7) / 8;
        init_gs(gs);
        m_aTyp = null;
        m_aSLv = null;
        System.GC.Collect();
        m_aTyp = new sbyte[my * mx];
        m_aSLv = new short[(my + 1) * (mx + 1)];
        System.GC.Collect();
        if (m_aTyp != null && m_aSLv != null)
        {
            if (m_aTyC == null) {
                m_aTyC = new sbyte[0];
            }
            if (m_aSLC == null) {
                m_aSLC = new short[0];
            }
            for (int i = (my + 1) * (mx + 1) - 1; i >= 0; i--)
            {
                m_aSLv[i] = 80;
            }
            return 1;
        }
        else
        {
            return 0;
        }
    }
    
    public static void init_gs(int gs) {
        m_gs = gs;
        // Example: 100 cells of size 16 with gs 64 give 1600 / 64 + 1 = 26 blocks.
        m_gy = m_my * m_ms / gs + 1;
        m_gx = m_mx * m_ms / gs + 1;
    }
    
    /// <summary>
    /// A cell whose four corners all hold -32768 gets type 0.
    /// </summary>
    public static void checkTypSea()
    {
        for (int my = m_my - 1; my >= 0; my--) {
            for (int mx = m_mx - 1; mx >= 0; mx--) {
                if (getSLv(my, mx) == -32768 && getSLv(my, mx + 1) == -32768 && getSLv(my + 1, mx) == -32768 && getSLv(my + 1, mx + 1) == -32768) {
                    setTyp(my, mx, 0);
                }
            }
        }
    }
    
    /// <summary>
    /// Keeps the live arrays; decompress rebuilds them from the packed copies and then empties
    /// those copies.
    /// </summary>
    public static void compress() {
        System.GC.Collect();
        m_aTyC = TUJLib.compressSB(m_aTyp);
        System.GC.Collect();
        m_aSLC = TUJLib.compressSW(m_aSLv);
    }
    
    public static void decompress() {
        m_aTyp = null;
        m_aSLv = null;
        System.GC.Collect();
        m_aTyp = TUJLib.decompressSB(m_aTyC);
        m_aSLv = TUJLib.decompressSW(m_aSLC);
        freeCompressArea();
    }
    
    public static void freeCompressArea() {
        m_aTyC = new sbyte[0];
        m_aSLC = new short[0];
        System.GC.Collect();
    }
    
    public static long getArea() {
        // Widened to long before multiplying so large grids don't overflow int.
        long area = (long)m_my * (long)m_mx * m_ms / 10L;
        return area;
    }
    
    /// <summary>
    /// Packs RoadCross slots 0 and 1 of the cell into one long; Crossing.getViaList reads them back
    /// with TUJLib.toInt.
    /// </summary>
    public static long getCrossingShortest(int my, int mx) {
        long q = TUJLib.toLong(RoadCross.get(my, mx, 0), RoadCross.get(my, mx, 1));
        return q;
    }
    
    /// <summary>
    /// Highest of the four orthogonal neighbour corners that lie on the corner grid, or -32768 if
    /// none does.
    /// </summary>
    public static int getNeighborHigh(int sy, int sx)
    {
        int z = -32768;
        if (isSYX(sy - 1, sx) != 0 && z < getZ(sy - 1, sx)) {
            z = getZ(sy - 1, sx);
        }
        if (isSYX(sy + 1, sx) != 0 && z < getZ(sy + 1, sx)) {
            z = getZ(sy + 1, sx);
        }
        if (isSYX(sy, sx - 1) != 0 && z < getZ(sy, sx - 1)) {
            z = getZ(sy, sx - 1);
        }
        if (isSYX(sy, sx + 1) != 0 && z < getZ(sy, sx + 1)) {
            z = getZ(sy, sx + 1);
        }
        return z;
    }
    
    /// <summary>
    /// Checks mx + 1, then my + 1, then mx - 1; if only my - 1 is road, or none is, the result is
    /// 0.
    /// </summary>
    public static int getRoadAngle(int my, int mx) {
        if (isRoad(my, mx + 1) != 0) {
            return 90;
        }
        if (isRoad(my + 1, mx) != 0) {
            return 180;
        }
        if (isRoad(my, mx - 1) != 0) {
            return 270;
        }
        return 0;
    }
    
    public static int getRoadD(int my, int mx) {
        int t = getTyp(my, mx);
        if (t == 16) {
            return 0;
        }
        if (t == 17 || t == 20) {
            return 45;
        }
        if (t == 21) {
            return 90;
        }
        return 135;
    }

    /// <summary>
    /// Treats the type minus 11 as a bit mask of connected directions and returns the lowest set
    /// bit at or above st. Example: type 14 gives mask 3, so st 0 returns 0 and st 1 returns 1; the
    /// result is -1 when no bit remains.
    /// </summary>
    public static int getRoadD4(int my, int mx, int st) {
        int c = getTyp(my, mx) - 11;
        for (int d4 = st; d4 < 4; d4++) {
            if ((c & 1 << d4) != 0) {
                return d4;
            }
        }
        return -1;
    }
    
    /// <summary>
    /// Fixed per-direction value pairs; any d4 other than 0, 1 or 2 gets the last pair.
    /// </summary>
    public static int[] getRoadNext(int d4) {
        int[] next = new int[2];
        if (d4 == 0) {
            next[0] = 66;
            next[1] = 100;
            return next;
        }
        if (d4 == 1) {
            next[0] = 100;
            next[1] = 34;
            return next;
        }
        if (d4 == 2) {
            next[0] = 34;
            next[1] = 0;
            return next;
        }
        next[0] = 0;
        next[1] = 66;
        return next;
    }
    
    /// <summary>
    /// Maps the unit steps (0,1), (1,0), (0,-1) and (-1,0) to d4 0 to 3; any other step, including
    /// zero or diagonal, gets 50, 50.
    /// </summary>
    public static int[] getRoadNext(int vy, int vx) {
        if (vy == 0 && vx == 1) {
            return getRoadNext(0);
        }
        if (vy == 1 && vx == 0) {
            return getRoadNext(1);
        }
        if (vy == 0 && vx == -1) {
            return getRoadNext(2);
        }
        if (vy == -1 && vx == 0) {
            return getRoadNext(3);
        }
        int[] next = new int[2];
        next[0] = 50;
        next[1] = 50;
        return next;
    }
    
    /// <summary>
    /// Same pairs as getRoadNext, packed with TUJLib.toLong so that components 0 and 1 can be
    /// shifted by TUJLib.addInt.
    /// </summary>
    public static long getRoadNextq(int d4) {
        if (d4 == 0) {
            return TUJLib.toLong(66, 100);
        }
        if (d4 == 1) {
            return TUJLib.toLong(100, 34);
        }
        if (d4 == 2) {
            return TUJLib.toLong(34, 0);
        }
        return TUJLib.toLong(0, 66);
    }
    
    public static long getRoadNextq(int vy, int vx) {
        if (vy == 0 && vx == 1) {
            return getRoadNextq(0);
        }
        if (vy == 1 && vx == 0) {
            return getRoadNextq(1);
        }
        if (vy == 0 && vx == -1) {
            return getRoadNextq(2);
        }
        if (vy == -1 && vx == 0) {
            return getRoadNextq(3);
        }
        return TUJLib.toLong(50, 50);
    }
    /// <summary>
    /// Keeps the road's own angle rd when d differs from it by under 91 degrees, otherwise turns it
    /// by 180. Example: with a difference of 120, 120 / 91 = 1, so nd = rd + 180.
    /// </summary>
    public static int getRoadNextD360(int my, int mx, int d) {
        int rd = getRoadD(my, mx);
        int nd = rd + TUJLib.diffAngle360(d, rd) / 91 * 180;
        return nd;
    }
    
    /// <summary>
    /// d4 + 2 &amp; 3 parses as (d4 + 2) &amp; 3, the reverse of d4. If the first road neighbour is
    /// the way back, the next one after it is taken; the result is -1 when there is none.
    /// </summary>
    public static int getRoadNextD4(int my, int mx, int d4) {
        int d = searchRoadNei4(my, mx, 0);
        if (d == (d4 + 2 & 3)) {
            d = searchRoadNei4(my, mx, d + 1);
        }
        return d;
    }
    
    /// <summary>
    /// Chooses a direction from the tile type, split on whether the cell's RoadCross slot 0 holds
    /// crossing ci.
    /// </summary>
    public static int getRoadConnectD4(int my, int mx, int ci) {
        int d;
        int t = getTyp(my, mx);
        if (RoadCross.get(my, mx, 0) == ci) {
            if (t == 16 || t == 20) {
                d = 0;
            } else if (t == 23) {
                d = 2;
            } else {
                d = 1;
            }
        } else if (t == 14) {
            d = 0;
        } else if (t == 17 || t == 16) {
            d = 2;
        } else {
            d = 3;
        }
        return d;
    }

    /// <summary>
    /// Offset pair for the step toward (ty, tx), plus the cell origin in map units.
    /// </summary>
    public static long getRoadRTYX(int my, int mx, int ty, int tx) {
        long rtq = getRoadNextq(ty - my, tx - mx);
        rtq = TUJLib.addInt(rtq, 0, my * m_ms);
        rtq = TUJLib.addInt(rtq, 1, mx * m_ms);
        return rtq;
    }

    public static long getRoadRTYX(int my, int mx, int d4) {
        long rtq = getRoadNextq(d4);
        rtq = TUJLib.addInt(rtq, 0, my * m_ms);
        rtq = TUJLib.addInt(rtq, 1, mx * m_ms);
        return rtq;
    }

    /// <summary>
    /// Works like getRoadNextD4 but reads connections from the type bit mask instead of
    /// neighbouring cells.
    /// </summary>
    public static long getRoadNextRYX(int my, int mx, int d4) {
        int d = getRoadD4(my, mx, 0);
        if (d == (d4 + 2 & 3)) {
            d = getRoadD4(my, mx, d + 1);
        }
        long rtq = getRoadRTYX(my, mx, d);
        return rtq;
    }
    
    /// <summary>
    /// Returns -1 for my &gt;= m_my or mx &gt;= m_mx.
    /// </summary>
    public static int getTyp(int my, int mx) {
        if (my >= m_my || mx >= m_mx) {
            return -1;
        }
        int typ = (int)m_aTyp[my * m_mx + mx];
        return typ;
    }
    
    public static int getSLv(int gmy, int gmx) {
        int z = (int)m_aSLv[gmy * (m_mx + 1) + gmx];
        return z;
    }

    public static int getRYMax() {
        int ry = m_my * m_ms;
        return ry;
    }

    public static int getRXMax() {
        int rx = m_mx * m_ms;
        return rx;
    }

    public static int getZ(int gy, int gx) {
        int z = (int)m_aSLv[gy * (m_mx + 1) + gx];
        return z;
    }

    /// <summary>
    /// Linear interpolation along a corner column. Example: m_ms 10 and y 25 give gy 2 and fraction
    /// 5/10, so the result lies halfway between corners 2 and 3.
    /// </summary>
    public static float getZ_RY(int y, int gx) {
        float z;
        if (y % m_ms == 0) {
            z = getZ(y / m_ms, gx);
        } else {
            int gy = y / m_ms;
            int gz = getZ(gy, gx);
            int ngz = getZ(gy + 1, gx);
            int my = y - gy * m_ms;
            z = ngz - gz;
            z = (float)((double)z * (double)my / (double)m_ms + (double)gz);
        }
        return z;
    }

    public static float getZ_RX(int gy, int x) {
        float z;
        if (x % m_ms == 0) {
            z = getZ(gy, x / m_ms);
        } else {
            int gx = x / m_ms;
            int gz = getZ(gy, gx);
            int ngz = getZ(gy, gx + 1);
            int mx = x - gx * m_ms;
            z = ngz - gz;
            z = (float)((double)z * (double)mx / (double)m_ms + (double)gz);
        }
        return z;
    }

    /// <summary>
    /// Outside [0, getRYMax()] by [0, getRXMax()] the result is -99999. Inside, it adds the row and
    /// column slopes from the cell's top-left corner, giving zy + zx - gz.
    /// </summary>
    public static float getZ_RYX(float y, float x) {
        float z;
        if (y < 0f || y > getRYMax() || x < 0f || x > getRXMax()) {
            z = -99999f;
        } else {
            int gy = (int)((double)y / (double)m_ms);
            int gx = (int)((double)x / (double)m_ms);
            float gz = getZ(gy, gx);
            float zy = getZ_RY((int)(double)y, gx);
            float zx = getZ_RX(gy, (int)(double)x);
            z = (float)(gz + ((double)zy - (double)gz) + ((double)zx - (double)gz));
        }
        return z;
    }

    public static float getZ_RYX(int y, int x) {
        float z;
        if (y < 0 || y > getRYMax() || x < 0 || x > getRXMax()) {
            z = -99999f;
        } else {
            int gy = y / m_ms;
            int gx = x / m_ms;
            float gz = getZ(gy, gx);
            float zy = getZ_RY(y, gx);
            float zx = getZ_RX(gy, x);
            z = (float)(gz + ((double)zy - (double)gz) + ((double)zx - (double)gz));
        }
        return z;
    }

    /// <summary>
    /// Integer mean of the cell's four corners, truncated.
    /// </summary>
    public static int getAZ(int my, int mx) {
        int az = (m_aSLv[my * (m_mx + 1) + mx] + m_aSLv[my * (m_mx + 1) + mx + 1] + m_aSLv[(my + 1) * (m_mx + 1) + mx] + m_aSLv[(my + 1) * (m_mx + 1) + mx + 1]) / 4;
        return az;
    }
    
    /// <summary>
    /// gy is how much the lower corner row exceeds the upper, and gx how much the right column
    /// exceeds the left; the result is their dot product with (vy, vx). Example: corners 0, 0 above
    /// and 10, 10 below give gy 20 and gx 0, so vy 1 yields 20.
    /// </summary>
    public static float getZAngle(int my, int mx, float vy, float vx)
    {
        int z = getZ(my, mx);
        int zx = getZ(my, mx + 1);
        int zy = getZ(my + 1, mx);
        int zyx = getZ(my + 1, mx + 1);
        int gy = zy + zyx - (z + zx);
        int gx = zx + zyx - (z + zy);
        float g = (float)((double)gy * (double)vy + (double)gx * (double)vx);
        return g;
    }

    /// <summary>
    /// isMYX bounds cells (&lt; m_my, &lt; m_mx), while isSYX bounds corners and so includes m_my
    /// and m_mx.
    /// </summary>
    public static byte isMYX(int my, int mx) {
        if (my >= 0 && my < m_my && mx >= 0 && mx < m_mx) {
            return 1;
        }
        return 0;
    }

    public static byte isSYX(int sy, int sx) {
        if (sy >= 0 && sy <= m_my && sx >= 0 && sx <= m_mx) {
            return 1;
        }
        return 0;
    }

    public static byte isHorizontal(int my, int mx) {
        if (getZ(my, mx) == getZ(my, mx + 1) && getZ(my, mx + 1) == getZ(my + 1, mx) && getZ(my + 1, mx) == getZ(my + 1, mx + 1)) {
            return 1;
        }
        return 0;
    }
    
    public static byte isHouse(int my, int mx) {
        byte house = isHouse(getTyp(my, mx));
        return house;
    }

    public static byte isHouse(int type) {
        if (type >= 28 && type <= 39) {
            return 1;
        }
        return 0;
    }
    
    public static byte isOffice(int my, int mx) {
        byte office = isOffice(getTyp(my, mx));
        return office;
    }

    public static byte isOffice(int type) {
        if (type >= 40 && type <= 51) {
            return 1;
        }
        return 0;
    }
    
    public static byte isRoad(int t) {
        if (t >= 11 && t <= 26) {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Returns 0 off the grid, so neighbour scans can step past the edge.
    /// </summary>
    public static byte isRoad(int my, int mx) {
        if (my < 0 || my >= m_my || mx < 0 || mx >= m_mx) {
            return 0;
        }
        return isRoad(m_aTyp[my * m_mx + mx]);
    }

    public static byte isRoadCross(int t) {
        switch (t) {
            case 18:
            case 22:
            case 24:
            case 25:
            case 26:
                return 1;
            default:
                return 0;
        }
    }

    public static byte isRoadCross(int my, int mx) {
        byte cross = isRoadCross(m_aTyp[my * m_mx + mx]);
        return cross;
    }

    public static byte isRoadCurve(int t) {
        switch (t) {
            case 14:
            case 17:
            case 23:
            case 20:
                return 1;
            default:
                return 0;
        }
    }

    public static byte isRoadCurve(int my, int mx) {
        byte curve = isRoadCurve(m_aTyp[my * m_mx + mx]);
        return curve;
    }
    
    public static byte isTrain(int t) {
        switch (t){
            case 27:
            case 8:
            case 9:
            case 7:
                return 1;
            default:
                return 0;
        }
    }

    public static int RtoM(int r) {
        int m = r / m_ms;
        return m;
    }

    /// <summary>
    /// First direction from d4 to 3 whose neighbour cell is road, or -1 if none; starting above 3
    /// also gives -1.
    /// </summary>
    public static int searchRoadNei4(int my, int mx, int d4) {
        for (int d = d4; d < 4; d++) {
            if (isRoad(my + Sub.getVY4(d), mx + Sub.getVX4(d)) != 0) {
                return d;
            }
        }
        return -1;
    }

    /// <summary>
    /// Takes (row, column) pairs from the end of ma, so with an odd length element 0 is not used;
    /// the three-argument overload ignores out-of-range cells.
    /// </summary>
    public static void setTyp(int[] ma, int v) {
        for (int i = ma.Length - 2; i >= 0; i -= 2) {
            setTyp(ma[i], ma[i + 1], v);
        }
    }

    public static void setTyp(int my, int mx, int v) {
        if (my >= 0 && my < m_my && mx >= 0 && mx < m_mx) {
            m_aTyp[my * m_mx + mx] = (sbyte)v;
        }
    }

    public static void setSLv(int my, int mx, short v) {
        if (my <= m_my && mx <= m_mx) {
            m_aSLv[my * (m_mx + 1) + mx] = (short)v;
        }
    }

    /// <summary>
    /// Weighted mean (z * bef + v * now) / (bef + now), truncated to short. Example: z 100, v 200,
    /// bef 1 and now 1 give 150. With bef 0, setSLv stores v first, so the blend finds z equal to v
    /// and changes nothing.
    /// </summary>
    public static void setSLvBlend(int my, int mx, short v, float bef, float now)
    {
        if (bef == 0f) {
            setSLv(my, mx, v);
        }
        if (my <= m_my && mx <= m_mx) {
            float z = (float)m_aSLv[my * (m_mx + 1) + mx];
            if (z != (float)v) {
                z = (float)((double)z * (double)bef);
                z = (float)((double)z + (double)(float)v * (double)now);
                z = (float)((double)z / ((double)bef + (double)now));
                m_aSLv[my * (m_mx + 1) + mx] = (short)(int)(double)z;
            }
        }
    }

    /// <summary>
    /// Angles below 180 go to RoadCross slot 0, and 180 to 359 go to slot 1.
    /// </summary>
    public static void setRoadCrossing(int my, int mx, int d, int ci) {
        RoadCross.set(my, mx, d / 180, ci);
    }

    /// <summary>
    /// Steps from the crossing cell along d4, turning with the road, and writes ci into each cell's
    /// slot picked from the current heading. It stops at the next crossing or when no onward
    /// direction exists; a negative ci writes nothing.
    /// </summary>
    public static void setRoadCrossingFollow(int my, int mx, int d4, int ci) {
        if (ci < 0) {
            return;
        }
        int d = d4 * 90;
        do {
            my += Sub.getVY4(d4);
            mx += Sub.getVX4(d4);
            d = getRoadNextD360(my, mx, d);
            d4 = getRoadNextD4(my, mx, d4);
            setRoadCrossing(my, mx, d, ci);
        } while (d4 >= 0 && isRoadCross(my, mx) == 0);
    }
}
