
internal class Property {
    public static int m_max;

    public static short[] m_bi;

    public static int @add(int bi) {
        int index = 0;

        while (index < size() && isValid(index) != 0) {
            index = index + 1;
        }

        if (index == size()) {
            resize(index + 1);
        }

        m_bi[index] = (short)bi;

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

    public static byte isValid(int i) {
        byte result;

        // An index past the end and a negative entry both count as free.
        if (i >= 0 && i < size() && m_bi[i] >= 0) {
            result = 1;
        } else {
            result = 0;
        }

        return result;
    }

    public static void @remove(int n) {
        if (isValid(n) != 0) {
            m_bi[n] = -1;
        }
    }

    public static void remove_bi(int bi) {
        @remove(searchIndex_bi(bi));
    }

    public static void resize(int i) {
        m_bi = TUJLib.arrayresize(m_bi, i);
    }

    public static int searchIndex_bi(int bi) {
        for (int index = size() - 1; index >= 0; index--) {
            if (isValid(index) != 0 && m_bi[index] == bi) {
                return index;
            }
        }

        return -1;
    }

    public static int size() {
        int result = m_bi.Length;

        return result;
    }
}
