/*
 * Keeps every placed building in the static slot array obj, where a null slot is free and @add
 * reuses it before the array grows by one. m_id, m_owner, m_uiDL and m_bDL run parallel to obj and
 * are resized with it, so one index names the same building in each. Owned buildings also get a
 * Property entry, which @remove drops again. Each building sits on one map cell, which getRY and
 * getRX turn into the cell centre, and nextHouse and nextOffice share the cursor m_ni to walk the
 * slots round-robin.
 */
using System;

internal class Building : BaseBuild {
    /// <summary>
    /// A null slot is free; size() is this array's length.
    /// </summary>
    public static Building[] obj;

    /// <summary>
    /// Shared cursor of nextHouse and nextOffice; renewOwner resets it to 0.
    /// </summary>
    public static int m_ni;

    public sbyte m_type;

    public short m_my;

    public short m_mx;

    /// <summary>
    /// Angle in steps of π / 60 radians.
    /// </summary>
    public sbyte m_an3;

    public static int[] m_id;

    public static sbyte[] m_owner;

    public static uint[] m_uiDL;

    public static byte[] m_bDL;

    /// <summary>
    /// Removes any building already on (my, mx), including its Property entry, before this one
    /// takes the cell.
    /// </summary>
    public Building(int my, int mx, int t, int a3) {
        @remove(my, mx);

        m_my = (short)my;

        m_mx = (short)mx;

        m_type = (sbyte)t;

        m_an3 = (sbyte)a3;
    }

    public Building() {
    }

    /// <summary>
    /// Reuses the lowest null slot, growing obj and its parallel arrays by one when none is free.
    /// An owner of 0 or more also adds a Property entry for the slot.
    /// </summary>
    public static int @add(int my, int mx, int t, int id, int owner) {
        int index = 0;

        while (index < size() && isValid(index) != 0) {
            index = index + 1;
        }

        if (index == size()) {
            resize(index + 1);
        }

        add_main(my, mx, t, id, owner, index);

        if (owner >= 0) {
            Property.@add(index);
        }

        return index;
    }

    /// <summary>
    /// Does not grow the arrays, so a must already be below size(). The road angle is divided by 3
    /// with integer division.
    /// </summary>
    public static void add_main(int my, int mx, int t, int id, int owner, int a) {
        obj[a] = new Building(my, mx, t, Map.getRoadAngle(my, mx) / 3);

        m_id[a] = id;

        m_owner[a] = (sbyte)owner;
    }

    public static void clearDL(int n) {
        m_bDL[n] = 0;
    }

    /// <summary>
    /// Zeroes m_bDL only where m_uiDL is nonzero and leaves m_uiDL as it is; a null m_uiDL means
    /// there is nothing to clear.
    /// </summary>
    public static void clearDL() {
        if (m_uiDL == null) {
            return;
        }

        for (int i = m_uiDL.Length - 1; i >= 0; i--) {
            if (m_uiDL[i] != 0u) {
                clearDL(i);
            }
        }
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

    /// <summary>
    /// Example: an m_an3 of 30 gives 30 * π / 60 = π / 2.
    /// </summary>
    public override double getAngle() {
        double angle = m_an3 * Math.PI / 60d;

        return angle;
    }

    public override int getRCY() {
        int result = getRY();

        return result;
    }

    public override int getRCX() {
        int result = getRX();

        return result;
    }

    /// <summary>
    /// Cell centre: with Sub.m_iMS 16 and m_my 3 this is 48 + 8 = 56.
    /// </summary>
    public int getRY() {
        int result = m_my * Sub.m_iMS + Sub.m_iMS / 2;

        return result;
    }

    public int getRX() {
        int result = m_mx * Sub.m_iMS + Sub.m_iMS / 2;

        return result;
    }

    /// <summary>
    /// Turns the area into a cell rectangle with integer division by Map.m_ms. It keeps buildings
    /// of type typ whose cell lies in [top, top + ly) by [left, left + lx) and is not found in ex.
    /// The scan runs downward, so the Vector is in descending slot order. Example: y 100, ly 64 and
    /// Map.m_ms 16 give rows 6 to 9.
    /// </summary>
    public static Vector getList(int y, int x, int ly, int lx, int[] ex, int typ) {
        int top = y / Map.m_ms;

        int left = x / Map.m_ms;

        ly = ly / Map.m_ms;

        lx = lx / Map.m_ms;

        Vector list = new Vector();

        for (int i = size() - 1; i >= 0; i--) {
            if (isValid(i) == 0) {
                continue;
            }

            Building building = obj[i];

            if (top <= building.m_my && left <= building.m_mx && building.m_my < top + ly && building.m_mx < left + lx && building.m_type == typ) {
                if (TUJLib.searchIndex2(ex, (int)building.m_my, (int)building.m_mx) >= 0) {
                    continue;
                }

                list.addElement(building);
            }
        }

        return list;
    }

    public static Vector getListBYX(int by, int bx, int bs, int[] ex, int typ) {
        Vector list = getList(by * bs, bx * bs, bs, bs, ex, typ);

        return list;
    }

    public static int getType(int my, int mx) {
        int type;

        int index = searchIndex_myx(my, mx);

        if (index < 0) {
            type = -1;
        } else {
            type = obj[index].m_type;
        }

        return type;
    }

    /// <summary>
    /// Resets only obj; the parallel arrays keep their old contents until the next resize.
    /// </summary>
    public static void init() {
        obj = new Building[0];
    }

    /// <summary>
    /// Replaces m_uiDL and m_bDL with zeroed arrays sized to the current slot count.
    /// </summary>
    public static void init_ary() {
        clearDL();

        m_uiDL = new uint[size()];

        m_bDL = new byte[size()];
    }

    /// <summary>
    /// A cell of map type 2 always gives 1; any other cell gives 1 only when a building stands on
    /// it with an owner of 0 or more.
    /// </summary>
    public static byte isOwner(int my, int mx) {
        int mapType = Map.getTyp(my, mx);

        int index = searchIndex_myx(my, mx);

        if (mapType != 2) {
            if (index < 0 || m_owner[index] < 0) {
                return 0;
            }
        }

        return 1;
    }

    /// <summary>
    /// Starts at the slot after m_ni, wraps past the end to 0, and over size() steps checks each
    /// slot once; it returns -1 when no valid house is found. A negative m_ni is set to 0 without
    /// stepping, so slot 0 is checked first. Example: with size 5, an m_ni of 4 steps to 5 and
    /// wraps to 0.
    /// </summary>
    public static int nextHouse() {
        for (int remaining = size(); remaining > 0; remaining--) {
            if (m_ni >= 0) {
                m_ni = m_ni + 1;
            }

            if (m_ni < 0 || m_ni >= size()) {
                m_ni = 0;
            }

            if (isValid(m_ni) != 0 && Map.isHouse((int)obj[m_ni].m_type) != 0) {
                return m_ni;
            }
        }

        return -1;
    }

    /// <summary>
    /// Shares m_ni with nextHouse, so mixed calls continue from the last slot either one returned.
    /// </summary>
    public static int nextOffice() {
        for (int remaining = size(); remaining > 0; remaining--) {
            if (m_ni >= 0) {
                m_ni = m_ni + 1;
            }

            if (m_ni < 0 || m_ni >= size()) {
                m_ni = 0;
            }

            if (isValid(m_ni) != 0 && Map.isOffice((int)obj[m_ni].m_type) != 0) {
                return m_ni;
            }
        }

        return -1;
    }

    public static byte isValid(int i) {
        byte result;

        if (i < 0 || size() <= i) {
            result = 0;
        } else if (obj[i] != null) {
            result = 1;
        } else {
            result = 0;
        }

        return result;
    }

    public static void @remove(int my, int mx) {
        @remove(searchIndex_myx(my, mx));
    }

    /// <summary>
    /// Clears only the slot and its Property entry; m_id and m_owner keep their values until
    /// add_main overwrites them.
    /// </summary>
    public static void @remove(int n) {
        if (isValid(n) != 0) {
            obj[n] = null;

            Property.remove_bi(n);
        }
    }

    /// <summary>
    /// Grows m_owner to the slot count, padding with -1, then sets owner 0 for each building that a
    /// valid Property entry points at; other entries keep what they held.
    /// </summary>
    public static void renewOwner() {
        if (m_owner == null || m_owner.Length < size()) {
            m_owner = TUJLib.arrayresize(m_owner, size(), -1);
        }

        for (int i = Property.size() - 1; i >= 0; i--) {
            if (Property.isValid(i) != 0) {
                m_owner[(int)Property.m_bi[i]] = 0;
            }
        }

        m_ni = 0;
    }

    /// <summary>
    /// Copies the first min(old length, n) slots, so shrinking drops the highest ones; with obj
    /// null, every slot starts empty.
    /// </summary>
    public static void resize(int n) {
        Building[] resized = new Building[n];

        if (n > 0 && obj != null) {
            int length;

            if (obj.Length < n) {
                length = obj.Length;
            } else {
                length = n;
            }

            Array.Copy(obj, 0, resized, 0, length);
        }

        obj = resized;

        m_id = TUJLib.arrayresize(m_id, n);

        m_owner = TUJLib.arrayresize(m_owner, n, -1);

        m_uiDL = TUJLib.arrayresize(m_uiDL, n);

        m_bDL = TUJLib.arrayresize(m_bDL, n);
    }

    /// <summary>
    /// Returns the lowest slot on that cell, or -1.
    /// </summary>
    public static int searchIndex_myx(int my, int mx) {
        for (int index = 0; index < size(); index++) {
            if (isValid(index) == 0) {
                continue;
            }

            if (obj[index].m_my == my && obj[index].m_mx == mx) {
                return index;
            }
        }

        return -1;
    }

    public static int size() {
        int result = obj.Length;

        return result;
    }

    /// <summary>
    /// An empty slot is saved as -1 in all four arrays; setAry_an3, the last one loaded, empties
    /// it again.
    /// </summary>
    public static short[] getAry_my() {
        short[] values = new short[obj.Length];

        for (int i = 0; i < obj.Length; i++) {
            values[i] = (obj[i] == null) ? (short)-1 : obj[i].m_my;
        }

        return values;
    }

    public static short[] getAry_mx() {
        short[] values = new short[obj.Length];

        for (int i = 0; i < obj.Length; i++) {
            values[i] = (obj[i] == null) ? (short)-1 : obj[i].m_mx;
        }

        return values;
    }

    public static sbyte[] getAry_type() {
        int length = obj.Length;

        sbyte[] values = new sbyte[length];

        for (int i = length - 1; i >= 0; i--) {
            values[i] = (obj[i] == null) ? (sbyte)-1 : obj[i].m_type;
        }

        return values;
    }

    public static sbyte[] getAry_an3() {
        sbyte[] values = new sbyte[obj.Length];

        for (int i = 0; i < obj.Length; i++) {
            values[i] = (obj[i] == null) ? (sbyte)-1 : obj[i].m_an3;
        }

        return values;
    }

    /// <summary>
    /// Fills every slot with an empty Building so the setAry_ loaders can assign fields; it must
    /// run before them, with size at least each source array's length.
    /// </summary>
    public static void setAry(int size) {
        resize(size);

        for (int i = 0; i < size; i++) {
            obj[i] = new Building();
        }
    }

    public static void setAry_my(short[] src) {
        for (int i = 0; i < src.Length; i++) {
            obj[i].m_my = src[i];
        }
    }

    public static void setAry_mx(short[] src) {
        for (int i = 0; i < src.Length; i++) {
            obj[i].m_mx = src[i];
        }
    }

    public static void setAry_type(sbyte[] src) {
        for (int i = 0; i < src.Length; i++) {
            obj[i].m_type = src[i];
        }
    }

    public static void setAry_an3(sbyte[] src) {
        for (int i = 0; i < src.Length; i++) {
            obj[i].m_an3 = src[i];
            if (obj[i].m_type < 0) obj[i] = null;
        }
    }
}
