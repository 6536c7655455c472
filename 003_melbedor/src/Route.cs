
internal class Route {
    public static int m_max;

    public static short[] m_sw;

    /// <summary>
    /// A duplicate returns the existing index and leaves its status word as it is.
    /// </summary>
    public static int @add(int fgy, int fgx, int tgy, int tgx) {
        for (int i = 0; i < size(); i++) {
            if (isValid(i) != 0 && fgy == m_sw[i * 5] && fgx == m_sw[i * 5 + 1] && tgy == m_sw[i * 5 + 2] && tgx == m_sw[i * 5 + 3]) {
                return i;
            }
        }

        int index = 0;

        while (index < size() && isValid(index) != 0) {
            index = index + 1;
        }

        // The capacity check uses the first free index, so with m_max 4 and slots 0 to 3 in use a
        // new route is refused, while a free hole below 4 is still reused.
        if (index >= m_max) {
            return -1;
        }

        if (index == size()) {
            resize(index + 1);
        }

        int offset = index * 5;

        m_sw[offset] = (short)fgy;

        m_sw[offset + 1] = (short)fgx;

        m_sw[offset + 2] = (short)tgy;

        m_sw[offset + 3] = (short)tgx;

        m_sw[offset + 4] = 0;

        return index;
    }

    public static int count() {
        int total = 0;

        for (int i = size() - 1; i >= 0; i--) {
            if (isValid(i) != 0) {
                total = total + 1;
            }
        }

        return total;
    }

    public static int getAddress(int n) {
        int address;

        if (isValid(n) == 0) {
            address = -1;
        } else {
            address = n * 5;
        }

        return address;
    }

    public static float getAngle(int n) {
        float angle = TUJLib.getAngle(getVY(n), getVX(n));

        return angle;
    }

    public static int[] getRYX(int n, int c) {
        if (n < 0 || size() <= n) {
            return null;
        }

        int[] position = new int[2];

        position[0] = m_sw[n * 5] * Map.m_ms + (int)(double)getVY(n, c);

        position[1] = m_sw[n * 5 + 1] * Map.m_ms + (int)(double)getVX(n, c);

        return position;
    }

    /// <summary>
    /// Checks only the bounds, not isValid, so a removed route still yields its stored start cell.
    /// </summary>
    public static int[] getRYX(int n) {
        if (n < 0 || size() <= n) {
            return null;
        }

        int[] position = new int[2];

        position[0] = m_sw[n * 5] * Map.m_ms;

        position[1] = m_sw[n * 5 + 1] * Map.m_ms;

        return position;
    }

    public static long getRYXq(int n, int c) {
        if (n < 0 || size() <= n) {
            return -1L;
        }

        int ry = m_sw[n * 5] * Map.m_ms + (int)(double)getVY(n, c);

        int rx = m_sw[n * 5 + 1] * Map.m_ms + (int)(double)getVX(n, c);

        return TUJLib.toLong(ry, rx);
    }

    public static float[] getRYXf(int n, int ft) {
        if (n < 0 || size() <= n) {
            return null;
        }

        float[] position = new float[2];

        position[0] = (float)((double)(float)(m_sw[n * 5] * Map.m_ms) + (double)getVY(n, ft));

        position[1] = (float)((double)(float)(m_sw[n * 5 + 1] * Map.m_ms) + (double)getVX(n, ft));

        return position;
    }

    public static int[] getRYXEnd(int n) {
        if (n < 0 || size() <= n) {
            return null;
        }

        int[] position = new int[2];

        position[0] = m_sw[n * 5 + 2] * Map.m_ms;

        position[1] = m_sw[n * 5 + 3] * Map.m_ms;

        return position;
    }

    public static int getFY(int n) {
        int result;

        if (isValid(n) != 0) {
            result = m_sw[n * 5];
        } else {
            result = -1;
        }

        return result;
    }

    public static int getFX(int n) {
        int result;

        if (isValid(n) != 0) {
            result = m_sw[n * 5 + 1];
        } else {
            result = -1;
        }

        return result;
    }

    /// <summary>
    /// All operands are integers, so the division truncates before the result becomes float.
    /// Example: sign 1, cnt 50 and getTSP2() 2 give 50 / 2 = 25, then 25 / 8 = 3.
    /// </summary>
    public static float getVY(int n, int cnt) {
        float result = getVYS(n) * cnt / Sub.getTSP2() / 8;

        return result;
    }

    public static int getVY(int n) {
        int result;

        if (isValid(n) != 0) {
            result = m_sw[n * 5 + 2] - m_sw[n * 5];
        } else {
            result = -1;
        }

        return result;
    }

    public static int getVYS(int n) {
        int result = TUJLib.getSign(getVY(n));

        return result;
    }

    public static float getVX(int n, int cnt) {
        float result = getVXS(n) * cnt / Sub.getTSP2() / 8;

        return result;
    }

    public static int getVX(int n) {
        int result;

        if (isValid(n) != 0) {
            result = m_sw[n * 5 + 3] - m_sw[n * 5 + 1];
        } else {
            result = -1;
        }

        return result;
    }

    public static int getVXS(int n) {
        int result = TUJLib.getSign(getVX(n));

        return result;
    }

    /// <summary>
    /// An i of 0 reads the start cell at n * 5, and an i of 1 reads the end cell at n * 5 + 2.
    /// </summary>
    public static int getType(int n, int i) {
        int type;

        if (isValid(n) == 0) {
            type = -1;
        } else {
            int offset = n * 5 + i * 2;

            type = Map.getTyp(m_sw[offset], m_sw[offset + 1]);
        }

        return type;
    }

    public static int getTYXAddress(int n) {
        int address = n * 5 + 2;

        return address;
    }

    public static void init() {
        resize(0);
    }

    public static byte isValid(int n) {
        byte result;

        if (n < 0 || n >= size()) {
            result = 0;
        } else if (m_sw[n * 5 + 4] != 32767) {
            result = 1;
        } else {
            result = 0;
        }

        return result;
    }

    public static void @remove(int n) {
        m_sw[n * 5 + 4] = 32767;
    }

    public static void resize(int n) {
        m_sw = TUJLib.arrayresize(m_sw, n * 5, 32767);
    }

    /// <summary>
    /// Manhattan length in cells times Sub.m_iMS, Sub.getTSP2() and 8. From (2, 3) to (5, 3), with
    /// Sub.m_iMS 16 and getTSP2() 2, this is 3 * 16 * 2 * 8 = 768, the cnt at which cnt / getTSP2()
    /// / 8 reaches 48 = 3 * 16.
    /// </summary>
    public static int getScheduledSpeed(int n) {
        int speed;

        if (isValid(n) == 0) {
            speed = -1;
        } else {
            int offset = n * 5;

            speed = (TUJLib.abs(m_sw[offset] - m_sw[offset + 2]) + TUJLib.abs(m_sw[offset + 1] - m_sw[offset + 3])) * Sub.m_iMS * Sub.getTSP2() * 8;
        }

        return speed;
    }

    public static int size() {
        int result = m_sw.Length / 5;

        return result;
    }
}
