/*
 * Builds the map view's cursor and marker geometry, sets the function-key labels, books land and
 * train purchases and sales against the fund and the m_la ledger slots, and turns per-frame key
 * and mouse state into rail-arrow selection, map scrolling, speed changes and zoom. The geometry
 * method fills each PrimitiveEx's vertex array as x, y, z triples and collects the cursor parts
 * into the two Group fields. The trade methods all finish with addFund, so fund and ledger slots
 * change together. The input methods read m_sbaKey, m_iMouseWheel and m_iMouseM and set m_bRepaint
 * whenever the view must be redrawn.
 */
using jp.ne.paypal.obdenix.mbp.S3;

internal partial class MainCanvas : CanvasEx
{
    public void setPrimitiveCursor()
    {
        int i, s, t;
        int[] cB;
        int[] cC;

        int[] vA = null, vB = null, vC = null, vD = null;
        int[] cA = null;
        int[] vE = null;
        int[] vG = null;
        int[] vI = null;
        int[] vH = null;
        int[] vF = null;
        int[] vJ = null;

        // Sixteen points make four faces, each 100 wide and running from z 0 to 8000, one color
        // per face. They form two crossed vertical planes (y = 0 and x = 0), and each plane is
        // listed twice with its vertices in opposite order.
        m_prCursorRA = new PrimitiveEx(4, 2048, 4);
        m_prCursorRA.getColorArray()[0] = 0xFFDD22;
        m_prCursorRA.getColorArray()[1] = 0xFFDD22;
        m_prCursorRA.getColorArray()[2] = 0xFFDD22;
        m_prCursorRA.getColorArray()[3] = 0xFFDD22;
        vA = m_prCursorRA.getVertexArray();
        vA[0] =   -50;
        vA[1] =  0 ;
        vA[2] =  0 ;
        vA[3] =   50;
        vA[4] =  0 ;
        vA[5] =  0 ;
        vA[6] =   50;
        vA[7] =  0 ;
        vA[8] =   8000;
        vA[9] =   -50;
        vA[10] = 0;
        vA[11] = 8000;
        vA[12] =  0;
        vA[13] =  -50;
        vA[14] = 0 ;
        vA[15] = 0 ;
        vA[16] =  50;
        vA[17] = 0 ;
        vA[18] = 0 ;
        vA[19] =  50;
        vA[20] = 8000;
        vA[21] = 0 ;
        vA[22] =  -50;
        vA[23] = 8000;
        vA[24] =  50;
        vA[25] = 0 ;
        vA[26] = 0 ;
        vA[27] =  -50;
        vA[28] = 0 ;
        vA[29] = 0 ;
        vA[30] =  -50;
        vA[31] = 0 ;
        vA[32] = 8000;
        vA[33] =  50;
        vA[34] = 0 ;
        vA[35] = 8000;
        vA[36] = 0 ;
        vA[37] = 50;
        vA[38] = 0 ;
        vA[39] = 0 ;
        vA[40] =   -50;
        vA[41] = 0 ;
        vA[42] = 0 ;
        vA[43] =  -50;
        vA[44] = 8000;
        vA[45] = 0 ;
        vA[46] =  50;
        vA[47] = 8000;
        // setTransparency receives 100 * 0.25, which is 25.
        m_prCursorRA.setBlendMode(32);
        m_prCursorRA.setTransparency(100.0f * 0.25f);

		// A single line from the origin straight up to z 8000, marking the cursor's vertical axis.
		m_prCursorRB = new PrimitiveEx(2, 1024, 1);
        m_prCursorRB.getColorArray()[0] = 0xFFFF33;
        vB = m_prCursorRB.getVertexArray();
        vB[0] =  0;
        vB[1] =  0;
        vB[2] =  0;
        vB[3] =  0;
        vB[4] =  0;
        vB[5] =  8000;

		// Twenty-four points make twelve edges: three squares at z 1 with half-sizes 9, 6 and 3,
		// four edges each.
		m_prCursorRW = new PrimitiveEx(2, 2048, 12);
        vC = m_prCursorRW.getVertexArray();
        vC[0] =  -9;
        vC[1] =  -9;
        vC[2] =  1;
        vC[3] =   9;
        vC[4] =  -9;
        vC[5] =  1;
        vC[6] =   9;
        vC[7] =  -9;
        vC[8] =  1;
        vC[9] =   9;
        vC[10] =  9;
        vC[11] =  1;
        vC[12] =  9;
        vC[13] =  9;
        vC[14] =  1;
        vC[15] = -9;
        vC[16] =  9;
        vC[17] =  1;
        vC[18] = -9;
        vC[19] =  9;
        vC[20] =  1;
        vC[21] = -9;
        vC[22] = -9;
        vC[23] =  1;
        vC[24] = -6;
        vC[25] = -6;
        vC[26] =  1;
        vC[27] =  6;
        vC[28] = -6;
        vC[29] =  1;
        vC[30] =  6;
        vC[31] = -6;
        vC[32] =  1;
        vC[33] =  6;
        vC[34] =  6;
        vC[35] =  1;
        vC[36] =  6;
        vC[37] =  6;
        vC[38] =  1;
        vC[39] = -6;
        vC[40] =  6;
        vC[41] =  1;
        vC[42] = -6;
        vC[43] =  6;
        vC[44] =  1;
        vC[45] = -6;
        vC[46] = -6;
        vC[47] =  1;
        vC[48] = -3;
        vC[49] = -3;
        vC[50] =  1;
        vC[51] =  3;
        vC[52] = -3;
        vC[53] =  1;
        vC[54] =  3;
        vC[55] = -3;
        vC[56] =  1;
        vC[57] =  3;
        vC[58] =  3;
        vC[59] =  1;
        vC[60] =  3;
        vC[61] =  3;
        vC[62] =  1;
        vC[63] = -3;
        vC[64] =  3;
        vC[65] =  1;
        vC[66] = -3;
        vC[67] =  3;
        vC[68] =  1;
        vC[69] = -3;
        vC[70] = -3;
        vC[71] =  1;
        // There is one color per edge, four per square, so the middle square is drawn black
        // between two white ones.
        cC = m_prCursorRW.getColorArray();
        cC[0] = 0xFFFFFF;
        cC[1] = 0xFFFFFF;
        cC[2] = 0xFFFFFF;
        cC[3] = 0xFFFFFF;
        cC[4] = 0;
        cC[5] = 0;
        cC[6] = 0;
        cC[7] = 0;
        cC[8] = 0xFFFFFF;
        cC[9] = 0xFFFFFF;
        cC[10] = 0xFFFFFF;
        cC[11] = 0xFFFFFF;

        // The R cursor group has a fixed size in model units and does not depend on the cell size.
        m_grCursorR = new Group();
        m_grCursorR.addElement(m_prCursorRA);
        m_grCursorR.addElement(m_prCursorRB);
        m_grCursorR.addElement(m_prCursorRW);

		m_prCursorMA = new PrimitiveEx(4, 2048, 4);
        m_prCursorMA.getColorArray()[0] = 0xFFDD22;
        m_prCursorMA.getColorArray()[1] = 0xFFDD22;
        m_prCursorMA.getColorArray()[2] = 0xFFDD22;
        m_prCursorMA.getColorArray()[3] = 0xFFDD22;
        // The half-size comes from the cell size m_swa[6] by integer division. For example, 16
        // gives s = 8, and an odd 15 gives 7, so the box is 14 wide.
        s = (int)(m_swa[6] / 2);
        // The same four-face layout as the R cursor, but the faces form the sides of a box one
        // cell wide (y = -s, x = s, y = s, x = -s), each running from z 0 to 8000.
        cA = m_prCursorMA.getVertexArray();
        cA[0] =  -s;
        cA[1] =  -s;
        cA[2] = 0 ;
        cA[3] =  s;
        cA[4] =  -s;
        cA[5] = 0 ;
        cA[6] =  s;
        cA[7] =  -s;
        cA[8] =  8000;
        cA[9] =  -s;
        cA[10] = -s;
        cA[11] = 8000;
        cA[12] = s;
        cA[13] = -s;
        cA[14] = 0 ;
        cA[15] = s;
        cA[16] = s;
        cA[17] = 0 ;
        cA[18] = s;
        cA[19] = s;
        cA[20] = 8000;
        cA[21] = s;
        cA[22] = -s;
        cA[23] = 8000;
        cA[24] = s;
        cA[25] = s;
        cA[26] = 0 ;
        cA[27] = -s;
        cA[28] = s;
        cA[29] = 0 ;
        cA[30] = -s;
        cA[31] = s;
        cA[32] = 8000;
        cA[33] = s;
        cA[34] = s;
        cA[35] = 8000;
        cA[36] = -s;
        cA[37] = s;
        cA[38] = 0 ;
        cA[39] = -s;
        cA[40] = -s;
        cA[41] = 0 ;
        cA[42] = -s;
        cA[43] = -s;
        cA[44] = 8000;
        cA[45] = -s;
        cA[46] = s;
        cA[47] = 8000;
        m_prCursorMA.setBlendMode(32);
        m_prCursorMA.setTransparency(100.0f * 0.25f);

		// Four vertical lines from z 0 to 8000, one at each corner of the cell box. Only color
		// index 0 is set here.
		m_prCursorMB = new PrimitiveEx(2, 1024, 4);
        m_prCursorMB.getColorArray()[0] = 0xFFFF33;
        vE = m_prCursorMB.getVertexArray();
        s = (int)(m_swa[6] / 2);
        vE[0] = -s;
		vE[1] = -s;
        vE[2] =  0;
        vE[3] = -s;
        vE[4] = -s;
        vE[5] = 8000;
        vE[6] =  s;
        vE[7] = -s;
        vE[8] = 0;
        vE[9] =  s;
        vE[10] = -s;
        vE[11] = 8000;
        vE[12] = s;
        vE[13] = s;
        vE[14] = 0;
        vE[15] = s;
        vE[16] = s;
        vE[17] = 8000;
        vE[18] = -s;
        vE[19] =  s;
        vE[20] = 0;
        vE[21] = -s;
        vE[22] =  s;
        vE[23] = 8000;

		m_prCursorMW = new PrimitiveEx(2, 2048, 12);
        // Three squares at half-sizes s + 3, s and s - 3 around the cell, colored white, black and
        // white like the R frame. With m_swa[6] = 16 they come to 11, 8 and 5.
        t = (int)(m_swa[6] / 2 + 3);
        s = (int)(m_swa[6] / 2);
        i = (int)(m_swa[6] / 2 - 3);
        vD = m_prCursorMW.getVertexArray();
        vD[0] =  -t;
        vD[1] =  -t;
        vD[2] =  1;
        vD[3] =   t;
        vD[4] =  -t;
        vD[5] =  1;
        vD[6] =   t;
        vD[7] =  -t;
        vD[8] =  1;
        vD[9] =   t;
        vD[10] =  t;
        vD[11] =  1;
        vD[12] =  t;
        vD[13] =  t;
        vD[14] =  1;
        vD[15] = -t;
        vD[16] =  t;
        vD[17] =  1;
        vD[18] = -t;
        vD[19] =  t;
        vD[20] =  1;
        vD[21] = -t;
        vD[22] = -t;
        vD[23] =  1;
        vD[24] = -s;
        vD[25] = -s;
        vD[26] =  1;
        vD[27] =  s;
        vD[28] = -s;
        vD[29] =  1;
        vD[30] =  s;
        vD[31] = -s;
        vD[32] =  1;
        vD[33] =  s;
        vD[34] =  s;
        vD[35] =  1;
        vD[36] =  s;
        vD[37] =  s;
        vD[38] =  1;
        vD[39] = -s;
        vD[40] =  s;
        vD[41] =  1;
        vD[42] = -s;
        vD[43] =  s;
        vD[44] =  1;
        vD[45] = -s;
        vD[46] = -s;
        vD[47] =  1;
        vD[48] = -i;
        vD[49] = -i;
        vD[50] =  1;
        vD[51] =  i;
        vD[52] = -i;
        vD[53] =  1;
        vD[54] =  i;
        vD[55] = -i;
        vD[56] =  1;
        vD[57] =  i;
        vD[58] =  i;
        vD[59] =  1;
        vD[60] =  i;
        vD[61] =  i;
        vD[62] =  1;
        vD[63] = -i;
        vD[64] =  i;
        vD[65] =  1;
        vD[66] = -i;
        vD[67] =  i;
        vD[68] =  1;
        vD[69] = -i;
        vD[70] = -i;
        vD[71] =  1;
        cB = m_prCursorMW.getColorArray();
        cB[0] = 0xFFFFFF;
        cB[1] = 0xFFFFFF;
        cB[2] = 0xFFFFFF;
        cB[3] = 0xFFFFFF;
        cB[4] = 0;
        cB[5] = 0;
        cB[6] = 0;
        cB[7] = 0;
        cB[8] = 0xFFFFFF;
        cB[9] = 0xFFFFFF;
        cB[10] = 0xFFFFFF;
        cB[11] = 0xFFFFFF;

        m_grCursorM = new Group();
        m_grCursorM.addElement(m_prCursorMA);
        m_grCursorM.addElement(m_prCursorMB);
        m_grCursorM.addElement(m_prCursorMW);

        // A vertical line from the origin to z 8000, the same shape as the R cursor's axis, in its
        // own color.
        m_prCursorMouse = new PrimitiveEx(2, 1024, 1);
        m_prCursorMouse.getColorArray()[0] = 0xff6633;
        vG = m_prCursorMouse.getVertexArray();
        vG[0] = 0;
        vG[1] = 0;
        vG[2] = 0;
        vG[3] = 0;
        vG[4] = 0;
        vG[5] = 8000;

		// A single triangle at z 60 with its tip at x = 100 and its base at x = -50, 80 wide,
		// pointing along +x.
		m_prArrow = new PrimitiveEx(3, 1024, 1);
        m_prArrow.getColorArray()[0] = 0xFF0000;
        vI = m_prArrow.getVertexArray();
        vI[0] = 100 ;
        vI[1] = 0   ;
        vI[2] = 60  ;
        vI[3] = -50 ;
        vI[4] = 40  ;
        vI[5] = 60  ;
        vI[6] = -50 ;
        vI[7] = -40 ;
        vI[8] = 60  ;

        // One cell-sized square outline at z 1, anchored at the origin corner rather than centered
        // like the M cursor, so it follows m_swa[6] as read when this runs.
        m_prSelectRegion = new PrimitiveEx(2, 1024, 4);
        m_prSelectRegion.getColorArray()[0] = 0x666666;
        vH = m_prSelectRegion.getVertexArray();
        vH[0]	= 0;
        vH[1]	= 0;
        vH[2]	= 1;
        vH[3]	= m_swa[6];
        vH[4]	= 0;
        vH[5]	= 1;
        vH[6]	= m_swa[6];
        vH[7]	= 0;
        vH[8]	= 1;
        vH[9]	= m_swa[6];
        vH[10]	= m_swa[6];
        vH[11]	= 1;
        vH[12]	= m_swa[6];
        vH[13]	= m_swa[6];
        vH[14]	= 1;
        vH[15]	= 0;
        vH[16]	= m_swa[6];
        vH[17]	= 1;
        vH[18]	= 0;
        vH[19]	= m_swa[6];
        vH[20]	= 1;
        vH[21]	= 0;
        vH[22]	= 0;
        vH[23]	= 1;

        // A 4-by-4 square at z 0 centered on the origin, with one color.
        m_prGrid = new PrimitiveEx(4, 2048, 1);
        vF = m_prGrid.getVertexArray();
        vF[0] = -2;
        vF[1] = -2;
        vF[2] = 0;
        vF[3] = 2;
        vF[4] = -2;
        vF[5] = 0;
        vF[6] = 2;
        vF[7] = 2;
        vF[8] = 0;
        vF[9] = -2;
        vF[10] = 2;
        vF[11] = 0;
        vJ = m_prGrid.getColorArray();
        vJ[0] = 0xff0000;
	}

	/// <summary>
	/// Slot index follows key order: slot 0 is ESC and slots 1 to 11 are F1 to F11, each given a
	/// short Japanese action label.
	/// </summary>
	public void setBtnStrDef(){
		TUBtnMgr.setString(0, "ESC",  "戻る");
        TUBtnMgr.setString(1, "F1",  "停止");
        TUBtnMgr.setString(2, "F2",  "低速");
        TUBtnMgr.setString(3, "F3",  "高速");
        TUBtnMgr.setString(4, "F4",  "詳細");
        TUBtnMgr.setString(5, "F5",  "広域");
        TUBtnMgr.setString(6, "F6",  "切替");
        TUBtnMgr.setString(7, "F7",  "財務");
        TUBtnMgr.setString(8, "F8",  "左回");
        TUBtnMgr.setString(9, "F9",  "右回");
        TUBtnMgr.setString(10, "F10",  "高空");
        TUBtnMgr.setString(11, "F11",  "低空");
	}

	/// <summary>
	/// cnds holds (y, x) pairs, so its length must be even. Each non-road cell is cleared, retyped
	/// and charged. The same array is returned unchanged.
	/// </summary>
	public int[] buyTochi(int[] cnds, byte hori){
		int x, y;
		for(int i = 0; i < cnds.Length; i += 2){
            y = cnds[i];
            x = cnds[i + 1];
            // Road cells are left untouched: no building removal, no retyping and no charge.
            if(Map.isRoad(y, x) != 0){
				continue;
			}
            Building.remove(y, x);		// 立っている建物を撤去
            // The price is read after the building is removed but before setMapTyp changes the
            // cell. The type becomes 10 when hori is nonzero, otherwise 7.
            long cost = getPrice(y, x);
            if(hori != 0){
                setMapTyp(y, x, 10, (byte)1);
			}else{
                setMapTyp(y, x, 7, (byte)1);
			}
            // A zero price still retypes the cell but skips all bookkeeping.
            if(cost == 0){
				continue;
			}
            long v = getLandValue_myx(y, x);

            // The land value goes to m_la[7] and any excess over it to m_la[12], while the fund
            // pays the full price. For example, price 1200 and value 1000 add 1000 and 200 and
            // take 1200 from the fund.
            m_la[7] += v;
            m_la[12] += (cost - v);

            addFund(-cost);
		}
		return cnds;
	}
    /// <summary>
    /// Selects the rectangle from the anchor m_iFY, m_iFX to the cursor cell m_swa[4], m_swa[5] in
    /// mode 2. The returned amount is booked as land value, and the rest of m_sqwCost is booked to
    /// m_la[12].
    /// </summary>
    public void buyTochi(){
        long getMoney = selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], 2);
        m_la[7] += getMoney;
        m_la[12] += m_sqwCost - getMoney;
        addFund(-m_sqwCost);
	}
    /// <summary>
    /// Mode -3 is used, and the return value of selectRegion is ignored. The whole m_sqwCost leaves
    /// m_la[7], but only 95 percent is paid out.
    /// </summary>
    public void sellTochi()
    {
        long getMoney;

        selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -3);
        m_la[7] -= m_sqwCost;
        // Multiplying before dividing keeps the long exact until the final truncation. 10000 pays
        // 9500 and books 500 to m_la[12]; 999 pays 949 and books 50.
        getMoney = (m_sqwCost * 95) / 100;
        m_la[12] += m_sqwCost - getMoney;
        addFund(getMoney);
	}

    public byte buyTrain(){
        // The second argument adds 1 to m_iBuyTrainCom before it is used as the count com, so a
        // selection index of 0 buys one. Returns 1 on success and 0 otherwise.
        byte type = buyTrain_main(m_app.m_lvBuyTrain.m_pos, m_iBuyTrainCom + 1, m_app.m_lvTrainList.m_pos);
		return type;
	}
    public byte buyTrain_main(int typ, int com, int num){
        // Casting to long before multiplying keeps a large unit price times com from overflowing
        // int.
        long cost = (long)TrainSpec.getPrice(typ) * com;
        // Affordability counts m_la[1] plus getAssets(), so a purchase can go ahead when m_la[1]
        // alone is short.
        if(m_la[1] + getAssets() < cost){
            return 0;
		}
        {
            // Train.add is called first, and the money is spent only when it succeeds; a negative
            // result returns 0 with nothing charged.
            if(Train.add(num, typ, com, getYM()) < 0){
                return 0;
            }
            m_lAssetsT += cost;
            addFund(-cost);
            return 1;
		}
	}

    /// <summary>
    /// Books l as asset value in m_la[7] and takes the same amount from the fund.
    /// </summary>
    public void buyAssetsL(long l){
        m_la[7] += l;
        addFund(-l);
	}

    public int getYM()
    {
        // Months counted from year 0. With the month taken as starting at 1, year 5 month 3 gives
        // 5 * 12 + 2 = 62.
        int ym = m_iBeforeYear * 12 + m_iBeforeMonth - 1;
        return ym;
    }

    /// <summary>
    /// The value is read at the current getYM() before Train.sell is called.
    /// </summary>
    public void sellTrain(int n){
        long value = Train.getValue(n, getYM());
        m_lAssetsT -= value;
        // 80 percent goes to the fund and the remainder to m_la[12], so the two always add up to
        // value. For example, 999 gives 799 and 200.
        addFund(value * 8 / 10);
        m_la[12] += value - value * 8 / 10;
        Train.sell(n);
	}

    /// <summary>
    /// Adds the same amount to m_sdwa slots 6, 7 and 8.
    /// </summary>
    public void appropriateExpense(int v)
    {
        m_sdwa[6] += v;
        m_sdwa[7] += v;
        
        m_sdwa[8] += v;
	}

    /// <summary>
    /// Moves the arrow to the next position in the candidate list on any direction key or wheel
    /// movement. Returns 1 to confirm, -1 to cancel and 0 otherwise.
    /// </summary>
    public int checkArrowKey()
    {
        int[] cnds = null;
        int i, j;

        if( (m_sbaKey[0]) == 1 || (m_sbaKey[1]) == 1 ||
            (m_sbaKey[2]) == 1 || (m_sbaKey[3]) == 1 ||
            m_iMouseWheel != 0 )
        {
            m_iMouseWheel -= getSign(m_iMouseWheel);

            // Candidates come from rail m_iArrowR when it is 0 or more, otherwise from the Bunki
            // entry at m_iIdx. Either way they are (y, x) pairs.
            if(m_iArrowR >= 0){
                cnds = Rail.getAllDVYX(m_iArrowR);
            }else{
                cnds = Rail.getAllDVYX(Bunki.m_z[m_iIdx], Bunki.m_y[m_iIdx], Bunki.m_x[m_iIdx]);
			}
            // Every direction key steps forward by one pair and wraps to the start. With 6 entries
            // and the arrow at index 4, j reaches 6, which equals the length, so it goes back to
            // 0.
            i = TUJLib.searchIndex2(cnds, m_iArrowY, m_iArrowX);
            j = i + 2;
            if(j == cnds.Length){
				j = 0;
			}
            m_iArrowY = cnds[j];
            m_iArrowX = cnds[j + 1];

            m_bRepaint = 1;
        }

        // Confirm and cancel are checked even on calls that also moved the arrow.
        if( (m_sbaKey[4]) == 1 || (isMouseClickL()) != 0 ){
            return 1;
        }else if( m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1 ){
            return -1;
        }
        return 0;
    }
    /// <summary>
    /// Integer division gives the number of whole cells that fit the view height; getPutSizeX does
    /// the same for the width.
    /// </summary>
    public int getPutSizeY()
    {
        int v;
        v = (int)(getHeight() / m_iBlockSize);
        return v;
    }
    public int getPutSizeX()
    {
        int v;
        v = (int)(getWidth() / m_iBlockSize);
        return v;
    }

    /// <summary>
    /// Snaps the speed onto the levels 4, 6, 8, 12 and 24 and wraps at both ends. Only steps small
    /// enough to land between neighboring levels snap as intended.
    /// </summary>
    public void addRailSpd(int a){
        m_iRailSpd += a;

        // Going down: 6 - 1 = 5 snaps to 4, and 4 - 1 = 3 wraps to 24.
        if(a < 0){
            const int MAX = 24;
            const int MIN = 4;
            if(m_iRailSpd < MIN){
                m_iRailSpd = MAX;
			}else if(m_iRailSpd < 6){
                m_iRailSpd = MIN;
			}else if(m_iRailSpd < 8){
                m_iRailSpd = 6;
			}else if(m_iRailSpd < 12){
                m_iRailSpd = 8;
			}else if(m_iRailSpd < 24){
                m_iRailSpd = 12;
			}
		}else{
            // Going up: 24 + 1 = 25 wraps to 4, 12 + 1 = 13 becomes 24, and 4 + 1 = 5 becomes 6.
            // An exact level is left as it is.
            const int MAX = 24;
            const int MIN = 4;
            if(m_iRailSpd > MAX){
                m_iRailSpd = MIN;
			}else if(m_iRailSpd > 12){
                m_iRailSpd = MAX;
			}else if(m_iRailSpd > 8){
                m_iRailSpd = 12;
			}else if(m_iRailSpd > 6){
                m_iRailSpd = 8;
			}else if(m_iRailSpd > 4){
                m_iRailSpd = 6;
			}
		}
	}

    /// <summary>
    /// Scrolls the view center m_swa[4], m_swa[5] by half a screen, updates the derived positions,
    /// then handles confirm or cancel, or else speed, zoom and view toggles.
    /// </summary>
    public int checkCursorKeyS(int ms)
    {
        short py, px;

        py = (short)(getPutSizeY() / 2);
        px = (short)(getPutSizeX() / 2);

        // Any of the low two bits of a key slot counts as pressed here. The confirm, cancel and
        // toggle keys below test for exactly 1 instead.
        if((m_sbaKey[0] & 3) != 0)
        {
            m_swa[4] = (short)(m_swa[4] + (py + 1));
            // The center is kept at least half a screen from each edge. With a 480-high view and
            // 16-unit blocks, py = 15, each step is 16 cells, and on a 100-row map the center
            // stays between 15 and 85.
            m_swa[4] = m_swa[4] < (short)(Map.m_my - py) ? m_swa[4] : (short)(Map.m_my - py);

            m_bRepaint = 1;
        }
        if((m_sbaKey[1] & 3) != 0)
        {
            m_swa[4] = (short)(m_swa[4] - (py + 1));
            m_swa[4] = m_swa[4] > py ? m_swa[4] : py;

            m_bRepaint = 1;
        }
        if((m_sbaKey[2] & 3) != 0)
        {
            m_swa[5] = (short)(m_swa[5] - (px + 1));
            m_swa[5] = m_swa[5] > px ? m_swa[5] : px;

            m_bRepaint = 1;
        }
        if((m_sbaKey[3] & 3) != 0)
        {
            m_swa[5] = (short)(m_swa[5] + (px + 1));
            m_swa[5] = m_swa[5] < (short)(Map.m_mx - px) ? m_swa[5] : (short)(Map.m_mx - px);

            m_bRepaint = 1;
        }

        // Converts cells to world units through the cell size. For example, m_swa[4] = 40 and
        // m_swa[6] = 16 give 640 for m_sdwa[13] and 640000 for m_la[15] and m_la[17].
        m_la[15] =  m_la[17] = (long)m_swa[4] * m_swa[6] * 1000;
        m_la[16] =  m_la[18] = (long)m_swa[5] * m_swa[6] * 1000;
        m_sdwa[13] = m_swa[4] * m_swa[6];
        m_sdwa[14] = m_swa[5] * m_swa[6];

        // A confirm or cancel returns at once, so the speed, zoom and toggle handling below is
        // skipped on that call.
        if( (m_sbaKey[4]) == 1 || (isMouseClickL()) != 0 ){
            return 1;
        }else if( m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1 ){
            return -1;
        }else{
            if( m_sbaKey[11] == 1 ){
                changeStop();
			}
            // GetKeyState(16) reads the Shift virtual key and is negative while it is held. A
            // middle click toggles stop with Shift held and toggles 3D without it.
            if( m_iMouseM > 0 && Module1.GetKeyState(16) < 0 ){
                m_iMouseM = 0;
                changeStop();
			}
			if( m_sbaKey[12] == 1 ){
                downSpeed();
			}
			if( m_sbaKey[13] == 1 ){
                upSpeed();
			}
            // Each Shift+wheel notch changes speed once: a positive count calls downSpeed and a
            // negative count calls upSpeed.
            while( (Module1.GetKeyState(16) < 0 && m_iMouseWheel > 0) ){
                m_iMouseWheel--;
                downSpeed();
			}
            while( (Module1.GetKeyState(16) < 0 && m_iMouseWheel < 0) ){
                m_iMouseWheel++;
                upSpeed();
			}
			// Each zoom loop ends when renewBlockSize returns nonzero or m_sba[5] reaches 2.
			// Shrinking also stops once m_swa[2] is 3 or less.
			if( (m_sbaKey[14] & 3) != 0 ){
				do{
					if(m_swa[2] <= 3){
						break;
					}
					if(renewBlockSize(-1) != 0){
						break;
					}
				}while(m_sba[5] < 2);
				m_bRepaint = 1;
			}
			if( (m_sbaKey[15] & 3) != 0 ){
				do{
					if(renewBlockSize(1) != 0){
						break;
					}
				}while(m_sba[5] < 2);
				m_bRepaint = 1;
			}
			while( m_iMouseWheel > 0 && Module1.GetKeyState(16) >= 0 ){
                m_iMouseWheel--;
                do{
                    if(m_swa[2] <= 3){
						break;
					}
                    // The wheel zoom step grows with the block size. m_swa[2] = 32 gives steps of
                    // 5, and sizes below 8 give steps of 1.
                    if(renewBlockSize(-(m_swa[2] / 8 + 1)) != 0){
						break;
					}
                }while(m_sba[5] < 2);
                m_bRepaint = 1;
			}
            while( m_iMouseWheel < 0 && Module1.GetKeyState(16) >= 0 ){
                m_iMouseWheel++;
                do{
                    if(renewBlockSize(m_swa[2] / 8 + 1) != 0){
						break;
					}
                }while(m_sba[5] < 2);
                m_bRepaint = 1;
			}
			if( m_sbaKey[16] == 1 ){
                change3D();
			}
            if( m_iMouseM > 0 && Module1.GetKeyState(16) >= 0 ){
                m_iMouseM = 0;
                change3D();
			}
			// Cycles m_sba[4] through 0, 1, 2 and 3.
			if( m_sbaKey[17] == 1 ){
				m_sba[4]++;
				if(m_sba[4] == 4){
					m_sba[4] = 0;
				}
				m_bRepaint = 1;
			}
            return 0;
		}
	}
}
