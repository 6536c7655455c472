/// <summary>
/// Holds the shared settings for a field measured in meshes and grouped into blocks, along with
/// static helpers. init fixes the mesh and block sizes, and create stores four data arrays; the
/// first element of m_la drives the timetable slot lookups. The geometry helpers turn point
/// coordinates into mesh numbers, list the meshes that a point, segment or rail band touches, and
/// split segments at mesh boundaries. Other helpers cover timetable arithmetic on s_sbDiaUnit,
/// braking distance, value decay, direction vectors, colour darkening, powers of two and a
/// deterministic generator driven by RND_type and RND_count.
/// </summary>
class Sub {
    public static int m_iMY;				//フィールドの縦(メッシュで表示)
    public static int m_iMX;				//フィールドの横 (同上)
    public static int m_iMS;				//マスの１辺の長さ
    public static int m_iBY;				//縦方向のブロック数
    public static int m_iBX;				//横方向のブロック数
    public static int m_iBM;				//ブロック1辺のマス数
    public static int m_iTS;				//目盛りの1辺のポイント数
    public static int s_sbDiaUnit;				//ダイヤグラムの目盛。単位時間　=>60/s_sbDiaUnitの余りは出ないこと。
    public static int s_sbDiaLines;				//ダイヤグラムの縦に表示する線の数
    public static int s_iTSDenominator;			//メッシュを小地図上で半分の大きさに表

	public static int RND_type;				// 乱数のタイプ
	public static int RND_count;			// 乱数のカウンタ

	public static sbyte[] m_sba = null;	//鉄道データ（インデックス）
	public static short[] m_swa = null;	//鉄道データ
	public static int[] m_sdwa = null;	//鉄道データ
	public static long[] m_la = null;	//指令データ
    

	public static void create(sbyte[] sba, short[] swa, int[] sdwa, long[] la)
	{
		m_sba = sba;
		m_swa = swa;
		m_sdwa = sdwa;
		m_la = la;
	}


    public static int[] divisionMesh(int fz, int fy, int fx, int tz, int ty, int tx)
    {
        int[] ia = null;
        // Returns a flat list of (z, y, x) triples: the start point, each point where the segment
        // crosses a y or x mesh boundary (with z interpolated from the start), and the end point.
        // Example with m_iMS 10 from (0, 5, 5) to (0, 25, 5): the result is 0,5,5, 0,10,5, 0,20,5,
        // 0,25,5.
        ia = new int[3];
        ia[0] = fz;
        ia[1] = fy;
        ia[2] = fx;
        int vx, vy, nx, ny, mx, my, mz, dx, dy, dx2, dy2, ax, av, dv, da;
        int[] ret;
        int vz = tz - fz;
        vy = ty - fy;
        vx = tx - fx;
        av = (int)(float)FastMath.abs(vy);
        ax = (int)(float)FastMath.abs(vx);
        int sy, sx;
        sy = TUJLib.getSign(vy);
        sx = TUJLib.getSign(vx);
        mz = fz;
        my = fy;
        mx = fx;
        for (; ; )
        {
            // Next boundary ahead in y; the divide-multiply snaps to a multiple of m_iMS, rounding
            // up first when heading toward smaller values.
            ny = (sy < 0) ? my + m_iMS - 1 : my + m_iMS * sy;
            ny = ny / m_iMS * m_iMS - ((sy < 0) ? m_iMS : 0);
            dy = ny - fy;
            dv = (int)(float)FastMath.abs(dy);
            dx2 = fx;
            if (vy != 0)
            {
                dx2 += vx * dy / vy;
            }
            nx = (sx < 0) ? mx + m_iMS - 1 : mx + m_iMS * sx;
            nx = nx / m_iMS * m_iMS - ((sx < 0) ? m_iMS : 0);
            dx = nx - fx;
            da = (int)(float)FastMath.abs(dx);
            dy2 = fy;
            if (vx != 0)
            {
                dy2 += vy * dx / vx;
            }
            // On each axis that moves, the next boundary lies beyond the end point, so the end point
            // closes the list and the loop stops.
            if ((av<dv || vy == 0) && (ax<da || vx == 0))
            {
                ret = TUJLib.arrayadd(ia, tz, ty, tx);
                break;
            }
            // Takes whichever boundary comes first by comparing dv/av with da/ax through
            // cross-multiplication. When vy is 0 the right side is 0, so the x branch runs and vy
            // is never used as a divisor.
            if (vx == 0 || dv * ax < da * av)
            {
                mz = fz + vz * dy / vy;
                my = ny;
                mx = dx2;
            }
            else
            {
                mz = fz + vz * dx / vx;
                my = dy2;
                mx = nx;
            }
            ia = TUJLib.arrayadd(ia, mz, my, mx);
            // Stops when the boundary just added is at or past the end on both axes, so an end
            // point that lies on a boundary is added only once.
            if (av <= dv && ax <= da)
            {
                ret = ia;
                break;
            }
        }
        return ret;
    }
    
    public static long getBrakingDistance(int br, int sp, int ts)
    {
        long ret;
        // Computes (sp² − ts²) / (2 · br) with sp / br and ts / br divided first, so br must be
        // non-zero. For br 2, sp 10, ts 4 the result is 25 − 4 = 21. For br 3 and sp 10 the first
        // term is 10 · 3 / 2 = 15.
        ret = ((long)sp) * (sp / br) / 2;
        ret = ret - ((long)ts) * (ts / br) / 2;
        long lo = ret;
        return lo;
    }

    //1日のダイヤ数の取得
    public static int getDiaCount()
    {
        int ret;
        // With s_sbDiaUnit 10 this gives 1440 / 10 = 144 slots, and getDiaColumnHour gives 6 slots
        // per hour.
        int diaCount = 60 * 24 / s_sbDiaUnit;
        ret = diaCount;
        return ret;
    }
    public static int getDiaColumn() {
        int ret;
        ret = getDiaCount() / s_sbDiaLines;
        return ret;
    }
    public static int getDiaColumnHour()
    {
        int ret;
        ret = 60 / s_sbDiaUnit;
        return ret;
    }
    public static int getDiaHour(int i)
    {
        int ret;
        // Example with unit 10: slot 15 is hour 15 / 6 = 2, and getDiaMinutes gives minute (15 %
        // 6) · 10 = 30.
        ret = i / getDiaColumnHour();
        return ret;
    }
    public static int getDiaMinutes(int i)
    {
        int ret;
        ret = (int)((long)(i % getDiaColumnHour()) * s_sbDiaUnit);
        return ret;
    }
    public static int getTSP2()
    {
        int ret = pow_2(m_iTS - 1);
        return ret;
    }
    public static void init(int my, int mx, int ms, int ts)
    {
        m_iMY = my;
        m_iMX = mx;
        m_iMS = ms;
        // Blocks are 800 / ms meshes on a side, and the block counts round up. ms 20 gives 40-mesh
        // blocks, and a field 100 meshes tall then has (100 + 39) / 40 = 3 block rows.
        m_iBM = 800 / ms;
        m_iBY = (my + m_iBM - 1) / m_iBM;
        m_iBX = (mx + m_iBM - 1) / m_iBM;
        m_iTS = ts;
    }
    public static int[] getAllMesh_RYX(int y, int x)
    {
        int i;
        int[] meshs = null;
        meshs = new int[8];
        i = 0;
        int my, mx;
        // Collects (row, column) pairs: four meshes around a corner, the meshes above and below on
        // a horizontal line, and otherwise the meshes left and right. A pair is kept only when it
        // is non-negative and below m_iMY and m_iMX. Example with m_iMS 10 at (20, 30): 1,2, 2,2,
        // 1,3, 2,3.
        my = y / m_iMS;
        mx = x / m_iMS;
        if (y % m_iMS == 0 && x % m_iMS == 0)
        {
            if (my > 0 && mx > 0)
            {
                meshs[i] = my - 1;
                i++;
                meshs[i] = mx - 1;
                i++;
            }
            if (my < m_iMY && mx > 0)
            {
                meshs[i] = my;
                i++;
                meshs[i] = mx - 1;
                i++;
            }
            if (my > 0 && mx < m_iMX)
            {
                meshs[i] = my - 1;
                i++;
                meshs[i] = mx;
                i++;
            }
            if (my < m_iMY && mx < m_iMX)
            {
                meshs[i] = my;
                i++;
                meshs[i] = mx;
                i++;
            }
        }
        else if (y % m_iMS == 0)
        {
            if (my > 0)
            {
                meshs[i] = my - 1;
                i++;
                meshs[i] = mx;
                i++;
            }
            if (my < m_iMY)
            {
                meshs[i] = my;
                i++;
                meshs[i] = mx;
                i++;
            }
        }
        else
        {
            if (mx > 0)
            {
                meshs[i] = my;
                i++;
                meshs[i] = mx - 1;
                i++;
            }
            if (mx < m_iMX)
            {
                meshs[i] = my;
                i++;
                meshs[i] = mx;
                i++;
            }
        }
        int[] ret = TUJLib.arrayresize(meshs, i);
        return ret;
    }
    public static int getDiaIndex() {
        int cDiaCount = getDiaCount();
        // Divides m_la[0] by 3600 and then by s_sbDiaUnit, and wraps the result into getDiaCount
        // slots. getDiaIndex7 does the same but wraps over seven times that count.
        int i = (int)((m_la[0] / 60 / 60 / s_sbDiaUnit) % cDiaCount);
        int ret = i;
        return ret;
    }
    public static int getDiaIndex7() {
        int cDiaCount = getDiaCount();
        int i = (int)((m_la[0] / 60 / 60 / s_sbDiaUnit) % (cDiaCount * 7));
        int ret = i;
        return ret;
    }

    public static int[] extendMesh9(int my, int mx)
    {
        // Puts the mesh itself first, then each of its eight neighbours that lies inside the
        // field, in row-major order. A corner such as (0, 0) gives four pairs.
        int[] meshs = null;
        meshs = null;
        meshs = TUJLib.arrayadd(meshs, my, mx);
        if (my > 0 && mx > 0)
        {
            meshs = TUJLib.arrayadd(meshs, my - 1, mx - 1);
        }
        if (my > 0)
        {
            meshs = TUJLib.arrayadd(meshs, my - 1, mx);
        }
        if (my > 0 && mx < m_iMX - 1)
        {
            meshs = TUJLib.arrayadd(meshs, my - 1, mx + 1);
        }
        if (mx > 0)
        {
            meshs = TUJLib.arrayadd(meshs, my, mx - 1);
        }
        if (mx < m_iMX - 1)
        {
            meshs = TUJLib.arrayadd(meshs, my, mx + 1);
        }
        if (my < m_iMY - 1 && mx > 0)
        {
            meshs = TUJLib.arrayadd(meshs, my + 1, mx - 1);
        }
        if (my < m_iMY - 1)
        {
            meshs = TUJLib.arrayadd(meshs, my + 1, mx);
        }
        if (my < m_iMY - 1 && mx < m_iMX - 1)
        {
            meshs = TUJLib.arrayadd(meshs, my + 1, mx + 1);
        }
        int[] ret = meshs;
        return ret;
    }

    public static int[] extendMesh9(int[] meshs)
    {
        int i;
        int[] meshs2 = null;
        meshs2 = null;
        i = 0;
        while (i < meshs.Length)
        {
            meshs2 = TUJLib.arrayadd(meshs2, extendMesh9(meshs[i], meshs[i + 1]));
            i += 2;
        }
        int[] ret = TUJLib.eraseRepeat2(meshs2);
        return ret;
    }
    public static long getLength_um(int fy, int fx, int ty, int tx)
    {
        long ret;
        ret = ((long)TUJLib.getLength_f(fy, fx, ty, tx)) * 40000;
        return ret;
    }

    //座標点（f地点からt地点）に対応する直線状のメッシュブロック
    public static int[] getUseMeshRail(int fy, int fx, int ty, int tx, int len)
    {
        int[] ret;
        int[] meshs;
        int[] poly;
        int[] d = null;

        int dy, dx;
        meshs = null;
        meshs = null;
        if (fy == ty && fx == tx)
        {
            meshs = TUJLib.arrayadd(meshs, fy / m_iMS, fx / m_iMS);
            meshs = TUJLib.arrayadd(meshs, fy / m_iMS, (fx - 1) / m_iMS);
            meshs = TUJLib.arrayadd(meshs, (fy - 1) / m_iMS, fx / m_iMS);
            meshs = TUJLib.arrayadd(meshs, (fy - 1) / m_iMS, (fx - 1) / m_iMS);
            ret = TUJLib.eraseRepeat2(meshs);
        }
        else {
            dy = ty - fy;
            dx = tx - fx;
            // Otherwise the segment is lengthened at both ends by the vector from
            // TUJLib.getVector_Len, and a polygon is built from it with len + 19. Only meshes on
            // the polygon's four edges are collected, so meshes wholly inside it are not added.
            d = TUJLib.getVector_Len(dy, dx, len);
            fy = fy - d[0];
            fx = fx - d[1];
            ty = ty + d[0];
            tx = tx + d[1];
            poly = TUJLib.getPolygon_LineD(fy, fx, ty, tx, len + 19);

            meshs = getUseMeshLine(poly[0], poly[1], poly[2], poly[3]);
            meshs = TUJLib.arrayadd(meshs, getUseMeshLine(poly[2], poly[3], poly[4], poly[5]));
            meshs = TUJLib.arrayadd(meshs, getUseMeshLine(poly[4], poly[5], poly[6], poly[7]));
            meshs = TUJLib.arrayadd(meshs, getUseMeshLine(poly[6], poly[7], poly[0], poly[1]));

            ret = TUJLib.eraseRepeat2(meshs);
        }

        return ret;
    }
    //点(fy,fx)から(ty,tx)までの線上のメッシュ番号をリスト化する
    public static int[] getUseMeshLine(int fy, int fx, int ty, int tx)
    {
        int my, mx;
        int[] j;
        // Takes max samples along the longer axis, from the start up to but not including the end.
        // It appends a mesh only when it differs from the previous one. Example with m_iMS 10 from
        // (0, 0) to (0, 25): meshes 0,0, 0,1 and 0,2. A zero-length line returns an empty array.
        j = new int[0];

        int sy, sx, i;
        sy = ty - fy;
        sx = tx - fx;

        //sy,sxの最大値を求める
        float abs;
        if (FastMath.abs(sy) > FastMath.abs(sx))
        {
            abs = FastMath.abs(sy);
        }
        else {
            abs = FastMath.abs(sx);
        }
        int max;
        max = (int)abs;

        int omy, omx;
        omy = -1;
        omx = -1;
        for (i = 0; i < max; i++)
        {
            my = (fy + sy * i / max) / m_iMS;
            mx = (fx + sx * i / max) / m_iMS;

            //範囲外なら無視
            if (my < 0 || my >= m_iMY || mx < 0 || mx >= m_iMX)
            {
                continue;
            }

            if (omy != my || omx != mx)
            {
                j = TUJLib.arrayadd(j, my, mx);
                omy = my;
                omx = mx;
            }
        }
        int[] ret = j;
        return ret;
    }
    //点(fy,fx)から(ty,tx)までの線上のメッシュ番号をリスト化する
    public static int[] getUseMeshLine_m(int fy, int fx, int ty, int tx)
    {
        int my, mx;
        int[] j;
        // Works in mesh units, includes the end point, and rounds each step by half of max toward
        // the direction of travel. When a step changes both row and column, (old row, new column)
        // is inserted first so consecutive meshes share an edge. Example from (0, 0) to (2, 2):
        // 0,0, 0,1, 1,1, 1,2, 2,2.
        j = new int[0];

        int sy, sx, i;
        sy = ty - fy;
        sx = tx - fx;

        //sy,sxの最大値を求める
        float abs;
        if (FastMath.abs(sy) > FastMath.abs(sx))
        {
            abs = FastMath.abs(sy);
        }
        else {
            abs = FastMath.abs(sx);
        }
        int max;
        max = (int)abs;

        int[] ret;
        if (max == 0)
        {
            ret = j;
        }
        else {
            int omy, omx;
            omy = -1;
            omx = -1;
            int ry, rx;
            ry = max / 2 * TUJLib.getSign(sy);
            rx = max / 2 * TUJLib.getSign(sx);
            for (i = 0; i <= max; i++)
            {
                my = fy + (sy * i + ry) / max;
                mx = fx + (sx * i + rx) / max;

                //範囲外なら無視
                if (my < 0 || my >= m_iMY || mx < 0 || mx >= m_iMX)
                {
                    continue;
                }

                if (omy != my || omx != mx)
                {
                    if (i > 0 && omy != my && omx != mx)
                    {
                        j = TUJLib.arrayadd(j, omy, mx);
                    }
                    j = TUJLib.arrayadd(j, my, mx);
                    omy = my;
                    omx = mx;
                }
            }
            ret = j;
        }
        return ret;
    }

    public static int getAssets(int v, int l, int m)
    {
        int ret;
        // Straight-line decay of v over l · 12 steps. v 1200, l 10, m 30 gives 1200 − 36000 / 120
        // = 900, and the value is 0 from m = l · 12 onward. With l 0, m of 0 or less divides by
        // zero.
        if (l * 12 < m)
        {
            ret = 0;
        }
        else {
            ret = v - v * m / (l * 12);
        }
        return ret;
    }
    public static int getVY4(int d4)
    {
        int vy;
        // Direction codes: 0 is +x, 1 is +y, 2 is −x and 3 is −y, shared with getVX4. Any other
        // code gives 0.
        if (d4 == 1)
        {
            vy = 1;
        }
        else if (d4 == 3)
        {
            vy = -1;
        }
        else {
            vy = 0;
        }
        int ret = vy;
        return ret;
    }
    public static int getVX4(int d4)
    {
        int vx;
        if (d4 == 0)
        {
            vx = 1;
        }
        else if (d4 == 2)
        {
            vx = -1;
        }
        else {
            vx = 0;
        }
        int ret = vx;
        return ret;
    }
    public static int getVY360(int d)
    {
        int vy;
        // Only the exact angles 0, 90, 180 and 270 give a unit step. Every other angle yields 0 on
        // both axes.
        if (d == 90)
        {
            vy = 1;
        }
        else if (d == 270)
        {
            vy = -1;
        }
        else {
            vy = 0;
        }
        int ret = vy;
        return ret;
    }
    public static int getVX360(int d)
    {
        int vx;
        if (d == 0)
        {
            vx = 1;
        }
        else if (d == 180)
        {
            vx = -1;
        }
        else {
            vx = 0;
        }
        int ret = vx;
        return ret;
    }
    public static int[] RtoM(int y, int x)
    {
        int[] meshs = null;
        meshs = new int[0];
        int my, mx;
        // Adds the mesh above or to the left when y or x lies on a mesh line. Length 6 means both
        // were added, so the diagonal mesh is added as well. No upper bound is checked. Example
        // with m_iMS 10 at (20, 30): 2,3, 1,3, 2,2, 1,2.
        my = y / m_iMS;
        mx = x / m_iMS;
        meshs = TUJLib.arrayadd(meshs, my, mx);
        if (my * m_iMS == y && my > 0)
        {
            meshs = TUJLib.arrayadd(meshs, my - 1, mx);
        }
        if (mx * m_iMS == x && mx > 0)
        {
            meshs = TUJLib.arrayadd(meshs, my, mx - 1);
        }
        if (meshs.Length == 6)
        {
            meshs = TUJLib.arrayadd(meshs, my - 1, mx - 1);
        }
        int[] ret = meshs;
        return ret;
    }
    public static int toDark(int c, float r)
    {
        int ret, cR, cG, cB;
        // Treats c as 0xRRGGBB, scales each channel by r and truncates, so 0x806040 with r 0.5
        // gives 0x403020. Any bits above the red byte stay in cR and are scaled with it.
        cR = c >> 16;
        cG = (int)((uint)(c & 0xFF00) >> 8);
        cB = (int)((uint)(c & 0xFF));
        cR = (int)((float)cR * r);
        cG = (int)((float)cG * r);
        cB = (int)((float)cB * r);
        ret = (cR << 16) + (cG << 8) + cB;
        return ret;
    }
    public static int pow_2(int n)
    {
        int ret = 1;
        for (; ; )
        {
            n--;
            if (n < 0)
            {
                break;
            }
            ret *= 2;
        }
        int v = ret;
        return v;
    }

    public static int pow_2_8(int n)
    {
        int ret;
        // pow_2(n / 8) · 256 sets the scale, and n % 8 picks a fixed ratio above 1 to multiply it
        // by, truncating. n 16 gives 1024, and n 19 gives 1024 · 83 / 64 = 1328.
        int p2 = pow_2(n / 8) * 256;
        switch (n % 8)
        {
            case 1:
                ret = p2 * 253 / 232;
                break;
            case 2:
                ret = p2 * 44 / 37;
                break;
            case 3:
                ret = p2 * 83 / 64;
                break;
            case 4:
                ret = p2 * 239 / 169;
                break;
            case 5:
                ret = p2 * 128 / 83;
                break;
            case 6:
                ret = p2 * 37 / 22;
                break;
            case 7:
                ret = p2 * 255 / 139;
                break;
            default:
                ret = p2;
                break;
        }
        int v = ret;
        return v;
    }

    public static int pow_2_16(int n)
    {
        float r = 1;
        if ((n & 1) != 0)
        {
            r = 1.0442737f;
        }
        int ret = (int)((float)pow_2_8(n / 2) * r);
        return ret;
    }

    public static int RND_get(int n) {
		// A count below 1 or above 2047 is folded by % 2047 and n is added to RND_type. The
		// increment below then keeps the divisor at 1 or more.
		if (RND_count < 1 || RND_count > 2047) {
			RND_count = RND_count % 2047;
			RND_type += n;
		}
		if (RND_type < 0 || RND_type > 65535) {
			RND_type = RND_type % 65535;
		}
		int rnd;
		RND_count++;

		// The result depends only on RND_type, RND_count and n, so the same starting state replays
		// the same sequence. The result is wrk % n, so n must be non-zero.
		int wrk = (1561650090 - RND_type) / RND_count;
		RND_count += n;
		rnd = (wrk % n);
		return rnd;
	}
	public static int[] RND_getAry(int n) {
		int[] inAry = null;
		// Fills 0..n−1 and swaps each position with one drawn by RND_get(n), giving a shuffled
		// order of those numbers. n of 0 returns an empty array without drawing.
		inAry = new int[n];
    	int wrk;
		for(int i2 = 0; i2 < n; i2 ++) { inAry[i2] = i2; }
        for(int i = 0; i < n; i ++) {
			int rnd = RND_get( n );
			wrk = inAry[ rnd ]; inAry[ rnd ] = inAry[ i ]; inAry[ i ] = wrk;
		}
		return inAry;
	}
}
