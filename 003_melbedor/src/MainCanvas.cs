/*
 * Holds the state of the main canvas in one partial class: public fields for window ids, flags,
 * work arrays, 3D primitives and textures, plus number and string helpers and part of the train
 * step. The constructor resets the static tables of the other simulation classes to empty sizes
 * and hands four work arrays to Sub.create. Other methods then read and write slots of those
 * arrays, such as m_swa[0], m_swa[1], m_swa[6], m_swa[7], m_la[0] and m_la[2]. setMapSize and
 * setMeshSize rebuild the map, block and ground geometry from those slots, and setMeshSize needs
 * the ground primitive arrays filled first. advanceTrain_nextCount moves every arranged train
 * forward in steps chosen by Train, books running costs through addExpense, and stops once a train
 * reports an event.
 */
using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;
using System;
using System.IO;

/// Main canvas of the application
internal partial class MainCanvas : CanvasEx {
    // Static instance
    public static MainCanvas s_o;
    
    // Application reference
    public taldelia m_app;
    
    // Fonts
    public DJFont m_fontM; // Medium font
    public DJFont m_fontS; // Small font  
    public DJFont m_fontT; // Tiny font
    
    // RND state
    public int RND_type;
    /// <summary>
    /// RND_type and RND_count are the only state of RND_get; each call changes RND_count, so the
    /// sequence depends on the order of every call.
    /// </summary>
    public int RND_count;
    
    // Graphics objects
    public Graphics g_g;
    public Calendar g_calendar;
    /// <summary>
    /// The g_wca buffers are fixed-size targets for helpers such as IntToJString and
    /// LongToFundJString, which write past the end if the padded text is longer than the buffer.
    /// </summary>
    public char[] g_wca5; // 5-char buffer
    public char[] g_wca8; // 8-char buffer
    public char[] g_wca9; // 9-char buffer
    public char[] g_wca10; // 10-char buffer
    public char[] g_wca14; // 14-char buffer
    public char[] g_putTrainRS;
    public char[] g_putCursorM;
    public char[] g_putMap;
    
    // Window IDs
    public int m_iState;
    public int m_iWndBG;
    public int m_iWndTitleBG;
    public int m_iWndTitleMenu;
    public int m_iWndTitleHajime;
    public int m_iWndTitleChoDiaUnit;
    public int m_iWndTitleChoMeshSize;
    public int m_iWndTitleChoMapSize;
    public int m_iWndTitleChoTimeScale;
    public int m_iWndTitleSonotaA;
    public int m_iWndTitleSonotaB;
    public int m_iWndTitleLogin;
    public int m_iWndCmd;
    public int m_iWndCRail;
    public int m_iWndCRSecchi;
    public int m_iWndCRKouka;
    public int m_iWndCRKFusetsu;
    public int m_iWndCTrain;
    public int m_iWndCStation;
    public int m_iWndCSignal;
    public int m_iWndCProp;
    public int m_iWndCPBuild;
    /// The storeys of the building type chosen in m_iWndCPBuild.
    public int m_iWndCPBType;
    public int m_iWndCRoad;
    public int m_iWndCFunc;
    public int m_iWndCInfo;
    public int m_iWndCFCLoad;
    public int m_iWndCFCSave;
    public int m_iWndCFCPut;
    public int m_iWndCFCBalance;
    public int m_iWndCFCScreen;
    public int m_iWndCFCFont;
    public int m_iWndCFCGrid;
    public int m_iWndCFCCursor;
    public int m_iWndCFCEtc;
    public int m_iWndCFCGround;
    public int m_iWndCFCInit;
    public int m_iWndCFCRRate;
    public int m_iWndCFCSketch;
    public int m_iWndCFCCSV;
    public int m_iWndCFCDXF;
    public int m_iWndCFCXML;
    public int m_iWndAssets;
    public int m_iWndIncome;
    public int m_iWndAccount;
    public int m_iWndSystem;
    public int m_iWndRailTyp;
    public int m_iWndDate;
    public int m_iWndFund;
    public int m_iWndTime;
    public int m_iWndMsg;
    public int m_iWndCoordinateM;
    public int m_iWndCoordinateR;
    public int m_iWndCoordinateH;
    public int m_iWndPointCmd;
    public int m_iWndBunkiDia;
    public int m_iWndFormCmd;
    public int m_iWndFormDia;
    public int m_iWndFormState;
    public int m_iWndFormAssets;
    public int m_iWndForm_p;
    public int m_iWndDiaLines;
    public int m_iWndStationName;
    public int m_iWndStationNameS;
    public int m_iWndStationCmd;
    public int m_iWndStationWait;
    public int m_iWndStationState;
    public int m_iWndStation_p;
    public int m_iWndTrainCmd;
    public int m_iWndTrainPrm;
    public int m_iWndTrainNameA;
    public int m_iWndTravelerCmd;
    public int m_iWndTravelerPrm;
    public int m_iWndCarCmd;
    public int m_iWndCarPrm;
    public int m_iWndTrainState;
    public int m_iWndTrainStateB;
    public int m_iWndTrainStateC;
    public int m_iWndTrainPassenger;
    public int m_iWndDriveStateA;
    public int m_iWndDiaM;
    public int m_iWndDiaTime;
    public int m_iWndCost;
    public int m_iWndRank;
    public int m_iWndYesNo;
    public int m_iWndBuyTrainPrm;
    public int m_iWndBuyTrOld;
    public int m_iWndEntryCmd;
    public int m_iWndChoice;
    public int m_iMsgWait;
    public int m_iAccountWait;
    public byte m_bRepaint;
    public int m_bPaint;
    public int m_bNextFrame;
    public int m_bWaitNF;
    public int m_bSend;
    public int m_bLogin;
    public static int m_b2IME;
    public J_String m_sNickName;
    public int m_iFileSize;
    public int m_iWaitPassenger;
    public int m_iIdx;
    public int m_iRailSpd;
    public int m_iArrowY;
    public int m_iArrowX;
    public int m_iArrowR;
    public int m_bCmd;
    public int m_bCCost;
    public int m_bCRail;
    public int m_bCRSecchi;
    public int m_bCRKouka;
    public byte m_bCRMorido;
    public byte m_bCRTunnel;
    public int m_bCRKFusetsu;
    public int m_bCStation;
    public int m_bCTrain;
    public int m_bCSignal;
    public int m_bCPorp;
    public int m_bCRoad;
    public int m_bCFunc;
    public int m_bCInfo;
    public int m_bCPBuild;
    public int m_bCFCLoad;
    public int m_bCFCSave;
    public int m_bCFCPut;
    public int m_bCFCBalance;
    public int m_bCFCScreen;
    public int m_bCFCFont;
    public int m_bCFCGrid;
    public int m_bCFCCursor;
    public int m_bCFCEtc;
    public byte m_bCFCGround;
    public byte m_bCFCInit;
    public byte m_bCFCRRate;
    public byte m_bCFCSketch;
    public byte m_bCFCCSV;
    public byte m_bCFCDXF;
    public byte m_bCFCXML;
    public int m_bCStatus;
    public int m_bCSystem;
    public byte m_bCTravList;
    public int m_bAccount;
    public int m_bRailTyp;
    public byte m_bWndChoice;
    public int m_iCmdNow;
    public int m_iCmdPrm;
    public int m_bCursorM;
    public int m_bCursorR;
    public int m_iYesNoY;
    public int m_iSubCmdPos;
    public long m_sqwCost;
    public int m_iFZ;
    public int m_iFY;
    public int m_iFX;
    public int m_iFCY;
    public int m_iFCX;
    public int m_iNZ;
    public int m_iNY;
    public int m_iNX;
    public int m_iVV;
    public int m_iVH;
    public int m_iVR;
    public int m_iVA;
    public int m_iFT;
    public int m_iDia;
    public int m_bBunkiDia;
    public int m_bBunkiCmd;
    public int m_bFormDia;
    public int m_bFormCmd;
    public int m_bStation;
    public byte m_bStaWait;
    public int m_bTrainCmd;
    public int m_bTravelerCmd;
    public int m_bCarCmd;
    public long m_lAssetsT;
    public int m_iStaWait;
    public int m_bBuyTrain;
    public int m_bBuyTrainPrm;
    public int m_bYesNo;
    public int m_iDiaPos;
    public int m_iDiaPF;
    public int m_iDiaPS;
    public int m_bDiaC;
    public int m_iDiaCmd;
    /// <summary>
    /// Index of the train whose state view moveRail refreshes; moveRail acts on other trains but
    /// skips the view update for them.
    /// </summary>
    public int m_iTrainIdx;
    public int m_bTrainLock;
    public int m_bTravelerLock;
    public int m_bCarLock;
    public int m_iTrainView;
    public int m_bTravelerView;
    public int m_bCarView;
    public int m_bDrive;
    public int m_b3DView;
    public int m_iDriveAN;
    public int m_iDriveHandle;
    public int m_iDriveSpeed;
    public int m_iDriveMaxSpeed;
    public int m_iDriveBreak;
    public int m_bTrain;
    public int m_iFrame;
    public int m_iBeforeSecond;
    public int m_iBeforeMinute;
    public int m_iBeforeHour;
    public int m_iBeforeDay;
    public int m_iBeforeMonth;
    public int m_iBeforeYear;
    public int m_iBuyTrain;
    public int m_iBuyTrainCom;
    public int m_iBuyTrainClr;
    public int m_iBuyTrainP;
    public long m_lSaveDT;
    public int m_iScanKeyCount;
    public byte m_bPutMap;
    public byte m_bPutRail3D;
    public byte m_bPutDateTime;
    public int m_iPutRailFZ;
    public int m_iPutRailFY;
    public int m_iPutRailFX;
    public int m_iPutRailTZ;
    public int m_iPutRailTY;
    public int m_iPutRailTX;
    public int m_iPutRailCol;
    public int m_bPutSketch;
    public byte m_bPutSBMP;
    public byte m_bPutSXMLR;
    public byte m_bPutSXMLW;
    /// <summary>
    /// Cleared by moveRail and advanceTrain_nextCount when the selected train reaches a cell of map
    /// type 7 or leaves after its countdown.
    /// </summary>
    public byte m_bPutTrainStC;
    public int m_iPutTrainStC;
    public int m_iSumHouseLv;
    public int m_iSumOfficeLv;
    public int m_iTakeTrainNum;
    public int[] m_iaTakeTrain;
    public long m_lSCY;
    public long m_lSCX;
    public long m_lMCZ;
    public byte m_bWM_TIMER;
    public uint m_dwPaintTime;
    public int m_iCapitalState;
    public byte m_bAnyKey;
    public byte m_bRailGrid;
    public byte m_bNoPutMap;
    public int m_iPutChar;
    public byte m_bRenewPutArea;
    public int m_iPFY;
    public int m_iPFX;
    public int m_iPTY;
    public int m_iPTX;
    public byte m_bLoad;
    public int[] m_iaRailList;
    public int[] m_iaMeshList;
    public int[] m_iaTrainPassenger;
    public int[] m_iaChoiceWnd;
    public int[] m_iaUseMesh;
    public int[] m_iaStaWait;
    public sbyte[] m_sbaMapWork;
    public int m_iUseMeshFY;
    public int m_iUseMeshFX;
    public int m_iUseMeshTY;
    public int m_iUseMeshTX;
    public TUBtn[] m_btn;
    public sbyte[] m_sbaDiaForm;
    public sbyte[] m_sbaDiaBunki;
    public TUVector m_vWnd;
    public Primitive m_prCursorRA;
    public Primitive m_prCursorRB;
    public Primitive m_prCursorRW;
    public Group m_grCursorR;
    public Primitive m_prCursorMA;
    public Primitive m_prCursorMB;
    public Primitive m_prCursorMW;
    public Group m_grCursorM;
    public Primitive m_prCursorMouse;
    public Primitive m_prArrow;
    public Primitive m_prSelectRegion;
    public Primitive m_prGrid;
    public TU3D m_t3dSea;
    public PrimitiveEx m_prPlatform;
    public Primitive m_prPfPillar;
    public Primitive m_prYard;
    public Primitive m_prYdPillar;
    public TU3D s_3dRailFe;
    public TU3D s_3dRailPl;
    public TU3D s_3dRailMG;
    public TU3D s_3dRailME;
    public TU3D s_3dRailMC;
    public TU3D s_3dRailFl;
    public TU3D s_3dRailPi;
    public Primitive m_prPier;
    public Primitive m_prRailH;
    public Primitive m_prRailT;
    public Primitive m_prAntenna;
    public PrimitiveEx[] m_praSignalW;
    public Primitive[] m_praSignalG;
    public Primitive[] m_praSignalY;
    public Primitive[] m_praSignalR;
    public Primitive m_prSky;
    /// <summary>
    /// setMeshSize rewrites the vertices of the first 2401 entries here and in m_praGroundN, so
    /// both arrays must hold that many primitives before it runs; the constructor does not create
    /// them.
    /// </summary>
    public Primitive[] m_praGroundN;
    public Primitive[] m_praGroundP;
    public int[] m_iaGroundID;
    public Group[] m_graDraw;
    public int[] m_iaDraw;
    public uint[] m_uiDrawDL;
    public uint[] m_uiaGroundP_DL;
    public byte[] m_baGroundP_DL;
    public Primitive m_prPoleH;
    public Primitive m_prPoleL;
    public Primitive m_prPeople;
    public Primitive m_prCar;
    public Group m_grRailH;
    public Group m_grRailT;
    /// <summary>
    /// Two slots, filled by readTexture from map.bmp (index 0) and platform.bmp (index 1).
    /// </summary>
    public TUTexture[] m_texMain;
    public TUTexture[] m_texTrain;
    public int[] m_iaTrainClr;
    public byte m_bBuNorNow;
    public Model[] m_modelPlugin;
    public int[] m_iMPHL;
    public int[] m_iMPOL;
    public int m_iMPCnt;
    /// <summary>
    /// 1024 empty slots allocated in the constructor.
    /// </summary>
    public Object3D[] m_texPlugin;
    public int m_iMouseLY;
    public int m_iMouseLX;
    public int m_iMouseLRCY;
    public int m_iMouseLRCX;
    public long m_lMouseLMY;
    public long m_lMouseLMX;
    public long m_lMouseLMCY;
    public long m_lMouseLMCX;
    public int m_iMouseM;
    public int m_iMouseWheel;
    public byte m_bMouseMove;
    public int m_bMouseClick;
    public int m_bCursorMap;
    public int m_i3DView;
    public short[] m_swa3DView;
    public unsafe HBITMAP__* m_hBMP;
    public int m_iBMPWidth;
    public int m_iBMPHeight;
    public int[] m_iaSketchR;
    public int[] m_iaSketchW;
    public int m_iBlockSize;
    public int m_iDiaSizeY;
    public int m_iDiaSizeX;
    public int m_iPut3DCreate;
    /// <summary>
    /// Work arrays shared with Sub through Sub.create. In this file m_swa[0] and m_swa[1] hold the
    /// map size (y, x), m_swa[6] the mesh size, m_swa[7] a value kept no larger than m_swa[6],
    /// m_la[0] the total ticks advanced, m_la[2] the total expense, and m_sba[17] is passed to
    /// Sub.init.
    /// </summary>
    public sbyte[] m_sba;
    public short[] m_swa;
    public int[] m_sdwa;
    public long[] m_la;
    public int[] BuyTrainClr;
    /// <summary>
    /// LoginID and LoginPass are 15-byte, zero-terminated buffers; getPostHed reads each up to its
    /// first zero byte.
    /// </summary>
    public sbyte[] LoginID;
    public sbyte[] LoginPass;
    public sbyte[] Plugin;
    public sbyte m_sbVer;
    public readonly TUGrph s_tug = new TUGrph();
    public readonly J_String m_sCopyData = new J_String();
    public readonly J_String m_sCSV = new J_String();
    public readonly J_String m_sDXF = new J_String();
    public readonly J_String m_sXML = new J_String();
    
    /// Constructor
    public MainCanvas(taldelia app) : base() {
        // The setup order matters: TUWnd2.init runs first, then the four work arrays are allocated
        // and given to Sub.create, and only then are the other tables set up. Afterwards each
        // static table is resized to zero or re-initialised, so building a second canvas clears
        // any loaded state.
        m_app = app;
        
        // Initialize static fields
        TUWnd2.init();
        
        // Allocate arrays
        m_sba = new sbyte[28];
        m_swa = new short[10];
        m_sdwa = new int[24];
        m_la = new long[20];
        Sub.create(m_sba, m_swa, m_sdwa, m_la);
        setDiaUnit(30);
        Map.init(0, 0, 100, 100);
        Crossing.init(0);
        Building.init();
        Station.resize(0);
        StBuild.resize(0);
        FoBuild.resize(0);
        Form.resize(0);
        TrainSpec.load();
        Train_rs.resize(0);
        Train.init();
        Antenna.resize(0);
        Rail.resize(0);
        Property.resize(0);
        Building.resize(0);
        Heisoku.resize(0);
        Signal.resize(0);
        RoadExtend.resize(0);
        // Bunki gets a capacity of 4096 here, while the other tables start empty.
        Bunki.init(4096);
        Block.init(0);
        Route.resize(0);
        Transfer.resize(0);
        Destination.resize(0);
        Traveler.resize(0);
        
        BuyTrainClr = new int[47];
        LoginID = new sbyte[15];
        LoginPass = new sbyte[15];
        Plugin = new sbyte[128];
        
        // Initialize Train and Station class statics
        Train.m_max = 30;
        Station.m_max = 50;
        TUBtnMgr.init(12);
        setBtnStrDef();
        m_vWnd = new TUVector();
        m_texMain = new TUTexture[2];
        m_texTrain = new TUTexture[0];
        m_iaTrainClr = new int[0];
        Put3D.init(800, 0, 1);
        m_texPlugin = new Object3D[1024];
        // Defaults written after Sub.create; m_swa[7] = 50 is the starting value that setMeshSize
        // later lowers to the mesh size when the mesh is smaller.
        m_sba[5] = 2;
        m_swa[7] = 50;
        
        // Buffer lengths 5, 8, 9, 10 and 14 set the widest padded text each buffer can take from
        // the formatting helpers.
        g_wca5 = new char[5];
        g_wca8 = new char[8];
        g_wca9 = new char[9];
        g_wca10 = new char[10];
        g_wca14 = new char[14];
    }
    
    /// Process IME events
    public unsafe override void processIMEEvent(sbyte* s) {
        // Copies the IME text into the inherited m_sIME and raises the static m_b2IME to 3, so
        // other code can see that new input is waiting.
        m_sIME.op_Assign(s);
        m_b2IME = 3;
    }
    
    /// Initialize fonts
    public byte initFont() {
        // Returns 0 and loads nothing while the canvas has zero width or height; otherwise it
        // fetches the medium, small and tiny fonts and returns 1, so callers can retry until
        // layout has given the canvas a size.
        byte a;
        if (getHeight() == 0 || getWidth() == 0) {
            a = 0;
        } else {
            m_fontM = DJFont.getFont(1880097280, 4, 5);
            m_fontS = DJFont.getFont(1880097024, 4, 5);
            m_fontT = DJFont.getFont(1880097792, 4, 5);
            a = 1;
        }
        return a;
    }
    
    //----------------------
    // Utility methods
    //----------------------
    
    /// Get string length (count until null byte)
    public int m_strlen(sbyte[] a) {
        // Stops at the first zero byte or at the end of the array, so an unterminated array yields
        // its full length.
        int b = 0;
        while (b < a.Length && a[b] != 0) {
            b = b + 1;
        }
        return b;
    }
    
    /// Pseudo-random value below n
    public int RND_get(int n) {
        // Once RND_count leaves 1..2047 it is wrapped by % 2047 and RND_type is bumped, which
        // reseeds the sequence. On the first call, with both fields 0, RND_count stays 0 and
        // RND_type becomes 1.
        if (RND_count < 1 || RND_count > 2047) {
            RND_count = RND_count % 2047;
            RND_type = RND_type + 1;
        }
        if (RND_type < 0 || RND_type > 4095) {
            RND_type = RND_type % 4095;
        }
        // Worked case with RND_type 1, RND_count 0 and n 6: count becomes 1, b = 1561650089 / 1,
        // count becomes 7, and the result is 1561650089 % 6 = 5. The dividend stays positive
        // because RND_type is held within 0..4095, so a positive n gives a result in 0..n-1.
        RND_count = RND_count + 1;
        int a;
        int b = (1561650090 - RND_type) / RND_count;
        // Adding n means each call moves the divisor by a different amount, so the range asked for
        // changes the later values.
        RND_count = RND_count + n;
        a = b % n;
        return a;
    }
    
    /// Absolute value
    public int abs(int n) {
        int a;
        if (n > 0) {
            a = n;
        } else {
            a = -n;
        }
        return a;
    }
    
    /// Get digit count of long integer
    public int getKeta(long n) {
        // Counts decimal digits of |n| by fixed thresholds, so 0 gives 1, 12345 gives 5, -999
        // gives 3, and every value of 10^11 or more gives 12.
        if (n < 0L) {
            n = -n;
        }
        int a;
        if (n < 10L) {
            a = 1;
        } else if (n < 100L) {
            a = 2;
        } else if (n < 1000L) {
            a = 3;
        } else if (n < 10000L) {
            a = 4;
        } else if (n < 100000L) {
            a = 5;
        } else if (n < 1000000L) {
            a = 6;
        } else if (n < 10000000L) {
            a = 7;
        } else if (n < 100000000L) {
            a = 8;
        } else if (n < 1000000000L) {
            a = 9;
        } else if (n < 10000000000L) {
            a = 10;
        } else if (n < 100000000000L) {
            a = 11;
        } else {
            a = 12;
        }
        return a;
    }
    
    /// Get digit count of integer
    public int getKeta(int n) {
        // Widens to long so int.MinValue is negated without overflow in the long overload; for
        // example -2147483648 gives 10.
        int a = getKeta((long)n);
        return a;
    }
    
    /// Get sign of number
    public int getSign(int n) {
        int a;
        // Returns 1, -1 or 0 for positive, negative or zero n.
        if (n > 0) {
            a = 1;
        } else if (n < 0) {
            a = -1;
        } else {
            a = 0;
        }
        return a;
    }
    
    /// Count bits in byte
    public int countBitByte(int a) {
        // Tests only the low eight bits, so 0x1FF gives 8 and any higher bits are ignored.
        int b = 0;
        if ((a & 1) == 1) {
            b = b + 1;
        }
        if ((a & 2) == 2) {
            b = b + 1;
        }
        if ((a & 4) == 4) {
            b = b + 1;
        }
        if ((a & 8) == 8) {
            b = b + 1;
        }
        if ((a & 16) == 16) {
            b = b + 1;
        }
        if ((a & 32) == 32) {
            b = b + 1;
        }
        if ((a & 64) == 64) {
            b = b + 1;
        }
        if ((a & 128) == 128) {
            b = b + 1;
        }
        int c = b;
        return c;
    }
    
    /// Get digit count of long integer in hex
    public int getKetaHex(long n) {
        // Hex digit count of |n|: 255 gives 2 and 256 gives 3, and every value from 2^28 up
        // reports 8.
        if (n < 0L) {
            n = -n;
        }
        int a;
        if (n < 16L) {
            a = 1;
        } else if (n < 256L) {
            a = 2;
        } else if (n < 4096L) {
            a = 3;
        } else if (n < 65536L) {
            a = 4;
        } else if (n < 1048576L) {
            a = 5;
        } else if (n < 16777216L) {
            a = 6;
        } else if (n < 268435456L) {
            a = 7;
        } else {
            a = 8;
        }
        return a;
    }
    
    /// Convert int to string with padding
    public string IntToString(int n, int p, string c) {
        // The padding string c is repeated before the number, including its sign. For example
        // n=-5, p=3, c="0": p drops to 2, getKeta gives 1, and one "0" is added, giving "0-5". For
        // n=42, p=5, c=" " the result is "   42".
        string a = "";
        if (n < 0) {
            p = p - 1;
        }
        for (int b = getKeta(n); b < p; b++) {
            a = a + c;
        }
        a = a + n;
        return a;
    }
    
    /// Convert int to JString with padding
    public int IntToJString(char[] wca, int off, int n, int p, char c) {
        // Pads are written first, one fewer for a negative n, and the '-' follows them.
        if (n < 0) {
            p = p - 1;
        }
        for (int b = getKeta(n); b < p; b++) {
            wca[off] = c;
            off = off + 1;
        }
        if (n < 0) {
            n = -n;
            wca[off] = '-';
            off = off + 1;
        }
        // Digits are written most significant first from n / 10^a. For example wca at off 0 with
        // n=-42, p=5 and c=' ' gives p=4 and two pads, then '-', '4' and '2', making "  -42". The
        // return value is the next free index, here 5, so calls can be chained along one buffer.
        for (int a = getKeta(n) - 1; a >= 0; a--) {
            wca[off] = (char)(n / pow_10(a) % 10 + 48);
            off = off + 1;
        }
        return off;
    }
    
    /// Convert long to JString with fund formatting (comma separators)
    public char[] LongToFundJString(char[] wca, long n, int p) {
        int a = 0;
        // d is the printed width without a sign: the digits plus one comma for each full group of
        // three after the first. For 1234567, d = 7 + 6/3 = 9.
        int d = getKeta(n);
        d = d + (d - 1) / 3;
        if (n < 0L) {
            p = p - 1;
        }
        // Padding is always spaces; with a negative n, p is first reduced by one to leave room for
        // the '-' written next.
        for (int c = d; c < p; c++) {
            wca[a] = ' ';
            a = a + 1;
        }
        if (n < 0L) {
            wca[a] = '-';
            a = a + 1;
            n = -n;
        }
        // t is rebuilt as 10^b for each digit, and a comma follows every digit whose place b is a
        // positive multiple of 3. For 1234567 commas come after b=6 and b=3, giving "1,234,567".
        for (int b = getKeta(n) - 1; b >= 0; b--) {
            long t = 1L;
            for (int k = 0; k < b; k++) {
                t = t * 10L;
            }
            wca[a] = (char)(n / t % 10L + 48L);
            a = a + 1;
            if (b != 0 && b % 3 == 0) {
                wca[a] = ',';
                a = a + 1;
            }
        }
        // Returns the buffer itself, not the written length, so callers must know the width from p
        // or from the zero digits that follow.
        return wca;
    }
    
    /// Convert long to JString string with fund formatting
    public string LongToFundString(long n, int p) {
        // Builds the formatted text in a local J_String through LongToFundJString, then converts
        // it to a .NET string.
        string a;
        J_String b = default(J_String);
        LongToFundJString(ref b, n, p);
        a = b._toString();
        return a;
    }
    
    /// Power of 2
    public int pow_2(int n) {
        // Repeated doubling: n of 0 or less gives 1, and 5 gives 32.
        int a = 1;
        while (true) {
            n = n - 1;
            if (n < 0) {
                break;
            }
            a = a * 2;
        }
        int b = a;
        return b;
    }
    
    /// Power of 10
    public int pow_10(int n) {
        // Repeated multiplication by ten in int arithmetic; n of 0 or less gives 1. IntToJString
        // calls it with at most 9, since an int has at most 10 digits.
        int a = 1;
        while (true) {
            n = n - 1;
            if (n < 0) {
                break;
            }
            a = a * 10;
        }
        int b = a;
        return b;
    }
    
    /// Power of 2 (long)
    public long pow_2_SQWORD(int n) {
        // Same doubling as pow_2 but in long, so results up to 2^62 fit.
        long a = 1L;
        while (true) {
            n = n - 1;
            if (n < 0) {
                break;
            }
            a = a * 2L;
        }
        long b = a;
        return b;
    }
    
    /// 2^(n/8) scaled by 256
    public long pow_2_8(int n) {
        long a;
        // The whole part of n/8 gives a power of two times 256, and the remainder picks a fraction
        // close to 2^(c/8), for example 44/37 ≈ 1.189 ≈ 2^(2/8). For n=10 this gives 512 * 44 / 37
        // = 608, next to the exact 608.9.
        long b = pow_2_SQWORD(n / 8) * 256L;
        // For a negative n, n/8 rounds toward zero and c is negative, so no fraction branch
        // matches; for example n=-3 gives 256.
        int c = n % 8;
        if (c == 1) {
            a = b * 253L / 232L;
        } else if (c == 2) {
            a = b * 44L / 37L;
        } else if (c == 3) {
            a = b * 83L / 64L;
        } else if (c == 4) {
            a = b * 239L / 169L;
        } else if (c == 5) {
            a = b * 128L / 83L;
        } else if (c == 6) {
            a = b * 37L / 22L;
        } else if (c == 7) {
            a = b * 255L / 139L;
        } else {
            a = b;
        }
        return a;
    }
    
    /// 2^(n/16) scaled by 256
    public long pow_2_16(int n) {
        // An odd n adds a factor of about 2^(1/16) to pow_2_8(n/2). For n=21, pow_2_8(10)=608 and
        // 608 * 1.0442737 ≈ 634.9, which truncates to 634.
        float a = 1f;
        if ((n & 1) != 0) {
            a = 1.0442737f;
        }
        long b = (long)((double)(float)pow_2_8(n / 2) * (double)a);
        return b;
    }
    
    /// Set bit in byte array
    public void setABit(sbyte[] asb, int ib, int d) {
        // Byte index and mask for bit ib; for ib=10 that is byte 1, mask 4. The bit is cleared
        // first and then set to d, so d is meant to be 0 or 1; a larger d ORs in b*d, which can
        // reach other bits.
        int a = ib / 8;
        int b = 1 << ib % 8;
        asb[a] &= (sbyte)(255 - b);
        asb[a] |= (sbyte)(b * d);
    }
    
    /// Copy string to sbyte array with null termination
    public void setSByteA(sbyte[] a, int off, int len, J_String s) {
        int b;
        sbyte[] c = null;
        // Copies from a[off] onward, one byte per step, for at most len bytes; the loop also ends
        // when the counter b reaches a.Length. Once the source bytes run out, the remaining places
        // are filled with zero, so shorter text leaves no old bytes behind within the copied
        // range.
        c = s.getBytes();
        for (b = 0; b < a.Length && len > 0; b++, len--) {
            if (b < c.Length) {
                a[b + off] = c[b];
            } else {
                a[b + off] = 0;
            }
        }
    }
    
    /// Copy string to sbyte array (simplified)
    public void setSByteA(sbyte[] a, J_String s) {
        // Passes len 65535, so the copy is limited only by the length of a.
        J_String b = new J_String(s);
        setSByteA(a, 0, 65535, b);
    }
    
    /// Expand bytes of an sbyte array into a bit array
    public sbyte[] toASBFromABit(sbyte[] asb, int i, int n) {
        // Each source byte becomes eight entries of 0 or 1, least significant bit first; byte 5
        // gives 1,0,1,0,0,0,0,0. The result holds n*8 entries taken from asb[i] to asb[i+n-1].
        sbyte[] b = new sbyte[n * 8];
        for (int a = 0; a < n; a++) {
            toASBFromBit(b, a * 8, asb[a + i]);
        }
        return b;
    }
    
    /// Copy byte to bit array
    public void toASBFromBit(sbyte[] asb, int i, int bt) {
        for (int a = 0; a < 8; a++) {
            asb[i + a] = (sbyte)toBitFromByte(bt, a);
        }
    }
    
    /// Get bit from byte
    public int toBitFromByte(int bt, int i) {
        // Dividing the masked value by the mask gives 0 or 1. A negative sbyte widened to int
        // still has bit 7 set, so i=7 gives 1 for it.
        int a = 1 << i;
        int b = (bt & a) / a;
        return b;
    }
    
    /// Convert sbyte array to string
    public J_String toString(sbyte[] a) {
        // Takes the bytes before the first zero, or the whole array if there is none.
        J_String b = new J_String(a, 0, m_strlen(a));
        return b;
    }
    
    /// Open file dialog with default buffer length
    public static unsafe int openFile(sbyte* fn, sbyte* filter) {
        // Passes a fixed buffer length of 260 and zero for the two remaining arguments, so callers
        // supply only the name buffer and the filter.
        int a = solvevan.TUBase.openFile(fn, filter, 260u, 0u, 0);
        return a;
    }
    
    //----------------------
    // File and resource operations
    //----------------------
    
    /// Read textures
    public byte readTexture() {
        int a;
        string b = null;
        // Loads index 0 from map.bmp and index 1 from platform.bmp. On the first IOException it
        // returns 0 at once, so the later slot keeps whatever it held before; 1 means both loaded.
        for (a = 0; a < 2; a++) {
            b = "resource:///";
            if (a == 0) {
                b = string.Concat(b, "map.bmp");
            }
            if (a == 1) {
                b = string.Concat(b, "platform.bmp");
            }
            try {
                m_texMain[a] = new TUTexture(b);
            } catch (IOException) {
                return 0;
            }
        }
        return 1;
    }
    
    /// Create POST header with the login data
    public unsafe void getPostHed(ref J_String a, sbyte* apl, sbyte* cmd, J_String prm) {
        // LoginID and LoginPass are cut at their first zero byte by toString before being placed
        // in the header along with apl, cmd and prm.
        TUFile.getPostHed(ref a, toString(LoginID), toString(LoginPass), 
            new J_String(apl), new J_String(cmd), prm);
    }
    
    /// Set map size
    public void setMapSize(int y, int x) {
        // Order matters: Sub.init takes the new size together with the mesh size m_swa[6], and
        // Block.init then reads Sub.m_iBY * Sub.m_iBX after that call. The map, crossings and
        // m_iIdx are reset last, so any loaded map content is dropped.
        m_swa[0] = (short)y;
        m_swa[1] = (short)x;
        Sub.init(m_swa[0], m_swa[1], m_swa[6], m_sba[17]);
        RoadCross.init();
        Block.init(Sub.m_iBY * Sub.m_iBX);
        Map.init(m_swa[0], m_swa[1], m_swa[6], m_swa[7]);
        Crossing.init(0);
        m_iIdx = 0;
    }
    
    /// Set mesh size
    public void setMeshSize(int s) {
        int[] a;
        float[][] b = null;
        int c, d, e, f, g, h, i, j, k, l, m, n;
        int[] o = null;
        a = null;
        // m_swa[7] is lowered to the new mesh size s when it is larger, so it never exceeds
        // m_swa[6]; setPrimitiveCursor runs after the new size is stored.
        m_swa[6] = (short)s;
        short p;
        if (m_swa[7] < m_swa[6]) {
            p = m_swa[7];
        } else {
            p = m_swa[6];
        }
        m_swa[7] = p;
        setPrimitiveCursor();
        // The sea is one quad at z = -20 spanning 8 meshes in each direction, so its side length
        // is n = s * 8.
        n = m_swa[6] * 8;
        b = new float[1][];
        b[0] = new float[12];
        b[0][0] = 0f;
        b[0][1] = 0f;
        b[0][2] = -20f;
        b[0][3] = n;
        b[0][4] = 0f;
        b[0][5] = -20f;
        b[0][6] = 0f;
        b[0][7] = n;
        b[0][8] = -20f;
        b[0][9] = n;
        b[0][10] = n;
        b[0][11] = -20f;
        o = new int[1];
        o[0] = 153;
        m_t3dSea = new TU3D(b, o, 0);
        // Each ground primitive is an 8 by 8 grid of quads, with 12 values per quad (four corners
        // of x, y, z). Only x and y are rewritten; z at offsets 2, 5, 8 and 11 keeps its height.
        // For s=10, the quad at h=1, g=2 starts at index 120 with corners (20,10), (30,10),
        // (30,20) and (20,20).
        for (i = 0; i < 2401; i++) {
            a = m_praGroundP[i].getVertexArray();
            for (h = 0; h < 8; h++) {
                for (g = 0; g < 8; g++) {
                    d = (h * 8 + g) * 12;
                    m = h * m_swa[6];
                    l = g * m_swa[6];
                    a[d] = l;
                    a[d + 1] = m;
                    a[d + 3] = l + m_swa[6];
                    a[d + 4] = m;
                    a[d + 6] = l + m_swa[6];
                    a[d + 7] = m + m_swa[6];
                    a[d + 9] = l;
                    a[d + 10] = m + m_swa[6];
                }
            }
            // Same layout and values for the matching m_praGroundN primitive.
            a = m_praGroundN[i].getVertexArray();
            for (f = 0; f < 8; f++) {
                for (e = 0; e < 8; e++) {
                    c = (f * 8 + e) * 12;
                    k = f * m_swa[6];
                    j = e * m_swa[6];
                    a[c] = j;
                    a[c + 1] = k;
                    a[c + 3] = j + m_swa[6];
                    a[c + 4] = k;
                    a[c + 6] = j + m_swa[6];
                    a[c + 7] = k + m_swa[6];
                    a[c + 9] = j;
                    a[c + 10] = k + m_swa[6];
                }
            }
        }
    }
    
    /// Add bunki point
    public int addPoint(int z, int y, int x, float d, int s) {
        int a;
        // A result of -1 from Bunki.addIndex is passed straight back. With s == 0 only the free
        // index is returned and nothing is added; otherwise Rail and Heisoku are split at (z, y,
        // x) before Bunki.add, whose result is returned.
        int b = Bunki.addIndex();
        if (b == -1) {
            a = -1;
        } else if (s == 0) {
            a = b;
        } else {
            Rail.division(z, y, x);
            Heisoku.division(z, y, x);
            a = Bunki.add(z, y, x, d);
        }
        return a;
    }
    
    /// Move train onto a rail
    public void moveRail(int ti, int rb) {
        // rb is XORed with Rail.DIR before the move, while the later form lookup uses the
        // unflipped rb.
        Train.moveRail(ti, rb ^ Rail.DIR);
        if (ti != m_iTrainIdx) {
            return;
        }
        // An m_NF of -2 skips the state refresh for the selected train.
        if (Train.m_NF[ti] == -2) {
            return;
        }
        int a, b;
        // Converts the train's first position to a map cell by dividing by the mesh size m_swa[6],
        // so the mesh size must not be zero. Type 7 clears the station view and types 8 or 9
        // rebuild it from the form found for rb.
        int c = Train.getRY(ti, 0) / m_swa[6];
        b = Train.getRX(ti, 0) / m_swa[6];
        a = getMapTyp(c, b);
        if (a == 7) {
            m_bPutTrainStC = 0;
        } else if (a == 8 || a == 9) {
            setTrainStateC(ti, FoBuild.searchForm_rail(rb));
        }
    }
    
    /// Advance trains until the next event
    public int advanceTrain_nextCount(int cnt) {
        int a, b, c, d, e;
        int f = 0;
        int g;
        int h = 0;
        int i, j;
        // Each pass advances all trains by b ticks as chosen by Train.researchNextCount, adds b to
        // the total in m_la[0] and to h, and renews signals. The loop ends when cnt is used up or
        // after a pass in which any train left a stop or reported an event in advance. The return
        // value h is the number of ticks actually advanced; a cnt of 0 or less returns 0.
        while (cnt > 0) {
            b = Train.researchNextCount(cnt);
            cnt = cnt - b;
            m_la[0] = m_la[0] + b;
            Bunki.renewSignal(Sub.getDiaIndex());
            h = h + b;
            for (a = 0; a < Train.size(); a++) {
                if (Train.isArrange(a) == 0) {
                    continue;
                }
                Train.m_iNextCount[a] = Train.m_iNextCount[a] - b;
                e = Train.m_SP[a];
                // A negative speed works as a countdown: b is added each pass and expenses are
                // booked unless the train is in a yard. When it reaches 0 the train leaves, if
                // m_NF is 0 or more, and the pass counts as an event. For example -10 with b=4
                // becomes -6.
                if (e < 0) {
                    if (Train.isYard(a) == 0) {
                        addExpense(a, b);
                    }
                    Train.m_SP[a] = Train.m_SP[a] + b;
                    if (Train.m_SP[a] >= 0) {
                        Train.m_SP[a] = 0;
                        if (Train.m_NF[a] >= 0) {
                            Train.leave(a, getDiaRecordTime());
                            if (a == m_iTrainIdx) {
                                m_bPutTrainStC = 0;
                            }
                        }
                        f = f + 1;
                    }
                    continue;
                }
                c = 0;
                // g is the running cost per tick, taken from the top speed scaled by (m_rc + 2) /
                // 256; it is zeroed while braking and doubled while accelerating.
                g = Train.getMaxSP_km(a) * (Train.obj[a].m_rc + 2) / 256;
                // Mode 5 brakes: the speed drops by getBreaking per tick and stops at 0, and c
                // becomes negative so the distance below shrinks.
                if (Train.m_ac[a] == 5) {
                    g = 0;
                    c = -Train.getBreaking(a);
                    Train.m_SP[a] = Train.m_SP[a] + c * b;
                    if (Train.m_SP[a] < 0) {
                        Train.m_SP[a] = 0;
                    }
                } else {
                    d = Train.getMaxSP_um(a);
                    j = d - e;
                    // A speed above the limit d is clamped to d, but the distance for this pass
                    // still uses the old speed e.
                    if (j < 0) {
                        Train.m_SP[a] = d;
                    }
                    // Accelerates unless the mode is 4; modes 0 and 2 switch to 1. The speed rises
                    // by c per tick but never past d. Each time it lands exactly on d the mode
                    // goes up by one, and on reaching 4 the next stop and the block are searched
                    // again.
                    if (j > 0 && Train.m_ac[a] != 4) {
                        if (Train.m_ac[a] == 0 || Train.m_ac[a] == 2) {
                            Train.m_ac[a] = 1;
                        }
                        c = Train.getAcceleration(a);
                        g = g * 2;
                        if (d < e + c * b) {
                            i = d;
                        } else {
                            i = e + c * b;
                        }
                        Train.m_SP[a] = i;
                        if (Train.m_SP[a] == d) {
                            Train.m_ac[a] = (sbyte)(Train.m_ac[a] + 1);
                            if (Train.m_ac[a] == 4) {
                                Train.searchForm_setNP(a, Train.m_NF[a]);
                                Train.searchForm_checkBD(a, 0);
                            }
                        }
                    }
                }
                // The distance follows constant acceleration from the starting speed: e*b +
                // c*b²/2. With e=100, c=3 and b=4 that is 400 + 24 = 424.
                if (Train.advance(a, e * b + c * b * b / 2) != 0) {
                    f = f + 1;
                }
                addExpense(a, g * b);
            }
            if (f > 0) {
                break;
            }
        }
        int k = h;
        return k;
    }
    
    /// Book an expense for a train
    public void addExpense(int i, int a) {
        // Adds a to the total in m_la[2] and subtracts it from each of the train's three income
        // counters, so they stay in step with one another.
        m_la[2] = m_la[2] + a;
        Train.m_IncomeD[i] = Train.m_IncomeD[i] - a;
        Train.m_IncomeM[i] = Train.m_IncomeM[i] - a;
        Train.m_IncomeY[i] = Train.m_IncomeY[i] - a;
    }
    
    /// Time required at speed s
    public int advanceTrain_timeRequired(int v, int s) {
        int a;
        // Odd v uses the larger constant and even v the smaller, divided by the speed s; s must
        // not be zero. For example v=2 and s=1000 give 576.
        if ((v & 1) == 1) {
            a = 814587 / s;
        } else {
            a = 576000 / s;
        }
        return a;
    }
    
    /// Load resources
    public byte loadResource() {
        // Always returns 1, whatever readTexture reports.
        readTexture();
        byte a = 1;
        return a;
    }
}
