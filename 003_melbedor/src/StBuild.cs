using System;

class StBuild : BaseBuild {

	public static StBuild[] obj;

	public short m_my;
	public short m_mx;
	public short m_st;
	public short m_gym;

	public StBuild(int my, int mx, int st, int gym) {

		m_my = (short) my;
		m_mx = (short) mx;
		m_st = (short) st;
		m_gym = (short) gym;
	}

	public StBuild() {
	}

	public static int add(int my, int mx, int st, int gym) {

		if (st < 0) {
			return -1;
		}

		int i;
		for (i = 0; i < size(); i++) {
			if (isValid(i) == 0) {
				break;
			}
		}

		if (i == size()) {
			resize(i + 1);
		}

		obj[i] = new StBuild(my, mx, st, gym);

		return i;
	}

	public static void changeStation(int f, int t) {

		for (int i = 0; i < size(); i++) {

			if (isValid(i) != 0 && obj[i].m_st == f) {

				obj[i].m_st = (short) t;
			}
		}
	}

	public static int count() {

		int cnt = 0;

		for (int i = size() - 1; i >= 0; i--) {

			if (isValid(i) != 0) {
				cnt++;
			}
		}

		return cnt;
	}

	public override double getAngle() {

		return 0.0;
	}

	public override int getRCY() {

		// Adds half a cell to the cell's top-left pixel to get its centre.
		return getRY() + Map.m_ms / 2;
	}

	public override int getRCX() {

		return getRX() + Map.m_ms / 2;
	}

	public int getRY() {

		return m_my * Map.m_ms;
	}

	public int getRX() {

		return m_mx * Map.m_ms;
	}

	public static int getGYM_si(int si) {

		int gym = Int32.MaxValue;

		for (int i = 0; i < size(); i++) {

			if (isValid(i) != 0 && obj[i].m_st == si) {

				if (obj[i].m_gym < gym) {
					gym = obj[i].m_gym;
				}
			}
		}

		return gym;
	}

	public static int getCost() {

		return 300000;
	}

	public static Vector getList(int y, int x, int ly, int lx, int[] ex) {

		StBuild obj;
		int i;

		Vector res = null;

		obj = null;

		// Converts both the origin and the extent from pixels to cells with integer division. For
		// example, with m_ms 16, y 40 and ly 32 give rows 2 and 3.
		int my = y / Map.m_ms;
		int mx = x / Map.m_ms;

		ly = ly / Map.m_ms;
		lx = lx / Map.m_ms;

		res = new Vector();

		for (i = size() - 1; i >= 0; i--) {

			if (isValid(i) == 0) {
				continue;
			}

			obj = StBuild.obj[i];

			if (my <= obj.m_my && mx <= obj.m_mx && obj.m_my < my + ly && obj.m_mx < mx + lx) {

				// Skips buildings whose (m_my, m_mx) appears in ex through TUJLib.searchIndex2.
				if (TUJLib.searchIndex2(ex, obj.m_my, obj.m_mx) >= 0) {

					continue;
				}

				res.addElement((StBuild) obj);
			}
		}

		return res;
	}

	public static Vector getListBYX(int by, int bx, int bs, int[] ex) {

		// Block (by, bx) of size bs starts at by*bs, bx*bs, so this gives the buildings in one
		// square block.
		return getList(by * bs, bx * bs, bs, bs, ex);
	}

	public int getPassageMonth(int ym) {

		return ym - m_gym;
	}

	public static int getSt(int i) {

		if (isValid(i) != 0) {
			return obj[i].m_st;
		}

		return -1;
	}

	public int getValue(int ym) {

		// The age in months since m_gym, with the fixed cost of 300000 and 40, goes to
		// Sub.getAssets.
		return (int) Sub.getAssets(getCost(), 40, getPassageMonth(ym));
	}

	public static int getValue_si(int si, int ym) {

		int value = 0;

		for (int i = 0; i < size(); i++) {

			if (isValid(i) != 0 && obj[i].m_st == si) {

				value += (int) obj[i].getValue(ym);
			}
		}

		return value;
	}

	public static byte isValid(int i) {

		if (0 <= i && i < size() && obj[i] != null) {

			return 1;
		}

		return 0;
	}

	public static int remove(int my, int mx) {

		// Returns the found slot even when it is -1, in which case nothing is removed.
		int idx = searchIndex(my, mx);

		remove(idx);

		return idx;
	}

	public static byte remove(int i) {

		if (isValid(i) != 0) {

			obj[i] = null;

			return 1;
		}

		return 0;
	}

	public static void resize(int n) {

		StBuild[] obj = null;

		obj = new StBuild[n];

		// Keeps the first min(n, old length) entries. Growing leaves the new slots null (free),
		// and shrinking drops the tail.
		if (n > 0 && StBuild.obj != null) {

			int size;

			if (n < StBuild.obj.Length) {
				size = n;
			} else {
				size = StBuild.obj.Length;
			}

			JSystem.arraycopy(StBuild.obj, 0, obj, 0, size);
		}

		StBuild.obj = obj;
	}

	public static int searchIndex(int[] myx) {

		// Tests the (my, mx) pairs from the last pair backwards and returns the first building
		// hit, or -1.
		for (int i = myx.Length - 2; i >= 0; i -= 2) {

			int val = searchIndex(myx[i], myx[i + 1]);

			if (val >= 0) {
				return val;
			}
		}

		return -1;
	}

	public static int searchIndex(int z, int y, int x) {

		// z is ignored, since buildings are located by cell only.
		return searchIndex(Map.RtoM(y), Map.RtoM(x));
	}

	public static int searchIndex(int my, int mx) {

		for (int i = size() - 1; i >= 0; i--) {

			if (isValid(i) != 0 && obj[i].m_my == my && obj[i].m_mx == mx) {

				return i;
			}
		}
		
		return -1;
	}

	public static int[] searchIndex_ryx(int y, int x) {

		int[] idx = null;

		int my = y / Map.m_ms;
		int mx = x / Map.m_ms;

		idx = new int[0];

		int i;
		// Checks the four cells that share the corner at (my, mx), so a pixel point near a cell
		// edge still finds adjacent buildings.
		i = searchIndex(my - 1, mx - 1);
		if (i >= 0) {
			idx = TUJLib.arrayadd(idx, i);
		}

		i = searchIndex(my - 1, mx);
		if (i >= 0) {
			idx = TUJLib.arrayadd(idx, i);
		}

		i = searchIndex(my, mx - 1);
		if (i >= 0) {
			idx = TUJLib.arrayadd(idx, i);
		}

		i = searchIndex(my, mx);
		if (i >= 0) {
			idx = TUJLib.arrayadd(idx, i);
		}

		return idx;
	}

	public static int searchStation(int sn) {

		for (int i = 0; i < size(); i++) {

			if (isValid(i) != 0 && obj[i].m_st == sn) {

				return i;
			}
		}

		return -1;
	}

	public static int[] searchStIndex(int my, int mx) {
	
		int[] idx = null;

		idx = new int[0];

		int b = searchIndex(my, mx);

		if (b >= 0) {

			// Gives a zero- or one-element array so that callers can concatenate results from
			// several cells.
			idx = TUJLib.arrayadd(idx, obj[b].m_st);
		}

		return idx;
	}

	public static int searchStIndex(int z, int y, int x) {

		return getSt(searchIndex(z, y, x));
	}

	public static int[] searchStIndex_gyx(int gy, int gx) {

		int[] idx = null;

		idx = new int[0];

		int my = gy / Map.m_ms;
		int mx = gx / Map.m_ms;

		// Station numbers of the four cells meeting at this point. The same station can appear
		// more than once.
		idx = TUJLib.arrayadd(idx, searchStIndex(my, mx));
		idx = TUJLib.arrayadd(idx, searchStIndex(my, mx - 1));
		idx = TUJLib.arrayadd(idx, searchStIndex(my - 1, mx));
		idx = TUJLib.arrayadd(idx, searchStIndex(my - 1, mx - 1));

		return idx;
	}

	public static int[] searchStIndexNeighbor(int my, int mx) {

		int[] idx = null;

		idx = new int[0];

		// Covers the 3×3 block centred on (my, mx), row by row.
		idx = TUJLib.arrayadd(idx, searchStIndex(my - 1, mx - 1));
		idx = TUJLib.arrayadd(idx, searchStIndex(my - 1, mx));
		idx = TUJLib.arrayadd(idx, searchStIndex(my - 1, mx + 1));
		idx = TUJLib.arrayadd(idx, searchStIndex(my, mx - 1));
		idx = TUJLib.arrayadd(idx, searchStIndex(my, mx));
		idx = TUJLib.arrayadd(idx, searchStIndex(my, mx + 1));
		idx = TUJLib.arrayadd(idx, searchStIndex(my + 1, mx - 1));
		idx = TUJLib.arrayadd(idx, searchStIndex(my + 1, mx));
		idx = TUJLib.arrayadd(idx, searchStIndex(my + 1, mx + 1));

		return idx;
	}

	public static int size() {

		if (obj == null) {
			return 0;
		}

		return obj.Length;
	}

	/// <summary>
	/// A free slot is saved as -1 in all four arrays; setAry_gym, the last one loaded, frees it again.
	/// </summary>
	public static short[] getAry_st() {

		short[] src = null;

		src = new short[obj.Length];

		for (int i = 0; i < obj.Length; i++) {

			src[i] = (obj[i] == null) ? (short)-1 : obj[i].m_st;
		}

		return src;
	}
	public static short[] getAry_my() {

		short[] src = null;

		src = new short[obj.Length];

		for (int i = 0; i < obj.Length; i++) {

			src[i] = (obj[i] == null) ? (short)-1 : obj[i].m_my;
		}

		return src;
	}
	public static short[] getAry_mx() {

		short[] src = null;

		src = new short[obj.Length];

		for (int i = 0; i < obj.Length; i++) {

			src[i] = (obj[i] == null) ? (short)-1 : obj[i].m_mx;
		}

		return src;
	}
	public static short[] getAry_gym() {

		short[] src = null;

		src = new short[obj.Length];

		for (int i = 0; i < obj.Length; i++) {

			src[i] = (obj[i] == null) ? (short)-1 : obj[i].m_gym;
		}

		return src;
	}

	public static void setAry(int size) {

		// Rebuilds the pool with a blank object in every slot so that the setAry_* loaders can
		// fill their fields. src arrays longer than size would overrun obj.
		resize(size);

		for (int i = 0; i < size; i++) {

			obj[i] = new StBuild();
		}
	}

	public static void setAry_st(short[] src) {

		for (int i = 0; i < src.Length; i++) {

			obj[i].m_st = src[i];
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

	public static void setAry_gym(short[] src) {

		for (int i = 0; i < src.Length; i++) {

			obj[i].m_gym = src[i];
			// This needs setAry_st to have run already, so that the saved -1 station frees the
			// slot.
			if (obj[i].m_st < 0) obj[i] = null;
		}
	}
}
