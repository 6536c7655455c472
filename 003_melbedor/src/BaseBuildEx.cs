/*
 * Collects map cells of one tile type inside a rectangle and wraps each as a building record
 * holding its cell-centre coordinates and a facing angle in radians. getListBYX is the
 * block-indexed entry into getList, and the getters return the stored fields.
 */
using System;

class BaseBuildEx : BaseBuild {
    public int m_ry;
    public int m_rx;
    public double m_an;

    public BaseBuildEx(int ry, int rx, double an) {
        m_ry = ry;
        m_rx = rx;
        m_an = an;
    }

    public override double getAngle() {
        double an = m_an;
        return an;
    }

    public override int getRCY() {
        int ry = m_ry;
        return ry;
    }

    public override int getRCX() {
        int rx = m_rx;
        return rx;
    }

    /// <summary>
    /// y, x, ly and lx are in map units and are divided down to cells, so a rectangle narrower than
    /// Map.m_ms covers no cells and yields an empty Vector; cells listed in ex are skipped.
    /// </summary>
    public static Vector getList(int y, int x, int ly, int lx, int[] ex, int typ) {
        Vector bld = null;
        int gy = y / Map.m_ms;
        int gx = x / Map.m_ms;
        ly = ly / Map.m_ms;
        lx = lx / Map.m_ms;
        ly += gy;
        lx += gx;
        bld = new Vector();
        for (int my = gy; my < ly; my = my + 1) {
            for (int mx = gx; mx < lx; mx = mx + 1) {
                if (Map.getTyp(my, mx) != typ) {
                    continue;
                }
                if (TUJLib.searchIndex2(ex, my, mx) >= 0) {
                    continue;
                }
                // Angle by cell parity: even row and even column give 0, even row and odd column
                // 90, odd row and even column 270, odd row and odd column 180 degrees.
                double an = (mx & 1) * 90;
                if ((my & 1) != 0) {
                    an = 270 - an;
                }
                an = an * Math.PI / 180;
                bld.addElement(new BaseBuildEx(my * Map.m_ms + Map.m_ms / 2, mx * Map.m_ms + Map.m_ms / 2, an));
            }
        }
        return bld;
    }

    public static Vector getListBYX(int by, int bx, int bs, int[] ex, int typ) {
        Vector lst = getList(by * bs, bx * bs, bs, bs, ex, typ);
        return lst;
    }
}
