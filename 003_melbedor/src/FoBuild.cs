using System;

/// <summary>
/// Platform and yard buildings, each lying along one rail piece from (fz, fy, fx) to (tz, ty, tx)
/// and owned by a platform (Form) m_fo; kept in parallel arrays indexed by building number. A slot
/// is free while its m_fo is -1. m_typ is non-zero for a yard, m_ri is the rail the building lies
/// on and m_gym the year-month it was built.
/// </summary>
class FoBuild {

	public static sbyte[] m_typ;
	public static short[] m_fo;
	public static int[] m_ri;
	public static short[] m_fz;
	public static int[] m_fy;
	public static int[] m_fx;
	public static short[] m_tz;
	public static int[] m_ty;
	public static int[] m_tx;
	public static short[] m_gym;

	/// <summary>
	/// Returns the new building, or -1 when there is no rail (ri negative) or the rail already
	/// carries a building.
	/// </summary>
	public static int add(byte yard, int fo, int ri, int fz, int fy, int fx, int tz, int ty, int tx, int gym) {

		if (ri < 0 || searchIndex_rail(ri) >= 0) {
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

		m_typ[i] = (sbyte) yard;
		m_fo[i] = (short) fo;
		m_ri[i] = ri & Rail.MASK;
		m_fz[i] = (short) fz;
		m_fy[i] = fy;
		m_fx[i] = fx;
		m_tz[i] = (short) tz;
		m_ty[i] = ty;
		m_tx[i] = tx;
		m_gym[i] = (short) gym;

		return i;
	}

	/// <summary>
	/// Buildings with an end at (y, x), at any height; empty when there is none.
	/// </summary>
	public static int[] getAll_RYX(int y, int x) {

		int[] fb = new int[0];

		for (int i = 0; i < size(); i++) {

			if (isValid(i) != 0 && ((m_fy[i] == y && m_fx[i] == x) || (m_ty[i] == y && m_tx[i] == x))) {
				fb = TUJLib.arrayadd(fb, i);
			}
		}

		return fb;
	}

	/// <summary>
	/// Buildings using map cell (my, mx) with an end between the heights lz and hz.
	/// </summary>
	public static int[] getAllM_main(int my, int mx, int lz, int hz) {

		int[] fb = new int[0];

		for (int i = 0; i < size(); i++) {

			if (isValid(i) == 0) {
				continue;
			}
			if ((m_fz[i] < lz || hz < m_fz[i]) && (m_tz[i] < lz || hz < m_tz[i])) {
				continue;
			}
			if (TUJLib.searchIndex2(getUseMesh(i), my, mx) >= 0) {
				fb = TUJLib.arrayadd(fb, i);
			}
		}

		return fb;
	}

	/// <summary>
	/// 100 per unit of length, a yard 1 per unit (the estimate of MainCanvas.renewCostForm).
	/// </summary>
	public static int getCost(int n) {

		int cost = TUJLib.getLength(m_fz[n], m_fy[n], m_fx[n], m_tz[n], m_ty[n], m_tx[n]) * 100;

		if (isYard(n) != 0) {
			cost /= 100;
		}

		return cost;
	}

	public static int getCY(int n) {

		return (m_fy[n] + m_ty[n]) / 2;
	}

	public static int getCX(int n) {

		return (m_fx[n] + m_tx[n]) / 2;
	}

	public static int getFo(int n) {

		if (isValid(n) == 0) {
			return -1;
		}

		return m_fo[n];
	}

	/// <summary>
	/// The form index of a building, -1 for none.
	/// </summary>
	public static int getFI(int n) {

		return getFo(n);
	}

	/// <summary>
	/// Total length of a form's buildings in raw units (centimetres, as Rail.length_cm).
	/// </summary>
	public static int getFormTotalLength(int fi) {

		int len = 0;

		for (int i = 0; i < size(); i++) {

			if (isValid(i) != 0 && m_fo[i] == fi) {

				len += TUJLib.getLength(m_fz[i], m_fy[i], m_fx[i], m_tz[i], m_ty[i], m_tx[i]);
			}
		}

		return len;
	}

	/// <summary>
	/// The total length in 1/103680 cm, the unit of Train_rs positions.
	/// </summary>
	public static int getFormTotalLength_um(int fi) {

		return getFormTotalLength(fi) * 103680;
	}

	/// <summary>
	/// The earliest build month of the form's buildings; Int32.MaxValue when it has none.
	/// </summary>
	public static int getGYM_fi(int fi) {

		int gym = Int32.MaxValue;

		for (int i = 0; i < size(); i++) {

			if (isValid(i) != 0 && m_fo[i] == fi && m_gym[i] < gym) {
				gym = m_gym[i];
			}
		}

		return gym;
	}

	public static int getRI(int n) {

		return m_ri[n];
	}

	/// <summary>
	/// Both ends of a building as z, y, x triples; the building number may carry the end flag of
	/// Form.m_afb in bit 14. null for a negative number.
	/// </summary>
	public static int[] getRZYX(int fb) {

		if (fb < 0) {
			return null;
		}

		int n = fb & 16383;

		return new int[] { m_fz[n], m_fy[n], m_fx[n], m_tz[n], m_ty[n], m_tx[n] };
	}

	public static int[] getUseMesh(int n) {

		return Sub.getUseMeshRail(m_fy[n], m_fx[n], m_ty[n], m_tx[n], 19);
	}

	/// <summary>
	/// Book value in month ym of a form's buildings, written off over 40 years like StBuild.
	/// </summary>
	public static int getValue_fi(int fi, int ym) {

		int value = 0;

		for (int i = 0; i < size(); i++) {

			if (isValid(i) != 0 && m_fo[i] == fi) {

				value += Sub.getAssets(getCost(i), 40, ym - m_gym[i]);
			}
		}

		return value;
	}

	/// <summary>
	/// The height of the building's end at (y, x).
	/// </summary>
	public static int getZ(int n, int y, int x) {

		if (m_fy[n] == y && m_fx[n] == x) {
			return m_fz[n];
		}

		return m_tz[n];
	}

	public static byte isValid(int n) {

		if (n < 0 || n >= size()) {
			return 0;
		}

		if (m_fo[n] != -1) {
			return 1;
		}

		return 0;
	}

	public static byte isYard(int n) {

		if (isValid(n) != 0 && m_typ[n] != 0) {
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Frees the building between the two points and returns its form, with bit 14 set when the
	/// form has no building left; -1 when there is no such building.
	/// </summary>
	public static int remove(int fz, int fy, int fx, int tz, int ty, int tx) {

		return remove(searchIndex(fz, fy, fx, tz, ty, tx));
	}

	public static int remove_rail(int ri) {

		return remove(searchIndex_rail(ri));
	}

	public static int remove(int n) {

		if (isValid(n) == 0) {
			return -1;
		}

		int fo = m_fo[n];
		m_fo[n] = -1;

		if (searchFoBuild_Form(fo) == null) {
			return fo | (1 << 14);
		}

		return fo;
	}

	public static void resize(int n) {

		// New slots are filled with -1 so they count as free.
		m_typ = TUJLib.arrayresize(m_typ, n);
		m_fo = TUJLib.arrayresize(m_fo, n, -1);
		m_ri = TUJLib.arrayresize(m_ri, n);
		m_fz = TUJLib.arrayresize(m_fz, n);
		m_fy = TUJLib.arrayresize(m_fy, n);
		m_fx = TUJLib.arrayresize(m_fx, n);
		m_tz = TUJLib.arrayresize(m_tz, n);
		m_ty = TUJLib.arrayresize(m_ty, n);
		m_tx = TUJLib.arrayresize(m_tx, n);
		m_gym = TUJLib.arrayresize(m_gym, n);
	}

	/// <summary>
	/// The form of the building on rail rb, whichever direction bit 30 gives; -1 for none.
	/// </summary>
	public static int searchForm_rail(int rb) {

		return getFo(searchIndex_rail(rb));
	}

	/// <summary>
	/// The buildings of form fo, or null when it has none.
	/// </summary>
	public static int[] searchFoBuild_Form(int fo) {

		int[] fb = null;

		for (int i = 0; i < size(); i++) {

			if (isValid(i) != 0 && m_fo[i] == fo) {
				fb = TUJLib.arrayadd(fb, i);
			}
		}

		return fb;
	}

	/// <summary>
	/// The form of a building with an end at (z, y, x), or -1.
	/// </summary>
	public static int searchFoIndex(int z, int y, int x) {

		for (int i = size() - 1; i >= 0; i--) {

			if (isValid(i) == 0) {
				continue;
			}
			if ((m_fz[i] == z && m_fy[i] == y && m_fx[i] == x) || (m_tz[i] == z && m_ty[i] == y && m_tx[i] == x)) {
				return m_fo[i];
			}
		}

		return -1;
	}

	/// <summary>
	/// The forms with a building end at (y, x), at any height, each once.
	/// </summary>
	public static int[] searchFoIndex(int y, int x) {

		int[] fb = getAll_RYX(y, x);

		for (int i = fb.Length - 1; i >= 0; i--) {
			fb[i] = m_fo[fb[i]];
		}

		return TUJLib.eraseRepeat(fb);
	}

	/// <summary>
	/// The forms using any of the four map cells that meet at the raw point (gy, gx), as
	/// StBuild.searchStIndex_gyx.
	/// </summary>
	public static int[] searchFoIndex_gyx(int gy, int gx) {

		int[] myx = null;

		int my = gy / Map.m_ms;
		int mx = gx / Map.m_ms;

		myx = TUJLib.arrayadd(myx, my, mx);
		myx = TUJLib.arrayadd(myx, my, mx - 1);
		myx = TUJLib.arrayadd(myx, my - 1, mx);
		myx = TUJLib.arrayadd(myx, my - 1, mx - 1);

		return TUJLib.eraseRepeat(Form.searchIndex_myx(myx));
	}

	/// <summary>
	/// The forms using map cell (my, mx), at any height, each once.
	/// </summary>
	public static int[] searchFormIndex_myx(int my, int mx) {

		int[] fb = getAllM_main(my, mx, short.MinValue, short.MaxValue);

		for (int i = fb.Length - 1; i >= 0; i--) {
			fb[i] = m_fo[fb[i]];
		}

		return TUJLib.eraseRepeat(fb);
	}

	/// <summary>
	/// The building whose ends are the two points, in either order, or -1.
	/// </summary>
	public static int searchIndex(int fz, int fy, int fx, int tz, int ty, int tx) {

		for (int i = size() - 1; i >= 0; i--) {

			if (isValid(i) == 0) {
				continue;
			}
			if (m_fz[i] == fz && m_fy[i] == fy && m_fx[i] == fx && m_tz[i] == tz && m_ty[i] == ty && m_tx[i] == tx) {
				return i;
			}
			if (m_fz[i] == tz && m_fy[i] == ty && m_fx[i] == tx && m_tz[i] == fz && m_ty[i] == fy && m_tx[i] == fx) {
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// The building on rail ri; the direction bit 30 is ignored. -1 for none.
	/// </summary>
	public static int searchIndex_rail(int ri) {

		ri &= Rail.MASK;

		for (int i = size() - 1; i >= 0; i--) {

			if (isValid(i) != 0 && m_ri[i] == ri) {
				return i;
			}
		}

		return -1;
	}

	public static int size() {

		if (m_fo == null) {
			return 0;
		}

		return m_fo.Length;
	}
}
