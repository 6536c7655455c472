/*
 * Removes rails, platform and yard buildings, and station buildings from the map, charging the
 * fund and resetting the affected cells' map types. It also writes save data as length-prefixed
 * arrays, with optional compression and chunked resumable writes, and reads it back. setSaveAry
 * binds the loaded arrays to the game's static tables by fixed position. Every map-type change
 * goes through setMapTyp, which removes the old type's block contribution and adds the new one
 * through addBlockP. Fund, equity and land-value helpers and a train-colour texture cache complete
 * the file.
 */
using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;
using System;

partial class MainCanvas : CanvasEx
{
	/// <summary>
	/// Walks m_iaRailList in groups of five, using the first entry of each group as the rail index.
	/// For each valid rail it clears buildings and empty cells along the rail and charges 20.
	/// </summary>
	public void removeRail() {
		int il;
		int[] iaMurl = null;

		// Trains on the listed rails are taken out of placement before any rail is removed.
		Train.setNonPlacement_Rail(m_iaRailList);
		for (int rl = 0; rl < m_iaRailList.Length; rl += 5) {
			int ri = m_iaRailList[rl];
			if (Rail.isValid(ri) == 0) continue;
			// The endpoints are copied before Heisoku.removeRail runs, and the mesh lookup below
			// uses these copies.
			int iFY = Rail.m_iFY[ri], iFX = Rail.m_iFX[ri], iTY = Rail.m_iTY[ri], iTX = Rail.m_iTX[ri];
			Heisoku.removeRail(ri);
			// The result is a flat list of (y, x) mesh pairs, which is why the loop steps by 2.
			iaMurl = Sub.getUseMeshRail(iFY, iFX, iTY, iTX, 19);
			for (il = 0; il < iaMurl.Length; il += 2) {
				removeFoBuild_setIdx_main(iaMurl[il], iaMurl[il + 1]);
				// The short range covers every rail; a cell with no rail left becomes type 2, with
				// the tanbo check run.
				if (Rail.getAllM_main(iaMurl[il], iaMurl[il + 1], short.MinValue, short.MaxValue).Length == 0)
					setMapTyp(iaMurl[il], iaMurl[il + 1], 2, (byte) 1);
			}
			// A negative amount adds 20 to m_sdwa[6..8] and lowers the fund m_la[1] by 20.
			addFund(-20);
		}
		// Dropped so passenger data is rebuilt after the rails change.
		m_iaTrainPassenger = null;
	}

	public void removeFoBuild() {
		int i;
		int[] si = null;

		// Dividing by m_swa[6] turns the midpoint into a mesh cell, the same conversion used for
		// the endpoints below.
		si = Station.searchStIndex_myx((m_iFY + m_iNY) / 2 / m_swa[6], (m_iFX + m_iNX) / 2 / m_swa[6]);
		// The clearing radius is the removed length in mesh cells plus one; a return of 250 with
		// m_swa[6] = 100 gives 3.
		int iCnt = Heisoku.removeFoBuild(m_iFZ, m_iFY, m_iFX, m_iNZ, m_iNY, m_iNX) / m_swa[6] + 1;
		// Each removeFoBuild_setIdx call charges 1000, so this path charges 2000 in all.
		removeFoBuild_setIdx(m_iFY / m_swa[6], m_iFX / m_swa[6], iCnt);
		removeFoBuild_setIdx(m_iNY / m_swa[6], m_iNX / m_swa[6], iCnt);
		Traveler.setTrainNonPlacement_RZYX(m_iFZ, m_iFY, m_iFX);
		Traveler.setTrainNonPlacement_RZYX(m_iNZ, m_iNY, m_iNX);
		// Stations are checked only after removal, so travelers are removed only where this
		// removal made the station invalid.
		for (i = si.Length - 1; i >= 0; i--) {
			if (Station.isValid(si[i]) == 0)
				Traveler.remove_Station(si[i]);
		}
	}
	/// <summary>
	/// Removes the buildings of every rail in one mesh cell. h becomes the largest rail length in
	/// cells plus one; rails of 150 and 420 with m_swa[6] = 100 give max(2, 5) = 5.
	/// </summary>
	public void removeFoBuild(int my, int mx) {
		int i, j, h;
		int[] Ai = null;
		int[] Ri = null;
		byte bi;

		Ai = Station.searchStIndex_myx(my, mx);
		Ri = Rail.getAllM(my, mx, 0, 32767);

		bi = 0;
		h = 0;
		for (i = 0; i < Ri.Length; i++) {
			// Each rail's result is ORed into bi, so bi stays 0 only if no rail had anything
			// removed.
			bi |= (byte) Heisoku.removeFoBuild_rail(Ri[i]);
			h = h > (Rail.length_cm(Ri[i])) / m_swa[6] + 1 ? h : (Rail.length_cm(Ri[i])) / m_swa[6] + 1;
		}
		// With nothing removed, there is no station cleanup, no cell reset and no charge.
		if (bi == 0)
			return;
		for (j = Ai.Length - 1; j >= 0; j--) {
			if (Station.isValid(Ai[j]) == 0)
				Traveler.remove_Station(Ai[j]);
		}
		removeFoBuild_setIdx(my, mx, h);
	}
	/// <summary>
	/// Resets cells in rows my-s through my+s-1 and columns mx-s through mx+s-1, clamped to the map
	/// (m_swa[0] rows, m_swa[1] columns). For my = 1 and s = 3, rows 0 to 3 are visited. The 1000
	/// charge is made once per call, however many cells change.
	/// </summary>
	public void removeFoBuild_setIdx(int my, int mx, int s) {
		int moy, mox;

		for (moy = ((my - s < 0) ? 0 : my - s); moy < ((my + s < m_swa[0]) ? my + s : m_swa[0]); moy++) {
			for (mox = ((mx - s < 0) ? 0 : mx - s); mox < ((mx + s < m_swa[1]) ? mx + s : m_swa[1]); mox++) {
				removeFoBuild_setIdx_main(moy, mox);
			}
		}
		addFund(-1000);
	}
	public void removeFoBuild_setIdx_main(int my, int mx) {
		int[] fs = null;

		// Only the cells constructFoBuild marked (8 platform, 9 yard) are touched.
		if (getMapTyp(my, mx) != 8 && getMapTyp(my, mx) != 9) return;
		fs = FoBuild.getAllM_main(my, mx, 0, 32767);
		// With no building left the cell is rail (7) again, through setMapTyp, so the block counts
		// are adjusted and the cell's 3D object is deleted.
		if (fs.Length == 0)
			setMapTyp(my, mx, 7, (byte) 1);
	}

	/// <summary>
	/// Removes the station building at mesh cell (m_swa[4], m_swa[5]). Its result is handed to
	/// RoadExtend, the cell reverts to type 2 with the tanbo check, 1000 is charged, and stations
	/// invalidated by the removal lose their travelers.
	/// </summary>
	public void removeStBuild() {
		int i;
		int[] ai = null;

		ai = Station.searchStIndex_myx(m_swa[4], m_swa[5]);
		RoadExtend.removeStBuild(Station.removeStBuild(m_swa[4], m_swa[5]));
		setMapTyp(m_swa[4], m_swa[5], 2, (byte) 1);
		addFund(-1000);
		for (i = ai.Length - 1; i >= 0; i--) {
			if (Station.isValid(ai[i]) == 0)
				Traveler.remove_Station(ai[i]);
		}
	}

	/// <summary>
	/// Block.restore runs on every call, but only nt == 0 goes on to test one random cell. Types
	/// 28–39 revert to 3 when the block's getHIn value is negative and lower than getOIn's (or
	/// getOIn is non-negative); types 40–51 do the same the other way round. For ih = -3 and io =
	/// -1, only the first branch applies.
	/// </summary>
	public void renewPassenger(int nt) {
		Block.restore();
		if (nt != 0) return;
		int iy = RND_get(m_swa[0]), ix = RND_get(m_swa[1]);
		int iBY = iy / Map.m_bms, iBX = ix / Map.m_bms;
		int ih = Block.getHIn(iBY, iBX), io = Block.getOIn(iBY, iBX);
		int cm;
		if (ih < 0 && (io < 0 || ih < io)) {
			cm = getMapTyp(iy, ix);
			if (cm >= 28 && cm <= 39) {
				setMapTyp(iy, ix, 3);
				// setMapVal_byx ignores negative values, so a block value below 2 is left
				// unchanged rather than going negative.
				addMapVal_myx(iy, ix, -2);
			}
		}
		if (io < 0 && (ih < 0 || io < ih)) {
			cm = getMapTyp(iy, ix);
			if (cm >= 40 && cm <= 51) {
				setMapTyp(iy, ix, 3);
				addMapVal_myx(iy, ix, -2);
			}
		}
	}
	/// <summary>
	/// Writes the version (forced to 1 if still 0), three length-prefixed strings and m_sba[20]. It
	/// returns 1 on success and 0 if any step throws.
	/// </summary>
	public byte saveStat() {
		byte ret;
		DataOutputStream dos = null;
		try {
			dos = openSavedataOutput(0);
			if (m_sbVer == 0) m_sbVer = 1;
			dos.writeByte(m_sbVer);
			writeDOS(dos, LoginID);
			writeDOS(dos, LoginPass);
			writeDOS(dos, Plugin);
			dos.writeByte(m_sba[20]);
			dos.close();
		} catch (System.Exception) {
			return 0;
		}
		ret = 1;
		return ret;
	}
	/// <summary>
	/// Connects, reads once into a local 1024-byte buffer that is not kept, then closes the stream
	/// and the connection.
	/// </summary>
	public void saveGameNet_read_close(HttpConnection hc) {
		InputStream ins;
		sbyte[] sba = null;

		ins = null;
		hc.connect();
		sba = new sbyte[1024];
		ins = hc.openInputStream();
		ins.read(sba);
		ins.close();
		hc.close();
	}

	/// <summary>
	/// Reads one record as written by SPWrite: a name, a type byte, then each array that mtp has
	/// allocated. A name length of 0 (length 1 here) marks the end and returns 0. The result counts
	/// the name bytes plus prefix, mtp.size() and 4.
	/// </summary>
	public int SPRead(dratanix.FileDataInput fdi, MTP mtp) {
		int length, n;
		J_String name = null;

		length = 0;
		name = null;
		length = readDIS(fdi, ref name) + 1;

		if (length == 1)
			return 0;
		n = fdi.readByte();
		if (mtp.sb != null) {
			// n is the type byte, passed so the byte and short arrays are read with the same typ
			// the writer used for compression.
			mtp.sb = readDISAry(fdi, mtp.sb, n);
		}
		if (mtp.sw != null) {
			mtp.sw = readDISAry(fdi, mtp.sw, n);
		}
		if (mtp.sdw != null) {
			mtp.sdw = readDISAry(fdi, mtp.sdw);
		}
		if (mtp.sqw != null) {
			mtp.sqw = readDISAry(fdi, mtp.sqw);
		}
		return length + mtp.size() + 4;
	}
	/// <summary>
	/// Same record layout as the FileDataOutput overload above, read from a DataInputStream.
	/// </summary>
	public int SPRead(DataInputStream dis, MTP mtp) {
		int length, n;
		J_String name = null;

		length = 0;
		name = null;
		length = readDIS(dis, ref name) + 1;

		if (length == 1)
			return 0;
		n = dis.readByte();
		if (mtp.sb != null) {
			mtp.sb = readDISAry(dis, mtp.sb, n);
		}
		if (mtp.sw != null) {
			mtp.sw = readDISAry(dis, mtp.sw, n);
		}
		if (mtp.sdw != null) {
			mtp.sdw = readDISAry(dis, mtp.sdw);
		}
		if (mtp.sqw != null) {
			mtp.sqw = readDISAry(dis, mtp.sqw);
		}
		return length + mtp.size() + 4;
	}
	/// <summary>
	/// Writes one MTP record. The name and type header go out only when idx &lt;= 0, so calls with
	/// idx &gt; 0 continue an earlier record. With idx &gt;= 0 it returns s, the index where the
	/// int or short array stopped (0 when finished); with idx &lt; 0 it returns the header bytes
	/// plus mtp.size(). Exceptions are swallowed, and the value reached so far is returned.
	/// </summary>
	public int SPWrite(dratanix.FileDataOutput fdo, MTP mtp, int idx) {
		int typ;
		int s = 0;
		int length = 0;

		typ = mtp.m_typ;
		try {
			if (idx <= 0) {
				// The + 4 matches the + 4 that SPRead adds back when it computes a record's size.
				length += writeDOS(fdo, mtp.m_sName) + 4;
				fdo.writeByte(typ);
			}
			if (mtp.sb != null) {
				writeDOSAry(fdo, mtp.sb, typ);
			}
			if (mtp.sw != null) {
				s = writeDOSAry(fdo, mtp.sw, idx, typ);
			}
			if (mtp.sdw != null) {
				s = writeDOSAry(fdo, mtp.sdw, idx);
			}
			if (mtp.sqw != null) {
				writeDOSAry(fdo, mtp.sqw);
			}
		} catch (System.Exception) {
		}
		return (idx >= 0) ? s : length + mtp.size();
	}
	/// <summary>
	/// Same layout and return rules as the FileDataOutput overload above.
	/// </summary>
	public int SPWrite(DataOutputStream dos, MTP mtp, int idx) {
		int typ;
		int s = 0;
		int length = 0;

		typ = mtp.m_typ;
		try {
			if (idx <= 0) {
				length += writeDOS(dos, mtp.m_sName) + 4;
				dos.writeByte((sbyte) typ);
			}
			if (mtp.sb != null) {
				writeDOSAry(dos, mtp.sb, typ);
			}
			if (mtp.sw != null) {
				s = writeDOSAry(dos, mtp.sw, idx, typ);
			}
			if (mtp.sdw != null) {
				s = writeDOSAry(dos, mtp.sdw, idx);
			}
			if (mtp.sqw != null) {
				writeDOSAry(dos, mtp.sqw);
			}
		} catch (System.Exception) {
		}
		return (idx >= 0) ? s : length + mtp.size();
	}
	/// <summary>
	/// Binds the loaded arrays to the game's static tables by fixed position 0–111. Each position
	/// must hold the expected array kind (sb, sw, sdw or sqw), or that field reads as null. Where
	/// setAry is called, the table is sized from that position's array length before its parallel
	/// arrays are attached.
	/// </summary>
	public void setSaveAry(MTP[] mtpa) {
		m_sba = mtpa[0].sb;
		m_swa = mtpa[1].sw;
		m_sdwa = mtpa[2].sdw;
		m_la = mtpa[3].sqw;

		Map.m_aTyC = mtpa[4].sb;
		Map.m_aSLC = mtpa[5].sw;

		Block.m_sbC = mtpa[6].sb;
		Block.m_swC = mtpa[7].sw;
		Block.m_swLVC = mtpa[8].sw;

		BuyTrainClr = mtpa[9].sdw;

		Bunki.m_sbaDia = mtpa[10].sb;
		Bunki.m_z = mtpa[11].sw;
		Bunki.m_y = mtpa[12].sdw;
		Bunki.m_x = mtpa[13].sdw;
		Bunki.m_my = mtpa[14].sw;
		Bunki.m_mx = mtpa[15].sw;

		Station.m_y = mtpa[16].sw;
		Station.m_x = mtpa[17].sw;
		Station.m_PDH = mtpa[18].sdw;
		Station.m_PDO = mtpa[19].sdw;
		Station.m_PLM = mtpa[20].sdw;
		Station.m_PTM = mtpa[21].sdw;
		Station.m_sName = mtpa[22].sb;

		Train.setAry(mtpa[23].sw.Length);
		Train.m_n = mtpa[23].sw;
		Train.setAry_rc(mtpa[24].sb);
		Train.setAry_rs(mtpa[25].sw);
		Train.m_re = mtpa[26].sw;

		Train.m_NF = mtpa[27].sw;
		Train.m_NP = mtpa[28].sdw;
		Train.m_di = mtpa[29].sw;
		Train.m_SP = mtpa[30].sdw;
		Train.m_ac = mtpa[31].sb;
		Train.m_lLastMS = mtpa[32].sqw;
		Train.m_Typ = mtpa[33].sb;
		Train.m_Clr = mtpa[34].sdw;
		Train.m_Signal = mtpa[35].sb;
		Train.m_IncomeD = mtpa[36].sqw;
		Train.m_IncomeM = mtpa[37].sqw;
		Train.m_IncomeY = mtpa[38].sqw;
		Train.m_DiaIdx = mtpa[39].sw;
		Train.m_aDiaFo = mtpa[40].sw;
		Train.m_aDiaAr = mtpa[41].sdw;
		Train.m_aDiaLe = mtpa[42].sdw;
		Train.m_sName = mtpa[43].sb;

		Train_rs.m_ac = mtpa[44].sw;
		Train_rs.m_ari = mtpa[45].sdw;
		Train_rs.m_arp = mtpa[46].sdw;
		Train_rs.m_gym = mtpa[47].sw;
		Train_rs.m_az = mtpa[48].sdw;
		Train_rs.m_ay = mtpa[49].sdw;
		Train_rs.m_ax = mtpa[50].sdw;

		Rail.m_typ = mtpa[51].sb;
		Rail.m_spd = mtpa[52].sb;
		Rail.m_iFZ = mtpa[53].sw;
		Rail.m_iFY = mtpa[54].sdw;
		Rail.m_iFX = mtpa[55].sdw;
		Rail.m_iTZ = mtpa[56].sw;
		Rail.m_iTY = mtpa[57].sdw;
		Rail.m_iTX = mtpa[58].sdw;
		Rail.m_iHS = mtpa[59].sw;
		Rail.m_iSS = mtpa[60].sw;
		Rail.m_iSE = mtpa[61].sw;
		Rail.m_iRL = mtpa[62].sb;

		Form.m_st = mtpa[63].sw;
		Form.m_no = mtpa[64].sb;
		Form.m_DD = mtpa[65].sb;

		FoBuild.m_typ = mtpa[66].sb;
		FoBuild.m_fo = mtpa[67].sw;
		FoBuild.m_ri = mtpa[68].sdw;
		FoBuild.m_fz = mtpa[69].sw;
		FoBuild.m_fy = mtpa[70].sdw;
		FoBuild.m_fx = mtpa[71].sdw;
		FoBuild.m_tz = mtpa[72].sw;
		FoBuild.m_ty = mtpa[73].sdw;
		FoBuild.m_tx = mtpa[74].sdw;
		FoBuild.m_gym = mtpa[75].sw;

		StBuild.setAry(mtpa[76].sw.Length);
		StBuild.setAry_st(mtpa[76].sw);
		StBuild.setAry_my(mtpa[77].sw);
		StBuild.setAry_mx(mtpa[78].sw);
		StBuild.setAry_gym(mtpa[79].sw);

		Property.m_bi = mtpa[80].sw;

		Building.setAry(mtpa[81].sb.Length);
		Building.setAry_type(mtpa[81].sb);
		Building.setAry_my(mtpa[82].sw);
		Building.setAry_mx(mtpa[83].sw);
		Building.setAry_an3(mtpa[84].sb);
		Building.m_id = mtpa[85].sdw;

		Heisoku.m_ti = mtpa[86].sw;

		Antenna.m_t = mtpa[87].sb;
		Antenna.m_z = mtpa[88].sw;
		Antenna.m_y = mtpa[89].sdw;
		Antenna.m_x = mtpa[90].sdw;

		Signal.m_st = mtpa[91].sb;

		RoadExtend.m_sb = mtpa[92].sw;
		RoadExtend.m_my = mtpa[93].sw;
		RoadExtend.m_mx = mtpa[94].sw;
		RoadExtend.m_vy = mtpa[95].sb;
		RoadExtend.m_vx = mtpa[96].sb;

		Traveler.setAry(mtpa[97].sw.Length);
		Traveler.setAry_DI(mtpa[97].sw);
		Traveler.setAry_DTI(mtpa[98].sb);
		Traveler.setAry_TRI(mtpa[99].sb);
		Traveler.setAry_FT(mtpa[100].sdw);
		Traveler.setAry_NP(mtpa[101].sw);

		Destination.m_swaP = mtpa[102].sw;
		Destination.m_swaC = mtpa[103].sw;

		Transfer.m_typ = mtpa[104].sb;
		Transfer.m_swaP = mtpa[105].sw;
		Transfer.m_swaC = mtpa[106].sw;

		Route.m_sw = mtpa[107].sw;

		Crossing.m_my = mtpa[108].sw;
		Crossing.m_mx = mtpa[109].sw;
		Crossing.m_aNI = mtpa[110].sw;
		Crossing.m_aNT = mtpa[111].sw;
	}

	/// <summary>
	/// Test runs are skipped. Otherwise, the three counts from Traveler.takeTrain are added to the
	/// station of the train's current form, and the station's PDH and PDO are then limited by the
	/// train's take rate.
	/// </summary>
	public void takeTrain(int n) {
		int iSi;
		int[] ia = null;

		if (Train.isTestRun(n) != 0) return;
		ia = Traveler.takeTrain(n);
		// While a traveler is locked, the followed index m_iIdx is moved to the traveler it merged
		// into, if any.
		if (m_bTravelerLock != 0) {
			int iMergedTravelerIndex = Traveler.getMerge(m_iIdx);
			if (iMergedTravelerIndex >= 0) m_iIdx = iMergedTravelerIndex;
		}
		iSi = Form.m_st[Train.m_NF[n]];
		Station.m_PTM[iSi] += ia[0];
		Station.m_PDH[iSi] += ia[1];
		Station.m_PDO[iSi] += ia[2];

		//ボロ稼ぎ防止
		if (Train.getTakeRate(n) > (100 * 2)) {
			Station.m_PDH[iSi] = -Train.getTakeRate(n) * 2;
			Station.m_PDO[iSi] = -Train.getTakeRate(n);
		} else if (Train.getTakeRate(n) > 128) {
			Station.m_PDH[iSi] = 128 - Train.getTakeRate(n);//さがり100%に制限
			Station.m_PDO[iSi] += 128 - Train.getTakeRate(n);
			Station.m_PDO[iSi] = (0 > Station.m_PDO[iSi]) ? 0 : Station.m_PDO[iSi];
		} else {
			Station.m_PDH[iSi] = (Station.m_PDH[iSi] > 0) ? Station.m_PDH[iSi] : 0;
			Station.m_PDO[iSi] = (Station.m_PDO[iSi] > 0) ? Station.m_PDO[iSi] : 0;
		}

		setTakeTrainInf();
		m_iaTrainPassenger = null;
	}

	/// <summary>
	/// Writes a one-byte length and then the bytes, returning bytes + 1. Only the low 8 bits of the
	/// length are stored.
	/// </summary>
	public int writeDOS(dratanix.FileDataOutput fdo, J_String s) {
		sbyte[] sba = null;

		sba = s.getBytes();
		fdo.writeByte(sba.Length);
		writeDOS(fdo, sba);
		int length = sba.Length + 1;
		return length;
	}
	public int writeDOS(DataOutputStream dos, J_String s) {
		sbyte[] sba = null;

		sba = s.getBytes();
		dos.writeByte((sbyte) sba.Length);
		writeDOS(dos, sba);
		int length = sba.Length + 1;
		return length;
	}
	public void writeDOS(dratanix.FileDataOutput fdo, long[] dt) {
		for (int i = 0; i < dt.Length; i++) {
			fdo.writeLong(dt[i]);
		}
	}
	public void writeDOS(DataOutputStream dos, long[] dt) {
		for (int i = 0; i < dt.Length; i++) {
			dos.writeLong(dt[i]);
		}
	}
	/// <summary>
	/// With idx &lt; 0 the whole array is written and 0 is returned. Otherwise at most 16384 ints
	/// are written from idx, and the return value is the next index, or 0 when done. For 40000
	/// ints, calls with 0, 16384 and 32768 return 16384, 32768 and 0.
	/// </summary>
	public int writeDOS(dratanix.FileDataOutput fdo, int[] dt, int idx) {
		int s, i, length;
		if (idx < 0) {
			for (i = 0; i < dt.Length; i++) {
				fdo.writeInt(dt[i]);
			}
			return 0;
		}
		s = idx;
		length = 0;
		for (; s < dt.Length; s++) {
			// The check comes before the write, so an array ending exactly at the limit returns 0,
			// not its length.
			if (length == 16384) return s;
			fdo.writeInt(dt[s]);
			length++;
		}
		return 0;
	}
	public int writeDOS(DataOutputStream dos, int[] dt, int idx) {
		int s, i, length;
		if (idx < 0) {
			for (i = 0; i < dt.Length; i++) {
				dos.writeInt(dt[i]);
			}
			return 0;
		}
		s = idx;
		length = 0;
		for (; s < dt.Length; s++) {
			if (length == 16384) return s;
			dos.writeInt(dt[s]);
			length++;
		}
		return 0;
	}
	/// <summary>
	/// Same chunking as the int version, with a limit of 36864 shorts per call.
	/// </summary>
	public int writeDOS(dratanix.FileDataOutput fdo, short[] dt, int idx) {
		int s, i, length;
		if (idx < 0) {
			for (i = 0; i < dt.Length; i++)
				fdo.writeShort(dt[i]);
			return 0;
		}
		s = idx;
		length = 0;
		for (; s < dt.Length; s++) {
			if (length == 36864) return s;
			fdo.writeShort(dt[s]);
			length++;
		}
		return 0;
	}
	public int writeDOS(DataOutputStream dos, short[] dt, int idx) {
		int s, length;
		if (idx < 0) {
			dos.write(dt, 0, dt.Length);
			return 0;
		}
		s = idx;
		length = 0;
		for (; s < dt.Length; s++) {
			if (length == 36864) return s;
			dos.writeShort(dt[s]);
			length++;
		}
		return 0;
	}
	public void writeDOS(dratanix.FileDataOutput fdo, sbyte[] dt) {
		fdo.write(dt,0,dt.Length);
	}
	public void writeDOS(DataOutputStream dos, sbyte[] dt) {
		dos.write(dt,0,dt.Length);
	}
	/// <summary>
	/// The prefix is the byte count, 8 per long.
	/// </summary>
	public void writeDOSAry(dratanix.FileDataOutput fdo, long[] dt) {
		fdo.writeInt(dt.Length * 8);
		writeDOS(fdo, dt);
	}
	public void writeDOSAry(DataOutputStream dos, long[] dt) {
		dos.writeInt(dt.Length * 8);
		writeDOS(dos, dt);
	}
	/// <summary>
	/// The byte-count prefix is written only when idx &lt;= 0, so continuation chunks carry no
	/// prefix.
	/// </summary>
	public int writeDOSAry(dratanix.FileDataOutput fdo, int[] dt, int idx) {
		if (idx <= 0)
			fdo.writeInt(dt.Length * 4);
		int s = writeDOS(fdo, dt, idx);
		return s;
	}
	public int writeDOSAry(DataOutputStream dos, int[] dt, int idx) {
		if (idx <= 0)
			dos.writeInt(dt.Length * 4);
		int s = writeDOS(dos, dt, idx);
		return s;
	}
	/// <summary>
	/// With typ 2 the array is compressed first, so the prefix and the chunk indices refer to the
	/// compressed array.
	/// </summary>
	public int writeDOSAry(dratanix.FileDataOutput fdo, short[] dt, int idx, int typ) {
		if (typ == 2)
			dt = TUJLib.compressSW(dt);
		if (idx <= 0)
			fdo.writeInt(dt.Length*2);
		int s = writeDOS(fdo, dt, idx);
		return s;
	}
	public int writeDOSAry(DataOutputStream dos, short[] dt, int idx, int typ) {
		if (typ == 2)
			dt = TUJLib.compressSW(dt);
		if (idx <= 0)
			dos.writeInt(dt.Length * 2);
		int s = writeDOS(dos, dt, idx);
		return s;
	}
	/// <summary>
	/// With typ 1 the bytes are compressed first, and the prefix is the compressed length.
	/// </summary>
	public void writeDOSAry(dratanix.FileDataOutput fdo, sbyte[] dt, int typ) {
		if (typ == 1)
			dt = TUJLib.compressSB(dt);
		fdo.writeInt(dt.Length);
		writeDOS(fdo, dt);
	}
	public void writeDOSAry(DataOutputStream dos, sbyte[] dt, int typ) {
		if (typ == 1)
			dt = TUJLib.compressSB(dt);
		dos.writeInt(dt.Length);
		writeDOS(dos, dt);
	}
	public int[] searchFormIndex(int y, int x) {
		int[] f = Form.searchIndex(y,x);
		return f;
	}
	public int[] searchStationIndex(int y, int x) {
		int[] s = Station.searchStIndex_myx(Sub.RtoM(y, x));
		return s;
	}
	/// <summary>
	/// Looks up stations at the position in m_sdwa[13], m_sdwa[14]; it returns the first index
	/// found, or -1 if there is none.
	/// </summary>
	public int searchStationIndex() {
		int[] s = null;
		s = searchStationIndex(m_sdwa[13], m_sdwa[14]);
		int si;
		if (s.Length == 0) {
			si = -1;
		} else {
			si = s[0];
		}
		return si;
	}
	/// <summary>
	/// A negative amount adds its magnitude to m_sdwa[6..8]; zero or a positive amount adds to
	/// m_sdwa[0..2]. The fund m_la[1] then moves by l. For addFund(-1000), each of m_sdwa[6..8]
	/// grows by 1000 and the fund drops by 1000.
	/// </summary>
	public void addFund(long l) {
		if (l < 0) {
			m_sdwa[6] = (int)(m_sdwa[6] - l);
			m_sdwa[7] = (int)(m_sdwa[7] - l);
			m_sdwa[8] = (int)(m_sdwa[8] - l);
		} else {
			m_sdwa[0] = (int)(m_sdwa[0] + l);
			m_sdwa[1] = (int)(m_sdwa[1] + l);
			m_sdwa[2] = (int)(m_sdwa[2] + l);
		}
		setFund(m_la[1] + l);
	}
	public void setFund(long l) {
		m_la[1] = l;
		setFund();
	}
	/// <summary>
	/// Returns 100 while the fund is non-negative and 0 when assets are zero. Otherwise it returns
	/// (assets + fund) * 100 / assets; assets of 5000 with a fund of -2000 give 60.
	/// </summary>
	public int getEquityRatio() {
		long assets;
		int r;
		if (m_la[1] >= 0) {
			r = 100;
		} else {
			assets = getAssets();
			if (assets == 0) {
				r = 0;
			} else {
				r = (int)((assets + m_la[1]) * 100 / assets);
			}
		}
		return r;
	}
	/// <summary>
	/// 3 minus a tenth of the equity ratio, floored at 0: ratio 25 gives 1, and 60 or 100 give 0.
	/// It becomes 4 when assets are smaller than the debt.
	/// </summary>
	public int getCapitalState() {
		int r = 3 - getEquityRatio() / 10;
		if (r < 0) r = 0;
		if (getAssets() < -m_la[1]) r = 4;
		return r;
	}
	/// <summary>
	/// m_sba[15] selects the day, month or (for any other value) year labels for rows 4, 6, 8 and
	/// 10 of the fund window.
	/// </summary>
	public void putBalanceName() {
		if (m_sba[15] == 0) {//日
			TUWnd.setString(m_iWndFund, 4, "前日利益           ");
			TUWnd.setString(m_iWndFund, 6, "本日利益           ");
			TUWnd.setString(m_iWndFund, 8, "本日収益           ");
			TUWnd.setString(m_iWndFund, 10, "本日費用           ");
		} else if (m_sba[15] == 1) {//月
			TUWnd.setString(m_iWndFund, 4, "前月利益           ");
			TUWnd.setString(m_iWndFund, 6, "今月利益           ");
			TUWnd.setString(m_iWndFund, 8, "今月収益           ");
			TUWnd.setString(m_iWndFund, 10, "今月費用           ");
		} else {//年
			TUWnd.setString(m_iWndFund, 4, "前期利益           ");
			TUWnd.setString(m_iWndFund, 6, "今期利益           ");
			TUWnd.setString(m_iWndFund, 8, "今期収益           ");
			TUWnd.setString(m_iWndFund, 10, "今期費用           ");
		}
	}
	/// <summary>
	/// Changes only cells whose type equals f to t, across w rows and v columns starting at (my,
	/// mx).
	/// </summary>
	public void setMapTyp(int my, int mx, int w, int v, int t, int f) {
		int cx, cy;
		for (cy = my; cy < my + w; cy++)
			for (cx = mx; cx < mx + v; cx++)
				if (getMapTyp(cy, cx) == f)
					setMapTyp(cy, cx, t);
	}
	/// <summary>
	/// Out-of-map cells are ignored. The old type's block contribution is undone before the new
	/// type is stored at row-major index y * m_swa[1] + x.
	/// </summary>
	public void setMapTyp(int y, int x, int t) {
		if (y < 0 || x < 0 || y >= m_swa[0] || x >= m_swa[1])
			return;
		int wBY, wBX;
		int wCurType = Map.m_aTyp[y * m_swa[1] + x];
		wBY = y / Map.m_bms;
		wBX = x / Map.m_bms;
		// This is the negative of addBlockP: an old type of 30 subtracts 3 from HP, and addBlockP
		// then adds the new type's share.
		if (wCurType >= 28 && wCurType <= 39)
			Block.addHP(wBY, wBX, 28 - wCurType - 1);
		if (wCurType >= 40 && wCurType <= 51)
			Block.addOP(wBY, wBX, 40 - wCurType - 1);
		if (wCurType == 27)
			Block.addOP(wBY, wBX, -5);
		Map.m_aTyp[y * m_swa[1] + x] = (sbyte) t;
		addBlockP(y / Map.m_bms, x / Map.m_bms, t);
		// The cell's 3D object is deleted after any type change.
		Put3D.deleteObject_myx(y, x);
	}
	public void setMapTyp(int my, int mx, int t, byte tanbo) {
		// A non-zero tanbo runs checkTanbo before the type changes.
		if (tanbo != 0)
			checkTanbo(my, mx);
		setMapTyp(my, mx, t);
	}
	/// <summary>
	/// yx holds flat (y, x) pairs.
	/// </summary>
	public void setMapTyp(int[] yx, int t, byte tanbo) {
		for (int i = 0; i < yx.Length; i += 2)
			setMapTyp(yx[i + 0], yx[i + 1], t, tanbo);
	}
	public void setMapTyp(int[] yx, int t) {
		for (int i = 0; i < yx.Length; i += 2)
			setMapTyp(yx[i + 0], yx[i + 1], t);
	}
	/// <summary>
	/// Type 28–39 adds type - 27 to HP, 40–51 adds type - 39 to OP, and 27 adds 5 to OP; for
	/// example, t = 45 adds 6 to OP.
	/// </summary>
	public void addBlockP(int by, int bx, int t) {
		if (t >= 28 && t <= 39)
			Block.addHP(by, bx, t - 28 + 1);
		if (t >= 40 && t <= 51)
			Block.addOP(by, bx, t - 40 + 1);
		if (t == 27)
			Block.addOP(by, bx, 5);
	}
	/// <summary>
	/// The mesh cell maps to its block, so the whole block's value changes.
	/// </summary>
	public void addMapVal_myx(int my, int mx, int a) {
		setMapVal_myx(my, mx, getMapVal_myx(my, mx) + a);
	}
	public void addMapVal_byx(int by, int bx, int a) {
		setMapVal_byx(by, bx, getMapVal_byx(by, bx) + a);
	}
	public void setMapVal_myx(int my, int mx, int v) {
		setMapVal_byx(my / Map.m_bms, mx / Map.m_bms, v);
	}
	/// <summary>
	/// Out-of-range blocks and negative values are ignored. For each type-2 or train cell in the
	/// block, m_la[7] moves by the new land value minus the old one. The old value is read before
	/// Block.setLandValue, so it stays the same throughout the loop.
	/// </summary>
	public void setMapVal_byx(int by, int bx, int v) {
		int osy, osx, wTyp;
		if (by < 0 || by >= Sub.m_iBY || bx < 0 || bx >= Sub.m_iBX) return;
		if (v < 0) return;
		for (osy = by * Map.m_bms; osy < by * Map.m_bms + Map.m_bms; osy++) {
			for (osx = bx * Map.m_bms; osx < bx * Map.m_bms + Map.m_bms; osx++) {
				wTyp = getMapTyp(osy, osx);
				if (wTyp == 2 || Map.isTrain(wTyp) != 0) {
					m_la[7] -= getLandValue_byx(by, bx);
					m_la[7] += getLandValue(v);
				}
			}
		}
		Block.setLandValue(by * Sub.m_iBX + bx, v);
	}
	/// <summary>
	/// ORs bits into the stored value without adjusting m_la[7].
	/// </summary>
	public void setMapValBit_byx(int by, int bx, int v) {
		if (by < 0 || by >= Sub.m_iBY || bx < 0 || bx >= Sub.m_iBX) return;
		Block.orLandValue(by * Sub.m_iBX + bx, v);
	}
	/// <summary>
	/// The key is c | (typ &lt;&lt; 24). The key is appended to m_iaTrainClr, and m_texTrain is
	/// grown by one with the new texture at the same index j, which keeps the two arrays parallel.
	/// </summary>
	public void createTrainClr(int typ, int c) {
		int i, j;
		TUTexture[] wb = null;

		j = m_iaTrainClr.Length;
		m_iaTrainClr = (int[])TUJLib.arrayadd(m_iaTrainClr, c | (typ << 24));
		wb = new TUTexture[j + 1];
		for (i = 0; i < j; i++) {
			wb[i] = m_texTrain[i];
		}
		m_texTrain = wb;
		m_texTrain[j] = TrainSpec.getTexture(typ, c);
	}
	/// <summary>
	/// If the key is not found, i equals the old length, and createTrainClr fills exactly that
	/// slot, so m_texTrain[i] is valid in both cases.
	/// </summary>
	public void setPrimitiveTrainClr(int typ, int c) {
		int i;

		for (i = 0; i < m_iaTrainClr.Length; i++)
			if (m_iaTrainClr[i] == (c | (typ << 24))) break;
		if (i == m_iaTrainClr.Length)
			createTrainClr(typ, c);
		TrainSpec.setTexture(typ, m_texTrain[i], (byte) ((m_sba[5] >= 3) ? 1 : 0));
	}
}
