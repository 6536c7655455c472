/*
 * Keeps a pool of platform forms as parallel static arrays indexed by slot: station in m_st,
 * number within the station in m_no, a block of Sub.getDiaCount() departure-schedule bytes in
 * m_DD, and two FoBuild entries in m_afb. A slot is live while its m_st is not -1, and add reuses
 * the first free slot before growing every array by one through resize. Most geometry, value and
 * age queries are handed on to FoBuild by slot index, and rail ids come back with bit 30 toggled
 * by bit 14 of the stored FoBuild entry. m_st must exist before init_ary, since size() reads its
 * length.
 */
using System;

class Form {

	public static short[] m_st;
	public static sbyte[] m_no;
	public static sbyte[] m_DD;
	public static short[] m_afb;

	public static void init_ary() {

		m_afb = new short[size() * 2];
	}

	public static int add(int st) {

		int i;

		if (st == -1) {
			return -1;
		}

		for (i = 0; i < size(); i++) {
			if (isValid(i) == 0) {
				break;
			}
		}

		if (i == size()) {
			resize(i + 1);
		}

		// The station is stored before numbering so the scan below also visits slot i, whose m_no
		// of 0 makes 1 the lowest number.
		m_st[i] = (short) st;

		int no = 0;
		m_no[i] = 0;

		// The new platform's number is one more than the highest number held by any live platform
		// of the same station, or 1 if it is the first.
		for (int j = 0; j < size(); j++) {
			if (isValid(j) != 0 && m_st[j] == st && no <= m_no[j]) {
				no = m_no[j] + 1;
			}
		}
		m_no[i] = (sbyte) no;

		// Fills the new form's default schedule. For example, with s_sbDiaUnit 10, n is 24: slots
		// 0 to 22 get 1, slot 23 gets 33 (1 after the 0x1f mask in getLeaveWait), and every later
		// slot gets 3.
		int n = 240 / Sub.s_sbDiaUnit;
		for (int j = 0; j < n - 1; j++) {

			m_DD[i * Sub.getDiaCount() + j] = 1;
		}
		m_DD[i * Sub.getDiaCount() + n - 1] = 33;
		for (int j = n; j < Sub.getDiaCount(); j++) {

			m_DD[i * Sub.getDiaCount() + j] = 3;
		}

		// Both ends start unset at -1, so getRI gives -1 until FoBuild entries are attached with
		// setFB.
		setFB(i, 0, -1);
		setFB(i, 1, -1);
		
		return i;
	}

	/// <summary>
	/// Uses the form fo when it is given. Otherwise it uses an existing form at the from point,
	/// then one at the to point, and only then creates a new form for st. It returns FoBuild.add's
	/// index, not the form.
	/// </summary>
	public static int addFoBuild(byte yard, int st, int fo, int ri, int fz, int fy, int fx, int tz, int ty, int tx, int gym) {

		if (st == -1) {
			return -1;
		}

		// Form が非存在の場合は作成する

		if (fo < 0) {
			fo = FoBuild.searchFoIndex(fz, fy, fx);
		}
		
		if (fo == -1) {
			fo = FoBuild.searchFoIndex(tz, ty, tx);
		}
		
		if (fo == -1) {
			fo = add(st);
		}

		// FoBuild の登録

		int fb = FoBuild.add(yard, fo, ri, fz, fy, fx, tz, ty, tx, gym);

		return fb;
	}

	public static void changeStation(int f, int t) {

		for (int i = 0; i < size(); i++) {

			if (m_st[i] == f) {

				m_st[i] = (short) t;
			}
		}
	}

	public static void copyDia(int n, sbyte[] sba) {

		// Copies the schedule block of form n into sba, which must hold at least getDiaCount()
		// bytes; pasteDia writes such a buffer back.
		for (int i = 0; i < Sub.getDiaCount(); i++) {

			sba[i] = m_DD[n * Sub.getDiaCount() + i];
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

	public static sbyte getDD(int n, int t) {

		// Reading past the end grows all arrays first, so a query on a new index has the side
		// effect of adding empty slots.
		if (size() <= n) {
			resize(n + 1);
		}

		return m_DD[n * Sub.getDiaCount() + t];
	}

	/// <summary>
	/// Ticks from t to the next departure at platform n: a dia slot whose value (low 5 bits) is v
	/// has v departures spread evenly over it, 0 none, so a train's departures come round at the
	/// same times of day (Train.leave finds its cycle by them). -1 when no slot has any.
	/// </summary>
	public static int getLeaveWait(int n, long t) {

		// u is the ticks in one schedule slot and s the slot holding t. The loop runs
		// getDiaCount()+1 slots so that the current slot is tried again once the schedule wraps.
		// For example, with u 3600, t 5000 and v 2 in slot 1, the candidates are 3600 and 5400, so
		// it returns 400.
		long u = Sub.s_sbDiaUnit * 3600L;
		long s = t / u;

		for (int i = 0; i <= Sub.getDiaCount(); i++, s++) {

			int v = getDD(n, (int) (s % Sub.getDiaCount())) & 0x1f;

			for (int k = 0; k < v; k++) {

				if (s * u + u * k / v > t) {
					return (int) (s * u + u * k / v - t);
				}
			}
		}

		return -1;
	}

	public static int[] getRZYX(int n) {

		int[] myx1 = FoBuild.getRZYX(getFB(n, 0));
		int[] myx2 = FoBuild.getRZYX(getFB(n, 1));

		return TUJLib.arrayadd(myx1, myx2);
	}

	public static int getGYM(int n) {

		return FoBuild.getGYM_fi(n);
	}

	public static int getGYM_si(int si) {

		// Stays Int32.MaxValue when no live form belongs to station si.
		int gym = Int32.MaxValue;

		for (int i = 0; i < size(); i++) {

			if (isValid(i) != 0 && m_st[i] == si) {

				if (FoBuild.getGYM_fi(i) < gym) {
					gym = FoBuild.getGYM_fi(i);
				}
			}
		}

		return gym;
	}

	public static int getLength(int n) {

		return FoBuild.getFormTotalLength(n);
	}

	public static int getLength_um(int n) {

		return FoBuild.getFormTotalLength_um(n);
	}

	public static int getFB(int n, int p) {

		if (isValid(n) == 0) {
			return -1;
		}

		return m_afb[n * 2 + p];
	}

	public static int getRI(int n, int p) {

		int fb = getFB(n, p);

		if (fb < 0) {
			return -1;
		}

		// Only the low 14 bits index FoBuild. Bit 14 is moved up to bit 30 and XORed into the rail
		// id.
		int ri = FoBuild.getRI(fb & 16383);

		return (ri ^ ((fb & 16384) << 16));
	}

	public static int getSt(int n) {

		if (isValid(n) != 0) {
			return m_st[n];
		}

		return -1;
	}

	public static int getSt_fb(int fb) {

		return getSt(FoBuild.getFo(fb));
	}

	public static int getValue(int n, int ym) {

		return FoBuild.getValue_fi(n, ym);
	}

	public static int getValue_si(int si, int ym) {

		int value = 0;

		for (int i = 0; i < size(); i++) {

			if (m_st[i] == si) {

				value += getValue(i, ym);
			}
		}

		return value;
	}

	public static byte isUseRail(int n, int ri) {

		// Masking to the low 30 bits drops the flag that getRI added, so either orientation counts
		// as a match.
		if ((getRI(n, 0) & ((1 << 30) - 1)) != ri && (getRI(n, 1) & ((1 << 30) - 1)) != ri) {

			return 0;
		} else {

			return 1;
		}
	}

	public static byte isYard(int i) {

		return FoBuild.isYard(getFB(i, 0) & 16383);
	}

	public static byte isValid(int i) {

		if (i < 0 || i >= size()) {
			return 0;
		}

		if (m_st[i] != -1) {

			return 1;
		} else {

			return 0;
		}
	}

	public static void pasteDia(int n, sbyte[] sba) {

		for (int i = 0; i < Sub.getDiaCount(); i++) {

			m_DD[n * Sub.getDiaCount() + i] = sba[i];
		}
	}

	public static int remove(int n) {

		if (isValid(n) == 0) {
			return -1;
		}

		// Only m_st is cleared. The other arrays keep their old contents until add reuses the
		// slot.
		int st = m_st[n];
		m_st[n] = -1;

		return st;
	}

	public static int remove_rail(int ri) {

		int fb = FoBuild.remove_rail(ri);

		// Bit 14 of FoBuild.remove_rail's result decides whether a form index in the low 14 bits
		// is present. The form itself is left in place here.
		if ((fb & (1 << 14)) == 0) {
			return -1;
		}

		return getSt(fb & 16383);
	}

	public static int removeFoBuild(int fz, int fy, int fx, int tz, int ty, int tx) {

		int fb = FoBuild.remove(fz, fy, fx, tz, ty, tx);

		// Bit 14 of the result marks that the form in the low 14 bits is to be removed as well.
		if ((fb & 1 << 14) != 0) {
			remove(fb & 16383);
		}

		return fb;
	}

	public static int removeFoBuild_rail(int ri) {

		int fb = FoBuild.remove_rail(ri);

		if ((fb & 1 << 14) != 0) {
			remove(fb & 16383);
		}

		return fb;
	}

	public static void resize(int i) {

		m_st = TUJLib.arrayresize(m_st, i, -1);
		m_no = TUJLib.arrayresize(m_no, i);
		m_DD = TUJLib.arrayresize(m_DD, i * Sub.getDiaCount(), 2);
		m_afb = TUJLib.arrayresize(m_afb, i * 2);
	}

	public static int searchFoBuild(int rib, int n) {

		// Toggles bit 30 and looks for another live form, skipping n, that has this id at either
		// end. It then returns the FoBuild index at that form's opposite end.
		rib = rib ^ (1 << 30);

		for (int i = size() - 1; i >= 0; i--) {

			if (isValid(i) == 0) {
				continue;
			}

			if (i == n) {
				continue;
			}

			if (getRI(i, 0) == rib) {

				return getFB(i, 1) & 16383;
			} else if (getRI(i, 1) == rib) {

				return getFB(i, 0) & 16383;
			}
		}

		return -1;
	}

	public static int searchIndex_rib(int rib, int n) {

		return FoBuild.getFI(searchFoBuild(rib, n));
	}

	public static int searchIndex(int z, int y, int x) {

		return FoBuild.searchFoIndex(z, y, x);
	}

	public static int[] searchIndex(int y, int x) {

		return FoBuild.searchFoIndex(y, x);
	}

	public static int[] searchIndex_myx(int[] myx) {

		int[] fi = null;

		fi = new int[0];

		// Walks the (y, x) pairs from last to first and concatenates the form indices found at
		// each, so duplicates may remain.
		for (int i = myx.Length - 2; i >= 0; i -= 2) {

			fi = TUJLib.arrayadd(fi, searchIndex_myx(myx[i], myx[i + 1]));
		}

		return fi;
	}

	public static int[] searchIndex_myx(int my, int mx) {

		return FoBuild.searchFormIndex_myx(my, mx);
	}

	public static int[] searchIndex_gyx(int gy, int gx) {

		return FoBuild.searchFoIndex_gyx(gy, gx);
	}

	public static int searchIndex_ri(int ri) {

		int val = FoBuild.searchIndex_rail(ri);

		if (val >= 0) {

			// The low 14 bits of the rail search result index FoBuild.m_fo, which gives the form.
			return FoBuild.m_fo[val & 16383];
		}

		return -1;
	}

	public static int[] searchFoBuild_Station(int sn) {

		for (int i = 0; i < size(); i++) {

			if (isValid(i) != 0 && m_st[i] == sn) {

				return FoBuild.searchFoBuild_Form(i);
			}
		}

		return null;
	}

	public static int searchStIndex(int y, int x) {

		return getSt(searchIndex(-1, y, x));
	}

	public static int[] searchStIndex_myx(int my, int mx) {

		return getSt(searchIndex_myx(my, mx));
	}

	public static int[] searchStIndex_gyx(int gy, int gx) {

		return getSt(searchIndex_gyx(gy, gx));
	}

	/// <summary>
	/// The stations of the forms in idx, each once.
	/// </summary>
	static int[] getSt(int[] idx) {

		// Overwrites the caller's array with station numbers in place before duplicates are
		// removed.
		for (int i = idx.Length - 1; i >= 0; i--) {
			
			idx[i] = m_st[idx[i]];
		}

		return TUJLib.eraseRepeat(idx);
	}

	public static void setFB(int n, int p, int v) {

		m_afb[n * 2 + p] = (short) v;
	}

	public static int size() {

		return m_st.Length;
	}


}
