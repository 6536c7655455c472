/*
 * This partial class handles map-tool costs and actions, switches between 2D, quarter and 3D
 * views, builds rail lists, lays out the function bar and runs the timer loop. The renewCost
 * methods work out m_sqwCost for the cell under the cursor, with -1 meaning the action is refused.
 * The build, remove and erase methods then charge that cost with addFund. The view methods share
 * the mode in m_sba[5], the zoom in m_iVA and the busy flag m_bPaint. wm_timer moves through boot,
 * resource loading and a per-frame step that measures time in thirds of a millisecond and then
 * calls wm_timer_main.
 */
using melbedor;
using System;

internal partial class MainCanvas : CanvasEx {
public static readonly J_String m_sIME = new J_String();

#region --Method--

/// <summary>
/// The cost in m_sqwCost is charged once for the whole list. The cells are then erased as (y, x)
/// pairs, taking the last pair first.
/// </summary>
public void eraseRoad(int[] myx) {
	int i;

	addFund(-m_sqwCost);

	for (i = myx.Length - 2; i >= 0; i -= 2) {
		eraseRoad_main(myx[i], myx[i + 1]);
	}
}

/// <summary>
/// After the cell is set to type 3, each of its four neighbours that is still a road goes through
/// createRoad_main again.
/// </summary>
public void eraseRoad_main(int my, int mx) {
	setMapTyp(my, mx, 3);

	RoadExtend.erase(my, mx);

	for (int i = 0; i < 4; i++) {
		int y, x;

		y = my + getVY4(i);
		x = mx + getVX4(i);

		if (isRoad(y, x) != 0) {
			createRoad_main(y, x);
		}
	}
}

public void eraseSignal(int z, int y, int x) {
	Heisoku.eraseSignalAntennaHeisoku(z, y, x);
}

public void setSignal(int z, int y, int x) {
	// The 1000 is charged only when the signal is added, which is when addSignalAntennaHeisoku
	// returns nonzero.
	if (Heisoku.addSignalAntennaHeisoku(z, y, x, 3) != 0) {
		addFund(-1000);
	}
}

public void setTrainStateC(int ti, int fo) {
	J_String s = null;
	int i;

	// Only the selected train changes the label, and only when its stop index fo changes.
	// execChoiceWnd resets m_iPutTrainStC to -1 on a new train so its first stop is shown.
	if (ti != m_iTrainIdx || m_iPutTrainStC == fo || fo < 0) { return; }

	m_bPutTrainStC = 1;
	m_iPutTrainStC = fo;

	s = Station.getName((int)Form.m_st[fo]);

	TUWnd.setString(m_iWndTrainStateC, 0, s);

	// i counts sixths of a font height above the bottom of the map, so the base of 6 puts the
	// label one font height up.
	i = 6;

	// On screens narrower than 18 font cells, the label moves up by 13 sixths of a font height for
	// each step of m_sba[4] & 3, over the fund window (renewWndFundY). A value of 2 gives i = 32.
	if (getWidth() / getFontSize() < 18) {
		i += (m_sba[4] & 3) * 13;
	}

	// The name's 18-byte slot, each byte half a font cell wide, ends at the right edge; the rows
	// count from the bottom of the map, as the fund window's, so the function bar leaves it seen.
	TUWnd.m_iaX[m_iWndTrainStateC] = getWidth() - 2 - getFontSize() * s.getBytes().Length / 2;
	TUWnd.m_iaY[m_iWndTrainStateC] = getMapHeight() - getFontSize() * i / 6;
}

/// <summary>
/// The method looks for the first rail found both at the cursor and at the stored start cell,
/// skipping rails that carry a FoBuild or have a Bunki at either end. The cost is the length times
/// 100, or just the length when yard is nonzero: a length of 12 gives 1200, or 12 for a yard. The
/// method sets no cost window; -1 means no rail fits.
/// </summary>
public void	renewCostForm(byte yard) {
	int i;

	int[] my;
	int j;

	int[] r;

	my = Rail.getAll_RYX(m_sdwa[13], m_sdwa[14]);

	if (my.Length == 0) {
		m_sqwCost = -1;
		return;
	}

	r = Rail.getAll_RZYX(m_iFZ, m_iFY, m_iFX);

	for (i = 0; i < my.Length; i++) {
		for (j = 0; j < r.Length; j++) {
			if (my[i] == r[j]) {
				int fr;
				int no;

				fr = Rail.getZ(my[i], m_iFY, m_iFX);
				no = Rail.getZ(my[i], m_sdwa[13], m_sdwa[14]);

				// A rail that fails these checks is passed over and the search goes on.
				if (FoBuild.searchIndex_rail(my[i]) >= 0) { continue; }
				if (Bunki.searchIndex(fr, m_iFY, m_iFX) >= 0 || Bunki.searchIndex(no, m_sdwa[13], m_sdwa[14]) >= 0) { continue; }

				m_iCmdPrm = my[i];

				// m_iFZ is overwritten with the level of the matching rail, so later searches from
				// the start cell use that level.
				m_iFZ = fr;
				m_iNZ = no;

				m_sqwCost = TUJLib.getLength(m_iFZ, m_iFY, m_iFX, m_sdwa[12], m_sdwa[13], m_sdwa[14]) * 100;

				if (yard != 0) {
					m_sqwCost /= 100;
				}

				return;
			}
		}
	}

	m_sqwCost = -1;
}

/// <summary>
/// The cost is a flat 1000 when the start cell and the cursor cell share a FoBuild; the same cell,
/// or a cursor cell with no FoBuild, gives -1.
/// </summary>
public void renewCostRForm() {
	int i;

	int[] n;
	int[] f;

	int j;

	if (m_sdwa[13] == m_iFY && m_sdwa[14] == m_iFX) {
		m_sqwCost = -1;
		return;
	}

	n = FoBuild.getAll_RYX(m_sdwa[13], m_sdwa[14]);

	if (n == null) {
		m_sqwCost = -1;
		return;
	}

	f = FoBuild.getAll_RYX(m_iFY, m_iFX);

	for (i = 0; i < n.Length; i++) {
		for (j = 0; j < f.Length; j++) {
			if (n[i] == f[j]) {
				m_iCmdPrm = n[i];
				m_sqwCost = 1000;

				m_iFZ = FoBuild.getZ(f[j], m_iFY, m_iFX);
				m_iNZ = FoBuild.getZ(n[i], m_sdwa[13], m_sdwa[14]);

				return;
			}
		}
	}

	m_sqwCost = -1;
}

public void	buildProp() {
	addFund(-m_sqwCost);

	// The cost is zeroed after building, so a second call charges nothing until the cost is worked
	// out again.
	constructBuilding(m_swa[4], m_swa[5], m_iIdx, 0);

	m_sqwCost = 0;
}

public void	removeProp() {
	addFund(-m_sqwCost);

	Building.remove(m_swa[4], m_swa[5]);

	setMapTyp(m_swa[4], m_swa[5], 3);
}

/// <summary>
/// The cost is worked out again only when the cursor leaves the cell cached in m_iNY and m_iNX. The
/// remove and station methods share that cache, so a tool switch on the same cell keeps the old
/// cost. On a cell with no owner and no train, a construction cost of 500 plus a price of 300 gives
/// 800.
/// </summary>
public void	renewCostBuildProp() {
	if (m_swa[4] == m_iNY && m_swa[5] == m_iNX) { return; }

	m_iNY = m_swa[4];
	m_iNX = m_swa[5];

	m_sqwCost = getConstructionCost(m_iIdx);

	if (Building.isOwner(m_swa[4], m_swa[5]) != 0) {
		if (getMapTyp(m_swa[4], m_swa[5]) != 2) {
			m_sqwCost = 0;
		}
	} else {
		if (Map.isTrain(getMapTyp(m_swa[4], m_swa[5])) != 0) {
			m_sqwCost = 0;
		} else {
			m_sqwCost += getPrice(m_swa[4], m_swa[5]);
		}
	}

	setWndCost(m_sqwCost);

	m_bRepaint = 1;
}

public void	renewCostRemoveProp() {
	if (m_swa[4] == m_iNY && m_swa[5] == m_iNX) { return; }

	m_iNY = m_swa[4];
	m_iNX = m_swa[5];

	if (Building.isOwner(m_swa[4], m_swa[5]) == 0) {
		m_sqwCost = -1;
	} else {
		// Removal costs a tenth of the construction cost of the cell's current type, so 5000 gives
		// 500.
		m_sqwCost = getConstructionCost(getMapTyp(m_swa[4], m_swa[5])) / 10;
	}

	setWndCost(m_sqwCost);

	m_bRepaint = 1;
}

// A station building goes on a cell that holds no station, platform, yard or rail, for its cost and
// the land when the cell is not owned (type 2), as constructStation charges them.
public void	renewCostStation() {
	if (m_swa[4] == m_iNY && m_swa[5] == m_iNX) { return; }

	m_iNY = m_swa[4];
	m_iNX = m_swa[5];

	if (Map.isTrain(getMapTyp(m_swa[4], m_swa[5])) != 0) {
		m_sqwCost = -1;
	} else {
		m_sqwCost = StBuild.getCost() + (getMapTyp(m_swa[4], m_swa[5]) != 2 ? getLandValue_myx(m_swa[4], m_swa[5]) : 0);
	}

	setWndCost(m_sqwCost);

	m_bRepaint = 1;
}

public void	startWndYesNo() {
	m_bYesNo = 1;

	TUWnd2.m_ia2Pos[m_iWndYesNo] = 0;

	m_iYesNoY = 0;

	TUWnd.swapTextColor(m_iWndYesNo, 0);
}

public void	clearDisplayList() {
	// The loop runs from 2400 down to 0, covering all 2401 slots of the 10*10*24+1 table. Each
	// list is deleted and its slot zeroed so it is not freed twice. m_uiDrawDL is then replaced by
	// a zeroed array of the same size.
	for (int i = 10 * 10 * 24; i >= 0; i--) {
		if (m_uiaGroundP_DL[i] != 0) {
			TUOGL._glDeleteLists((int)m_uiaGroundP_DL[i]);
			m_uiaGroundP_DL[i] = 0;
		}
	}

	Building.clearDL();

	m_uiDrawDL = null;
	m_uiDrawDL = new uint[10 * 10 * 24 + 1];
}

public void	to2DH() {
	m_sba[5] = 0;

	// The cursor cell is scaled by m_swa[6]; with 100, cell (4, 5) gives (400, 500). to2D also
	// copies these values into m_sdwa[13] and m_sdwa[14].
	m_sdwa[15] = m_swa[6] * m_swa[4];
	m_sdwa[16] = m_swa[6] * m_swa[5];
}

public void	to2D() {
	m_sba[5] = 1;

	m_sdwa[15] = m_swa[6] * m_swa[4];
	m_sdwa[13] = m_sdwa[15];

	m_sdwa[16] = m_swa[6] * m_swa[5];
	m_sdwa[14] = m_sdwa[16];
}

public void	setNormal(byte nor) {
	// Nothing is done when the request matches m_bBuNorNow. Otherwise the ground IDs and display
	// lists built under the old building mode are cleared.
	if (nor == 0) {
		if (m_bBuNorNow != 0) {
			setPrimitiveBuilding(0);

			clearGroundID();
			clearDisplayList();
		}
	} else {
		if (m_bBuNorNow == 0) {
			setPrimitiveBuilding(1);

			clearGroundID();
			clearDisplayList();
		}
	}
}
#endregion

#region --Qview--
public unsafe void	toQV2() {
	// The method waits until no paint is running before it changes the mode and clears display
	// lists, then binds the GL context to this thread again.
	while (m_bPaint != 0) {
		try { Module1.Sleep(1); } catch (System.Exception) { }
	}

	setNormal(0);

	m_sba[5] = 2;

	// The angle is snapped to its 45-degree step plus 22, so 100 becomes 2*45+22 = 112.
	m_swa[3] = (short)(m_swa[3] / 45 % 8 * 45 + 22);

	m_iVA = 15000;

	Module1.wglMakeCurrent(Activity.s_gl.m_hDC, Module1.g_hRC);
}

public unsafe void	toQV3() {
	while (m_bPaint != 0) {
		try { Module1.Sleep(1); } catch (System.Exception) { }
	}
	m_sba[5] = 3;

	m_iVA = 15000;

	setNormal(1);

	Module1.wglMakeCurrent(Activity.s_gl.m_hDC, Module1.g_hRC);
}

public unsafe void	to3D() {
	while (m_bPaint != 0) {
		try { Module1.Sleep(1); } catch (System.Exception) { }
	}

	m_sba[5] = 4;

	// The zoom grows by a third, so 15000 becomes 20000. The follow views set 8000 after calling
	// this method.
	m_iVA = m_iVA * 4 / 3;

	setNormal(1);
	if (m_bBuNorNow == 0) {
		setPrimitiveBuilding(1);
	}

	Module1.wglMakeCurrent(Activity.s_gl.m_hDC, Module1.g_hRC);
}
#endregion

#region --Train--
public void	startTrainView(int typ) {
	if (typ == 0) { typ = 1; }

	m_bTrainLock = 1;
	m_iTrainView = typ;

	m_sba[5] |= 8;

	to3D();

	m_iVA = 8000;

	m_iVV = 27;
	m_iVH = 0;
	// typ 1 looks along the train and typ 2 is turned 180 degrees. A typ of 0 is treated as 1.
	m_iVR = (typ - 1) * 180;
}
#endregion

#region --Travelr--
public void	startTravelerView() {
	m_bTravelerLock = 1;
	m_bTravelerView = 1;

	m_sba[5] |= 8;

	to3D();

	m_iVA = 8000;

	m_iVV = (byte)15;
	m_iVH = 0;
	m_iVR = 0;
}

public void	startCarView() {
	m_bCarLock = 1;
	m_bCarView = 1;

	m_sba[5] |= 8;

	to3D();

	m_iVA = 8000;

	m_iVV = (byte)15;
	m_iVH = 0;
	m_iVR = 0;
}
#endregion

#region --Mode--
/// <summary>
/// Leaving a follow view keeps its lock; a train view is kept as a negative number. The cycle then
/// runs 0 → 1 → 2 → 4, with 3 also going to 4 and 4 or any other value going to 0. When the cycle
/// reaches 4 and a lock is still held, the matching follow view starts again, and -m_iTrainView
/// brings back the same camera.
/// </summary>
public void	change3D() {
	if (m_iTrainView > 0) {
		m_iTrainView = -m_iTrainView;
	} else if (m_bTravelerView != 0) {
		m_bTravelerView = 0;
	} else if (m_bCarView != 0) {
		m_bCarView = 0;
	} else {
		if (m_bTrainLock != 0 && m_sba[5] == 4) {
			startTrainView(-m_iTrainView);
			m_bRepaint = 1;
			return;
		}

		if (m_bTravelerLock != 0 && m_sba[5] == 4) {
			startTravelerView();
			m_bRepaint = 1;
			return;
		}

		if (m_bCarLock != 0 && m_sba[5] == 4) {
			startCarView();
			m_bRepaint = 1;
			return;
		}
	}

	if (m_sba[5] == 0) {
		to2D();
	} else if (m_sba[5] == 1) {
		toQV2();
	} else if (m_sba[5] == 2) {
		to3D();
	} else if (m_sba[5] == 3) {
		to3D();
	} else {
		to2DH();
	}

	m_bRepaint = 1;
}

// The cameras of train m_iTrainIdx and their following of it end.
public void	endTrainLock() {
	m_bTrainLock = 0;
	m_iTrainView = 0;
	m_bCarLock = 0;
	m_bCarView = 0;
}
#endregion

public int[] getAllRail_FR() {
	int i, j;

	int[] n, f;

	int[] r = null;

	f = null;
	n = null;

	n = Rail.getAll_StartEnd(m_iFY, m_iFX);
	f = Rail.getAll_StartEnd(m_sdwa[13], m_sdwa[14]);
	r = new int[0];

	// The method returns the rails listed at both the start cell and the cursor. If either list is
	// null it returns an empty array rather than null.
	if (f != null && n != null) {
		int t;

		for (i = 0; i < n.Length; i++) {
			t = n[i];

			for (j = 0; j < f.Length; j++) {
				if (t == f[j]) {
					r = TUJLib.arrayadd(r, t);
				}
			}
		}
	}

	return r;
}

public int[] getRailListM(int y, int x, byte be) {
	int[] f;

	int i;

	int[] r = null;
	f = null;

	r = Rail.getAllM(y, x, be);

	int c = 0;

	if (r != null) {
		c = r.Length;
	}

	f = new int[0];

	// Each rail becomes a pair: the rail, then its crossing value at (y, x). A null list gives an
	// empty array.
	for (i = 0; i < c; i++) {
		f = TUJLib.arrayadd(f, r[i]);
		f = TUJLib.arrayadd(f, Rail.getCrossM(r[i], y, x));
	}

	return f;
}

public int[] getRailListM(byte be) {
	int[] r = getRailListM(m_swa[4], m_swa[5], be);

	return r;
}

public int[] getRailListM(byte be, byte re) {
	int[] r = null;
	int[] r2;

	int z, x;

	if (re == 0) {
		r2 = getRailListM(be);
	} else {
		r = null;

		// When re is nonzero, every cell in the rectangle from the start cell to the cursor is
		// visited, both ends included. Stepping from (2, 3) to (4, 3) visits rows 2, 3 and 4 in
		// column 3.
		for (z = m_iFY; ; z += getSign(m_swa[4] - m_iFY)) {
			for (x = m_iFX; ; x += getSign(m_swa[5] - m_iFX)) {
				r = TUJLib.arrayadd(r, getRailListM(z, x, be));

				if (x == m_swa[5]) { break; }
			}

			if (z == m_swa[4]) { break; }
		}

		r2 = TUJLib.eraseRepeatN(r, 5);
	}

	return r2;
}

public int[] getRailListR(int fy, int fx, int ty, int tx, byte be) {
	int[] r = getRailListR_main(Rail.getAllR(fy, fx, ty, tx, be));

	return r;
}

public int[] getRailListR(int y, int x, byte be) {
	int[] r = getRailListR_main(Rail.getAllR(y, x, be));

	return r;
}

public int[] getRailListR(byte be) {
	int[] r = getRailListR(m_sdwa[13], m_sdwa[14], be);

	return r;
}

public int[] getRailListRA(byte be) {
	int[] r = getRailListR(m_iFY, m_iFX, m_sdwa[13], m_sdwa[14], be);

	return r;
}

public int[] getRailListR_main(int[] ra) {
	int[] r = null;

	int i;

	if (ra == null) { return null; }

	r = new int[0];

	// Each rail adds five values: its index, then FY, FX, TY and TX, so two rails give ten ints. A
	// null input gives null.
	for (i = 0; i < ra.Length; i++) {
		r = TUJLib.arrayadd(r, ra[i]);
		r = TUJLib.arrayadd(r, Rail.m_iFY[ra[i]]);
		r = TUJLib.arrayadd(r, Rail.m_iFX[ra[i]]);
		r = TUJLib.arrayadd(r, Rail.m_iTY[ra[i]]);
		r = TUJLib.arrayadd(r, Rail.m_iTX[ra[i]]);
	}

	return r;
}

public void	setArrowPoint() {
	int[] ra = null;

	int i = 0;

	ra = Rail.searchRailEnd(Bunki.m_z[m_iIdx], Bunki.m_y[m_iIdx], Bunki.m_x[m_iIdx]);

	// The end used is ra[1] if it has a connection on side 1, then ra[2], and otherwise ra[0]. The
	// low bit of the branch window's position picks the side whose direction becomes the arrow.
	if (Rail.getConnect(ra[1], 1) >= 0) {
		i = 1;
	} else if (Rail.getConnect(ra[2], 1) >= 0) {
		i = 2;
	}

	int n = Rail.getConnect(ra[i], TUWnd2.m_ia2Pos[m_iWndBunkiDia] & 1);

	m_iArrowY = Rail.getVectorY(n);
	m_iArrowX = Rail.getVectorX(n);

	m_iArrowR = -1;
}

public void	execChoiceWnd(int n) {
	// Each choice takes two slots: a 1-based kind and an index. After the decrement, 0 is a train,
	// 1 a form, 2 a station, 3 a branch and 4 a traveler; any other kind does nothing.
	int typ = m_iaChoiceWnd[n * 2 + 1];
	int no = m_iaChoiceWnd[n * 2];

	no--;

	switch (no) {
	case 0:
		// The station label was the train chosen before.
		if (m_iTrainIdx != typ) {
			m_bPutTrainStC = 0;
			m_iPutTrainStC = -1;
		}
		m_iTrainIdx = typ;
		m_iaTrainPassenger = null;
		m_bTrainCmd = 1;
		m_bCursorM = 0;

		putTrainPrm();

		break;
	case 1:
		m_iIdx = typ;
		renewDiaPos();
		setWndFormDia();
		m_bFormCmd = 1;
		m_bCursorM = 0;

		m_iDiaPF = -1;
		m_iDiaPS = 1;
		m_bDiaC = 0;

		m_iWndForm_p = m_iWndFormState;
		break;
	case 2:
		m_iIdx = typ;
		m_bStation = 1;
		m_bCursorM = 0;

		m_iWndStation_p = m_iWndStationWait;
		TUWnd2.startCmd(m_iWndStationCmd);
		break;
	case 3:
		m_iIdx = typ;
		renewDiaPos();
		setWndBunkiDia();
		m_bBunkiCmd = 1;
		m_bCursorM = 0;

		m_iDiaPF = -1;
		m_iDiaPS = 1;
		m_bDiaC = 0;
		break;
	case 4:
		m_iIdx = typ;
		m_bTravelerCmd = 1;
		m_bCursorM = 0;

		putTravelerPrm();
		break;
	}
}

public int	getFuncLines() {
	int n;

	// Two lines are used when the screen is taller than 4:3. A 480×800 portrait screen gives 3200
	// > 1440, so two lines. An 800×600 screen gives 2400, which is not greater than 2400, so one
	// line.
	if (getHeight() * 4 > getWidth() * 3) {
		n = 2;
	} else {
		n = 1;
	}

	return n;
}

public int	getFuncHeight() {
	int n = m_fontS.getHeight() * 3 / 2;

	return n;
}

public int	getFuncWidth() {
	// The 12 buttons share the width: width/12 on one line, or width/6 on two.
	int n = getWidth() / (12 / getFuncLines());

	return n;
}

public int	getFuncY() {
	int n = getHeight() - getFuncHeight() * getFuncLines();

	return n;
}

public void	wm_size() {
	initFont();

	TUWnd2._wm_size(getHeight(), getWidth(), getFontSize());

	int i, j;
	int l = getFuncLines();

	j = 12 / l;

	// Line i holds buttons i*j to i*j+j-1. Each line sits one bar height below the previous one,
	// starting at getFuncY.
	for (i = 0; i < l; i++) {
		TUBtnMgr.setWidth(i * j, getFuncWidth(), j);
		TUBtnMgr.setX(i * j, 0, j, getFuncWidth());
		TUBtnMgr.setY(i * j, getFuncY() + getFuncHeight() * i, j);
	}

	TUBtnMgr.setHeight(0, getFuncHeight(), 12);
	renewWndFundY();
	renewWndPos();

	if (m_bTrain != 0) {
		createTrainList();
		m_bRepaint = 1;
	}
}

/// <summary>
/// The method returns the next bit set in mask d after v, wrapping after 7. With d = 0b10010, v = 1
/// gives 4 and v = 4 gives 1. d needs a set bit among 0–7, or the loop does not end.
/// </summary>
public int	nextVector(int d, int v) {
	do {
		v++;
		if (v == 8) { v = 0; }
	} while ((1 << v & d) == 0);

	return v;
}

public void	startScenario(int st) {
	m_sba[6] = (sbyte)st;

	m_iState = 15;

	TUWnd2.endCmd(m_iWndTitleHajime);

	setMeshSize(100);
	setMapSize(256, 256);
	setDiaUnit(30);

	m_bLoad = 0;

	m_bRepaint = 1;
}

public void	createChoiceWnd(int y, int x) {
	m_iaChoiceWnd = null;

	if (m_iWndChoice != 0) {
		TUWnd2.erase(m_iWndChoice);
	}

	m_iWndChoice = TUWnd2.add(y, x, 8204, 8204, 0);

	TUWnd2.m_iaF[m_iWndChoice] = 16777215;
}

public void	callNextFrame(int cnt) {
	// The frame count is scaled by pow_2 of the speed setting m_sba[3] minus 1, the same setting
	// wm_timer compares with getMaxSpeed.
	int i = pow_2((sbyte)(m_sba[3] - 1));

	nextFrame(cnt * i, 0);
}

public void	setDiaLines(int v) {
	m_sba[25] = (sbyte)v; 

	Sub.s_sbDiaLines = (sbyte)v;

	renewBlockSize(0);
}

/// <summary>
/// endCmdWnd closes the window on top of m_vWnd, so each call must pair with an earlier
/// startCmdWnd.
/// </summary>
public void	endCmdWnd() {
	TUWnd2.endCmd(m_vWnd.last());
	m_vWnd.pop();

	m_bRepaint = 1;
}

public void	startCmdWnd(int w) {
	TUWnd2.startCmd(w);
	m_vWnd.push(w);

	m_bRepaint = 1;
}

public ListViewEx	createListView(string[] sa) {
	ListViewEx l = m_app.createListView(sa, getDJFont());

	return l;
}

public void	terminate() {
	m_app.terminate();
}

public override int    wm_timer() {
	if (m_iPut3DCreate > 0 && m_bWaitingPaint == 0) {
		// The creation batch is m_iPut3DCreate minus 64, held between 1 and 16: 70 gives 6, 100
		// gives 16 and 50 gives 1.
		int c = m_iPut3DCreate - 64;

		if (c > 16) { c = 16; }
		if (c < 1) { c = 1; }

		Put3D.create(c);
		m_bRepaint = 1;
	}

	// The IME opens only after key 4 is released. While it is open (state 2), the timer does
	// nothing else.
	if (m_b2IME == 1) {
		scanKey(1);
		if (m_sbaKey[4] == 0) {
			m_b2IME = 2;

			J_String s = new J_String(m_sIME);

			imeOn(s, 0, 1);
		}

		return 50;
	}

	if (m_b2IME == 2) {
		return 50;
	}

	if (m_iState == 0) {
		if (boot() != 0) {
			m_iState = 1;
		}
		return 50;
	}

	// Before state 2, the timer only paints on request and steps through boot and then resource
	// loading.
	if (m_iState < 2) {
		if (m_bRepaint != 0) {
			m_bRepaint = 0;
			callPaint();
		}

		if (m_iState == 1 && loadResource() != 0) {
			m_iState = 2;
			m_bRepaint = 1;
		}

		return 50;
	}

	if (m_sbaKey[9] == 1) {
		// Setting the key to 2 makes sure one press is handled only once.
		m_sbaKey[9] = 2;

		if (wm_destroy() != 0) {
			terminate();
		}
	}

	if (m_bRenewPutArea != 0 && renewPutArea() == 0) {
		return 50;
	}

	if (m_bWaitingPaint != 0) {
		return 50;
	}

	if (m_b3DView != 0) {
		if (TUBase.m_iMouseL == -1){
			TUBase.m_iMouseL = 0;

			m_i3DView = m_swa3DView[(m_sdwa[13] / m_swa[6]) * Map.m_mx + (m_sdwa[14] / m_swa[6])] - 1;
		}

		if (TUBase.m_iMouseL == 1) {
			TUBase.m_iMouseL = 2;
		}

		if (TUBase.m_iMouseR == -1) {
			TUBase.m_iMouseR = 0;

			if (m_sba[5] == 3) {
				m_sba[5] = 4;
				m_bCursorMap = 0;
			} else {
				m_sba[5] = 3;

				m_swa[3] = 247;

				m_bCursorMap = 1;
			}
		}

		// Each wheel notch while Shift is up changes the block size by m_swa[2]/8+1; for example,
		// 40 gives steps of 6.
		while (m_iMouseWheel > 0 && Module1.GetKeyState(16) >= 0) {
			m_iMouseWheel--;
			renewBlockSize((short)-(m_swa[2] / 8 + 1));
			m_bRepaint = 1;
		}

		while (m_iMouseWheel < 0 && Module1.GetKeyState(16) >= 0) {
			m_iMouseWheel++;
			renewBlockSize((short)(m_swa[2] / 8 + 1));
			m_bRepaint = 1;
		}
	}

	// A nonzero m_bWM_TIMER means a frame step is still in progress, so the call returns without
	// starting another.
	if (m_bWM_TIMER != 0) { return 16; }

	int f = getFrameTMS();

	int t;

	// Times are in thirds of a millisecond, from timeGetTime()*3. i converts the frames passed
	// into 60-per-second units: 2 frames at m_sba[22] = 30 gives 4.
	t = (int)(getTMSFrame(f) - getTMSFrame(m_iFrame));

	if (t == 0) { return 50; }

	int i = getCountFrame(f - m_iFrame);

	m_iFrame = f;

	m_bWM_TIMER = 1;

	m_iWaitPassenger -= t;

	// m_iWaitPassenger takes the full span. The other waits get it capped at one second and turned
	// into milliseconds, so 90 becomes 30.
	if (t > 3000) { t = 3000;}
	t /= 3;

	if (m_iMsgWait > 0) {
		m_iMsgWait -= t;

		if (m_iMsgWait <= 0) {
			m_iMsgWait = 0;
			m_bRepaint = 1;
		}
	}

	if (m_iAccountWait > 0) {
		m_iAccountWait -= t;

		if (m_sba[3] == getMaxSpeed()) {
			m_iAccountWait = 0;
		}

		// The account display switches between on and off. Turning it on starts a 20000 ms wait,
		// and at maximum speed the wait ends at once.
		if (m_iAccountWait <= 0) {
			if (m_bAccount != 0) {
				m_bAccount = (byte)0;
				m_bCStatus = 0;
			} else {
				m_bAccount = (byte)1;
				m_iAccountWait = 20000;
			}

			m_bRepaint = 1;
		}
	}

	return wm_timer_main(t, i);
}

public int	getNextWait() {
	// The result is in thirds of a millisecond. At m_sba[22] = 30 and tms = 1000, the current
	// frame is 10 and frame 11 starts at 1100, so the wait is 100.
	long mtTmp = Module1.timeGetTime() * 3L;

	int nextWait;

	int nextTimerCNT = getFrameTMS(mtTmp) + 1;

	nextWait = (int)(getTMSFrame(nextTimerCNT) - mtTmp);

	return nextWait;
}

public int	getFrameTMS(long tms) {
	int f = (int)(tms * m_sba[22] / 3000);

	return f;
}

public int	getFrameTMS() {
	int f = getFrameTMS(Module1.timeGetTime() * 3L);

	return f;
}

public long	getTMSFrame(int f) {
	long tms = (long)f * 3000 / m_sba[22];

	return tms;
}

public int	getCountFrame(int f) {
	int count = f * 60 / m_sba[22];

	return count;
}

public override void    wm_MouseMove() {
	m_bMouseMove = 1;
}

public override void    wm_LButtonDown() {
	clickFuncArea();
}

public override void    wm_RButtonDown() {
}

public override void    wm_MouseWheelDown() {
	// Calling wm_timer at once applies the 3D wheel zoom without waiting for the next tick, when
	// the timer gets that far.
	m_iMouseWheel--;
	wm_timer();
}
public override void    wm_MouseWheelUp() {
	m_iMouseWheel++;
	wm_timer();
}

public unsafe void setStartFile(sbyte* sCSV, sbyte* sDXF, sbyte* sXML) {
	m_sCSV.op_Assign(sCSV);
	m_sDXF.op_Assign(sDXF);
	m_sXML.op_Assign(sXML);
}

public unsafe uint m_GetFileSize(sbyte* fn) {
	// The file is opened for reading (GENERIC_READ, OPEN_EXISTING). If it cannot be opened,
	// GetFileSize gets an invalid handle and returns 0xFFFFFFFF.
	void* h = Module1.CreateFileA(fn, 0x80000000, 0, null, 3, 0x80, null);

	uint s = Module1.GetFileSize(h, null);

	Module1.CloseHandle(h);

	return s;
}

public int getRY(double y) {
	// The value is scaled by 10^7, the origin in m_sdwa[20] is subtracted and the result is
	// divided by 9. getRX also multiplies by FastMath.cos of m_sdwa[20]/10^7.
	y *= 10000000;
	y -= m_sdwa[20];

	int r = (int)(y / 9);

	return r;
}

public int getRX(double x) {
	x *= 10000000;
	x -= m_sdwa[21];

	int r = (int)(x / 9 * FastMath.cos((float)(m_sdwa[20] / 10000000.0)));

	return r;
}

public unsafe int[] CSVtoArray(sbyte* s) {
	int[] a = null;

	// An empty string gives null. Each field goes through atoi, so "1,,2" gives [1, 0, 2] and a
	// trailing comma adds nothing.
	if (*s == 0) { return null; }

	a = new int[0];

	while (*s != 0) {
		a = TUJLib.arrayadd(a, Module1.atoi(s));

		sbyte* p = Module1.strchr(s, ',');

		if (p == null) { break; }

		s = p + 1;
	}

	return a;
}

}
