
internal class RoadExtend {
    public static short[] m_sb;

    public static short[] m_my;

    public static short[] m_mx;

    public static sbyte[] m_vy;

    public static sbyte[] m_vx;

    public static int @add(int sb, int my, int mx, int vy, int vx) {
        int index = 0;

        while (index < size() && isValid(index) != 0) {
            index = index + 1;
        }

        if (index == size()) {
            resize(index + 1);
        }

        m_sb[index] = (short)sb;

        m_my[index] = (short)my;

        m_mx[index] = (short)mx;

        m_vy[index] = (sbyte)vy;

        m_vx[index] = (sbyte)vx;

        return index;
    }

    /// <summary>
    /// Does not check that slot n is valid before moving it.
    /// </summary>
    public static void advance(int n) {
        m_my[n] = (short)(m_my[n] + m_vy[n]);

        m_mx[n] = (short)(m_mx[n] + m_vx[n]);
    }

    /// <summary>
    /// Frees every slot on that cell, whether it was valid or not.
    /// </summary>
    public static void erase(int my, int mx) {
        for (int i = 0; i < size(); i++) {
            if (my == m_my[i] && mx == m_mx[i]) {
                erase(i);
            }
        }
    }

    public static void erase(int n) {
        m_sb[n] = -1;
    }

    public static byte isValid(int i) {
        byte result;

        if (size() <= i) {
            result = 0;
        } else if (m_sb[i] >= 0) {
            result = 1;
        } else {
            result = 0;
        }

        return result;
    }

    public static void @remove(int n) {
        m_sb[n] = -1;
    }

    /// <summary>
    /// Frees every slot carrying key sb at once.
    /// </summary>
    public static void removeStBuild(int sb) {
        for (int i = 0; i < size(); i++) {
            if (m_sb[i] == sb) {
                m_sb[i] = -1;
            }
        }
    }

    public static void resize(int i) {
        m_sb = TUJLib.arrayresize(m_sb, i, -1);

        m_my = TUJLib.arrayresize(m_my, i);

        m_mx = TUJLib.arrayresize(m_mx, i);

        m_vy = TUJLib.arrayresize(m_vy, i);

        m_vx = TUJLib.arrayresize(m_vx, i);
    }

    public static int size() {
        int result = m_sb.Length;

        return result;
    }
}
