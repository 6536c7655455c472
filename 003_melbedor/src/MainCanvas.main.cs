using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;

/// <summary>
/// The game's main loop: boot, the title menu, the start of a new game or scenario, the running
/// game (keys, command windows, the simulation tick) and its drawing; the overloads the other
/// parts call with a J_String; the status windows; the save files beside the program.
/// </summary>
internal partial class MainCanvas : CanvasEx {

#region --Overloads--
/// <summary>
/// Writes the fund window: the funds, the assets, and the profit, income and cost of the period
/// m_sba[15] picks (0 day, 1 month, else year), each below the label putBalanceName gives it.
/// </summary>
public void setFund() {
	int p = (m_sba[15] == 0 ? 0 : (m_sba[15] == 1 ? 1 : 2));
	J_String s = null;

	LongToFundJString(ref s, m_la[1], 19);
	TUWnd.setString(m_iWndFund, 1, s);
	LongToFundJString(ref s, getAssets(), 19);
	TUWnd.setString(m_iWndFund, 3, s);
	// m_sdwa[0..2] are the income and m_sdwa[6..8] the cost of day, month and year; 3..5 and 9..11
	// hold those of the period before (putDT rolls them over).
	LongToFundJString(ref s, (long)m_sdwa[p + 3] - m_sdwa[p + 9], 19);
	TUWnd.setString(m_iWndFund, 5, s);
	LongToFundJString(ref s, (long)m_sdwa[p] - m_sdwa[p + 6], 19);
	TUWnd.setString(m_iWndFund, 7, s);
	LongToFundJString(ref s, m_sdwa[p], 19);
	TUWnd.setString(m_iWndFund, 9, s);
	LongToFundJString(ref s, m_sdwa[p + 6], 19);
	TUWnd.setString(m_iWndFund, 11, s);
}

public void IntToJString(ref J_String a, int n, int p, sbyte c) {
	char[] w = new char[p + 12];

	a = new J_String();
	a.op_AdditionAssignment(new string(w, 0, IntToJString(w, 0, n, p, (char)c)));
}

public void LongToFundJString(ref J_String a, long n, int p) {
	// The char[] form writes from 0 and leaves the rest of the zeroed buffer untouched.
	char[] w = LongToFundJString(new char[p + 28], n, p);

	a = new J_String();
	a.op_AdditionAssignment(new string(w).TrimEnd('\0'));
}

/// <summary>
/// Upper-case hex digits of n, padded on the left with c to p characters.
/// </summary>
public void IntToHex(ref J_String a, int n, int p, sbyte c) {
	string s = "";

	for (int b = getKetaHex(n) - 1; b >= 0; b--) {
		s = s + "0123456789ABCDEF"[(n >> (b * 4)) & 15];
	}
	while (s.Length < p) {
		s = (char)c + s;
	}
	a = new J_String();
	a.op_AdditionAssignment(s);
}

public void createTimeString(ref J_String a, int h, int m) {
	J_String s = null;

	IntToJString(ref a, h, 2, (sbyte)'0');
	a.op_AdditionAssignment(":");
	IntToJString(ref s, m, 2, (sbyte)'0');
	a.op_AdditionAssignment(s);
}

#endregion

#region --Boot--
/// <summary>
/// Makes a window of rows x cols text cells with one item per string, white on bc.
/// </summary>
public int createWnd(int y, int x, int rows, int cols, int bc, string[] sa) {
	int w = TUWnd2.add(y, x, 8192 | rows, 8192 | cols, bc);

	for (int i = 0; i < sa.Length; i++) {
		TUWnd.setString(w, i, sa[i]);
	}

	return w;
}

/// <summary>
/// Sets up what the constructor leaves: returns 0 until the window has a size (the fonts need
/// one), then the fonts, the ground tables for the 49 x 49 chunks of 8 x 8 cells, the frame rate,
/// the default settings, the train type list and every window, and returns 1.
/// </summary>
public byte boot() {
	int i;
	string[] sa;

	if (initFont() == 0) { return 0; }

	m_praGroundP = new Primitive[2401];
	m_praGroundN = new Primitive[2401];
	for (i = 0; i < 2401; i++) {
		m_praGroundP[i] = new Primitive(Primitive.PRIMITIVE_QUADS, Primitive.COLOR_PER_FACE, 64);
		m_praGroundN[i] = new Primitive(Primitive.PRIMITIVE_QUADS, Primitive.COLOR_PER_FACE | Primitive.NORMAL_PER_FACE, 64);
	}
	m_iaGroundID = new int[2401];
	m_iaDraw = new int[2401];
	m_baGroundP_DL = new byte[2401];
	m_uiaGroundP_DL = new uint[2401];
	m_uiDrawDL = new uint[2401];
	for (i = 0; i < 2401; i++) {
		m_iaGroundID[i] = -1;
		m_iaDraw[i] = -1;
	}

	m_sba[22] = 30;		// frames per second
	m_sba[17] = 3;		// time scale
	m_sba[19] = 1;		// function bar on
	m_sba[4] = 1;		// fund window one row up
	m_sba[10] = 1;
	m_sba[11] = 1;
	m_sba[25] = 12;
	Sub.s_sbDiaLines = m_sba[25];
	m_iRailSpd = 12;
	m_iFY = -1;
	m_iTrainIdx = -1;
	m_bCursorM = 1;
	m_bCursorMap = 1;
	setMeshSize(100);
	setMapSize(256, 256);

	sa = new string[TrainSpec.size()];
	for (i = 0; i < sa.Length; i++) {
		sa[i] = TrainSpec.getName(i);
	}
	m_app.m_lvBuyTrain = new ListViewEx(getDJFont());
	m_app.m_lvBuyTrain.setAdapter(sa);

	// Title
	m_iWndTitleMenu = createWnd(32, 32, 7, 10, 0x000066, new string[] { "はじめから", "つづきから", "ダイヤ単位", "メッシュ", "マップ", "時間", "その他" });
	m_iWndTitleHajime = createWnd(48, 64, 4, 12, 0x000066, new string[] { "通常", "シナリオ１", "平地", "シナリオ２" });
	m_iWndTitleChoDiaUnit = createWnd(48, 64, 5, 6, 0x000066, new string[] { "10分", "15分", "20分", "30分", "60分" });
	m_iWndTitleChoMeshSize = createWnd(48, 64, 1, 6, 0x000066, new string[] { "100" });
	m_iWndTitleChoMapSize = createWnd(48, 64, 4, 10, 0x000066, new string[] { "256x256", "384x384", "512x512", "640x640" });
	m_iWndTitleChoTimeScale = createWnd(48, 64, 6, 6, 0x000066, new string[] { "1", "2", "3", "4", "5", "6" });
	m_iWndTitleSonotaA = createWnd(48, 64, 2, 12, 0x000066, new string[] { "文字の大きさ", "ファンクション" });
	m_iWndTitleSonotaB = createWnd(64, 96, 3, 6, 0x000066, new string[] { "標準", "小", "極小" });

	// Status
	m_iWndDate = createWnd(0, 0, 1, 6, 0x000000, new string[0]);
	m_iWndTime = createWnd(0, 0, 1, 6, 0x000000, new string[0]);
	m_iWndFund = createWnd(0, 0, 12, 10, 0x000033, new string[] { "資金", "", "資産" });
	m_iWndCost = createWnd(0, 0, 1, 10, 0x330000, new string[0]);
	m_iWndMsg = createWnd(0, 0, 1, 24, 0x000000, new string[0]);
	m_iWndCoordinateM = createWnd(0, 0, 1, 8, 0x000000, new string[0]);
	m_iWndCoordinateR = createWnd(0, 0, 1, 10, 0x000000, new string[0]);
	m_iWndRailTyp = createWnd(0, 0, 3, 8, 0x000066, new string[] { "←遅く", "→速く", "" });
	m_iWndYesNo = createWnd(0, 0, 2, 5, 0x000066, new string[] { "はい", "いいえ" });
	m_iWndAccount = createWnd(0, 0, 8, 16, 0x003300, new string[0]);
	m_iWndAssets = createWnd(0, 0, 6, 16, 0x003300, new string[0]);
	m_iWndDiaM = createWnd(0, 0, 1, 1, -1, new string[0]);
	m_iWndDiaTime = createWnd(0, 0, 3, 6, 0x000000, new string[0]);
	m_iWndTrainPrm = createWnd(0, 0, 6, 16, 0x000066, new string[0]);
	m_iWndTrainStateC = createWnd(0, 0, 1, 16, -1, new string[0]);
	m_iWndTravelerPrm = createWnd(0, 0, 7, 16, 0x000066, new string[0]);
	m_iWndStationName = createWnd(0, 0, 1, 16, 0x000066, new string[0]);
	m_iWndStationNameS = createWnd(0, 0, 1, 16, 0x000066, new string[0]);
	m_iWndStationState = createWnd(0, 0, 4, 16, 0x000066, new string[0]);
	m_iWndStationWait = m_iWndStationState;
	m_iWndStation_p = m_iWndStationState;
	m_iWndStationCmd = createWnd(0, 0, 2, 8, 0x000066, new string[] { "名前", "撤去" });
	m_iWndFormState = createWnd(0, 0, 3, 16, 0x000066, new string[0]);
	m_iWndForm_p = m_iWndFormState;
	m_iWndFormCmd = createWnd(0, 0, 2, 8, 0x000066, new string[] { "停車設定", "撤去" });
	m_iWndFormDia = createWnd(0, 0, 4, 8, 0x000066, new string[] { "通過", "発車 1本", "発車 3本", "発車 6本" });
	m_iWndPointCmd = createWnd(0, 0, 2, 8, 0x000066, new string[] { "切替設定", "撤去" });
	m_iWndBunkiDia = createWnd(0, 0, 2, 8, 0x000066, new string[] { "直進", "分岐" });
	m_iWndTrainCmd = createWnd(0, 0, 5, 8, 0x000066, new string[] { "配置", "名前", "運転席", "売却", "最後尾" });
	// Buying: rows of cars and red, green, blue with - at column 4, the value at 5 and + at 7
	// (items 12..19, 7..10), OK and Cancel, then the swatch (6) and the price (11).
	m_iWndBuyTrainPrm = createWnd(48, 48, 7, 8, 0x000066, new string[] { "編成", "赤", "緑", "青", "決定", "取消", "■" });
	for (i = 7; i < 20; i++) {
		TUWnd.setString(m_iWndBuyTrainPrm, i, (i < 12 ? "" : ((i & 1) == 0 ? "－" : "＋")));
		int n = TUWnd.getText(m_iWndBuyTrainPrm, i);
		TUW_Text.m_iaY[n] = TUWnd2.getRowY((i == 11 ? 6 : (i < 12 ? i - 7 : (i - 12) / 2)), TUWnd2.s_iFont);
		TUW_Text.setX(n, TUWnd2.s_iFont / 6 + TUWnd2.s_iFont * (i == 11 ? 3 : (i < 12 ? 10 : 8 + (i & 1) * 6)) / 2);
	}

	// In-game commands (ESC or select on the map)
	m_iWndCmd = createWnd(32, 16, 8, 8, 0x000066, new string[] { "線路", "列車", "駅", "信号", "土地", "道路", "機能", "情報" });
	m_iWndCRail = createWnd(48, 48, 7, 8, 0x000066, new string[] { "敷設", "高架", "盛土", "トンネル", "速度", "撤去", "分岐" });
	m_iWndCRKouka = createWnd(64, 80, 7, 8, 0x000066, new string[] { "水平", "上り 1%", "上り 2%", "上り 3%", "下り 1%", "下り 2%", "下り 3%" });
	m_iWndCTrain = createWnd(48, 48, 2, 8, 0x000066, new string[] { "購入", "一覧" });
	m_iWndCStation = createWnd(48, 48, 3, 8, 0x000066, new string[] { "ホーム", "車庫", "駅舎" });
	m_iWndCSignal = createWnd(48, 48, 2, 8, 0x000066, new string[] { "設置", "撤去" });
	m_iWndCProp = createWnd(48, 48, 3, 8, 0x000066, new string[] { "購入", "売却", "建物" });
	m_iWndCPBuild = createWnd(64, 80, 3, 8, 0x000066, new string[] { "住宅", "事務所", "撤去" });
	m_iWndCPBType = createWnd(80, 112, 12, 6, 0x000066, new string[0]);
	for (i = 0; i < 12; i++) {
		TUWnd.setString(m_iWndCPBType, i, (i + 1) + "階");
	}
	m_iWndCRoad = createWnd(48, 48, 2, 8, 0x000066, new string[] { "建設", "撤去" });
	m_iWndCFunc = createWnd(48, 48, 10, 10, 0x000066, new string[] { "ロード", "セーブ", "財務表示", "文字", "グリッド", "カーソル", "時刻表示", "読込", "表示", "タイトル" });
	m_iWndCFCLoad = createWnd(64, 80, 4, 8, 0x000066, new string[] { "駅 CSV", "線路 DXF", "地形 XML", "下絵" });
	m_iWndCFCPut = createWnd(64, 80, 7, 8, 0x000066, new string[] { "列車番号", "乗客数", "駅名", "在線", "待ち人数", "速度色", "カーソル倍速" });
	m_iWndCFCBalance = createWnd(64, 80, 3, 6, 0x000066, new string[] { "日", "月", "年" });
	m_iWndCFCFont = createWnd(64, 80, 3, 6, 0x000066, new string[] { "標準", "小", "極小" });
	m_iWndCFCCursor = createWnd(64, 80, 2, 8, 0x000066, new string[] { "マス", "線路" });
	m_iWndCInfo = createWnd(48, 48, 4, 8, 0x000066, new string[] { "資産", "収支", "決算", "システム" });
	m_iWndIncome = createWnd(0, 0, 4, 16, 0x003300, new string[0]);
	m_iWndSystem = createWnd(0, 0, 5, 16, 0x003300, new string[0]);

	renewWndPos();
	m_bRepaint = 1;
	return 1;
}

/// <summary>
/// The status windows down the left edge: date, time, then the message; the train, traveller and
/// station windows below them.
/// </summary>
public void renewWndPos() {
	int y = TUWnd2.m_iaH[m_iWndDate];
	int[] a = new int[] { m_iWndTrainPrm, m_iWndTravelerPrm, m_iWndStationName, m_iWndStationNameS, m_iWndAccount, m_iWndAssets, m_iWndIncome, m_iWndSystem };
	int[] b = new int[] { m_iWndStationState, m_iWndFormState, m_iWndYesNo, m_iWndRailTyp };
	int i;

	TUWnd.m_iaY[m_iWndTime] = y;
	y += TUWnd2.m_iaH[m_iWndTime];
	TUWnd.m_iaY[m_iWndMsg] = y;
	y += TUWnd2.m_iaH[m_iWndMsg];
	for (i = 0; i < a.Length; i++) {
		TUWnd.m_iaY[a[i]] = y;
	}
	y += TUWnd2.m_iaH[m_iWndStationName];
	for (i = 0; i < b.Length; i++) {
		TUWnd.m_iaY[b[i]] = y;
	}
	TUWnd.m_iaX[m_iWndRailTyp] = getWidth() - TUWnd2.m_iaW[m_iWndRailTyp];
	// The train's commands at the right, beside the names of the train window.
	TUWnd.m_iaX[m_iWndTrainCmd] = getWidth() - TUWnd2.m_iaW[m_iWndTrainCmd];
}
#endregion

#region --Main--
/// <summary>
/// The game's state machine, once per tick after wm_timer has counted the time: t is the elapsed
/// milliseconds (-1 when a function button stands in for a key, which is then already set), i the
/// elapsed sixtieths of a second. States: 2 title, 3 title menu, 15 new game, 16 scenario lead-up,
/// 17 start, 18 in game. Returns the wait to the next frame in thirds of a millisecond.
/// </summary>
public int wm_timer_main(int t, int i) {
	int c;

	if (t >= 0) {
		scanKey(t);
	}

	if (m_iState == 2) {
		startCmdWnd(m_iWndTitleMenu);
		m_iState = 3;
	} else if (m_iState == 3) {
		checkTitleKey();
	} else if (m_iState == 15) {
		// A loaded game keeps its map; a new one is made here.
		if (m_bLoad == 0) {
			startGame_main1();
		}
		startGame_main2();
	} else if (m_iState == 16) {
		createScenario();
	} else if (m_iState == 17) {
		startGame_main3();
		setFund();
		m_bRepaint = 1;
	} else if (m_iState == 18) {
		if (m_b2IME == 3) {
			setIMEText();
		}
		checkListView();
		if (m_vWnd.size() > 0) {
			checkCmdKey(t);
		} else if (m_bStation != 0 || m_bFormCmd != 0 || m_bBunkiCmd != 0 || m_bTravelerCmd != 0) {
			checkChosenKey();
		} else if (m_bYesNo != 0) {
			if ((c = checkYesNoKey(0, 0)) != 0) {
				execYesNo(c);
			}
		} else if (m_bBuyTrainPrm != 0) {
			if ((c = checkBuyTrainPrmKey()) != 0) {
				m_bBuyTrainPrm = 0;
				TUWnd.swapTextColor(m_iWndBuyTrainPrm, m_iBuyTrainP);
				if (c > 0) {
					m_bBuyTrain = 2;
					createTrainList();
				}
			}
		} else {
			checkMapKey(t < 0 ? 0 : t);
		}
		// A negative speed is the pause, which keeps the speed to go on with.
		if (m_sba[3] > 0 && i > 0) {
			m_bNextFrame = 1;
			callNextFrame(i);
			m_bNextFrame = 0;
		}
	}

	// A release of either button is used up by this tick (the timer counts a held button up).
	if (TUBase.m_iMouseL < 0) {
		TUBase.m_iMouseL = 0;
	}
	if (TUBase.m_iMouseR < 0) {
		TUBase.m_iMouseR = 0;
	}
	m_bMouseMove = 0;

	if (m_bRepaint != 0) {
		prePaint();
	}

	m_bWM_TIMER = 0;

	return getNextWait();
}

/// <summary>
/// The title menu: start (normal, scenario 1 and 2, flat), continue from the save, dia unit, mesh
/// size, map size, time scale and others (font, function bar).
/// </summary>
public void checkTitleKey() {
	int w = m_vWnd.last();
	int c = checkWndKey(w);
	int p = c - 1;

	if (c < 0) {
		if (w != m_iWndTitleMenu) { endCmdWnd(); }
		return;
	}
	if (c == 0) { return; }

	if (w == m_iWndTitleMenu) {
		if (p == 0) { startCmdWnd(m_iWndTitleHajime); }
		if (p == 1 && loadGame() != 0) {
			endAllCmdWnd();
			m_bLoad = 1;
			m_iState = 15;
		}
		if (p == 2) { startCmdWnd(m_iWndTitleChoDiaUnit); }
		if (p == 3) { startCmdWnd(m_iWndTitleChoMeshSize); }
		if (p == 4) { startCmdWnd(m_iWndTitleChoMapSize); }
		if (p == 5) { startCmdWnd(m_iWndTitleChoTimeScale); }
		if (p == 6) { startCmdWnd(m_iWndTitleSonotaA); }
	} else if (w == m_iWndTitleHajime) {
		if (p == 1 || p == 3) {
			// Scenarios play on their own fixed map.
			startScenario(p == 1 ? 1 : 2);
			endAllCmdWnd();
		} else {
			// Position 2, the flat map, is read again by createMapMain and startGame_main1.
			m_sba[6] = 0;
			m_bLoad = 0;
			endCmdWnd();
			endAllCmdWnd();
			TUWnd2.m_ia2Pos[m_iWndTitleHajime] = p;
			m_iState = 15;
		}
	} else if (w == m_iWndTitleChoDiaUnit) {
		setDiaUnit(s_iaDiaUnit[p]);
		endCmdWnd();
	} else if (w == m_iWndTitleChoMeshSize) {
		setMeshSize(100);
		setMapSize(m_swa[0], m_swa[1]);
		endCmdWnd();
	} else if (w == m_iWndTitleChoMapSize) {
		// The generator needs room for its peaks outside the middle third, where the town goes.
		setMapSize(128 * (p + 2), 128 * (p + 2));
		endCmdWnd();
	} else if (w == m_iWndTitleChoTimeScale) {
		m_sba[17] = (sbyte)(p + 1);
		setMapSize(m_swa[0], m_swa[1]);
		endCmdWnd();
	} else if (w == m_iWndTitleSonotaA) {
		if (p == 0) { startCmdWnd(m_iWndTitleSonotaB); }
		if (p == 1) { changePutFunc(); endCmdWnd(); }
	} else if (w == m_iWndTitleSonotaB) {
		m_sba[16] = (sbyte)p;
		endCmdWnd();
		endCmdWnd();
	}
}

/// <summary>
/// The dia units of the title's dia unit window, in minutes.
/// </summary>
public static readonly int[] s_iaDiaUnit = { 10, 15, 20, 30, 60 };

public void endAllCmdWnd() {
	while (m_vWnd.size() > 0) {
		endCmdWnd();
	}
}

/// <summary>
/// Cursor, scrolling, zoom, view and speed keys on the map. Select opens the command menu, or
/// confirms the tool in use; cancel drops the tool, or opens the menu when there is none.
/// </summary>
public void checkMapKey(int ms) {
	int c;

	checkFunctionKey(ms);
	c = (m_bCursorM != 0 ? checkCursorKeyM(ms) : checkCursorKeyR(ms));
	if (m_iCmdNow != 0) {
		if (c > 0) {
			execTool();
		} else if (c < 0) {
			endTool();
		} else if (m_bCCost != 0) {
			renewToolCost();
		}
		return;
	}
	if (c != 0) {
		m_bMouseClick = 1;
		// Cancel first ends the following of a train or traveller, with its camera.
		if (c < 0 && (m_bTrainLock | m_bCarLock | m_bTravelerLock) != 0) {
			endTrainLock();
			m_bTravelerLock = 0;
			m_bTravelerView = 0;
			return;
		}
		// Select on a train, platform, station or point offers them; anything else opens the menu.
		if (c < 0 || openChoiceWnd() == 0) {
			startCmdWnd(m_iWndCmd);
		}
	}
}

/// <summary>
/// The choice of what stands at the cursor, as (kind, index) pairs for execChoiceWnd: 1 train,
/// 2 platform, 3 station, 4 point, 5 traveller (within half a cell of the rail cursor). 0 when
/// there is nothing.
/// </summary>
public byte openChoiceWnd() {
	int[] a = new int[0];
	int[][] k = new int[5][];
	int i, j;

	// The placed trains' outlines in map units, as in every view; a train on the cursor's cell.
	Train.setAS4R();
	k[0] = Train.searchIndex_myx(m_swa[4], m_swa[5]);
	k[1] = searchFormIndex(m_sdwa[13], m_sdwa[14]);
	k[2] = searchStationIndex(m_sdwa[13], m_sdwa[14]);
	k[3] = Bunki.searchIndex_myx(m_swa[4], m_swa[5]);
	k[4] = Traveler.searchIndex(m_sdwa[13], m_sdwa[14], Sub.m_iMS / 2);
	for (i = 0; i < 5; i++) {
		// searchFormIndex gives null for none; Bunki.searchIndex_myx leaves removed points out.
		for (j = 0; k[i] != null && j < k[i].Length; j++) {
			a = TUJLib.arrayadd(a, i + 1, k[i][j]);
		}
	}
	if (a.Length == 0) { return 0; }

	createChoiceWnd(32, 16);
	m_iaChoiceWnd = a;
	for (i = 0; i < a.Length / 2; i++) {
		TUWnd.setString(m_iWndChoice, i, s_saChoice[a[i * 2] - 1] + " " + a[i * 2 + 1]);
	}
	m_bWndChoice = 1;
	startCmdWnd(m_iWndChoice);

	return 1;
}

/// <summary>
/// The names of the choice window's kinds, kind 1 first.
/// </summary>
public static readonly string[] s_saChoice = { "列車", "ホーム", "駅", "分岐", "旅客" };

/// <summary>
/// Keys of what was chosen: a station's name or removal, a platform's or point's timetable
/// (the slot with left and right, its value from the second window), a traveller's route (select
/// follows it with the cursor).
/// Cancel closes it.
/// </summary>
public void checkChosenKey() {
	int c;

	if (m_bStation != 0) {
		c = checkWndKey(m_iWndStationCmd);
		if (c == 1) {
			m_sIME.op_Assign(Station.getName(m_iIdx));
			m_b2IME = 1;
		} else if (c == 2) {
			m_swa[4] = (short)Station.m_y[m_iIdx];
			m_swa[5] = (short)Station.m_x[m_iIdx];
			removeStBuild();
			c = -1;
		}
		if (c < 0) {
			TUWnd2.endCmd(m_iWndStationCmd);
			m_bStation = 0;
		}
		return;
	}
	if (m_bTravelerCmd != 0) {
		// Select follows the traveller with the cursor (the 3D view then takes its view).
		c = checkWndKey(m_iWndTravelerPrm);
		if (c > 0) {
			m_bTravelerLock = setCursorTraveler();
		}
		if (c != 0) { m_bTravelerCmd = 0; }
		return;
	}
	int w = (m_bFormCmd != 0 ? (m_bFormDia == 0 ? m_iWndFormCmd : m_iWndFormDia) : (m_bBunkiDia == 0 ? m_iWndPointCmd : m_iWndBunkiDia));
	c = checkDiaKey(w);
	if (w == m_iWndBunkiDia) {
		// The arrow on the point shows the way of the item at the window's cursor.
		setArrowPoint();
	}
	if (c == 0) { return; }
	if (w == m_iWndFormCmd || w == m_iWndPointCmd) {
		if (c == 1) {
			if (m_bFormCmd != 0) {
				setWndFormDia();
				m_bFormDia = 1;
			} else {
				// The rail cursor goes on the point, where drawArrow puts its arrow.
				setWndBunkiDia();
				m_bBunkiDia = 1;
				m_sdwa[12] = Bunki.m_z[m_iIdx];
				m_sdwa[13] = Bunki.m_y[m_iIdx];
				m_sdwa[14] = Bunki.m_x[m_iIdx];
				setArrowPoint();
			}
			TUWnd2.startCmd(m_bFormCmd != 0 ? m_iWndFormDia : m_iWndBunkiDia);
			return;
		}
		if (c == 2 && m_bFormCmd != 0) {
			// The platform goes from the cell at its middle.
			int fb = Form.getFB(m_iIdx, 0);
			removeFoBuild((FoBuild.m_fy[fb] + FoBuild.m_ty[fb]) / 2 / m_swa[6], (FoBuild.m_fx[fb] + FoBuild.m_tx[fb]) / 2 / m_swa[6]);
		}
		if (c == 2 && m_bBunkiCmd != 0) {
			Bunki.remove(Bunki.m_z[m_iIdx], Bunki.m_y[m_iIdx], Bunki.m_x[m_iIdx]);
		}
		TUWnd2.endCmd(w);
		m_bFormCmd = 0;
		m_bBunkiCmd = 0;
		m_bRepaint = 1;
		return;
	}
	if (c > 0) {
		if (m_bFormCmd != 0) {
			Form.m_DD[m_iIdx * Sub.getDiaCount() + m_iDiaPos] = (sbyte)s_iaFormDia[c - 1];
		} else {
			Bunki.m_sbaDia[m_iIdx * Sub.getDiaCount() + m_iDiaPos] = (sbyte)(c - 1);
		}
	}
	TUWnd2.endCmd(w);
	m_bFormDia = 0;
	m_bBunkiDia = 0;
	m_bRepaint = 1;
}
#endregion

#region --Tick--
/// <summary>
/// Runs the game for cnt ticks (sixtieths of a second): the trains move from event to event,
/// travellers walk, each game minute one block sends out travellers and the flows decay, each
/// game hour the town grows and an unused destination may go, and the date and books follow.
/// quiet is set for the scenario's lead-up, which draws nothing.
/// </summary>
public void nextFrame(int cnt, int quiet) {
	int n;
	int z = 0;
	long m;
	byte ev;

	while (cnt > 0) {
		m = m_la[0] / 3600;
		n = advanceTrain_nextCount(cnt);
		ev = execTrainEvent();
		if (n > 0) {
			z = 0;
		} else if (ev == 0 || ++z > 8) {
			// No train can go on, or their events leave them where they are: the clock runs to
			// the end of the frame.
			n = cnt;
			m_la[0] += n;
			z = 0;
		}
		cnt -= n;
		Traveler.advance(n);
		for (m++; m <= m_la[0] / 3600; m++) {
			nextMinute(m);
		}
	}
	Traveler.renewTrainPassenger();
	putDT();
	if (quiet == 0) {
		setFund();
		m_bRepaint = 1;
	}
}

public void nextMinute(long m) {
	int b = RND_get(Sub.m_iBY * Sub.m_iBX);
	int p;

	renewPassenger((int)(m % 16));
	if ((p = Block.resHOutRest(b)) > 0) {
		departH(b, p);
	}
	if ((p = Block.resOOutRest(b)) > 0) {
		departO(b, p);
	}
	if (m % 60 == 0) {
		develop();
		renewDestination(0);
		Traveler.renewStationWaitingRide();
	}
}

/// <summary>
/// Handles every train that has reached its target: at a form's brake point it starts braking,
/// on stopping at the form the passengers get off and on and it waits, at the end of its rail it
/// goes on to the next rail (or turns back at a dead end). Returns 1 when any was handled.
/// </summary>
public byte execTrainEvent() {
	byte r = 0;
	int a, fi, rb;

	for (a = 0; a < Train.size(); a++) {
		if (Train.isArrange(a) == 0 || Train.m_SP[a] < 0) { continue; }
		fi = Train.m_NF[a];
		// A train that has stood at its form and left it (advanceTrain_nextCount records the
		// departure with the form still its target, as Train.searchLeaveSt looks for: no distance
		// left, speed 0) heads for the next; braking (5) is a train still arriving.
		if (Train.m_ac[a] == 0 && Train.m_SP[a] == 0 && Train.m_NP[a] <= 0 && fi >= 0) {
			r = 1;
			searchNextForm(a);
			continue;
		}
		// A braking train whose speed is below one count's braking gets a step of 0 counts from
		// Train.researchNextCount: it stops there as at speed 0.
		if (Train.m_ac[a] == 5 && Train.m_SP[a] < Train.getBreaking(a)) {
			r = 1;
			Train.m_SP[a] = 0;
			if (fi >= 0) {
				arriveTrain(a, fi);
			} else {
				Train.m_ac[a] = 0;
				searchNextForm(a);
			}
			continue;
		}
		if (Train.getRP(a, 0) <= 0) {
			r = 1;
			// A train keeps its rail value facing back (moveRail turns it), so the way on is from
			// the end of the value turned round.
			rb = Bunki.getRailConnect(Train.getRI(a, 0) ^ Rail.DIR);
			if (rb < 0) {
				Train.reverse(a, 1);
			} else {
				moveRail(a, rb);
			}
			continue;
		}
		if (Train.m_NP[a] > 0) { continue; }
		r = 1;
		if (Train.m_ac[a] == 4 && fi >= 0) {
			Train.searchForm_setNP(a, fi);
			Train.m_ac[a] = 5;
		} else if (fi >= 0 && Form.getDD(fi, Train.m_di[a]) != 0 && FoBuild.getFormTotalLength(fi) >= Train.length_cm(a)) {
			// Stops by the rule Train.searchForm braked by, in the dia slot it was found in.
			arriveTrain(a, fi);
		} else {
			// A form passed without stopping, or no form ahead: on to the next form or the rail's end.
			searchNextForm(a);
		}
	}

	return r;
}

/// <summary>
/// Train a stops at form fi: the timetable records the arrival, riders get off and pay 100 each
/// (the train's, the year's and the fund's income), the waiting board, and it stands until the
/// form's next departure by its dia (Form.getLeaveWait).
/// </summary>
public void arriveTrain(int a, int fi) {
	int[] off;
	int w = Form.getLeaveWait(fi, m_la[0]);
	long l;

	// A recording that has filled the timetable without finding its cycle starts again with this
	// arrival.
	if (Train.arrive(a, getDiaRecordTime(), fi) == 0) {
		Train.clearDia(a);
		Train.arrive(a, getDiaRecordTime(), fi);
	}
	if (Train.isTestRun(a) == 0) {
		off = Traveler.trainGetOff(a);
		l = (long)off[0] * 100;
		Train.m_IncomeD[a] += l;
		Train.m_IncomeM[a] += l;
		Train.m_IncomeY[a] += l;
		m_la[11] += l;
		addFund(l);
	}
	takeTrain(a);
	// Stopped (0, as Train.reverse stops a train) at its stop point, with the form still its
	// target so the departure is recorded.
	Train.m_ac[a] = 0;
	Train.m_NP[a] = 0;
	Train.m_SP[a] = -(w > 0 ? w : 1);
}

/// <summary>
/// The next form ahead of train a after the one it is at, or with none the end of its rail
/// (searchForm gives the whole rail's length there, not what is left of it).
/// </summary>
public void searchNextForm(int a) {
	Train.m_NP[a] = 0;
	Train.searchForm(a);
	if (Train.m_NF[a] < 0) {
		Train.m_NP[a] = Train.getRP(a, 0);
	}
}

public int createTraveler(int di, int p) {
	// The start block pays out and the end block takes in, houses and offices each in their own
	// count; no more than either has room for set out.
	int fb = Destination.getSY(di) / Map.m_bms * Sub.m_iBX + Destination.getSX(di) / Map.m_bms;
	int tb = Destination.getEY(di) / Map.m_bms * Sub.m_iBX + Destination.getEX(di) / Map.m_bms;
	byte h = Map.isHouse(Destination.getSY(di), Destination.getSX(di));
	int n = p;

	n = System.Math.Min(n, h != 0 ? Block.resHOutRest(fb) : Block.resOOutRest(fb));
	n = System.Math.Min(n, h != 0 ? Block.resOInRest(tb) : Block.resHInRest(tb));
	if (n <= 0 || Traveler.add(di, 0, n) < 0) {
		return 0;
	}
	if (h != 0) {
		Block.addHOut(fb, n);
		Block.addOIn(tb, n);
	} else {
		Block.addOOut(fb, n);
		Block.addHIn(tb, n);
	}

	return n;
}

/// <summary>
/// F1: pause and go on. The pause is the negative speed, so the speed is kept.
/// </summary>
public void changeStop() {
	m_sba[3] = (sbyte)-m_sba[3];
	putSpeed();
}

public void upSpeed() {
	if (m_sba[3] > 0 && m_sba[3] < getMaxSpeed()) {
		m_sba[3]++;
	}
	putSpeed();
}

public void downSpeed() {
	if (m_sba[3] > 1) {
		m_sba[3]--;
	}
	putSpeed();
}

public void putSpeed() {
	if (m_sba[3] < 0) {
		putMsg(toJString("停止"), 2000);
	} else {
		putMsg(toJString("速度 " + m_sba[3] + " / " + getMaxSpeed()), 2000);
	}
	m_bRepaint = 1;
}
#endregion

#region --Paint--
/// <summary>
/// Draws the state: the title with its menu, the progress while a map is made, or the game with
/// its map, cursor, status windows, open command windows and the function bar.
/// </summary>
public void execPaint_main() {
	Graphics g = s_tug.m_g;
	int i;

	if (m_iState < 15) {
		s_tug.fillRect(0, 0, getWidth(), getHeight(), 0x000033);
		s_tug.drawString("鉄道と街のシミュレーション", getFontSize(), getHeight() - getFontSize() * 2, 0xffffff);
	} else if (m_iState < 18) {
		s_tug.fillRect(0, 0, getWidth(), getHeight(), 0x000033);
		s_tug.drawString("マップ作成中 " + m_iIdx, getFontSize(), getHeight() / 2, 0xffffff);
	} else {
		putMap(g);
		if (m_bCursorM != 0) {
			putCursorM(g);
		} else {
			putCursorR(g);
		}
		if (m_bPutDateTime == 0) {
			TUWnd2.put(m_iWndDate);
			TUWnd2.put(m_iWndTime);
		}
		if ((m_sba[4] & 3) != 0) {
			TUWnd2.put(m_iWndFund);
		}
		if (m_bCCost != 0) {
			TUWnd2.put(m_iWndCost);
		}
		if (m_bRailTyp != 0) {
			TUWnd.setString(m_iWndRailTyp, 2, "速度 " + m_iRailSpd);
			TUWnd2.put(m_iWndRailTyp);
		}
		if (m_iMsgWait > 0) {
			TUWnd2.put(m_iWndMsg);
		}
		if (m_bCStatus != 0) {
			TUWnd2.put(m_iWndAssets);
		}
		if (m_bAccount != 0) {
			TUWnd2.put(m_iWndAccount);
		}
		// The income and system windows show the values of the paint, as the fund window does.
		if (m_bCInfo != 0) {
			putIncome();
			TUWnd2.put(m_iWndIncome);
		}
		if (m_bCSystem != 0) {
			putSystem();
			TUWnd2.put(m_iWndSystem);
		}
		if (m_bTrainCmd != 0) {
			TUWnd2.put(m_iWndTrainPrm);
		}
		if (m_bTravelerCmd != 0) {
			TUWnd2.put(m_iWndTravelerPrm);
		}
		// The station of the platform the chosen train is at, placed by setTrainStateC.
		if (m_bPutTrainStC != 0 && m_iTrainIdx >= 0) {
			TUWnd2.put(m_iWndTrainStateC);
		}
		if (m_bFormCmd != 0) {
			putFormDia();
		}
		if (m_bBunkiCmd != 0) {
			putPointDia();
			// Over the timetable, the way of the item at the cursor of its window.
			if (m_bBunkiDia != 0) {
				drawArrow();
			}
		}
		if (m_bStation != 0) {
			putStation();
		}
		if (m_bYesNo != 0) {
			TUWnd2.put(m_iWndYesNo);
		}
		if (m_bBuyTrainPrm != 0) {
			putBuyTrainPrm();
			TUWnd2.put(m_iWndBuyTrainPrm);
		}
		if (isPutFunc() != 0) {
			TUBtnMgr.draw(s_tug, m_fontS, m_fontT);
		}
	}
	for (i = 0; i < m_vWnd.size(); i++) {
		TUWnd2.put(m_vWnd.element(i));
	}
}

public void putMsg(string s) {
	putMsg(toJString(s), 3000);
	m_bRepaint = 1;
}

public J_String toJString(string s) {
	J_String a = new J_String();

	a.op_AdditionAssignment(s);
	return a;
}

/// <summary>
/// The rail cursor's position in rail units, right-aligned above the map's bottom like the cell
/// cursor's.
/// </summary>
public void putCoordinateR() {
	J_String s = new J_String();

	s.op_AdditionAssignment("(" + m_sdwa[14] + "," + m_sdwa[13] + "," + m_sdwa[12] + ")");
	TUWnd.setString(m_iWndCoordinateR, 0, s);
	TUWnd.m_iaX[m_iWndCoordinateR] = getWidth() - getFontSize() * s.length() / 2;
	TUWnd.m_iaY[m_iWndCoordinateR] = getCoordinateY();
	TUWnd2.put(m_iWndCoordinateR);
}

/// <summary>
/// The cost window: the cost of the tool at the cursor, or that it cannot be built there (-1).
/// </summary>
public void setWndCost(long l) {
	J_String s = null;

	if (l < 0) {
		s = new J_String();
		s.op_AdditionAssignment("建設できません");
	} else {
		LongToFundJString(ref s, l, 19);
	}
	TUWnd.setString(m_iWndCost, 0, s);
}

/// <summary>
/// Train m_iTrainIdx: name, place, speed, passengers and the day's and year's income.
/// </summary>
public void putTrainPrm() {
	int t = m_iTrainIdx;
	J_String s = new J_String();

	if (t < 0 || Train.isValid(t) == 0) { return; }
	TUWnd.setString(m_iWndTrainPrm, 0, Train.getName(t, 32));
	s.op_AdditionAssignment("(" + Train.getRX(t, 0) / m_swa[6] + "," + Train.getRY(t, 0) / m_swa[6] + ")");
	TUWnd.setString(m_iWndTrainPrm, 1, s);
	TUWnd.setString(m_iWndTrainPrm, 2, "最高 " + Train.getMaxSP_km(t) + "km/h");
	TUWnd.setString(m_iWndTrainPrm, 3, "乗客 " + Train.getTakeP(t) + "人");
	TUWnd.setString(m_iWndTrainPrm, 4, "本日 " + LongToFundString(Train.m_IncomeD[t], 12));
	TUWnd.setString(m_iWndTrainPrm, 5, "今期 " + LongToFundString(Train.m_IncomeY[t], 12));
}

/// <summary>
/// Station st into window w: its name, and in the state window the travellers of this and last
/// month and those waiting.
/// </summary>
public void putStationState(int w, int st) {
	if (st < 0 || Station.isValid(st) == 0) { return; }
	TUWnd.setString(w, 0, Station.getName(st));
	if (w != m_iWndStationName) { return; }
	TUWnd.setString(m_iWndStationState, 0, "今月 " + Station.m_PTM[st] + "人");
	TUWnd.setString(m_iWndStationState, 1, "先月 " + Station.m_PLM[st] + "人");
	TUWnd.setString(m_iWndStationState, 2, "待ち " + Traveler.getStationWaitingList(st).Length + "組");
}

/// <summary>
/// Form m_iIdx: its platform number, length and the dia value of the slot at the cursor.
/// </summary>
public void putFormState() {
	int f = m_iIdx;

	TUWnd.setString(m_iWndFormState, 0, Form.m_no[f] + "番線");
	TUWnd.setString(m_iWndFormState, 1, "長さ " + FoBuild.getFormTotalLength(f) / 100 + "m");
	TUWnd.setString(m_iWndFormState, 2, "発車 " + (Form.getDD(f, m_iDiaPos) & 0x1f) + "本");
}

/// <summary>
/// The dia values of the platform timetable window: pass, or the departures spread over the dia
/// slot (Form.getLeaveWait).
/// </summary>
public static readonly int[] s_iaFormDia = { 0, 1, 3, 6 };

public void setWndFormDia() {
	int v = Form.getDD(m_iIdx, m_iDiaPos) & 0x1f;

	m_bFormDia = 0;
	TUWnd2.m_ia2Pos[m_iWndFormDia] = (v == 0 ? 0 : (v < 3 ? 1 : (v < 6 ? 2 : 3)));
}

public void setWndBunkiDia() {
	m_bBunkiDia = 0;
	TUWnd2.m_ia2Pos[m_iWndBunkiDia] = Bunki.getDia(m_iIdx, m_iDiaPos) & 1;
}

/// <summary>
/// The year's settlement: assets by kind and the year's profit. Returns the profit.
/// </summary>
public long putStatus() {
	long p = (long)m_sdwa[5] - m_sdwa[11];

	TUWnd.setString(m_iWndAssets, 0, "車両 " + LongToFundString(m_la[4], 14));
	TUWnd.setString(m_iWndAssets, 1, "駅   " + LongToFundString(m_la[6], 14));
	TUWnd.setString(m_iWndAssets, 2, "土地 " + LongToFundString(m_la[8], 14));
	TUWnd.setString(m_iWndAssets, 3, "線路 " + LongToFundString(m_la[10], 14));
	TUWnd.setString(m_iWndAssets, 4, "利益 " + LongToFundString(p, 14));
	TUWnd.setString(m_iWndAssets, 5, "自己資本比率 " + getEquityRatio() + "%");
	m_iCapitalState = getCapitalState();

	return p;
}

/// <summary>
/// The year's accounts: income, expenses and the profit; the tax, 40 percent of a profit, is
/// returned and paid two months later.
/// </summary>
public long putAccount() {
	long p = m_la[11] - m_la[12];
	long tax = (p > 0 ? p * 4 / 10 : 0);

	TUWnd.setString(m_iWndAccount, 0, "決算");
	TUWnd.setString(m_iWndAccount, 1, "収益 " + LongToFundString(m_la[11], 14));
	TUWnd.setString(m_iWndAccount, 2, "費用 " + LongToFundString(m_la[12], 14));
	TUWnd.setString(m_iWndAccount, 3, "利益 " + LongToFundString(p, 14));
	TUWnd.setString(m_iWndAccount, 4, "税金 " + LongToFundString(tax, 14));
	TUWnd.setString(m_iWndAccount, 5, "資金 " + LongToFundString(m_la[1], 14));

	return tax;
}

/// <summary>
/// Income and cost of the day, month and year.
/// </summary>
public void putIncome() {
	string[] n = { "本日", "今月", "今期" };

	TUWnd.setString(m_iWndIncome, 0, "       収益          費用");
	for (int i = 0; i < 3; i++) {
		TUWnd.setString(m_iWndIncome, i + 1, n[i] + LongToFundString(m_sdwa[i], 12) + LongToFundString(m_sdwa[i + 6], 12));
	}
}

/// <summary>
/// The game's settings: speed and its limit, time scale, map and mesh size, dia unit.
/// </summary>
public void putSystem() {
	TUWnd.setString(m_iWndSystem, 0, m_sba[3] < 0 ? "停止" : "速度 " + m_sba[3] + " / " + getMaxSpeed());
	TUWnd.setString(m_iWndSystem, 1, "時間 " + m_sba[17]);
	TUWnd.setString(m_iWndSystem, 2, "マップ " + m_swa[0] + "×" + m_swa[1]);
	TUWnd.setString(m_iWndSystem, 3, "メッシュ " + m_swa[6]);
	TUWnd.setString(m_iWndSystem, 4, "ダイヤ " + m_sba[24] + "分");
}
#endregion

#region --Quit, IME, files--
/// <summary>
/// The quit key: the settings are saved (slot 0) and the window may close.
/// </summary>
public int wm_destroy() {
	saveStat();
	return 1;
}

/// <summary>
/// Opens the text input over the window with s as its text; the result comes back through
/// DJCanvas.callbackIME to processIMEEvent.
/// </summary>
public unsafe void imeOn(J_String s, int displayMode, int inputMode) {
	sbyte[] b = s.getBytes();
	sbyte[] z = new sbyte[b.Length + 1];

	System.Array.Copy(b, z, b.Length);
	m_this = this;
	fixed (sbyte* p = z) {
		Module1.DialogBoxIME(Activity.s_hWnd, p, getDJFont().m_hf, Module1.ac);
	}
}

/// <summary>
/// The text from the IME names the station or train being renamed; an empty text changes nothing.
/// </summary>
public void setIMEText() {
	m_b2IME = 0;
	if (m_sIME.length() > 0) {
		if (m_bStation != 0) {
			Station.setName(m_iIdx, m_sIME);
		} else if (m_iTrainIdx >= 0) {
			Train.setName(m_iTrainIdx, m_sIME);
			putTrainPrm();
		}
	}
	m_bRepaint = 1;
}

/// <summary>
/// Save slot n as the scratchpad name Connector takes, zero-ended: its 20-byte prefix, then the
/// path of savedata_n.bin beside the program.
/// </summary>
public sbyte[] getSavedataName(int n) {
	sbyte[] b = toJString("scratchpad:///0;pos=" + System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "savedata_" + n + ".bin")).getBytes();
	sbyte[] z = new sbyte[b.Length + 1];

	System.Array.Copy(b, z, b.Length);
	return z;
}

public unsafe DataInputStream openSavedataInput(int n) {
	fixed (sbyte* p = getSavedataName(n)) {
		return Connector.openDataInputStream_savedata(p);
	}
}

public unsafe DataOutputStream openSavedataOutput(int n) {
	fixed (sbyte* p = getSavedataName(n)) {
		return Connector.openDataOutputStream(p);
	}
}
#endregion

#region --Commands--
/// <summary>
/// The command windows: select opens the chosen item's window or starts its tool, cancel closes
/// the top window. The tools then run on the map (checkMapKey).
/// </summary>
public void checkCmdKey(int ms) {
	int w = m_vWnd.last();
	int c = checkWndKey(w);
	int p = c - 1;

	if (c < 0) {
		if (w == m_iWndTrainCmd) { m_bTrainCmd = 0; }
		endCmdWnd();
		return;
	}
	if (c == 0) { return; }

	if (w == m_iWndTrainCmd) {
		execTrainCmd(p);
		return;
	}
	if (w == m_iWndChoice) {
		endAllCmdWnd();
		m_bWndChoice = 0;
		execChoiceWnd(p);
		if (m_bTrainCmd != 0) { startCmdWnd(m_iWndTrainCmd); }
		if (m_bFormCmd != 0) { TUWnd2.startCmd(m_iWndFormCmd); }
		if (m_bBunkiCmd != 0) { TUWnd2.startCmd(m_iWndPointCmd); }
		return;
	}
	if (w == m_iWndCmd) {
		if (p == 0) { startCmdWnd(m_iWndCRail); }
		if (p == 1) { startCmdWnd(m_iWndCTrain); }
		if (p == 2) { startCmdWnd(m_iWndCStation); }
		if (p == 3) { startCmdWnd(m_iWndCSignal); }
		if (p == 4) { startCmdWnd(m_iWndCProp); }
		if (p == 5) { startCmdWnd(m_iWndCRoad); }
		if (p == 6) { startCmdWnd(m_iWndCFunc); }
		if (p == 7) { startCmdWnd(m_iWndCInfo); }
		return;
	}
	if (w == m_iWndCRail) {
		// lay, elevated (its gradient first), embankment, tunnel, speed, remove, points; the
		// elevated rail and the embankment's are laid as extendRail's 1211, whatever the ground
		if (p == 1) {
			startCmdWnd(m_iWndCRKouka);
			return;
		}
		startTool((p == 2 ? 1211 : 1 + p), 0, (p == 2 ? 60 : (p == 3 ? 50 : 0)));
	} else if (w == m_iWndCRKouka) {
		startTool(1211, 0, 1);
		m_iCmdPrm = s_iaGradient[p];
	} else if (w == m_iWndCTrain) {
		if (p == 0) {
			m_bBuyTrain = 1;
			m_app.m_lvBuyTrain.setState(0);
			m_app.setCurrentListView(m_app.m_lvBuyTrain);
		} else {
			m_bTrain = 1;
			createTrainList();
		}
	} else if (w == m_iWndCStation) {
		startTool(11 + p, (byte)(p == 2 ? 1 : 0), 300 + (p == 1 ? 1 : 0));
	} else if (w == m_iWndCSignal) {
		startTool(21 + p, 0, -1);
	} else if (w == m_iWndCProp) {
		if (p == 2) {
			startCmdWnd(m_iWndCPBuild);
			return;
		}
		startTool(31 + p, 1, 100 + p);
	} else if (w == m_iWndCPBuild) {
		if (p < 2) {
			startCmdWnd(m_iWndCPBType);
			return;
		}
		startTool(34, 1, -1);
	} else if (w == m_iWndCPBType) {
		// The map types of getConstructionCost: houses 28-39 and offices 40-51, by storeys.
		m_iIdx = 28 + TUWnd2.m_ia2Pos[m_iWndCPBuild] * 12 + p;
		startTool(33, 1, -1);
	} else if (w == m_iWndCRoad) {
		// Roads go along the line from the first select to the second (selectLine).
		startTool(41 + p, 1, 500 + p);
	} else if (w == m_iWndCFunc) {
		execFuncCmd(p);
		return;
	} else if (w == m_iWndCFCBalance) {
		m_sba[15] = (sbyte)p;
		putBalanceName();
		setFund();
	} else if (w == m_iWndCFCFont) {
		m_sba[16] = (sbyte)p;
		wm_size();
		renewBlockSize(0);
	} else if (w == m_iWndCFCCursor) {
		m_bCursorM = (p == 0 ? 1 : 0);
	} else if (w == m_iWndCFCPut) {
		m_sba[s_iaPutFlag[p]] = (sbyte)(1 - m_sba[s_iaPutFlag[p]]);
	} else if (w == m_iWndCFCLoad) {
		endAllCmdWnd();
		if (p < 3) { importFile(p); } else { openSketch(); }
		return;
	} else if (w == m_iWndCInfo) {
		if (p == 0) {
			putStatus();
			m_bCStatus = 1 - m_bCStatus;
		} else if (p == 1) {
			// The income and system windows are written at each paint (execPaint_main).
			m_bCInfo = 1 - m_bCInfo;
		} else if (p == 2) {
			putAccount();
			m_bAccount = 1 - m_bAccount;
		} else {
			m_bCSystem = 1 - m_bCSystem;
		}
	}
	endAllCmdWnd();
}

/// <summary>
/// Functions: load, save, balance period, font, grid, cursor, date display, files (stations, rails
/// or heights, the sketch), display flags (those on in white), back to the title.
/// </summary>
public void execFuncCmd(int p) {
	if (p == 0) {
		endAllCmdWnd();
		if (loadGame() != 0) {
			m_bLoad = 1;
			m_iState = 15;
		}
	} else if (p == 1) {
		endAllCmdWnd();
		putMsg(saveGame() != 0 ? "セーブしました" : "セーブできません");
	} else if (p == 2) {
		startCmdWnd(m_iWndCFCBalance);
	} else if (p == 3) {
		startCmdWnd(m_iWndCFCFont);
	} else if (p == 4) {
		m_bRailGrid = (byte)(1 - m_bRailGrid);
		endAllCmdWnd();
	} else if (p == 5) {
		startCmdWnd(m_iWndCFCCursor);
	} else if (p == 6) {
		m_bPutDateTime = (byte)(1 - m_bPutDateTime);
		endAllCmdWnd();
	} else if (p == 7) {
		startCmdWnd(m_iWndCFCLoad);
	} else if (p == 8) {
		for (int i = 0; i < s_iaPutFlag.Length; i++) {
			TUWnd.setTextFC(m_iWndCFCPut, i, (m_sba[s_iaPutFlag[i]] != 0 ? 0xffffff : 0x666666));
		}
		startCmdWnd(m_iWndCFCPut);
	} else {
		endAllCmdWnd();
		m_iState = 2;
	}
}

/// <summary>
/// The m_sba flags of the display window, in its order: train numbers, passengers on the trains,
/// station names, blocks in the colour of the train in them, waiting counts before the station
/// names, rails in the colour of their speed, and the held cursor key's step doubled.
/// </summary>
public static readonly int[] s_iaPutFlag = { 7, 8, 9, 12, 13, 14, 23 };

/// <summary>
/// The elevated rail's gradients in the order of its window, the height gained per mesh (100)
/// along: level, up 1-3, down 1-3 (extendRail's fixed gradient, m_iCmdPrm).
/// </summary>
public static readonly int[] s_iaGradient = { 0, 1, 2, 3, -1, -2, -3 };

/// <summary>
/// Starts tool n on the map with the cell cursor (cell != 0) or the rail cursor, ft the preview
/// putCursorM/R draws once a start point is set (-1 none).
/// </summary>
public void startTool(int n, byte cell, int ft) {
	endAllCmdWnd();
	m_iCmdNow = n;
	m_bCursorM = cell;
	m_iFT = ft;
	m_iFY = -1;
	m_iNY = -1;
	m_iCmdPrm = 32767;
	m_bRailTyp = (n <= 5 || n == 1211 ? 1 : 0);
	m_bCCost = 1;
	m_sqwCost = 0;
	setWndCost(0);
}

public void endTool() {
	m_iCmdNow = 0;
	m_iFT = -1;
	m_iFY = -1;
	m_bRailTyp = 0;
	m_bCCost = 0;
	m_bCursorM = 1;
	m_bRepaint = 1;
}

/// <summary>
/// The cost of the tool at the cursor; the rail and region tools price their preview while
/// drawing it.
/// </summary>
public void renewToolCost() {
	int n = m_iCmdNow;

	if (n == 13) {
		renewCostStation();
		return;
	} else if (n == 33) {
		renewCostBuildProp();
	} else if (n == 34) {
		renewCostRemoveProp();
	}
	if (m_iFY == -1) { return; }
	if (m_iFT == 60) {
		// The embankment's rail as extendRail prices it with its land (m_iN* where it can end;
		// the cursor keeps its height), and the earth up to there.
		int z = m_sdwa[12];
		m_sqwCost = (extendRail(0, 0) == 0 ? -1 : m_sqwCost + getCostConstructRail(m_iFZ, m_iFY, m_iFX, m_iNZ, m_iNY, m_iNX));
		m_sdwa[12] = z;
	} else if (n == 4) {
		// constructTunnel charges the rail; the window adds the land addRail buys for each piece
		// laid as half tunnel (type 2: the ground less than 50 above the rail at either end).
		// A front on the cursor builds nothing (cost -1), as extendRail gives it no cost.
		if (m_iFY == m_sdwa[13] && m_iFX == m_sdwa[14]) {
			m_sqwCost = -1;
			setWndCost(m_sqwCost);
			return;
		}
		m_sqwCost = getCostConstructRail(m_iFZ, m_iFY, m_iFX, m_sdwa[12], m_sdwa[13], m_sdwa[14]);
		int[] ab = Sub.divisionMesh(m_iFZ, m_iFY, m_iFX, m_iFZ, m_sdwa[13], m_sdwa[14]);
		int[] am = new int[0];
		for (int i = 0; i < ab.Length - 3; i += 3) {
			if ((float)Map.getZ_RYX(ab[i + 1], ab[i + 2]) < (float)(ab[i] + 50) || (float)Map.getZ_RYX(ab[i + 4], ab[i + 5]) < (float)(ab[i + 3] + 50)) {
				am = TUJLib.arrayadd(am, Sub.getUseMeshRail(ab[i + 1], ab[i + 2], ab[i + 4], ab[i + 5], -1));
			}
		}
		setWndCost(m_sqwCost + getBuyCost(am, 1));
		return;
	} else if (n == 11 || n == 12) {
		renewCostForm((byte)(n - 11));
		if (m_iFY == m_sdwa[13] && m_iFX == m_sdwa[14]) {
			m_sqwCost = -1;
		}
	}
	if (n != 1 && m_iFT != 1) {
		setWndCost(m_sqwCost);
	}
}

/// <summary>
/// Select on the map with a tool: the first select sets the start point where the tool needs
/// two, the next builds from it.
/// </summary>
public void execTool() {
	int n = m_iCmdNow;

	m_bRepaint = 1;
	if (n == 13 || n == 33 || n == 34 || n == 5 || n == 6 || n == 7 || n == 21 || n == 22) {
		execToolOne(n);
		return;
	}
	if (m_iFY == -1) {
		if (m_bCursorM != 0) {
			m_iFY = m_swa[4];
			m_iFX = m_swa[5];
		} else {
			m_iFZ = m_sdwa[12];
			m_iFY = m_sdwa[13];
			m_iFX = m_sdwa[14];
		}
		return;
	}
	if (m_sqwCost < 0) { return; }
	m_iNZ = m_sdwa[12];
	m_iNY = m_sdwa[13];
	m_iNX = m_sdwa[14];
	if (n == 1 || m_iFT == 1) {
		constructRail();
		return;
	}
	// Priced again here, as a double click's second select comes before a tick prices it.
	renewToolCost();
	if (m_sqwCost < 0) { return; }
	if (m_iFT == 60) {
		// As priced (m_iN* where the rail can end): the earth, then the land before the earth
		// turns its sloped paddies (type 5) to type 4, then the rail.
		long e = getCostConstructRail(m_iFZ, m_iFY, m_iFX, m_iNZ, m_iNY, m_iNX);
		m_la[9] = m_la[9] + e;
		addFund(-e);
		clearGroundID(buyTochi(getUseMeshRail_Buy(m_iFY, m_iFX, m_iNY, m_iNX, 19), 0));
		constructMorido();
	} else if (n == 4) {
		m_iNZ = m_iFZ;
		constructTunnel();
	} else if (n == 11 || n == 12) {
		constructFoBuild((byte)(n - 11));
	} else if (n == 31) {
		buyTochi();
	} else if (n == 32) {
		sellTochi();
	} else if (n == 41) {
		selectLine(m_iFY, m_iFX, m_swa[4], m_swa[5], 0);
		createRoad(m_iaMeshList);
	} else if (n == 42) {
		selectLine(m_iFY, m_iFX, m_swa[4], m_swa[5], 1);
		eraseRoad(m_iaMeshList);
	}
	m_iFY = -1;
}

public void execToolOne(int n) {
	if (n == 5 || n == 6) {
		m_iaRailList = getRailListR(0);
		// The elevated rails where the cursor finds no ground rail.
		if (m_iaRailList != null && m_iaRailList.Length == 0) {
			m_iaRailList = getRailListR(1);
		}
		if (m_iaRailList == null) { return; }
		if (n == 5) {
			changeRail();
		} else {
			removeRail();
		}
		Rail.renewPutList();
	} else if (n == 7 && Bunki.searchIndex(m_sdwa[12], m_sdwa[13], m_sdwa[14]) < 0) {
		// A point goes where none stands and a rail ends from which two ways go on (Bunki.add and
		// setArrowPoint read them): the branch is the second way on among the rails that end at the
		// cursor, or, where a rail passes through it (addPoint splits that one there), a rail ending
		// there. Bunki.isSet then rules as it does for a branch being laid (addRail): a way there
		// within 47 degrees of it, and no platform's rail; it is asked from the point back along the
		// branch, as the branch itself covers the way on. Elsewhere nothing is changed. d, the
		// branch's direction from the point, lists the point as a branch laid there does.
		int[] a = Rail.getAll_RZYX(m_sdwa[12], m_sdwa[13], m_sdwa[14]);
		int[] e = Rail.getAll_StartEnd(m_sdwa[12], m_sdwa[13], m_sdwa[14]);
		int r = Rail.searchIndexBunkiJoin(m_sdwa[12], m_sdwa[13], m_sdwa[14]);
		int[] c = (r >= 0 ? new int[] { Rail.getConnect(r, 1) } : null);
		float d = -1f;
		for (int i = 0; i < a.Length; i++) {
			if (Rail.isStartEnd(a[i], m_sdwa[12], m_sdwa[13], m_sdwa[14]) == 0) { c = e; }
		}
		for (int j = 0; c != null && j < c.Length; j++) {
			if (Bunki.isSet(m_sdwa[12], m_sdwa[13], m_sdwa[14], Rail.getAngleYX360f(c[j]), m_sdwa[13] - Rail.getVectorY(c[j]), m_sdwa[14] - Rail.getVectorX(c[j])) != 0) {
				d = Rail.getAngleYX360f(c[j]);
			}
		}
		if (d >= 0) {
			addPoint(m_sdwa[12], m_sdwa[13], m_sdwa[14], d, 1);
		}
	} else if (n == 13) {
		m_iNY = -1;
		renewCostStation();
		if (m_sqwCost >= 0) {
			constructStation();
			m_iNY = -1;
		}
	} else if (n == 21) {
		// Only on a rail at the cursor (Heisoku.division reads the rails there).
		if (Rail.getAll_RZYX(m_sdwa[12], m_sdwa[13], m_sdwa[14]).Length > 0) {
			setSignal(m_sdwa[12], m_sdwa[13], m_sdwa[14]);
		}
	} else if (n == 22) {
		// The layout keeps a player's signal (Rail.investigateAntenna gives 3 where it needs none
		// itself): the tool takes it back to a plain boundary, which eraseSignal then removes.
		if (Rail.investigateAntenna(m_sdwa[12], m_sdwa[13], m_sdwa[14]) == 3) {
			Antenna.setType(Antenna.searchIndex(m_sdwa[12], m_sdwa[13], m_sdwa[14]), 1);
		}
		eraseSignal(m_sdwa[12], m_sdwa[13], m_sdwa[14]);
	} else if (n == 33 || n == 34) {
		m_iNY = -1;
		if (n == 33) {
			renewCostBuildProp();
			if (m_sqwCost > 0) { buildProp(); }
		} else {
			renewCostRemoveProp();
			if (m_sqwCost >= 0) { removeProp(); }
		}
	}
	setFund();
}

/// <summary>
/// After a list closes: the train type chosen to buy opens the window of its cars and colour, the
/// number for it buys it; or the train chosen from the list.
/// </summary>
public void checkListView() {
	ListViewEx b = m_app.m_lvBuyTrain;
	ListViewEx l = m_app.m_lvTrainList;

	if (m_bBuyTrain == 1 && b.m_state >= 2) {
		m_bBuyTrain = 0;
		if (b.m_state == 2) {
			m_bBuyTrainPrm = 1;
			TUWnd.swapTextColor(m_iWndBuyTrainPrm, m_iBuyTrainP);
		}
	} else if (m_bBuyTrain == 2 && l != null && l.m_state >= 2) {
		m_bBuyTrain = 0;
		if (l.m_state == 2) {
			// A number in use is not sold again.
			putMsg(Train.isNonPurchaseFromNo(l.m_pos) != 0 && buyTrain() != 0 ? "購入しました" : "購入できません");
		}
	} else if (m_bTrain != 0 && l != null && l.m_state >= 2) {
		m_bTrain = 0;
		if (l.m_state == 2 && Train.isNonPurchaseFromNo(l.m_pos) == 0) {
			// The station label was the train chosen before.
			if (m_iTrainIdx != Train.toIndex(l.m_pos)) {
				m_bPutTrainStC = 0;
				m_iPutTrainStC = -1;
			}
			m_iTrainIdx = Train.toIndex(l.m_pos);
			m_bTrainCmd = 1;
			putTrainPrm();
			startCmdWnd(m_iWndTrainCmd);
		}
	}
}

/// <summary>
/// The train command window: place it at the rail cursor, rename it, ride in its driver's seat (the
/// train view), sell it, or ride at its tail (the car view).
/// </summary>
public void execTrainCmd(int p) {
	int t = m_iTrainIdx;
	int[] a;

	endAllCmdWnd();
	if (p == 0) {
		a = Rail.getAll_RYX(m_sdwa[13], m_sdwa[14]);
		if (a.Length > 0 && Train.setRail(t, m_sdwa[13], m_sdwa[14], Rail.getVectorY(a[0]), Rail.getVectorX(a[0])) != 0) {
			putMsg("配置しました");
		} else {
			putMsg("線路の上に置いてください");
		}
	} else if (p == 1) {
		m_sIME.op_Assign(new J_String());
		m_b2IME = 1;
	} else if (p == 2 && Train.isArrange(t) != 0) {
		setCursorTrain();
		startTrainView(1);
	} else if (p == 4 && Train.isArrange(t) != 0) {
		// The car camera rides the tail of the train.
		endTrainLock();
		setCursorTrain();
		startCarView();
	} else if (p == 3) {
		m_bYesNo = 1;
		startWndYesNo();
		return;
	}
	m_bTrainCmd = 0;
}

public void execYesNo(int c) {
	// Only selling a train asks.
	if (c == 1 && m_iTrainIdx >= 0) {
		sellTrain(m_iTrainIdx);
		// The sold train was the one followed.
		endTrainLock();
		m_iTrainIdx = -1;
		m_bPutTrainStC = 0;
		m_iPutTrainStC = -1;
		setFund();
	}
	m_bYesNo = 0;
	m_bTrainCmd = 0;
	m_bRepaint = 1;
}
#endregion

#region --Save--
/// <summary>
/// The save table in the slot order of setSaveAry, each slot named by its number.
/// </summary>
public MTP[] getSaveAry() {
	object[] o = {
		m_sba, m_swa, m_sdwa, m_la, Map.m_aTyC, Map.m_aSLC, Block.m_sbC, Block.m_swC, Block.m_swLVC, BuyTrainClr,
		Bunki.m_sbaDia, Bunki.m_z, Bunki.m_y, Bunki.m_x, Bunki.m_my, Bunki.m_mx,
		Station.m_y, Station.m_x, Station.m_PDH, Station.m_PDO, Station.m_PLM, Station.m_PTM, Station.m_sName,
		Train.m_n, Train.getAry_rc(), Train.getAry_rs(), Train.m_re, Train.m_NF, Train.m_NP, Train.m_di, Train.m_SP,
		Train.m_ac, Train.m_lLastMS, Train.m_Typ, Train.m_Clr, Train.m_Signal, Train.m_IncomeD, Train.m_IncomeM,
		Train.m_IncomeY, Train.m_DiaIdx, Train.m_aDiaFo, Train.m_aDiaAr, Train.m_aDiaLe, Train.m_sName,
		Train_rs.m_ac, Train_rs.m_ari, Train_rs.m_arp, Train_rs.m_gym, Train_rs.m_az, Train_rs.m_ay, Train_rs.m_ax,
		Rail.m_typ, Rail.m_spd, Rail.m_iFZ, Rail.m_iFY, Rail.m_iFX, Rail.m_iTZ, Rail.m_iTY, Rail.m_iTX, Rail.m_iHS,
		Rail.m_iSS, Rail.m_iSE, Rail.m_iRL, Form.m_st, Form.m_no, Form.m_DD,
		FoBuild.m_typ, FoBuild.m_fo, FoBuild.m_ri, FoBuild.m_fz, FoBuild.m_fy, FoBuild.m_fx, FoBuild.m_tz, FoBuild.m_ty,
		FoBuild.m_tx, FoBuild.m_gym, StBuild.getAry_st(), StBuild.getAry_my(), StBuild.getAry_mx(), StBuild.getAry_gym(),
		Property.m_bi, Building.getAry_type(), Building.getAry_my(), Building.getAry_mx(), Building.getAry_an3(),
		Building.m_id, Heisoku.m_ti, Antenna.m_t, Antenna.m_z, Antenna.m_y, Antenna.m_x, Signal.m_st,
		RoadExtend.m_sb, RoadExtend.m_my, RoadExtend.m_mx, RoadExtend.m_vy, RoadExtend.m_vx,
		Traveler.getAry_DI(), Traveler.getAry_DTI(), Traveler.getAry_TRI(), Traveler.getAry_FT(), Traveler.getAry_NP(),
		Destination.m_swaP, Destination.m_swaC, Transfer.m_typ, Transfer.m_swaP, Transfer.m_swaC, Route.m_sw,
		Crossing.m_my, Crossing.m_mx, Crossing.m_aNI, Crossing.m_aNT };
	MTP[] a = new MTP[o.Length];

	for (int i = 0; i < o.Length; i++) {
		a[i] = new MTP();
		if (o[i] is sbyte[]) {
			a[i].sb = (sbyte[])o[i];
		} else if (o[i] is short[]) {
			a[i].sw = (short[])o[i];
		} else if (o[i] is int[]) {
			a[i].sdw = (int[])o[i];
		} else if (o[i] is long[]) {
			a[i].sqw = (long[])o[i];
		}
		a[i].m_sName = toJString("s" + i);
	}

	return a;
}

/// <summary>
/// Saves the game to slot 1: every table of getSaveAry, then an empty name that ends the file.
/// </summary>
public byte saveGame() {
	DataOutputStream dos = null;
	MTP[] a;

	try {
		Map.compress();
		Block.compress();
		Destination.compress();
		Transfer.compress();
		a = getSaveAry();
		dos = openSavedataOutput(1);
		for (int i = 0; i < a.Length; i++) {
			SPWrite(dos, a[i], -1);
		}
		dos.writeByte(0);
		dos.close();
	} catch (System.Exception) {
		return 0;
	} finally {
		Map.freeCompressArea();
		Block.freeCompressArea();
		Destination.freeCompressArea();
		Transfer.freeCompressArea();
	}

	return 1;
}

/// <summary>
/// Loads slot 1 into the tables and rebuilds what hangs on their sizes. 0 when there is no save
/// or it doesn't read, and the game is left as it was: each table is read into an array of its own
/// (readDISAry writes one of the same length in place), and they are set only once all have read.
/// The file is closed on every path, as it is opened for this handle alone.
/// </summary>
public byte loadGame() {
	DataInputStream dis = null;
	MTP[] a;

	try {
		dis = openSavedataInput(1);
		if (dis == null) { return 0; }
		Map.compress();
		Block.compress();
		a = getSaveAry();
		for (int i = 0; i < a.Length; i++) {
			if (a[i].sb != null) { a[i].sb = new sbyte[0]; }
			if (a[i].sw != null) { a[i].sw = new short[0]; }
			if (a[i].sdw != null) { a[i].sdw = new int[0]; }
			if (a[i].sqw != null) { a[i].sqw = new long[0]; }
			if (SPRead(dis, a[i]) == 0) { return 0; }
		}
		// The empty name saveGame writes last; a save cut short has none (readByte throws).
		if (dis.readByte() != 0) { return 0; }
	} catch (System.Exception) {
		return 0;
	} finally {
		if (dis != null) { dis.close(); }
	}
	setSaveAry(a);
	// With the counters at 0, putDT books no day or month end and sets them to the loaded date,
	// so the trains' value is summed at the loaded month.
	m_iBeforeDay = 0;
	m_iBeforeMonth = 0;
	m_iBeforeYear = 0;
	putDT();
	// The speed is held to the limit, as the speed keys hold it; a pause keeps its sign.
	if (m_sba[3] > getMaxSpeed()) { m_sba[3] = (sbyte)getMaxSpeed(); }
	if (m_sba[3] < -getMaxSpeed()) { m_sba[3] = (sbyte)-getMaxSpeed(); }
	// Sub keeps its own references to these four arrays, and setSaveAry has just replaced them.
	Sub.create(m_sba, m_swa, m_sdwa, m_la);
	Sub.init(m_swa[0], m_swa[1], m_swa[6], m_sba[17]);
	Map.init(m_swa[0], m_swa[1], m_swa[6], m_swa[7]);
	Map.decompress();
	Block.init(Sub.m_iBY * Sub.m_iBX);
	Block.decompress();
	Destination.decompress();
	Transfer.decompress();
	RoadCross.init();
	// Not saved, so rebuilt from what was: the blocks' values from their cells and their trips,
	// the ends of the platforms, the cells of the stations, the block boundaries, the trains'
	// counts to their next event and the travellers on the trains and waiting at the stations.
	for (int y = 0; y < m_swa[0]; y++) {
		for (int x = 0; x < m_swa[1]; x++) {
			addBlockP(y / Map.m_bms, x / Map.m_bms, getMapTyp(y, x));
		}
	}
	Destination.renewBlockDestiantion();
	Form.init_ary();
	for (int i = 0; i < Form.size(); i++) {
		Rail.renewFormRIRP(i);
	}
	Station.renewMesh();
	Heisoku.m_bCreateRI = 0;
	Train.init_ary();
	Traveler.renewTrainPassenger();
	Traveler.renewStationWaitingRide();
	renewDiaUnit();
	Sub.s_sbDiaLines = m_sba[25];
	setMeshSize(m_swa[6]);

	return 1;
}
#endregion

#region --Start files--
/// <summary>
/// Stations (0), rails (1) or heights (2) from a file chosen in the open-file dialog.
/// </summary>
public unsafe void importFile(int n) {
	sbyte* fn = stackalloc sbyte[260];
	// The pairs are split by zero bytes, which a J_String would end at.
	sbyte[] f = (sbyte[])(object)System.Text.Encoding.ASCII.GetBytes(s_saImportFilter[n]);

	*fn = 0;
	fixed (sbyte* p = f) {
		if (solvevan.TUBase.openFile(fn, p, 260u, 0u, 1) == 0) { return; }
	}
	if (n == 0) {
		loadStation(fn);
	} else if (n == 1) {
		loadRail(fn);
	} else {
		loadTopogr(fn, 1);
		clearGroundID();
	}
	Rail.renewPutList();
	setFund();
	m_bRepaint = 1;
}

/// <summary>
/// The open-file filters of importFile, by its n.
/// </summary>
public static readonly string[] s_saImportFilter = { "CSV (*.csv)\0*.csv\0\0", "DXF (*.dxf)\0*.dxf\0\0", "XML (*.xml)\0*.xml\0\0" };

/// <summary>
/// The sketch under the map from a file chosen in the open-file dialog; cancelling it takes the
/// sketch away.
/// </summary>
public unsafe void openSketch() {
	sbyte* fn = stackalloc sbyte[260];
	sbyte[] f = (sbyte[])(object)System.Text.Encoding.ASCII.GetBytes("BMP (*.bmp)\0*.bmp\0XML (*.xml)\0*.xml\0\0");

	*fn = 0;
	fixed (sbyte* p = f) {
		if (solvevan.TUBase.openFile(fn, p, 260u, 0u, 1) == 0) {
			m_bPutSketch = 0;
			m_bPutSBMP = 0;
			m_bPutSXMLR = 0;
			m_bPutSXMLW = 0;
			m_bRepaint = 1;
			return;
		}
	}
	loadSketch(fn);
}

/// <summary>
/// A bitmap spread over the whole map, or the lines of a GML file in the coordinates of the
/// height files (getRY/getRX): rail centre lines (RailCL) to m_iaSketchR, all others (water lines)
/// to m_iaSketchW, as (y, x, y, x) per segment. The map then draws its cells as frames over it.
/// A file that doesn't read is refused, and the sketch stays as it was.
/// </summary>
public unsafe void loadSketch(sbyte* fn) {
	string t;
	int i, e, k;
	float[] d;
	int[] r = new int[0], w = new int[0];
	HBITMAP__* h;

	if (new J_String(fn)._toString().ToLower().EndsWith(".bmp")) {
		h = (HBITMAP__*)solvevan.TULib.loadBitmap(fn);
		if (h == null) { return; }
		if (m_hBMP != null) {
			Module1.DeleteObject(m_hBMP);
		}
		m_hBMP = h;
		BMP b = new BMP(new J_String(fn));
		m_iBMPWidth = b.getWidth();
		m_iBMPHeight = b.getHeight();
		m_bPutSBMP = 1;
	} else {
		t = readStartFile(fn);
		if (t == null) { return; }
		try {
			for (i = t.IndexOf("<gml:posList>"); i >= 0; i = t.IndexOf("<gml:posList>", e)) {
				e = t.IndexOf("</gml:posList>", i) + 14;
				d = getXMLNumbers(t.Substring(i, e - i), "gml:posList");
				k = t.LastIndexOf("<RailCL", i);
				k = (k >= 0 && t.IndexOf("</RailCL>", k) > i ? 0 : 1);
				// "lat lon" pairs; each segment repeats its start point.
				for (int j = 0; j + 3 < d.Length; j += 2) {
					if (k == 0) {
						r = TUJLib.arrayadd(r, getRY(d[j]), getRX(d[j + 1]), getRY(d[j + 2]), getRX(d[j + 3]));
					} else {
						w = TUJLib.arrayadd(w, getRY(d[j]), getRX(d[j + 1]), getRY(d[j + 2]), getRX(d[j + 3]));
					}
				}
			}
		} catch (System.Exception) {
			return;
		}
		m_iaSketchR = r;
		m_iaSketchW = w;
		m_bPutSXMLR = 1;
		m_bPutSXMLW = 1;
	}
	m_bPutSketch = 1;
	m_bRepaint = 1;
}

/// <summary>
/// The text of a start file (Shift-JIS), or null when it doesn't read.
/// </summary>
public unsafe string readStartFile(sbyte* fn) {
	try {
		return System.IO.File.ReadAllText(new J_String(fn)._toString(), System.Text.Encoding.GetEncoding(932));
	} catch (System.Exception) {
		return null;
	}
}

/// <summary>
/// The line of t that starts at b, up to its LF (a CR before it stays, for the readers to trim).
/// </summary>
public string getLine(string t, int b) {
	int e = t.IndexOf('\n', b);

	return t.Substring(b, (e < 0 ? t.Length : e) - b);
}

/// <summary>
/// The numbers between &lt;tag&gt; and &lt;/tag&gt;, apart by spaces, tabs or line ends; a word
/// among them throws.
/// </summary>
public float[] getXMLNumbers(string t, string tag) {
	int f = t.IndexOf("<" + tag + ">");
	int e = t.IndexOf("</" + tag + ">");
	int n = 0;
	float[] r;

	if (f < 0 || e < f) { return new float[] { 0, 0 }; }
	// The words counted (each ends at a space after a non-space), then read one by one, each up
	// to its space, into one array of that size.
	t = t.Substring(f + tag.Length + 2, e - f - tag.Length - 2).Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ') + " ";
	for (int i = 1; i < t.Length; i++) {
		if (t[i] == ' ' && t[i - 1] != ' ') { n++; }
	}
	r = new float[n];
	n = 0;
	for (int i = 0; i < t.Length; i = e + 1) {
		e = t.IndexOf(' ', i);
		if (e > i) {
			r[n] = Float.parseFloat(t.Substring(i, e - i));
			n++;
		}
	}

	return r;
}

/// <summary>
/// Heights from an elevation grid in GML (lowerCorner/upperCorner "lat lon", the grid's high
/// "x y", a tupleList of "kind,metres" rows from the north-west corner, row by row, and its
/// startPoint). Each point sets the nearest mesh corner in tenths of a metre; no-data (below
/// -9000) is sea. The first file (n 0) sets the origin of getRY/getRX at its south-west corner.
/// A file whose grid doesn't read is passed over; a row whose height doesn't read leaves its
/// point as it was.
/// </summary>
public unsafe void loadTopogr(sbyte* fn, int n) {
	string t = readStartFile(fn);
	string l;
	float[] lo, up, hi, st;
	int f, e, w, h, k, b, my, mx;
	float v;

	if (t == null) { return; }
	f = t.IndexOf("<gml:tupleList>");
	e = t.IndexOf("</gml:tupleList>");
	if (f < 0 || e < f) { return; }
	try {
		lo = getXMLNumbers(t, "gml:lowerCorner");
		up = getXMLNumbers(t, "gml:upperCorner");
		hi = getXMLNumbers(t, "gml:high");
		st = getXMLNumbers(t, "gml:startPoint");
		w = (int)hi[0] + 1;
		h = (int)hi[1] + 1;
		k = (int)st[1] * w + (int)st[0];
	} catch (System.Exception) {
		return;
	}
	if (n == 0) {
		m_sdwa[20] = (int)(lo[0] * 10000000.0);
		m_sdwa[21] = (int)(lo[1] * 10000000.0);
	}
	t = t.Substring(f, e - f);
	for (b = 0; b < t.Length; b += l.Length + 1) {
		l = getLine(t, b);
		if (l.IndexOf(',') < 0) { continue; }
		try {
			v = Float.parseFloat(l.Substring(l.IndexOf(',') + 1));
			my = (getRY(up[0] - (k / w + 0.5) * (up[0] - lo[0]) / h) + m_swa[6] / 2) / m_swa[6];
			mx = (getRX(lo[1] + (k % w + 0.5) * (up[1] - lo[1]) / w) + m_swa[6] / 2) / m_swa[6];
			if (my >= 0 && mx >= 0) {
				Map.setSLv(my, mx, (short)(v < -9000 ? -32768 : v * 10));
			}
		} catch (System.Exception) {
		}
		k++;
	}
	Map.checkTypSea();
}

/// <summary>
/// Rails from the LINE and LWPOLYLINE entities of a DXF drawing (x longitude, y latitude), each
/// segment laid on the ground with its ends on the rail grid. A pair of lines (group code, value)
/// that doesn't read is passed over, and so is a file that doesn't.
/// </summary>
public unsafe void loadRail(sbyte* fn) {
	string t = readStartFile(fn);
	string ent = "";
	string l, v;
	int[] p = new int[0];
	int b, c;
	float d;

	if (t == null) { return; }
	for (b = 0; b < t.Length && t.IndexOf('\n', b) >= 0; b += l.Length + v.Length + 2) {
		l = getLine(t, b);
		v = getLine(t, b + l.Length + 1);
		try {
			c = Integer.parseInt(l.Trim(), 10);
			d = (c == 10 || c == 11 || c == 20 || c == 21 ? Float.parseFloat(v) : 0);
		} catch (System.Exception) {
			continue;
		}
		if (c == 0) {
			loadRail_main(ent, p);
			ent = v.Trim();
			p = new int[0];
		} else if (c == 10 || c == 11 || c == 20 || c == 21) {
			// x then y for each point: (rx, ry) on the rail grid.
			c = (c < 20 ? getRX(d) : getRY(d));
			p = TUJLib.arrayadd(p, (c + m_swa[7] / 2) / m_swa[7] * m_swa[7]);
		}
	}
	loadRail_main(ent, p);
}

/// <summary>
/// The segments of one entity; a segment with an end off the map is passed over.
/// </summary>
public void loadRail_main(string ent, int[] p) {
	if (ent != "LINE" && ent != "LWPOLYLINE") { return; }
	for (int i = 0; i + 3 < p.Length; i += 2) {
		if (p[i] == p[i + 2] && p[i + 1] == p[i + 3]) { continue; }
		if (p[i + 1] < 0 || p[i] < 0 || p[i + 3] < 0 || p[i + 2] < 0) { continue; }
		if (p[i + 1] > Map.getRYMax() || p[i] > Map.getRXMax() || p[i + 3] > Map.getRYMax() || p[i + 2] > Map.getRXMax()) { continue; }
		addRail(0, m_iRailSpd, p[i + 1], p[i], p[i + 3], p[i + 2]);
	}
}

/// <summary>
/// Stations from CSV rows "name,latitude,longitude", each built on its mesh and named. A row
/// that doesn't read (a header, words) is passed over as an empty one is, and so is a file that
/// doesn't.
/// </summary>
public unsafe void loadStation(sbyte* fn) {
	string t = readStartFile(fn);
	string l;
	J_String[] f;
	float y, x;
	int b, si;

	if (t == null) { return; }
	for (b = 0; b < t.Length; b += l.Length + 1) {
		l = getLine(t, b);
		f = TUJLib.split(toJString(l.Trim()), ',');
		if (f.Length < 3) { continue; }
		try {
			y = Float.parseFloat(f[1]._toString());
			x = Float.parseFloat(f[2]._toString());
		} catch (System.Exception) {
			continue;
		}
		si = constructStation(0, getRY(y) / m_swa[6], getRX(x) / m_swa[6]);
		if (si >= 0) {
			Station.setName(si, f[0]);
		}
	}
}
#endregion
}
