/// <summary>
/// Road crossing graph data and travel-time helpers.
///
/// Original class: taldelia/Crossing
/// </summary>
class Crossing {

    /// <summary>
    /// Cell row and column of each crossing slot; a negative row marks a free slot (see isValid),
    /// which add reuses before growing the arrays.
    /// </summary>
    public static short[] m_my;
    public static short[] m_mx;
    /// <summary>
    /// Neighbour crossing index for each crossing and direction, stored at n * 4 + d4, with -1 for
    /// no crossing that way; m_aNT holds the matching travel time at the same index.
    /// </summary>
    public static short[] m_aNI;
    public static short[] m_aNT;
    /// <summary>
    /// Scratch arrays for getTimeNeed: reached time, predecessor crossing and the backtracked path.
    /// They are reallocated only when size() changes and are overwritten on each call.
    /// </summary>
    public static int[] s_getTimeNeed_tn;
    public static int[] s_getTimeNeed_bi;
    public static int[] s_getTimeNeed_o;
    /// <summary>
    /// Returns the existing index when a valid crossing already sits on (my, mx), after rescanning
    /// its links; otherwise fills the first free slot or appends one slot at the end.
    /// </summary>
    public static int add(int my, int mx) {
        for (int n = 0; n < size(); n++) {
            if (isValid(n) != 0 && m_my[n] == my && m_mx[n] == mx) {
                scanNeighbor(n);
                return n;
            }
        }
        int i;
        for (i = 0; i < size() && isValid(i) != 0; i++) {
        }
        if (i == size()) {
            resize(i + 1);
        }
        m_my[i] = (short)my;
        m_mx[i] = (short)mx;
        scanNeighbor(i);
        return i;
    }

    public static int count() {
        int c = 0;
        for (int n = size() - 1; n >= 0; n--) {
            if (isValid(n) != 0) {
                c++;
            }
        }
        return c;
    }

    public static int getNI(int n, int d4) {
        int ni = m_aNI[n * 4 + d4];
        return ni;
    }

    public static int getNT(int n, int d4) {
        int nt = m_aNT[n * 4 + d4];
        return nt;
    }

    /// <summary>
    /// At a crossing cell, finds which of its four links leads to crossing ci, falling back to 3
    /// when links 0 to 2 don't match; other cells defer to Map's type-based rule.
    /// </summary>
    public static int getRoadConnectD4(int my, int mx, int ci) {
        int rd;
        if (Map.isRoadCross(my, mx) != 0) {
            int n = searchIndex(my, mx);
            if (getNI(n, 0) == ci) {
                rd = 0;
            } else if (getNI(n, 1) == ci) {
                rd = 1;
            } else if (getNI(n, 2) == ci) {
                rd = 2;
            } else {
                rd = 3;
            }
        } else {
            rd = Map.getRoadConnectD4(my, mx, ci);
        }
        return rd;
    }

    public static long getRoadNextMRYX(int my, int mx, int ci) {
        long q = Map.getRoadNextq(getRoadConnectD4(my, mx, ci));
        return q;
    }

    /// <summary>
    /// Returns -1L when the cell is the target itself. For a target one step away the offset comes
    /// from the step vector; otherwise the target is looked up as a crossing and its link direction
    /// used. Components 0 and 1 are then shifted by the cell origin my * Map.m_ms and mx *
    /// Map.m_ms.
    /// </summary>
    public static long getRoadNextRYX(int my, int mx, int cy, int cx) {
        long q;
        if (my == cy && mx == cx) {
            q = -1L;
        } else {
            int dy = cy - my;
            int dx = cx - mx;
            long rq;
            if (TUJLib.abs(dy) + TUJLib.abs(dx) == 1) {
                rq = Map.getRoadNextq(dy, dx);
            } else {
                rq = getRoadNextMRYX(my, mx, searchIndex(cy, cx));
            }
            rq = TUJLib.addInt(rq, 0, my * Map.m_ms);
            rq = TUJLib.addInt(rq, 1, mx * Map.m_ms);
            q = rq;
        }
        return q;
    }

    /// <summary>
    /// Each endpoint cell carries up to two crossing indices (RoadCross slots 0 and 1), and
    /// negative ones are skipped. Every from/to pair is timed with getTimeNeed and the fastest is
    /// kept, extended with the direction from the chosen destination crossing to the other one; if
    /// that direction isn't a link of the chosen crossing, the whole result is null.
    /// </summary>
    public static int[] getViaList(int fmy, int fmx, int tmy, int tmx) {
        long fq = Map.getCrossingShortest(fmy, fmx);
        long tq = Map.getCrossingShortest(tmy, tmx);
        int[] via = null;
        for (int fi = 0; fi < 2; fi++) {
            if (TUJLib.toInt(fq, fi) >= 0) {
                for (int ti = 0; ti < 2; ti++) {
                    if (TUJLib.toInt(tq, ti) >= 0) {
                        int[] v = getTimeNeed(TUJLib.toInt(fq, fi), TUJLib.toInt(tq, ti));
                        if (v != null && (via == null || v[0] < via[0])) {
                            int vl = searchNI(TUJLib.toInt(tq, ti), TUJLib.toInt(tq, 1 - ti));
                            if (vl < 0) {
                                return null;
                            }
                            via = TUJLib.arrayadd(v, vl);
                        }
                    }
                }
            }
        }
        return via;
    }

    /// <summary>
    /// Level-by-level search over crossing links. tn holds the reached time plus 1, so 0 means
    /// unreached; each pass expands every crossing whose time equals the current level onj, then
    /// moves onj to the smallest time above it. A crossing's time and predecessor are fixed by the
    /// first pass that reaches it. Returns null for an empty graph, si == di, an unreachable di, or
    /// a path of fewer than 2 or more than 8 hops.
    /// </summary>
    public static int[] getTimeNeed(int si, int di) {
        int[] nvl;
        int[] via = null;
        int i;
        int ni;
        int onj;
        int n;
        int[] on = null;
        int[] tn = null;
        int[] bi = null;
        if (size() == 0) {
            nvl = null;
        } else if (si == di) {
            nvl = null;
        } else {
            if (s_getTimeNeed_tn == null || s_getTimeNeed_tn.Length != size()) {
                s_getTimeNeed_tn = new int[size()];
            } else {
                TUJLib.ArraysFill(s_getTimeNeed_tn, 0);
            }
            if (s_getTimeNeed_bi == null || s_getTimeNeed_bi.Length != size()) {
                s_getTimeNeed_bi = new int[size()];
            } else {
                TUJLib.ArraysFill(s_getTimeNeed_bi, 0);
            }
            tn = s_getTimeNeed_tn;
            bi = s_getTimeNeed_bi;
            tn[si] = 1;
            onj = 1;
            // The loop also ends when no time above onj remains: mtn stays int.MaxValue, onj
            // becomes int.MaxValue, and the next pass finds onj == mtn.
            while (tn[di] == 0) {
                int mtn = int.MaxValue;
                for (i = 0; i < size(); i++) {
                    if (mtn > tn[i] && tn[i] > onj) {
                        mtn = tn[i];
                    }
                    if (tn[i] == onj) {
                        for (int d4 = 0; d4 < 4; d4++) {
                            ni = getNI(i, d4);
                            if (ni >= 0 && tn[ni] == 0) {
                                tn[ni] = tn[i] + getNT(i, d4);
                                bi[ni] = i;
                                if (mtn > tn[ni]) {
                                    mtn = tn[ni];
                                }
                            }
                        }
                    }
                }
                if (onj == mtn) {
                    break;
                }
                onj = mtn;
            }
            if (tn[di] == 0) {
                nvl = null;
            } else {
                if (s_getTimeNeed_o == null || s_getTimeNeed_o.Length != size()) {
                    s_getTimeNeed_o = new int[size()];
                } else {
                    TUJLib.ArraysFill(s_getTimeNeed_o, 0);
                }
                on = s_getTimeNeed_o;
                n = 0;
                // Walks predecessors back from di, so on ends with si and n counts the hops.
                // Example: path 3 → 5 → 7 gives on = {5, 3}, n = 2, and via = {tn[7], 3, 5, 7}.
                for (i = di; i != si; i = on[n++]) {
                    on[n] = bi[i];
                }
                if (n < 2) {
                    nvl = null;
                } else if (n > 8) {
                    nvl = null;
                } else {
                    // Layout: via[0] is the time, including the starting 1; via[1..n] are the
                    // crossings from si onward; via[n + 1] is di.
                    via = new int[n + 2];
                    via[0] = tn[di];
                    for (int j = 1; j <= n; j = j + 1) {
                        via[j] = on[n - j];
                    }
                    via[n + 1] = di;
                    nvl = via;
                }
            }
        }
        return nvl;
    }

    public static void init(int n) {
        m_my = new short[n];
        m_mx = new short[n];
        m_aNI = new short[n * 4];
        m_aNT = new short[n * 4];
    }

    /// <summary>
    /// Scans all four directions from n, and whenever a neighbour crossing is found, that crossing
    /// (index v &gt;&gt; 2) is rescanned as well so its own links are refreshed.
    /// </summary>
    public static void scanNeighbor(int n) {
        int v = scanNeighbor_main(n, 0);
        if (v >= 0) {
            scanNeighbor_main(v >> 2, v & 1);
        }
        v = scanNeighbor_main(n, 1);
        if (v >= 0) {
            scanNeighbor_main(v >> 2, v & 1);
        }
        v = scanNeighbor_main(n, 2);
        if (v >= 0) {
            scanNeighbor_main(v >> 2, v & 1);
        }
        v = scanNeighbor_main(n, 3);
        if (v >= 0) {
            scanNeighbor_main(v >> 2, v & 1);
        }
    }

    /// <summary>
    /// Walks road cells from crossing n starting in d4, following bends, until it reaches a
    /// non-road cell (link -1) or a crossing. On a crossing both ends are linked, n's side sd4 and
    /// the neighbour's opposite side, with time twice the Manhattan distance between the two
    /// crossing cells: (2,3) and (2,7) give 8. Returns neighbour &lt;&lt; 2 | opposite direction.
    /// If the crossing cell isn't registered, ni is -1, setNI on it does nothing, and -4 | d4 is
    /// negative, so callers skip it.
    /// </summary>
    public static int scanNeighbor_main(int n, int d4) {
        int my, mx, tmy, ni, aft;
        int sd4 = d4;
        my = m_my[n];
        mx = m_mx[n];
        while (d4 >= 0) {
            int vx;
            int vy = Sub.getVY4(d4);
            vx = Sub.getVX4(d4);
            my += vy;
            mx += vx;
            if (Map.isRoad(my, mx) == 0) {
                setNI(n, sd4, -1);
                return -1;
            }
            if (Map.isRoadCross(my, mx) != 0) {
                ni = searchIndex(my, mx);
                setNI(n, sd4, ni);
                aft = (TUJLib.abs(my - m_my[n]) + TUJLib.abs(mx - m_mx[n])) * 2;
                setNT(n, sd4, aft);
                d4 = (d4 + 2) % 4;
                setNI(ni, d4, n);
                setNT(ni, d4, aft);
                return ni << 2 | d4;
            } else {
                // Goes straight if the road continues in d4. Otherwise it takes the
                // lowest-numbered road neighbour, or the one after it when the lowest is the way
                // back; -1 ends the walk as a dead end.
                tmy = Map.searchRoadNei4(my, mx, d4);
                if (tmy == d4) {
                    continue;
                }
                tmy = Map.searchRoadNei4(my, mx, 0);
                if (tmy == (d4 + 2) % 4) {
                    d4 = Map.searchRoadNei4(my, mx, tmy + 1);
                } else {
                    d4 = tmy;
                }
            }
        }
        // A dead end: this side has no neighbour.
        setNI(n, sd4, -1);
        return -1;
    }

    public static int searchIndex(int my, int mx) {
        for (int n = 0; n < size(); n++) {
            if (isValid(n) != 0 && m_my[n] == my && m_mx[n] == mx) {
                return n;
            }
        }
        return -1;
    }

    public static int searchNI(int n, int t) {
        for (int d4 = 0; d4 < 4; d4++) {
            if (getNI(n, d4) == t) {
                return d4;
            }
        }
        return -1;
    }

    /// <summary>
    /// Writes are dropped for an invalid n, including -1, so callers may pass an unresolved index.
    /// </summary>
    public static void setNI(int n, int d4, int v) {
        if (isValid(n) != 0) {
            m_aNI[n * 4 + d4] = (short)v;
        }
    }

    public static void setNT(int n, int d4, int v) {
        if (isValid(n) != 0) {
            m_aNT[n * 4 + d4] = (short)v;
        }
    }

    /// <summary>
    /// A slot is valid when it is in range and its row is not negative.
    /// </summary>
    public static byte isValid(int n) {
        byte iv;
        if (n < 0 || n >= size()) {
            iv = 0;
        } else if (m_my[n] >= 0) {
            iv = 1;
        } else {
            iv = 0;
        }
        return iv;
    }

    public static void resize(int n) {
        m_my = TUJLib.arrayresize(m_my, n);
        m_mx = TUJLib.arrayresize(m_mx, n);
        m_aNI = TUJLib.arrayresize(m_aNI, n * 4);
        m_aNT = TUJLib.arrayresize(m_aNT, n * 4);
    }

    /// <summary>
    /// Labels the road cells between crossing n and its neighbour in direction d4 with that
    /// neighbour's index through Map.setRoadCrossingFollow, which ignores a -1 link;
    /// setRoadCrossingAll does this for every slot and direction.
    /// </summary>
    public static void setRoadCrossing(int n, int d4) {
        if (isValid(n) != 0) {
            Map.setRoadCrossingFollow(m_my[n], m_mx[n], d4, getNI(n, d4));
        }
    }

    public static void setRoadCrossing(int n) {
        for (int d4 = 0; d4 < 4; d4++) {
            setRoadCrossing(n, d4);
        }
    }

    public static void setRoadCrossingAll() {
        for (int n = 0; n < size(); n++) {
            setRoadCrossing(n);
        }
    }

    /// <summary>
    /// Slot count, including free slots; count() gives only the valid ones.
    /// </summary>
    public static int size() {
        int s = m_my.Length;
        return s;
    }
}
