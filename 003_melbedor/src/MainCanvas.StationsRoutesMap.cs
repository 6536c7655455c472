/*
 * Builds stations and track segments and charges their cost, finds travel paths between map cells
 * or buildings, and generates a new map. createDestination first tries a walking path from
 * createTransferW, then a train route between stations near each end, then a road path through
 * crossings. Each leg becomes a Transfer, and the legs are registered together with
 * Destination.add. Legs already made are removed when a later step fails. createTransferW floods a
 * distance grid in the shared buffer m_sbaMapWork and then walks back down it with createRoute_len
 * and createRoute_min. createMap runs createMapMain, and when m_sba[6] is nonzero it repeats that
 * until createScenarioMap succeeds in laying a scenario line with stations and a train.
 */
using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;
using System;

internal partial class MainCanvas : CanvasEx
{
    /// <summary>
    /// Builds a station at map cell (my, mx) and charges for it. Returns the station index, or -1
    /// for a cell off the map or when Station.addStBuild refuses.
    /// </summary>
    public int constructStation(byte yard, int my, int mx, int si) // si : StIndex
    {
        int index;

        // Cells outside 0..Map.m_my-1 and 0..Map.m_mx-1 are rejected before anything is registered
        // or charged.
        if (my < 0 || mx < 0 || my >= Map.m_my || mx >= Map.m_mx)
        {
            return -1;
        }

        // The station is registered before any map change or charge, so a refusal (-1) costs
        // nothing and leaves the cell as it was.
        index = Station.addStBuild(yard, my, mx, si, getYM());

        if (index == -1)
        {
            return -1;
        }

        Building.remove(my, mx);
        // Land value is charged through buyAssetsL unless the cell's current type is 2; the type
        // is read before setMapTyp overwrites it with 27.
        if (getMapTyp(my, mx) != 2)
        {
            buyAssetsL(getLandValue_myx(my, mx));
        }

        setMapTyp(my, mx, 27, 1);
        // ＰＬ収入、駅設置費用
        m_la[5] += StBuild.getCost();
        // The same station cost is added to m_la[5] and taken from the fund, so the two always
        // move by the same amount.
        addFund(-StBuild.getCost());
        clearGroundID(my, mx);

        // The RoadExtend origin moves one cell away from the first track neighbour found, checked
        // in the order below, above, right, left. For example, track at (my+1, mx) gives an origin
        // of (my-1, mx). If no neighbour is track, the origin stays on the station cell.
        if (Map.isTrain(getMapTyp(my + 1, mx)) != 0)
        {
            my--;
        }
        else if (Map.isTrain(getMapTyp(my - 1, mx)) != 0)
        {
            my++;
        }
        else if (Map.isTrain(getMapTyp(my, mx + 1)) != 0)
        {
            mx--;
        }
        else if (Map.isTrain(getMapTyp(my, mx - 1)) != 0)
        {
            mx++;
        }
        // Four extension entries are made for the new station, one per axis direction from the
        // chosen origin.
        RoadExtend.add(index, my, mx, -1, 0);
        RoadExtend.add(index, my, mx, 0, -1);
        RoadExtend.add(index, my, mx, 1, 0);
        RoadExtend.add(index, my, mx, 0, 1);

        return index;
    }

    /// <summary>
    /// Uses element 0 of the neighbourhood search as the StIndex, so the upper-left-most neighbour
    /// in scan order wins. When nothing is found, -1 is passed on to Station.addStBuild.
    /// </summary>
    public int constructStation(byte yard, int my, int mx)
    { // 失敗:-1
        int[] a = null;
        int r;

        a = searchStIndexNeighbor(my, mx);
        r = -1;
        if (a.Length > 0)
        {
            r = a[0];
        }

        r = constructStation(yard, my, mx, r);

        return r;
    }

    /// <summary>
    /// Builds at the base cell held in m_swa[4] and m_swa[5], with yard 0.
    /// </summary>
    public int constructStation()
    {
        int r;

        r = constructStation(0, m_swa[4], m_swa[5]);

        return r;
    }

    /// <summary>
    /// Scans the 3x3 block around (my, mx) row by row from the upper left, including the centre
    /// cell. The scan order sets the result order that the overload above relies on.
    /// </summary>
    public int[] searchStIndexNeighbor(int my, int mx)
    {
        int[] a;

        a = null;
        a = new int[0];
        a = TUJLib.arrayadd(a, Station.searchStIndex_myx(my - 1, mx - 1));
        a = TUJLib.arrayadd(a, Station.searchStIndex_myx(my - 1, mx));
        a = TUJLib.arrayadd(a, Station.searchStIndex_myx(my - 1, mx + 1));
        a = TUJLib.arrayadd(a, Station.searchStIndex_myx(my, mx - 1));
        a = TUJLib.arrayadd(a, Station.searchStIndex_myx(my, mx));
        a = TUJLib.arrayadd(a, Station.searchStIndex_myx(my, mx + 1));
        a = TUJLib.arrayadd(a, Station.searchStIndex_myx(my + 1, mx - 1));
        a = TUJLib.arrayadd(a, Station.searchStIndex_myx(my + 1, mx));
        a = TUJLib.arrayadd(a, Station.searchStIndex_myx(my + 1, mx + 1));

        return a;
    }

    /// <summary>
    /// A negative index from Heisoku.addFoBuild is returned unchanged, before any map mark or
    /// charge. On success, the mesh the segment uses is marked type 9 for a nonzero yard and type 8
    /// otherwise. The segment cost is then added to m_la[5] and taken from the fund.
    /// </summary>
    public int constructFoBuild(// BuildingFoBuild
        byte yard,
        int fz, int fy, int fx,
        int tz, int ty, int tx,
        int si, int fi)
    {
        int index;
        long a;

        index = Heisoku.addFoBuild(yard, fz, fy, fx, tz, ty, tx, si, fi, getYM());

        if (index < 0)
        {
            return index;
        }

        if (yard != 0)
        {
            setMapTyp(FoBuild.getUseMesh(index), 9, 1);
        }
        else
        {
            setMapTyp(FoBuild.getUseMesh(index), 8, 1);
        }

        // ＰＬ収入、線路敷設費用
        a = FoBuild.getCost(index);
        m_la[5] += a;
        addFund(-a);

        return index;
    }

    public int constructFoBuild(byte yard, int fz, int fy, int fx, int tz, int ty, int tx)
    { // BuildingFoBuild
        int r;

        // si and fi default to -1.
        r = constructFoBuild(yard, fz, fy, fx, tz, ty, tx, -1, -1);

        return r;
    }

    public int constructFoBuild(byte yard, int fy, int fx, int ty, int tx)
    { // BuildingFoBuild
        int r;

        // Takes fine coordinates, as createScenarioMap passes them, and fills each endpoint height
        // from Map.getZ_RYX.
        r = constructFoBuild(yard, (int)Map.getZ_RYX(fy, fx), fy, fx, (int)Map.getZ_RYX(ty, tx), ty, tx, -1, -1);

        return r;
    }

    public int constructFoBuild(byte yard)
    { // BuildingFoBuild
        int r;

        // Uses the from-point held in m_iFZ/m_iFY/m_iFX and the to-point in m_iNZ/m_iNY/m_iNX.
        r = constructFoBuild(yard, m_iFZ, m_iFY, m_iFX, m_iNZ, m_iNY, m_iNX);

        return r;
    }

    /// <summary>
    /// Block.m_swaDH holds eight destination slots per block, so block bf uses indices bf*8 to
    /// bf*8+7; for example, bf=3 scans 24..31. Returns the first slot whose BI field 1 equals bt,
    /// or -1.
    /// </summary>
    public int searchDestinationH(int bf, int bt)
    {
        int i;
        int a;

        for (i = 0; i < 8; i++)
        {
            a = Block.m_swaDH[bf * 8 + i];
            if (bt == Destination.getBI(a, 1))
            {
                return a;
            }
        }

        return -1;
    }

    /// <summary>
    /// Same search as searchDestinationH, over Block.m_swaDO.
    /// </summary>
    public int searchDestinationO(int bf, int bt)
    {
        int i;
        int a;

        for (i = 0; i < 8; i++)
        {
            a = Block.m_swaDO[bf * 8 + i];
            if (bt == Destination.getBI(a, 1))
            {
                return a;
            }
        }

        return -1;
    }

    public int createDestination(int fmy, int fmx, int tmy, int tmx, byte walk, byte force)
    {
        int w;
        int[] f = null;
        int[] g = null;
        int[] d = null;
        int[] stFrom;
        int[] stTo;
        int[] via;
        int[] routes;
        int iT0i;
        int i, j;
        int sf, st;
        int vf, vt;
        int fy2, fx2, ty2, tx2;
        int vLast, c1, c2;
        int cy1, cx1, cy2, cx2;
        int ey, ex;
        int rFrom, rIn, rVia, rOut1, rOut2, rTo;
        int tFrom, tIn, tVia, tOut, tTo;

        // Unless forced, nothing is attempted once Transfer reports it is full; -4000 sets this
        // case apart from the ordinary -1 failures.
        if (force == 0 && Transfer.isMax() != 0)
        {
            return -4000;
        }

        // Cell coordinates are scaled by m_swa[6] because createTransferW takes fine coordinates.
        // A non-null result means the pair is within walking range. With walk=0, createTransferW
        // creates nothing and returns an empty array, and the method then returns -1 without
        // trying train or road.
        f = createTransferW(0, fmy * m_swa[6], fmx * m_swa[6], tmy * m_swa[6], tmx * m_swa[6], walk);

        if (f != null)
        {
            if (walk != 0)
            {
                return Destination.add(fmy, fmx, tmy, tmx, f);
            }
            return -1;
        }

        // The value passed to Station.getStList falls as m_sba[17] rises; for example, m_sba[17]=4
        // gives 25.
        iT0i = (9 - m_sba[17]) * 5;
        stFrom = Station.getStList(fmy, fmx, iT0i);
        stTo = Station.getStList(tmy, tmx, iT0i);

        // The first origin/destination station pair that has a train route is used, and the method
        // returns from inside the loops. Pairs with no route are skipped.
        for (i = 0; i < stFrom.Length; i++)
        {
            for (j = 0; j < stTo.Length; j++)
            {
                sf = stFrom[i];
                st = stTo[j];

                g = Train.searchRoute(sf, st);
                if (g == null)
                {
                    continue;
                }
                // The three legs are: walk to the origin station, train between the stations, and
                // walk from the destination station.
                f = new int[3];

                d = createTransferW(1, fmy * m_swa[6], fmx * m_swa[6], (int)Station.m_y[sf] * m_swa[6], (int)Station.m_x[sf] * m_swa[6], 1);
                // A failed walking leg ends the whole call with -1; other station pairs are not
                // tried.
                if (d == null)
                {
                    return -1;
                }
                f[0] = d[0];

                d = createTransferW(1, (int)Station.m_y[st] * m_swa[6], (int)Station.m_x[st] * m_swa[6], tmy * m_swa[6], tmx * m_swa[6], 1);
                if (d == null)
                {
                    Transfer.remove(f[0]);
                    return -1;
                }
                f[2] = d[0];

                f[1] = Transfer.add(6, (int)Station.m_y[sf], (int)Station.m_x[sf], (int)Station.m_y[st], (int)Station.m_x[st], g);
                if (f[1] < 0)
                {
                    Transfer.remove(f[0]);
                    Transfer.remove(f[2]);
                    return -1;
                }

                w = Destination.add(fmy, fmx, tmy, tmx, f);
                // When Destination.add returns -2 under force, renewDestination(1) is called and
                // the add is retried exactly once. Whatever the retry returns is passed back.
                if (w == -2 && force != 0)
                {
                    renewDestination(1);
                    w = Destination.add(fmy, fmx, tmy, tmx, f);
                }

                return w;
            }
        }

        // Road fallback: each end needs a road among its four neighbours. The neighbour cells
        // (fy2, fx2) and (ty2, tx2) are the ends of the crossing path.
        vf = Map.searchRoadNei4(fmy, fmx, 0);
        vt = Map.searchRoadNei4(tmy, tmx, 0);
        if (vf < 0)
        {
            return -1;
        }
        if (vt < 0)
        {
            return -1;
        }

        fy2 = fmy + Sub.getVY4(vf);
        fx2 = fmx + Sub.getVX4(vf);
        ty2 = tmy + Sub.getVY4(vt);
        tx2 = tmx + Sub.getVX4(vt);
        via = Crossing.getViaList(fy2, fx2, ty2, tx2);
        if (via == null)
        {
            return -1;
        }

        // c1 is via[1] and c2 is via[Length-2]. (ey, ex) is the cell one step from c2 in the
        // direction stored as the last via element.
        vLast = via[via.Length - 1];
        c1 = via[1];
        c2 = via[via.Length - 2];
        cy1 = Crossing.m_my[c1];
        cx1 = Crossing.m_mx[c1];
        cy2 = Crossing.m_my[c2];
        cx2 = Crossing.m_mx[c2];
        ey = cy2 + Sub.getVY4(vLast);
        ex = cx2 + Sub.getVX4(vLast);

        // Five Transfers are chained with types 2, 3, 5, 4, 2: start to road, road to c1, across
        // crossings, c2 out to the road end, road to target. Each failure removes the Transfers
        // already made.
        rFrom = Route.add(fmy, fmx, fy2, fx2);
        if (rFrom < 0)
        {
            return -1;
        }
        tFrom = Transfer.add(2, fmy, fmx, fy2, fx2, rFrom, -2);
        if (tFrom < 0)
        {
            return -1;
        }

        rIn = Route.add(fy2, fx2, cy1, cx1);
        if (rIn < 0)
        {
            Destination.removeTransfer(tFrom);
            return -1;
        }
        tIn = Transfer.add(3, fy2, fx2, cy1, cx1, rIn, -2);
        if (tIn < 0)
        {
            Route.remove(rIn);
            Destination.removeTransfer(tFrom);
            return -1;
        }

        routes = new int[0];
        // Joins consecutive crossings from via[1] up to via[Length-2]. For example, a via of
        // length 5 gives routes via[1]→via[2] and via[2]→via[3], ending at c2.
        for (i = 1; i < via.Length - 2; i++)
        {
            rVia = Route.add(Crossing.m_my[via[i]], Crossing.m_mx[via[i]], Crossing.m_my[via[i + 1]], Crossing.m_mx[via[i + 1]]);
            if (rVia < 0)
            {
                Transfer.removeRoute(routes);
                Destination.removeTransfer(tFrom);
                Destination.removeTransfer(tIn);
                return -1;
            }
            routes = TUJLib.arrayadd(routes, rVia);
        }

        tVia = Transfer.add(5, cy1, cx1, cy2, cx2, routes);
        if (tVia < 0)
        {
            Destination.removeTransfer(tFrom);
            Destination.removeTransfer(tIn);
            return -1;
        }

        rOut1 = Route.add(cy2, cx2, ey, ex);
        rOut2 = Route.add(ey, ex, ty2, tx2);
        if (rOut1 < 0 || rOut2 < 0)
        {
            Destination.removeTransfer(tFrom);
            Destination.removeTransfer(tIn);
            Destination.removeTransfer(tVia);
            return -1;
        }

        tOut = Transfer.add(4, cy2, cx2, ty2, tx2, rOut1, rOut2);
        if (tOut < 0)
        {
            Destination.removeTransfer(tFrom);
            Destination.removeTransfer(tIn);
            Destination.removeTransfer(tVia);
            return -1;
        }

        rTo = Route.add(ty2, tx2, tmy, tmx);
        if (rTo < 0)
        {
            Destination.removeTransfer(tFrom);
            Destination.removeTransfer(tIn);
            Destination.removeTransfer(tVia);
            Destination.removeTransfer(tOut);
            return -1;
        }
        tTo = Transfer.add(2, ty2, tx2, tmy, tmx, rTo, -2);
        if (tTo < 0)
        {
            Destination.removeTransfer(tFrom);
            Destination.removeTransfer(tIn);
            Destination.removeTransfer(tVia);
            Destination.removeTransfer(tOut);
            return -1;
        }

        // The five Transfer indices, in travel order, become the destination's legs.
        f = new int[5];
        f[0] = tFrom;
        f[1] = tIn;
        f[2] = tVia;
        f[3] = tOut;
        f[4] = tTo;

        return Destination.add(fmy, fmx, tmy, tmx, f);
    }

    public int createDestination(int f, int t, byte walk, byte force)
    {
        int r;

        // Equal or negative building indices give -1 without a lookup; otherwise each building's
        // map cell is used.
        if (f == t || f < 0 || t < 0)
        {
            r = -1;
        }
        else
        {
            r = createDestination(Building.obj[f].m_my, Building.obj[f].m_mx, Building.obj[t].m_my, Building.obj[t].m_mx, walk, force);
        }

        return r;
    }

    /// <summary>
    /// Returns null when the cell Manhattan distance exceeds n or no path is found within n flood
    /// steps. Returns an empty array when make is 0. Otherwise it returns eight ints, with the new
    /// Transfer at [0] and -1 in the rest. n=(7-m_sba[17])*16, so m_sba[17]=4 gives 48.
    /// </summary>
    public int[] createTransferW(int typ, int fy, int fx, int ty, int tx, byte make)
    { // failure:null, success:要素数8の配列
        sbyte[] a;
        int[] j;
        int[] k;
        int[] m;
        int c;
        sbyte h;
        int g;
        int f2;
        int l;
        int n;
        int wk, jx, am, ac;
        int top, left, bottom, right;
        int py, px;
        int lenYM, lenYP, lenXM, lenXP;
        int max;
        int be;
        int bc;
        int i;

        // Fine coordinates are divided by m_swa[6] to get cell coordinates for the grid search.
        wk = fy / m_swa[6];
        jx = fx / m_swa[6];
        am = ty / m_swa[6];
        ac = tx / m_swa[6];
        n = (7 - m_sba[17]) * 16;

        if (System.Math.Abs(wk - am) + System.Math.Abs(jx - ac) > n)
        {
            return null;
        }

        if (make == 0)
        {
            return new int[0];
        }

        // 矩形ループ
        top = wk;
        left = jx;
        bottom = wk;
        right = jx;

        // The flood buffer is shared across calls: it is cleared for reuse, or created at
        // m_swa[0]*m_swa[1] cells on first use.
        if (m_sbaMapWork != null)
        {
            Array.Clear(m_sbaMapWork, 0, m_sbaMapWork.Length);
        }
        else
        {
            m_sbaMapWork = new sbyte[m_swa[0] * m_swa[1]];
        }

        a = m_sbaMapWork;

        // The start cell gets 1. Each pass gives label h+1 to unlabelled 4-neighbours of cells
        // labelled h, so a label is one more than its step distance from the start. Only the
        // bounding box, which grows by one cell per pass within the map, is scanned.
        a[wk * m_swa[1] + jx] = 1;

        for (h = 1; h < n; h++)
        {
            for (g = top; g <= bottom; g++)
            {
                for (f2 = left; f2 <= right; f2++)
                {
                    if (a[g * m_swa[1] + f2] != h)
                    {
                        continue;
                    }

                    c = (g - 1) * m_swa[1] + f2;
                    if (g > 0 && a[c] == 0)
                    {
                        a[c] = (sbyte)(h + 1);
                    }

                    c = (g + 1) * m_swa[1] + f2;
                    if (g < m_swa[0] - 1 && a[c] == 0)
                    {
                        a[c] = (sbyte)(h + 1);
                    }

                    c = g * m_swa[1] + f2 - 1;
                    if (f2 > 0 && a[c] == 0)
                    {
                        a[c] = (sbyte)(h + 1);
                    }

                    c = g * m_swa[1] + f2 + 1;
                    if (f2 < m_swa[1] - 1 && a[c] == 0)
                    {
                        a[c] = (sbyte)(h + 1);
                    }
                }
            }

            // The flood stops as soon as the target cell has any label.
            if (a[am * m_swa[1] + ac] > 0)
            {
                break;
            }

            if (top > 0)
            {
                top--;
            }
            if (left > 0)
            {
                left--;
            }
            if (bottom < m_swa[0] - 1)
            {
                bottom++;
            }
            if (right < m_swa[1] - 1)
            {
                right++;
            }
        }

        // h reaching n means the loop ran out without labelling the target.
        if (h == n)
        {
            return null;
        }

        // トランスファー作成の暫定コード
        j = new int[n + 2];
        l = 0;
        j[l] = am;
        l++;
        j[l] = ac;
        l++;

        py = am;
        px = ac;

        // At each point, the straight run of strictly decreasing labels is measured in all four
        // directions and the longest is taken. Ties go to up, then down, then left, then right.
        // Because labels fall by one per step, this reaches the start cell in a few straight legs.
        while (py != wk || px != jx)
        {
            lenYM = createRoute_len(a, py, px, -1, 0);
            lenYP = createRoute_len(a, py, px, 1, 0);
            lenXM = createRoute_len(a, py, px, 0, -1);
            lenXP = createRoute_len(a, py, px, 0, 1);

            max = System.Math.Max(System.Math.Max(System.Math.Max(lenYM, lenYP), lenXM), lenXP);
            if (max == lenYM)
            {
                py -= lenYM;
            }
            else if (max == lenYP)
            {
                py += lenYP;
            }
            else if (max == lenXM)
            {
                px -= lenXM;
            }
            else
            {
                px += lenXP;
            }

            j[l] = py;
            l++;
            j[l] = px;
            l++;

            if (l == n + 2)
            {
                return null;
            }
        }

        k = new int[0];
        l = l - 2;

        // Pairs are read from the start end back to the target, so each Route runs forward. For
        // example, j=[target, corner, start] gives start→corner and then corner→target. On
        // failure, the routes made so far are removed.
        while (l > 0)
        {
            be = Route.add(j[l], j[l + 1], j[l - 2], j[l - 1]);
            if (be < 0)
            {
                Transfer.removeRoute(k);
                return null;
            }
            k = TUJLib.arrayadd(k, be);
            l = l - 2;
        }

        // A trailing -1 is appended to the route list before the Transfer is created; if the
        // Transfer fails, the routes are removed.
        k = TUJLib.arrayadd(k, -1);
        bc = Transfer.add(typ, fy, fx, ty, tx, k);
        if (bc < 0)
        {
            Transfer.removeRoute(k);
            return null;
        }

        // 連続処理オブジェクト作成、返却
        m = new int[8];
        m[0] = bc;
        for (i = 1; i < 8; i++)
        {
            m[i] = -1;
        }

        return m;
    }

    /// <summary>
    /// Counts how many steps in direction (w, v) each land on a lower, nonzero label. For example,
    /// labels 5, 4, 3, 0 along a row from (y, x) give 2.
    /// </summary>
    public int createRoute_len(sbyte[] ma, int y, int x, int w, int v)
    {
        int r;

        r = 0;

        while (createRoute_min(ma, y, x, w, v) != 0)
        {
            r++;
            y += w;
            x += v;
        }

        return r;
    }

    /// <summary>
    /// Returns 1 only when the next cell is on the map, labelled, and lower than the current cell;
    /// unlabelled or off-map cells give 0.
    /// </summary>
    public byte createRoute_min(sbyte[] ma, int y, int x, int w, int v)
    {
        byte r;
        int a;
        int b;
        sbyte ms;

        b = y + w;
        a = x + v;

        if (b < 0 || b >= m_swa[0] || a < 0 || a >= m_swa[1])
        {
            r = 0;
        }
        else
        {
            ms = ma[b * m_swa[1] + a];

            if (ms == 0)
            {
                r = 0;
            }
            else
            {
                r = (byte)(ms < ma[y * m_swa[1] + x] ? 1 : 0);
            }
        }

        return r;
    }

    /// <summary>
    /// Sets every cell of the m_swa[0] by m_swa[1] grid to type t.
    /// </summary>
    public void setMapTypAll(int t)
    {
        int i, j;

        for (i = 0; i < m_swa[0]; i++)
        {
            for (j = 0; j < m_swa[1]; j++)
            {
                setMapTyp(i, j, t);
            }
        }
    }

    /// <summary>
    /// In scenario mode, the whole map is regenerated until createScenarioMap returns nonzero.
    /// </summary>
    public void createMap(int by, int bx)
    {
        if (m_sba[6] == 0)
        {
            createMapMain(by, bx);

        }
        else
        {
            do
            {
                createMapMain(by, bx);
            }
            while (createScenarioMap() == 0);
        }
    }

    /// <summary>
    /// Resets the map, blocks, roads, crossings and buildings, sets the fund to 10000000 and makes
    /// every cell type 5. It stops there when the title window position is 2. Otherwise it raises
    /// terrain, marks the border, scatters type-6 cells, then lays roads and 288 buildings around a
    /// base cell.
    /// </summary>
    public void createMapMain(int by, int bx)
    {
        int[] a = null;
        int[] c = null;
        int iy, ix;
        int cy, cx;
        int my, mx;
        int py, px;
        int top, left, bottom, right;
        int i;
        int high, slope, lv;
        byte changed;
        int ms;
        int count;
        int sy, sx, ny, nx;
        int baseY, baseX;
        int yark, j9;
        int typ;
        int idx;
        RoadCross rc;

        System.GC.Collect();

        Map.init(m_swa[0], m_swa[1], m_swa[6], m_swa[7]);

        Block.init(by * bx);

        RoadCross.init();

        Crossing.init(0);

        Building.init();

        setFund(10000000L);

        for (iy = 0; iy < Sub.m_iBY; iy++)
        {
            for (ix = 0; ix < Sub.m_iBX; ix++)
            {
                setMapVal_byx(iy, ix, 0);
            }
        }

        setMapTypAll(5);

        if (TUWnd2.m_ia2Pos[m_iWndTitleHajime] == 2)
        {
            return;
        }

        // The start cell must lie outside the middle third on both axes: my*3/m_my equal to 1
        // marks the middle third. For example, with m_my=300, rows 100..199 are rejected.
        do
        {
            my = RND_get(Map.m_my);
            mx = RND_get(Map.m_mx);
        }
        while (my * 3 / Map.m_my == 1 || mx * 3 / Map.m_mx == 1);

        top = my;
        left = mx;
        bottom = my;
        right = mx;
        py = my;
        px = mx;

        // Three peak levels are set, at 1500, 1300 and 1100. Each following peak is drawn near the
        // start cell, must pass Map.isSYX and must also avoid the middle thirds. The bounding box
        // is widened around each peak.
        for (i = 0; i < 3; i++)
        {
            Map.setSLv(py, px, (short)(1500 - i * 200));
            top = System.Math.Max(System.Math.Min(top, py - 1), 0);
            left = System.Math.Max(System.Math.Min(left, px - 1), 0);
            bottom = System.Math.Min(System.Math.Max(bottom, py + 1), Map.m_my);
            right = System.Math.Min(System.Math.Max(right, px + 1), Map.m_mx);
            do
            {
                py = my - 64 + RND_get(128);
                px = mx - 64 + RND_get(128);
            }
            while (Map.isSYX(py, px) == 0 || py * 3 / Map.m_my == 1 || px * 3 / Map.m_mx == 1);
        }

        m_iIdx = 0;
        changed = 1;
        // Relaxes the slopes until a full pass changes nothing. A cell lower than its neighbour
        // height minus slope (high/4, capped at Map.m_ms) is raised to high minus a random part of
        // slope/2, but never below 80. The cell becomes type 6 and the box widens around it.
        // m_iIdx counts the passes, with a repaint after each.
        while (changed != 0)
        {
            changed = 0;
            ms = Map.m_ms;
            for (cy = top; cy <= bottom; cy++)
            {
                for (cx = left; cx <= right; cx++)
                {
                    high = Map.getNeighborHigh(cy, cx);
                    slope = System.Math.Min(high / 4, ms);
                    if (Map.getZ(cy, cx) + slope < high)
                    {
                        changed = 1;
                        if (80 > high - RND_get(slope / 2))
                        {
                            lv = 80;
                        }
                        else
                        {
                            lv = high - RND_get(slope / 2);
                        }
                        Map.setSLv(cy, cx, (short)lv);
                        setMapTyp(cy, cx, 6, 1);
                        top = System.Math.Max(System.Math.Min(top, cy - 1), 0);
                        left = System.Math.Max(System.Math.Min(left, cx - 1), 0);
                        bottom = System.Math.Min(System.Math.Max(bottom, cy + 1), Map.m_my);
                        right = System.Math.Min(System.Math.Max(right, cx + 1), Map.m_mx);
                    }
                }
            }
            callPaint();
            m_iIdx++;
        }

        // Levels run to m_my and m_mx inclusive, one row and column more than cell types, so the
        // level border is set on both edges at -20 and the cell border separately to type 4.
        for (iy = Map.m_my; iy >= 0; iy--)
        {
            Map.setSLv(iy, 0, -20);
            Map.setSLv(iy, Map.m_mx, -20);
        }
        for (ix = Map.m_mx; ix >= 0; ix--)
        {
            Map.setSLv(0, ix, -20);
            Map.setSLv(Map.m_my, ix, -20);
        }
        for (iy = Map.m_my - 1; iy >= 0; iy--)
        {
            setMapTyp(iy, 0, 4);
            setMapTyp(iy, Map.m_mx - 1, 4);
        }
        for (ix = Map.m_mx - 1; ix >= 0; ix--)
        {
            setMapTyp(0, ix, 4);
            setMapTyp(Map.m_my - 1, ix, 4);
        }

        // A random walk turns count+1 type-5 cells into type 6, since the loop runs while count is
        // 0 or more. The walk jumps to a random cell whenever a step leaves the map.
        count = Map.m_my * Map.m_mx / 64;
        sy = my;
        sx = mx;
        while (count >= 0)
        {
            ny = sy - RND_get(9) + 4;
            nx = sx - RND_get(9) + 4;
            if (Map.isMYX(ny, nx) == 0)
            {
                sy = RND_get(Map.m_my);
                sx = RND_get(Map.m_mx);
            }
            else
            {
                sy = ny;
                sx = nx;
                if (getMapTyp(sy, sx) == 5)
                {
                    setMapTyp(sy, sx, 6, 1);
                    count--;
                }
            }
        }

        // The base cell is redrawn within the middle third of each axis until it is type 5.
        // m_sdwa[13] and m_sdwa[14] take its centre in fine coordinates.
        do
        {
            m_swa[4] = (short)(RND_get(m_swa[0] / 3) + m_swa[0] / 3);
            baseY = m_swa[4];
            m_swa[5] = (short)(RND_get(m_swa[1] / 3) + m_swa[1] / 3);
            baseX = m_swa[5];
        }
        while (Map.getTyp(baseY, baseX) != 5);

        m_sdwa[13] = m_swa[4] * m_swa[6] + m_swa[6] / 2;
        m_sdwa[14] = m_swa[5] * m_swa[6] + m_swa[6] / 2;
        yark = baseY * m_swa[6] + m_swa[6] / 2;
        j9 = baseX * m_swa[6] + m_swa[6] / 2;
        // Roads go from the base in four directions. Then come branches at four offsets of the
        // resulting array c, and one road for each map quadrant. a collects the end points as y,x
        // pairs, and its first eight pairs are used as building sites below.
        createRoad(baseY, baseX);
        c = createMap_extendRoadN(yark, j9 + m_swa[6] / 2, 0, 1);
        c = TUJLib.arrayadd(c, createMap_extendRoadN(yark + m_swa[6] / 2, j9, 1, 0));
        c = TUJLib.arrayadd(c, createMap_extendRoadN(yark, j9 - m_swa[6] / 2, 0, -1));
        c = TUJLib.arrayadd(c, createMap_extendRoadN(yark - m_swa[6] / 2, j9, -1, 0));
        a = createMap_extendRoadP(c, 0);
        a = TUJLib.arrayadd(a, createMap_extendRoadP(c, 4));
        a = TUJLib.arrayadd(a, createMap_extendRoadP(c, 8));
        a = TUJLib.arrayadd(a, createMap_extendRoadP(c, 12));
        a = TUJLib.arrayadd(a, createMap_extendRoadC(m_swa[0] / 4, m_swa[0] / 8, m_swa[1] / 4, m_swa[1] / 8));
        a = TUJLib.arrayadd(a, createMap_extendRoadC(m_swa[0] / 4, m_swa[0] * 5 / 8, m_swa[1] / 4, m_swa[1] / 8));
        a = TUJLib.arrayadd(a, createMap_extendRoadC(m_swa[0] / 4, m_swa[0] / 8, m_swa[1] / 4, m_swa[1] * 5 / 8));
        a = TUJLib.arrayadd(a, createMap_extendRoadC(m_swa[0] / 4, m_swa[0] * 5 / 8, m_swa[1] / 4, m_swa[1] * 5 / 8));
        Crossing.setRoadCrossingAll();

        // m_iIdx is reset and reused as the building counter.
        m_iIdx = 0;
        Building.resize(288);
        createMap_building(baseY, baseX);
        createMap_building(baseY, baseX);

        for (i = 0; i < 8; i++)
        {
            createMap_building(a[i * 2], a[i * 2 + 1]);
        }

        // Buildings are added at random near road crossings until 288 exist. A site must be of
        // type 5, 4 or 6 and have a road among its four neighbours. It gets type 28, or 40 when
        // RND_get(3) is 0.
        while (m_iIdx < 288)
        {
            rc = RoadCross.rnd();
            ny = rc.m_my + RND_get(3) - 1;
            nx = rc.m_mx + RND_get(3) - 1;
            typ = getMapTyp(ny, nx);
            switch (typ)
            {
                case 5:
                case 4:
                case 6:
                    break;
                default:
                    continue;
            }
            if (searchNeiRoad4(ny, nx, 0) >= 0)
            {
                typ = 28;
                if (RND_get(3) == 0)
                {
                    typ = 40;
                }
                idx = m_iIdx;
                m_iIdx++;
                constructBuilding_main(ny, nx, typ, -1, idx);
            }
        }
    }

    /// <summary>
    /// Returns 0 when no height-80 cell or line end is found, which makes createMap regenerate the
    /// map. On success, it moves the base and lays a horizontal line with five track segments and
    /// two stations. It adds a type-1 track segment at the far end, buys a train and places it on
    /// the line.
    /// </summary>
    public byte createScenarioMap()
    {
        int by, bx, by2, by3, bx2, bx3, bx7, bx8, j4, iStep;
        int by4, iDir, k, g;
        int fb1, fo;
        int[] a = null;

        by = m_swa[4];
        bx = m_swa[5];

        System.GC.Collect();

        putDT();

        // The base moves 7 rows down in the upper half or 6 rows up in the lower half, and 4
        // columns toward the horizontal centre. iDir and by2 record these sides for the later
        // offsets.
        if (by < Map.m_my / 2)
        {
            by += 7;
            iDir = -1;
        }
        else
        {
            by -= 6;
            iDir = 1;
        }

        if (bx < Map.m_mx / 2)
        {
            bx += 4;
            by2 = 1;
        }
        else
        {
            bx -= 4;
            by2 = -1;
        }

        // Up to 51 steps move one row toward the lower vertical neighbour until a height of
        // exactly 80 is reached.
        for (k = 50; k >= 0; k--)
        {
            if (Map.getZ(by, bx) == 80)
            {
                break;
            }

            if (Map.getZ(by - 1, bx) < Map.getZ(by + 1, bx))
            {
                by--;
            }
            else
            {
                by++;
            }
        }

        if (Map.getZ(by, bx) != 80)
        {
            return 0;
        }

        m_swa[4] = (short)by;
        m_swa[5] = (short)bx;
        m_sdwa[13] = m_swa[4] * m_swa[6] + m_swa[6] / 2;
        m_sdwa[14] = m_swa[5] * m_swa[6] + m_swa[6] / 2;
        by3 = by * m_swa[6] + m_swa[6] / 2;
        bx7 = by + iDir;

        // The line spans 108 cells in direction by2 from the base column, plus two extra cells at
        // each end. Both ends must be at height 80.
        bx8 = bx * m_swa[6];
        bx2 = bx8 + m_swa[6] * 108 * by2;
        iStep = m_swa[6] * iDir * 2;
        j4 = m_swa[6] * by2 * 2;
        int bxs = bx8 - j4;
        bx3 = bx2 + j4;
        if (Map.getZ_RYX(by3, bxs) != 80d || Map.getZ_RYX(by3, bx3) != 80d)
        {
            return 0;
        }
        constructRailMorido(0, 9, by3, bxs, by3, bx3);
        for (by4 = 0; by4 < 5; by4++)
        {
            // Segments sit at 25-cell steps, each spanning from +iStep to -iStep around its mark.
            // Every dia entry of the segment's Form is set to 3.
            j4 = m_swa[6] * by4 * 25 * by2;
            fb1 = constructFoBuild(0, by3, bx8 + iStep + j4, by3, bx8 - iStep + j4);

            fo = FoBuild.m_fo[fb1];
            for (g = 0; g < Sub.getDiaCount(); g++)
            {
                Form.m_DD[fo * Sub.getDiaCount() + g] = 3;
            }

            if (by4 > 1)
            {
                continue;
            }

            // Stations are built only for the first two marks, on row bx7, one row from the line
            // in direction iDir.
            constructStation(0, bx7, bx + by4 * 25 * by2);
        }
        constructFoBuild(1, by3, bx8 + iStep + m_swa[6] * 108 * by2, by3, bx8 - iStep + m_swa[6] * 108 * by2);

        // シナリオ電車の購入
        buyTrain_main(0, 2, 0);

        a = Rail.getAll_RYX(by3, bxs);
        // The train is placed at the line's start cell, facing along the first rail found there.
        Train.setRail(0, by3, bxs, Rail.getVectorY(a[0]), Rail.getVectorX(a[0]));

        return 1;
    }
}
