/*
 * Drives the time-dependent side of the main canvas: zoom and block sizing, random creation and
 * removal of travel destinations, the in-game clock with its daily, monthly and yearly
 * bookkeeping, and the paint cycle with cursor and selection previews. renewBlockSize and
 * setPutArea turn the zoom value m_swa[2] and the view centre m_sdwa[15], m_sdwa[16] into pixel
 * and mesh ranges, and setPutArea feeds prePaint, which calls renewPutArea and then repaint.
 * repaint reaches paint and execPaint, and the m_bPaint, m_bWaitingPaint, m_bRepaint and
 * m_bRenewPutArea flags keep a repaint or area rebuild from starting while another is still
 * running. putDT must run with the clock advancing, because it compares each new date with the
 * m_iBefore* fields saved on the previous call.
 */
using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;

internal partial class MainCanvas : CanvasEx
{
    /// <summary>
    /// Recomputes the pixel size of one map mesh after changing the zoom value m_swa[2] by a, and
    /// returns 1 when the view changed. Returns 0 without changes when m_swa[0] is 0 or the canvas
    /// has a zero side.
    /// </summary>
    public byte renewBlockSize(int a)
    {
        int num;
        if (m_swa[0] == 0)
        {
            return 0;
        }
        // Timetable cell sizes come from the space left beside the timetable window and the small
        // font, divided into m_sba[25] rows and getDiaColumn columns.
        m_iDiaSizeY = (getHeight() - TUWnd.m_iaY[m_iWndDiaM] - getFontSizeSmall()) / (int)m_sba[25];
        m_iDiaSizeX = (getWidth() - getFontSizeSmall() * 3) / Sub.getDiaColumn();
        int height = getHeight();
        int width = getWidth();
        if (height < width)
        {
            num = getHeight();
        }
        else
        {
            num = getWidth();
        }
        int minSide = num;
        if (minSide == 0)
        {
            return 0;
        }
        int iBlockSize = m_iBlockSize;
        // Zoom is clamped to at least 3, and to at most 116 only when m_sba[5] is above 1.
        m_swa[2] = (short)(m_swa[2] + a);
        if (m_swa[2] <= 3)
        {
            m_swa[2] = 3;
        }
        if (m_swa[2] > 116 && m_sba[5] > 1)
        {
            m_swa[2] = 116;
        }
        // Floor size: the shorter side divided by m_swa[0], and never below 1. For example, a
        // shorter side of 480 with m_swa[0] = 240 gives 2.
        int blockSize = minSide / m_swa[0];
        if (1 > blockSize)
        {
            blockSize = 1;
        }
        int minBlockSize = blockSize;
        // Screen position of the real point m_sdwa[13], m_sdwa[14] under the old block size,
        // compared below with its position under the new size.
        int sYfromRY = getSYfromRY(m_sdwa[13]);
        int sXfromRX = getSXfromRX(m_sdwa[14]);
        // Zoomed size is 80% of the shorter side divided by the zoom. For example, 480 * 8 / 10 /
        // 10 = 38, which beats the floor of 2, so 38 is used.
        int zoomBlockSize = minSide * 8 / m_swa[2] / 10;
        if (zoomBlockSize > minBlockSize)
        {
            blockSize = zoomBlockSize;
        }
        else
        {
            blockSize = minBlockSize;
        }
        m_iBlockSize = blockSize;
        int centerY = m_sdwa[15];
        // The pixel drift of the reference point, scaled by m_swa[6] per block, moves the view
        // centre so that this point stays at the same screen spot after the zoom.
        int shiftY = getSYfromRY(m_sdwa[13]) - sYfromRY;
        int meshY = (int)m_swa[6];
        int centerX = m_sdwa[16];
        int shiftX = getSXfromRX(m_sdwa[14]) - sXfromRX;
        int meshX = (int)m_swa[6];
        int newBlockSize = m_iBlockSize;
        m_sdwa[15] = centerY + shiftY * meshY / newBlockSize;
        m_sdwa[16] = centerX + shiftX * meshX / newBlockSize;
        // m_la[15] and m_la[16] hold the same centre times 1000, the form setPutArea reads when
        // m_sba[5] is 2 or more.
        m_la[15] = m_sdwa[15] * 1000;
        m_la[16] = m_sdwa[16] * 1000;
        if (a > 0)
        {
            clearGroundID();
        }
        // Reports 0 only when the size is unchanged, unless zooming in at the floor size or
        // sitting on the 116 clamp in m_sba[5] > 1 mode. In those two cases it still reports 1.
        byte changed = 1;
        if (iBlockSize == m_iBlockSize)
        {
            if (m_iBlockSize != minBlockSize || a <= 0)
            {
                if (m_swa[2] != 116 || m_sba[5] <= 1)
                {
                    changed = 0;
                }
            }
        }
        return changed;
    }

    public void renewDiaPos()
    {
        m_iDiaPos = Sub.getDiaIndex();
    }

    /// <summary>
    /// With force set to 0 this makes one attempt. Otherwise it keeps calling renewDestination_main
    /// until one call returns 1.
    /// </summary>
    public void renewDestination(byte force)
    {
        while (renewDestination_main() == 0)
        {
            if (force == 0)
            {
                return;
            }
        }
    }

    /// <summary>
    /// Picks a random block, and if that block has a destination that no traveler uses, deletes it
    /// from both Destination and Block and returns 1. Otherwise it returns 0 and changes nothing.
    /// </summary>
    public byte renewDestination_main()
    {
        byte num;
        int iBY = Sub.m_iBY * Sub.m_iBX;
        int blockIndex = RND_get(iBY);
        checkMapVal(blockIndex);
        int constructionIndex = Block.getDestination(blockIndex, RND_get(2));
        if (constructionIndex >= 0)
        {
            if (Traveler.isUseDestination(constructionIndex) != 0)
            {
                num = 0;
            }
            else
            {
                Destination.del(constructionIndex);
                Block.delDestination(constructionIndex);
                num = 1;
            }
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Turns a building index into the index of the block that contains it: row m_my / m_bms times
    /// m_iBX plus column m_mx / m_bms. For example, with m_bms 8 and m_iBX 10, a building at (17,
    /// 35) lies in block 2 * 10 + 4 = 24. A negative index gives -1.
    /// </summary>
    public int toBl_Bu(int bu)
    {
        int num;
        if (bu >= 0)
        {
            num = Building.obj[bu].m_my / Map.m_bms * Sub.m_iBX + Building.obj[bu].m_mx / Map.m_bms;
        }
        else
        {
            num = -1;
        }
        return num;
    }

    /// <summary>
    /// Sends up to p travelers from the houses of block i on at most four passes, subtracting from
    /// p what createTraveler reports on each pass.
    /// </summary>
    public void departH(int i, int p)
    {
        for (int count = 0; count < 4 && p > 0; count++)
        {
            int destinationH = Block.getDestinationH(i);
            // Values below -1 are a wait count stored after a failed creation (the failure code
            // times 8). Each call moves it one step toward -1 and sends nobody. For example, -8
            // waits through seven calls before -1, which means no destination, is reached again.
            if (destinationH < -1)
            {
                Block.setDestinationH(i, destinationH + 1);
                return;
            }
            if (destinationH < 0)
            {
                int destinationIdxH = Block.getDestinationIdxH(i);
                // Destination indexes above 2 are handled only on the first pass.
                if (count > 0 && destinationIdxH > 2)
                {
                    return;
                }
                int building = 0;
                if (destinationIdxH == 3)
                {
                    // Index 3 heads for a house and roughly halves the crowd: p = p / 2 + 1, so 10
                    // becomes 6 and 1 stays 1.
                    building = rndHouse();
                    p = p / 2 + 1;
                }
                else
                {
                    building = rndOffice();
                }
                // An existing destination toward that building's block is reused. Only when none
                // is found is a new one created from a random house inside block i.
                destinationH = searchDestinationH(i, toBl_Bu(building));
                if (destinationH < 0)
                {
                    byte ownBlock = 0;
                    // ownBlock marks index 0 when block i is itself a house block, and second
                    // marks index 1.
                    if (destinationIdxH == 0 && Block.isHouse(i) != 0)
                    {
                        ownBlock = 1;
                    }
                    byte second = 0;
                    if (destinationIdxH == 1)
                    {
                        second = 1;
                    }
                    destinationH = createDestination(rndHouse(i), building, second, ownBlock);
                    if (destinationH < 0)
                    {
                        Block.setDestinationH(i, destinationH * 8);
                        return;
                    }
                    Block.setDestinationH(i, destinationH);
                }
            }
            else if (Destination.isValid(destinationH) == 0)
            {
                // A stored destination that is no longer valid is dropped from the block, and this
                // call ends.
                Block.delDestination(i, destinationH);
                return;
            }
            // Destinations not served by train get about half the remaining travelers.
            if (Destination.isTrain(destinationH) == 0)
            {
                p = p / 2 + 1;
            }
            p -= createTraveler(destinationH, p);
        }
    }

    /// <summary>
    /// The office-side mirror of departH: up to eight passes, index 3 heads for an office, other
    /// indexes head for a house, and ownBlock is set when block i is not a house block.
    /// </summary>
    public void departO(int i, int p)
    {
        for (int count = 0; count < 8 && p > 0; count++)
        {
            int destinationO = Block.getDestinationO(i);
            if (destinationO < -1)
            {
                Block.setDestinationO(i, destinationO + 1);
                return;
            }
            if (destinationO < 0)
            {
                int destinationIdxO = Block.getDestinationIdxO(i);
                if (count > 0 && destinationIdxO > 2)
                {
                    return;
                }
                int building = 0;
                if (destinationIdxO == 3)
                {
                    building = rndOffice();
                    p = p / 2 + 1;
                }
                else
                {
                    building = rndHouse();
                }
                destinationO = searchDestinationO(i, toBl_Bu(building));
                if (destinationO < 0)
                {
                    byte ownBlock = 0;
                    if (destinationIdxO == 0 && Block.isHouse(i) == 0)
                    {
                        ownBlock = 1;
                    }
                    byte second = 0;
                    if (destinationIdxO == 1)
                    {
                        second = 1;
                    }
                    destinationO = createDestination(rndOffice(i), building, second, ownBlock);
                    if (destinationO < 0)
                    {
                        // A failed creation is stored times 8 as a wait count, which the check at
                        // the top of the loop counts back toward -1.
                        Block.setDestinationO(i, destinationO * 8);
                        return;
                    }
                    Block.setDestinationO(i, destinationO);
                }
            }
            else if (Destination.isValid(destinationO) == 0)
            {
                Block.delDestination(i, destinationO);
                return;
            }
            if (Destination.isTrain(destinationO) == 0)
            {
                p = p / 2 + 1;
            }
            p -= createTraveler(destinationO, p);
        }
    }

    /// <summary>
    /// Scans every mesh of block bi in an order taken from RND_getAry and returns the building
    /// index of the first house mesh, or -1 when the block has none.
    /// </summary>
    public int rndHouse(int bi)
    {
        int[] order = null;
        int bms = Map.m_bms;
        order = Sub.RND_getAry(bms * bms);
        // Top-left mesh of block bi: row bi / m_iBX and column bi % m_iBX, each times m_bms.
        int baseY = bi / Sub.m_iBX * Map.m_bms;
        int baseX = bi % Sub.m_iBX * Map.m_bms;
        for (int k = 0; k < Map.m_bms * Map.m_bms; k++)
        {
            // Each entry of order is split into a row and column offset inside the m_bms by m_bms
            // block.
            int my = baseY + order[k] / Map.m_bms;
            int mx = baseX + order[k] % Map.m_bms;
            if (Map.isHouse(my, mx) != 0)
            {
                return Building.searchIndex_myx(my, mx);
            }
        }
        return -1;
    }

    /// <summary>
    /// Overload without a block, which leaves the choice to Building.nextHouse.
    /// </summary>
    public int rndHouse()
    {
        int num = Building.nextHouse();
        return num;
    }

    /// <summary>
    /// Same scan as rndHouse(bi), but it stops at the first office mesh.
    /// </summary>
    public int rndOffice(int bi)
    {
        int[] order = null;
        int bms = Map.m_bms;
        order = Sub.RND_getAry(bms * bms);
        int baseY = bi / Sub.m_iBX * Map.m_bms;
        int baseX = bi % Sub.m_iBX * Map.m_bms;
        for (int k = 0; k < Map.m_bms * Map.m_bms; k++)
        {
            int my = baseY + order[k] / Map.m_bms;
            int mx = baseX + order[k] % Map.m_bms;
            if (Map.isOffice(my, mx) != 0)
            {
                return Building.searchIndex_myx(my, mx);
            }
        }
        return -1;
    }

    public int rndOffice()
    {
        int num = Building.nextOffice();
        return num;
    }

    /// <summary>
    /// Map types 28 to 39 are the twelve house types, the same range getConstructionCost prices.
    /// </summary>
    public byte isHouse(int t)
    {
        byte num;
        if (t >= 28 && t <= 39)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Map types 40 to 51 are the twelve office types.
    /// </summary>
    public byte isOffice(int t)
    {
        byte num;
        if (t >= 40 && t <= 51)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Treats c as sixtieths of a second and converts it to milliseconds. For example, 120 becomes
    /// 2000 and 59 becomes 983 after truncation.
    /// </summary>
    public long getMS(long c)
    {
        long num = c * (long)1000 / (long)60;
        return num;
    }

    /// <summary>
    /// Game time in milliseconds, taken from the tick counter m_la[0].
    /// </summary>
    public long getMS()
    {
        long num = getMS(m_la[0]);
        return num;
    }

    /// <summary>
    /// Creates the shared calendar on first use, and later calls reuse it, so callers share and
    /// overwrite its time.
    /// </summary>
    public Calendar getCalendar()
    {
        if (g_calendar == null)
        {
            g_calendar = Calendar.getInstance();
        }
        return g_calendar;
    }

    /// <summary>
    /// Shows the current game time and date. On the first call after a day or month boundary, it
    /// also closes that period's counters and books its costs. Returns 1 only when the year-end
    /// account was produced.
    /// </summary>
    public byte putDT()
    {
        Calendar calendar = null;
        calendar = getCalendar();
        calendar.setTimeInMillis(getMS());
        TUWnd.setString(m_iWndTime, 0, getTimeChars_main(calendar));
        // Year 1 maps to calendar year 1970, because the clock counts from millisecond 0. The date
        // buffer holds two-digit fields at 0, 3 and 6, each followed by a fixed separator
        // character.
        IntToJString(g_wca9, 0, calendar.get(1) - 1969, 2, ' ');
        g_wca9[2] = '\u5E74';
        IntToJString(g_wca9, 3, calendar.get(2) + 1, 2, ' ');
        g_wca9[5] = '\u6708';
        IntToJString(g_wca9, 6, calendar.get(3), 2, ' ');
        g_wca9[8] = '\u65E5';
        TUWnd.setString(m_iWndDate, 0, g_wca9);
        if (m_iBeforeHour != calendar.get(4))
        {
            m_bRepaint = 1;
        }
        // The zero check skips the first call, when no previous day has been stored yet. The
        // comparison uses the field this method itself saves as the day.
        if (m_iBeforeDay != 0 && m_iBeforeDay != calendar.get(3))
        {
            // Daily counters move to their previous-day slots (0 to 3, 6 to 9) and restart at 0.
            m_sdwa[3] = m_sdwa[0];
            m_sdwa[0] = 0;
            m_sdwa[9] = m_sdwa[6];
            m_sdwa[6] = 0;
            for (int i = 0; i < Train.size(); i++)
            {
                Train.m_IncomeD[i] = 0;
            }
            // Daily running costs: 20 for each non-yard station, 2 for each yard and 30 for each
            // StBuild, taken from the fund and added to m_la[12].
            addFund(-Station.countNoYard() * 20);
            m_la[12] += Station.countNoYard() * 20;
            addFund(-Station.countYard() * 2);
            m_la[12] += Station.countYard() * 2;
            addFund(-StBuild.count() * 30);
            m_la[12] += StBuild.count() * 30;
        }
        byte num = 0;
        // The month is stored plus 1, so it runs 1 to 12 and 0 can only mean no month seen yet.
        if (m_iBeforeMonth != 0 && m_iBeforeMonth != calendar.get(2) + 1)
        {
            for (int j = 0; j < Train.size(); j++)
            {
                if (Train.isValid(j) != 0)
                {
                    // Monthly value loss of each train is its value at this month minus its value
                    // at the next. It is taken from train assets and added to m_la[12]. Stations
                    // do the same against m_la[5].
                    long now = Train.getValue(j, getYM()) - Train.getValue(j, getYM() + 1);
                    m_lAssetsT -= now;
                    m_la[12] += now;
                }
            }
            for (int k = 0; k < Station.size(); k++)
            {
                if (Station.isValid(k) != 0)
                {
                    long now1 = Station.getValue(k, getYM()) - Station.getValue(k, getYM() + 1);
                    m_la[5] -= now1;
                    m_la[12] += now1;
                }
            }
            // Snapshots of assets and other totals are kept in the even slots just after their
            // live odd counterparts.
            m_la[4] = m_lAssetsT;
            m_la[6] = m_la[5];
            m_la[8] = m_la[7];
            m_la[10] = m_la[9];
            m_sdwa[4] = m_sdwa[1];
            m_sdwa[1] = 0;
            m_sdwa[10] = m_sdwa[7];
            m_sdwa[7] = 0;
            for (int l = 0; l < Train.size(); l++)
            {
                Train.m_IncomeM[l] = 0;
            }
            // A negative m_la[1] adds 1% of itself to both the fund and m_la[12]. For example,
            // -50000 adds -500.
            if (m_la[1] < 0)
            {
                m_la[12] += m_la[1] / (long)100;
                addFund(m_la[1] / (long)100);
            }
            // Each non-yard station moves this month's m_PTM count into last month's m_PLM and
            // restarts it at 0.
            for (int m = 0; m < Station.size(); m++)
            {
                if (Station.isYard(m) == 0)
                {
                    Station.m_PLM[m] = Station.m_PTM[m];
                    Station.m_PTM[m] = 0;
                }
            }
            // Year-end work runs when the month just finished is 3. It rolls yearly counters,
            // builds the account into m_la[13], clears m_la[11] and m_la[12], and starts the
            // account display wait.
            if (m_iBeforeMonth == 3)
            {
                m_sdwa[5] = m_sdwa[2];
                m_sdwa[2] = 0;
                m_sdwa[11] = m_sdwa[8];
                m_sdwa[8] = 0;
                for (int n = 0; n < Train.size(); n++)
                {
                    Train.m_IncomeY[n] = 0;
                }
                long status = putStatus();
                m_la[13] = putAccount();
                m_la[11] = (long)0;
                m_la[12] = (long)0;
                m_iAccountWait = 20000;
                m_bCStatus = 1;
                num = 1;
                // A negative status in capital state 4 moves the state to 5.
                if (m_iCapitalState == 4 && status < (long)0)
                {
                    m_iCapitalState = 5;
                }
            }
            // When the month just finished is 5, the amount stored at year end in m_la[13] is
            // taken from the fund.
            if (m_iBeforeMonth == 5)
            {
                addFund(-m_la[13]);
                setFund();
            }
        }
        // Saving every field here is what lets the next call detect a boundary. The month is
        // stored plus 1 and the year minus 1969, the same forms the comparisons above use.
        m_iBeforeSecond = calendar.get(6);
        m_iBeforeMinute = calendar.get(5);
        m_iBeforeHour = calendar.get(4);
        m_iBeforeDay = calendar.get(3);
        m_iBeforeMonth = calendar.get(2) + 1;
        m_iBeforeYear = calendar.get(1) - 1969;
        return num;
    }

    /// <summary>
    /// Unlike getCalendar, this creates its own calendar, so converting an arbitrary tick count
    /// does not disturb the shared clock.
    /// </summary>
    public void getTimeString(ref J_String a, long cnt)
    {
        Calendar calendar = null;
        calendar = Calendar.getInstance();
        long num = cnt * (long)1000 / (long)60;
        calendar.setTimeInMillis(num);
        getTimeString_main(ref a, calendar);
    }

    /// <summary>
    /// Chooses the format from the text width: 25 or more shows tenths of a second, 23 or more
    /// shows seconds, and anything less shows only hours and minutes.
    /// </summary>
    public void getTimeString_main(ref J_String a, Calendar c)
    {
        int textWidth = getTextWidth();
        if (textWidth >= 25)
        {
            createTimeString(ref a, c.get(4), c.get(5), c.get(6), c.get(7));
            return;
        }
        if (textWidth >= 23)
        {
            createTimeString(ref a, c.get(4), c.get(5), c.get(6));
            return;
        }
        createTimeString(ref a, c.get(4), c.get(5));
    }

    public char[] getTimeChars_main(Calendar c)
    {
        char[] chrArray;
        int textWidth = getTextWidth();
        if (textWidth >= 25)
        {
            chrArray = createTimeChars(c.get(4), c.get(5), c.get(6), c.get(7));
        }
        else
        {
            if (textWidth >= 23)
            {
                chrArray = createTimeChars(c.get(4), c.get(5), c.get(6));
            }
            else
            {
                chrArray = createTimeChars(c.get(4), c.get(5));
            }
        }
        return chrArray;
    }

    /// <summary>
    /// Builds h:m:s through the three-field overload, then adds a dot and one digit for tenths. For
    /// example, 789 ms gives 7.
    /// </summary>
    public void createTimeString(ref J_String a, int h, int m, int s, int ms)
    {
        J_String jString = null;
        createTimeString(ref jString, h, m, s);
        jString.op_AdditionAssignment(".");
        J_String j_String = null;
        IntToJString(ref j_String, ms / 100, 1, (sbyte)'0');
        jString.op_AdditionAssignment(j_String);
        a = new J_String(jString);
    }

    public void createTimeString(ref J_String a, int h, int m, int s)
    {
        J_String jString = null;
        createTimeString(ref jString, h, m);
        jString.op_AdditionAssignment(":");
        J_String j_String = null;
        IntToJString(ref j_String, s, 2, (sbyte)'0');
        jString.op_AdditionAssignment(j_String);
        a = new J_String(jString);
    }

    /// <summary>
    /// Fills the shared 10-character buffer g_wca10 as hh:mm:ss.t and returns that same array. A
    /// caller must use the result before the next call overwrites it.
    /// </summary>
    public char[] createTimeChars(int h, int m, int s, int ms)
    {
        IntToJString(g_wca10, 0, h, 2, '0');
        g_wca10[2] = ':';
        IntToJString(g_wca10, 3, m, 2, '0');
        g_wca10[5] = ':';
        IntToJString(g_wca10, 6, s, 2, '0');
        g_wca10[8] = '.';
        IntToJString(g_wca10, 9, ms / 100, 1, '0');
        return g_wca10;
    }

    /// <summary>
    /// Shared 8-character form hh:mm:ss in g_wca8, which is overwritten on each call.
    /// </summary>
    public char[] createTimeChars(int h, int m, int s)
    {
        IntToJString(g_wca8, 0, h, 2, '0');
        g_wca8[2] = ':';
        IntToJString(g_wca8, 3, m, 2, '0');
        g_wca8[5] = ':';
        IntToJString(g_wca8, 6, s, 2, '0');
        return g_wca8;
    }

    /// <summary>
    /// Shared 5-character form hh:mm in g_wca5.
    /// </summary>
    public char[] createTimeChars(int h, int m)
    {
        IntToJString(g_wca5, 0, h, 2, '0');
        g_wca5[2] = ':';
        IntToJString(g_wca5, 3, m, 2, '0');
        return g_wca5;
    }

    public void callPaint()
    {
        repaint();
    }

    /// <summary>
    /// Clears the repaint request, then repaints. In state 18 it first refreshes the drawable map
    /// area.
    /// </summary>
    public void prePaint()
    {
        m_bRepaint = 0;
        if (m_iState != 18)
        {
            callPaint();
        }
        else
        {
            // A moved chunk window marks the area for rebuilding. The mark stays set until
            // renewPutArea succeeds.
            if (setPutArea() != 0)
            {
                m_bRenewPutArea = 1;
            }
            // While a paint is running or still waiting, the rebuild is refused and no repaint is
            // issued. The pending mark makes the next prePaint try again.
            if (m_bRenewPutArea != 0 && renewPutArea() == 0)
            {
                return;
            }
            m_bWaitingPaint = 1;
            callPaint();
        }
        return;
    }

    /// <summary>
    /// Works out which 8-by-8 mesh chunks around the view centre must be drawn, publishes their
    /// real-coordinate bounds to Map and Put3D, and returns 1 when the chunk window moved.
    /// </summary>
    public byte setPutArea()
    {
        byte num;
        if (getWidth() != 0 && getHeight() != 0)
        {
            // The visible range starts at zoom times 90 on each axis, stretched on the longer
            // screen side and then taken as the larger of the two. For example, zoom 10 on a 480
            // by 800 screen gives rangeY 1500 against rangeX 900, so 1500 is used.
            int rangeY = m_swa[2] * 90;
            int rangeX = m_swa[2] * 90;
            if (getWidth() < getHeight())
            {
                rangeY = rangeY * getHeight() / getWidth();
            }
            else
            {
                rangeX = rangeX * getWidth() / getHeight();
            }
            if (rangeY <= rangeX)
            {
                rangeY = rangeX;
            }
            // Range in meshes plus one. Mode 4 widens it by half, modes below 2 shrink it to three
            // quarters, and the result is never below 8. For example, 1500 / 100 + 1 = 16, which
            // mode 4 raises to 24.
            int scope = rangeY / m_swa[6] + 1;
            if (m_sba[5] == 4)
            {
                scope = scope * 3 / 2;
            }
            else
            {
                if (m_sba[5] < 2)
                {
                    scope = scope * 3 / 4;
                }
            }
            if (scope <= 8)
            {
                scope = 8;
            }
            int centerY = m_sdwa[15];
            int centerX = m_sdwa[16];
            // Modes 2 and above centre on the thousandths-based m_la[15], m_la[16], which
            // renewBlockSize keeps equal to the mesh centre times 1000.
            if (m_sba[5] >= 2)
            {
                centerY = (int)(m_la[15] / (long)1000);
                centerX = (int)(m_la[16] / (long)1000);
            }
            Put3D.setCYX(centerY, centerX);
            int fromY = centerY / (int)m_swa[6] - scope;
            int fromX = centerX / (int)m_swa[6] - scope;
            int toY = centerY / (int)m_swa[6] + scope;
            int toX = centerX / (int)m_swa[6] + scope;
            // Mesh bounds are divided by 8 into chunk indexes, so small moves inside one chunk
            // report no change.
            fromY /= 8;
            fromX /= 8;
            toY /= 8;
            toX /= 8;
            byte changed = 1;
            if (m_iPFY == fromY && m_iPFX == fromX && m_iPTY == toY && m_iPTX == toX)
            {
                changed = 0;
            }
            m_iPFY = fromY;
            m_iPFX = fromX;
            m_iPTY = toY;
            m_iPTX = toX;
            Map.m_rfy = getRYfromMY(m_iPFY * 8);
            Map.m_rfx = getRXfromMX(m_iPFX * 8);
            // The upper real bounds are the start of the next chunk minus 1, making each Map range
            // inclusive.
            Map.m_rty = getRYfromMY(m_iPTY * 8 + 8) - 1;
            Map.m_rtx = getRXfromMX(m_iPTX * 8 + 8) - 1;
            // Scope in chunks, rounded up. For example, (24 + 7) / 8 = 4.
            Put3D.setScope((scope + 7) / 8);
            num = changed;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Rebuilds the rail drawing list only when no paint is running or pending, and returns 1 when
    /// it did.
    /// </summary>
    public byte renewPutArea()
    {
        byte num;
        if (m_bPaint != 0 || m_bWaitingPaint != 0)
        {
            num = 0;
        }
        else
        {
            renewPutArea_All();
            m_bRenewPutArea = 0;
            num = 1;
        }
        return num;
    }

    public void renewPutArea_All()
    {
        Rail.renewPutList();
    }

    public override void paint(Graphics g)
    {
        g_g = g;
        execPaint(g);
    }

    /// <summary>
    /// Does nothing before state 2. While m_b2IME is set, it only clears the waiting flag.
    /// </summary>
    public void execPaint(Graphics g)
    {
        if (m_iState < 2)
        {
            return;
        }
        if (m_b2IME != 0)
        {
            m_bWaitingPaint = 0;
        }
        else
        {
            // A paint that is running or a pending next frame turns this call into a request for a
            // later repaint, so paints never overlap.
            if (m_bPaint == 1 || m_bNextFrame == 1)
            {
                m_bRepaint = 1;
                return;
            }
            else
            {
                m_bPaint = 1;
                m_bRepaint = 0;
                // Between lock and unlock, the shared text graphics object, and with it every text
                // and window helper, draws onto g. m_bPaint guards this whole stretch.
                g.@lock();
                s_tug.m_g = g;
                TUW_Text.m_tug = s_tug;
                TUWnd.m_tug = TUW_Text.m_tug;
                s_tug.setFont(getDJFont());
                execPaint_main();
                g.unlock(1);
                m_dwPaintTime = Module1.timeGetTime();
                m_bPaint = 0;
                m_bWaitingPaint = 0;
            }
        }
        return;
    }

    /// <summary>
    /// Screen y of mesh row y: the row's distance from the centre row times the block size, plus
    /// half the height. For example, with centre 1000 and m_swa[6] 100, row 12 with block 20 on a
    /// height of 480 gives 2 * 20 + 240 = 280.
    /// </summary>
    public int getCursorY(int y)
    {
        int height = (y - m_sdwa[15] / (int)m_swa[6]) * m_iBlockSize + getHeight() / 2;
        return height;
    }

    public int getCursorX(int x)
    {
        int width = (x - m_sdwa[16] / (int)m_swa[6]) * m_iBlockSize + getWidth() / 2;
        return width;
    }

    /// <summary>
    /// Marks the mesh cursor at row m_swa[4], column m_swa[5]. It prints its coordinates, and when
    /// an anchor m_iFY, m_iFX exists, it previews the pending area or line operation chosen by
    /// m_iFT.
    /// </summary>
    public void putCursorM(Graphics g)
    {
        int pYfromMY;
        int sXfromMX;
        int i;
        if (m_sba[5] < 2)
        {
            // Boxes are drawn only in modes below 2: three nested rectangles around the cursor
            // mesh, with the middle one in a second color.
            pYfromMY = getPYfromMY(m_swa[4]) - m_iBlockSize;
            sXfromMX = getSXfromMX(m_swa[5]);
            s_tug.setColor(0);
            g.drawRect(sXfromMX - 2, pYfromMY - 2, m_iBlockSize + 4, m_iBlockSize + 4);
            g.drawRect(sXfromMX, pYfromMY, m_iBlockSize, m_iBlockSize);
            s_tug.setColor(16777215);
            g.drawRect(sXfromMX - 1, pYfromMY - 1, m_iBlockSize + 2, m_iBlockSize + 2);
        }
        if (g_putCursorM == null)
        {
            g_putCursorM = new char[16];
        }
        i = 0;
        g_putCursorM[i] = '(';
        i++;
        // The label is written as (column,row). IntToJString returns the next free index, so i
        // ends as the label length.
        i = IntToJString(g_putCursorM, i, m_swa[5], 1, '0');
        g_putCursorM[i] = ',';
        i++;
        i = IntToJString(g_putCursorM, i, m_swa[4], 1, '0');
        g_putCursorM[i] = ')';
        i++;
        // Right-aligns the label, allowing half the font size per character.
        TUWnd.m_iaX[m_iWndCoordinateM] = getWidth() - getFontSize() * i / 2;
        TUWnd.m_iaY[m_iWndCoordinateM] = getCoordinateY();
        TUWnd.setString(m_iWndCoordinateM, 0, g_putCursorM, 0, i);
        TUWnd2.put(m_iWndCoordinateM);
        // -1 in m_iFY means no anchor has been set, so there is nothing more to preview.
        if (m_iFY == -1)
        {
            return;
        }
        if (m_sba[5] < 2)
        {
            pYfromMY = getPYfromMY(m_iFY) - m_iBlockSize;
            sXfromMX = getSXfromMX(m_iFX);
            s_tug.setColor(0);
            g.drawRect(sXfromMX - 1, pYfromMY - 1, m_iBlockSize + 2, m_iBlockSize + 2);
            s_tug.setColor(16776960);
            g.drawRect(sXfromMX, pYfromMY, m_iBlockSize, m_iBlockSize);
        }
        // Area codes map to selectRegion modes: 100 to -1, 101 to -2, 200 to -10 and 400 to -20.
        // Codes 500 and 501 select a line in mode 0 or 1.
        if (m_iFT == 100)
        {
            selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -1);
        }
        if (m_iFT == 101)
        {
            selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -2);
        }
        if (m_iFT == 200)
        {
            selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -10);
        }
        if (m_iFT == 400)
        {
            selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -20);
        }
        if (m_iFT == 500)
        {
            selectLine(m_iFY, m_iFX, m_swa[4], m_swa[5], 0);
        }
        if (m_iFT == 501)
        {
            selectLine(m_iFY, m_iFX, m_swa[4], m_swa[5], 1);
        }
    }

    /// <summary>
    /// Real-coordinate counterpart of putCursorM. It draws the cursor and crosshair at m_sdwa[13],
    /// m_sdwa[14], then previews rail or area operations from the anchor. It draws nothing in mode
    /// 0 or when m_iPutChar is 2.
    /// </summary>
    public void putCursorR(Graphics g)
    {
        int pYfromRY;
        int sXfromRX;
        if (m_sba[5] == 0)
        {
            return;
        }
        if (m_iPutChar == 2)
        {
            return;
        }
        if (m_sba[5] < 2)
        {
            pYfromRY = getPYfromRY(m_sdwa[13]);
            sXfromRX = getSXfromRX(m_sdwa[14]);
            s_tug.setColor(0);
            g.drawRect(sXfromRX - 4, pYfromRY - 4, 9, 9);
            g.drawRect(sXfromRX - 2, pYfromRY - 2, 5, 5);
            s_tug.setColor(16777215);
            g.drawRect(sXfromRX - 3, pYfromRY - 3, 7, 7);
            if (m_sba[5] == 0)
            {
                s_tug.setColor(10092441);
            }
            g.drawLine(0, pYfromRY, getWidth(), pYfromRY);
            g.drawLine(sXfromRX, 0, sXfromRX, getHeight());
        }
        if (m_iFY == -1)
        {
            putCoordinateR();
            return;
        }
        if (m_sba[5] < 2)
        {
            pYfromRY = getPYfromRY(m_iFY);
            sXfromRX = getSXfromRX(m_iFX);
            s_tug.setColor(16711680);
            g.drawRect(sXfromRX - 5, pYfromRY - 5, 11, 11);
            g.drawRect(sXfromRX - 3, pYfromRY - 3, 7, 7);
            s_tug.setColor(0);
            g.drawRect(sXfromRX - 4, pYfromRY - 4, 9, 9);
        }
        // Codes 0 to 2 extend rail from the anchor and show the resulting cost m_sqwCost.
        if (m_iFT == 0 || m_iFT == 1 || m_iFT == 2)
        {
            extendRail(0, m_iFT);
            setWndCost(m_sqwCost);
        }
        if (m_iFT == 50 || m_iFT == 60)
        {
            byte raised;
            // A rail preview is marked raised when either end has a height above 0.
            if (m_iFZ <= 0 && m_sdwa[12] <= 0)
            {
                raised = 0;
            }
            else
            {
                raised = 1;
            }
            putRail(m_iFZ, m_iFY, m_iFX, m_sdwa[12], m_sdwa[13], m_sdwa[14], 255, raised);
        }
        if (m_iFT == 100)
        {
            selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -1);
        }
        if (m_iFT == 101)
        {
            selectRegion(m_iFY, m_iFX, m_swa[4], m_swa[5], -2);
        }
        if (m_iFT == 210)
        {
            selectRegionR(m_iFY, m_iFX, m_sdwa[13], m_sdwa[14]);
        }
        // Codes 300 and 301 preview rail in their own colors, and switch to another color when
        // m_sqwCost is -1.
        if (m_iFT == 300)
        {
            int color = 16776960;
            if (m_sqwCost == (long)-1)
            {
                color = 16711680;
            }
            putRail(m_iFZ, m_iFY, m_iFX, m_sdwa[12], m_sdwa[13], m_sdwa[14], color, 0);
        }
        if (m_iFT == 301)
        {
            int color = 255;
            if (m_sqwCost == (long)-1)
            {
                color = 16711680;
            }
            putRail(m_iFZ, m_iFY, m_iFX, m_sdwa[12], m_sdwa[13], m_sdwa[14], color, 0);
        }
        putCoordinateR();
    }

    /// <summary>
    /// Y position of the coordinate label: one font height above the map bottom, or higher when the
    /// screen is under 18 characters wide. For example, with (m_sba[4] &amp; 3) = 1, num is 19, so
    /// a 12-pixel font sits 38 pixels up.
    /// </summary>
    public int getCoordinateY()
    {
        int num = 6;
        if (getWidth() / getFontSize() < 18)
        {
            num += (m_sba[4] & 3) * 13;
        }
        int mapHeight = getMapHeight() - getFontSize() * num / 6;
        return mapHeight;
    }

    /// <summary>
    /// Purchase price of one mesh. Types 2 and train types cost 0. Types 4, 5 and 6 cost the land
    /// value plus 0, 50 or 100. Building types add their construction cost, and other types cost
    /// the land value alone.
    /// </summary>
    public long getPrice(int my, int mx)
    {
        long num;
        int mapTyp = getMapTyp(my, mx);
        long landValue_myx = getLandValue_myx(my, mx);
        if (mapTyp == 2)
        {
            num = (long)0;
        }
        else
        {
            if (Map.isTrain(mapTyp) != 0)
            {
                num = (long)0;
            }
            else
            {
                if (mapTyp == 4)
                {
                    num = landValue_myx;
                }
                else
                {
                    if (mapTyp == 5)
                    {
                        num = landValue_myx + (long)50;
                    }
                    else
                    {
                        if (mapTyp == 6)
                        {
                            num = landValue_myx + (long)100;
                        }
                        else
                        {
                            long constructionCost = getConstructionCost(mapTyp);
                            if (constructionCost >= (long)0)
                            {
                                num = landValue_myx + constructionCost;
                            }
                            else
                            {
                                num = landValue_myx;
                            }
                        }
                    }
                }
            }
        }
        return num;
    }

    /// <summary>
    /// House and office types share one price ladder by rank k (the type minus 28 or minus 40):
    /// pow_2(k) times (k + 2) times 5000. Any other type returns -1.
    /// </summary>
    public long getConstructionCost(int tp)
    {
        long num;
        if (tp >= 28 && tp <= 39)
        {
            tp -= 28;
            num = pow_2(tp) * (long)(tp + 2) * (long)5000;
        }
        else
        {
            if (tp < 40 || tp > 51)
            {
                num = (long)-1;
            }
            else
            {
                tp -= 40;
                num = pow_2(tp) * (long)(tp + 2) * (long)5000;
            }
        }
        return num;
    }

    /// <summary>
    /// Walks every mesh of the inclusive rectangle from (y, x) to (w, v) in either direction,
    /// collecting or outlining the meshes that match mode s and summing their cost into m_sqwCost.
    /// It returns the summed land value, which only modes -1 and above add to.
    /// </summary>
    public long selectRegion(int y, int x, int w, int v, int s)
    {
        long landValue = 0;
        m_iaMeshList = null;
        if (m_sba[5] > 1)
        {
            m_iaUseMesh = null;
        }
        m_sqwCost = (long)0;
        s_tug.setColor(6710886);
        int my = y;
        while (true)
        {
            int mx = x;
            while (true)
            {
                // Modes -1 and above take buyable land at getPrice. Modes 0 and above also set
                // each such mesh to type s.
                if (s >= -1)
                {
                    if (isBuyLand(my, mx) != 0)
                    {
                        if (m_sba[5] > 1)
                        {
                            m_iaUseMesh = TUJLib.arrayadd(m_iaUseMesh, my, mx);
                        }
                        else
                        {
                            s_tug.m_g.drawRect(getSXfromMX(mx), getPYfromMY(my) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
                        }
                        m_sqwCost = m_sqwCost + getPrice(my, mx);
                        landValue = landValue + getLandValue_myx(my, mx);
                        if (s >= 0)
                        {
                            setMapTyp(my, mx, s, 1);
                        }
                    }
                }
                else if (s > -10)
                {
                    if (getMapTyp(my, mx) == 2)
                    {
                        if (m_sba[5] > 1)
                        {
                            m_iaUseMesh = TUJLib.arrayadd(m_iaUseMesh, my, mx);
                        }
                        else
                        {
                            s_tug.m_g.drawRect(getSXfromMX(mx), getPYfromMY(my) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
                        }
                        m_sqwCost = m_sqwCost + getLandValue_myx(my, mx);
                        if (s == -3)
                        {
                            setMapTyp(my, mx, 3, 1);
                        }
                    }
                }
                else if (s == -10)
                {
                    if (getMapTyp(my, mx) == 7)
                    {
                        if (m_sba[5] > 1)
                        {
                            m_iaUseMesh = TUJLib.arrayadd(m_iaUseMesh, my, mx);
                        }
                        else
                        {
                            s_tug.m_g.drawRect(getSXfromMX(mx), getPYfromMY(my) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
                        }
                        m_sqwCost = m_sqwCost + (long)20;
                    }
                }
                else
                {
                    // Modes below -10 collect meshes of types 1, 3, 4, 5 and 6 into m_iaMeshList
                    // with no cost.
                    int mapTyp = getMapTyp(my, mx);
                    if (mapTyp == 1 || mapTyp == 3 || mapTyp == 5 || mapTyp == 4 || mapTyp == 6)
                    {
                        m_iaMeshList = TUJLib.arrayadd(m_iaMeshList, my, mx);
                        if (m_sba[5] > 1)
                        {
                            m_iaUseMesh = TUJLib.arrayadd(m_iaUseMesh, my, mx);
                        }
                        else
                        {
                            s_tug.m_g.drawRect(getSXfromMX(mx), getPYfromMY(my) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
                        }
                    }
                }
                // Each end is tested before stepping, so both corners are included. When the two
                // corners share a row or column, the loop still ends.
                if (mx == v)
                {
                    break;
                }
                mx = mx + getSign(v - x);
            }
            if (my == w)
            {
                break;
            }
            my = my + getSign(w - y);
        }
        m_bRepaint = 1;
        return landValue;
    }

    /// <summary>
    /// Walks the meshes that Sub.getUseMeshLine_m returns as flat (row, column) pairs, from the
    /// last pair back to the first. Mode 0 takes meshes where a road may be placed at getPrice, and
    /// mode 1 takes existing road meshes at 100 each.
    /// </summary>
    public void selectLine(int y, int x, int w, int v, int s)
    {
        int[] usedMeshLineM = null;
        // Starts with an empty array rather than null, so a line with no matching mesh still
        // leaves m_iaMeshList set.
        m_iaMeshList = new int[0];
        if (m_sba[5] > 1)
        {
            m_iaUseMesh = null;
        }
        m_sqwCost = (long)0;
        s_tug.setColor(6710886);
        usedMeshLineM = Sub.getUseMeshLine_m(y, x, w, v);
        for (int i = usedMeshLineM.Length - 2; i >= 0; i = i - 2)
        {
            int my = usedMeshLineM[i];
            int mx = usedMeshLineM[i + 1];
            if (s == 0)
            {
                if (isSetRoad(my, mx) != 0)
                {
                    m_iaMeshList = TUJLib.arrayadd(m_iaMeshList, my, mx);
                    if (m_sba[5] > 1)
                    {
                        m_iaUseMesh = TUJLib.arrayadd(m_iaUseMesh, my, mx);
                    }
                    else
                    {
                        s_tug.m_g.drawRect(getSXfromMX(mx), getPYfromMY(my) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
                    }
                    m_sqwCost = m_sqwCost + getPrice(my, mx);
                }
            }
            else
            {
                if (s == 1 && Map.isRoad(my, mx) != 0)
                {
                    m_iaMeshList = TUJLib.arrayadd(m_iaMeshList, my, mx);
                    if (m_sba[5] > 1)
                    {
                        m_iaUseMesh = TUJLib.arrayadd(m_iaUseMesh, my, mx);
                    }
                    else
                    {
                        s_tug.m_g.drawRect(getSXfromMX(mx), getPYfromMY(my) - m_iBlockSize, m_iBlockSize, m_iBlockSize);
                    }
                    m_sqwCost = m_sqwCost + (long)100;
                }
            }
        }
        m_bRepaint = 1;
    }

    /// <summary>
    /// Outlines the real-coordinate rectangle between two corners, in modes below 2 only.
    /// </summary>
    public void selectRegionR(int fy, int fx, int ty, int tx)
    {
        int height;
        int width;
        if (m_sba[5] >= 2)
        {
            return;
        }
        else
        {
            s_tug.setColor(6710886);
            fy = getPYfromRY(fy);
            fx = getSXfromRX(fx);
            ty = getPYfromRY(ty);
            tx = getSXfromRX(tx);
            height = ty - fy;
            width = tx - fx;
            // A negative span is flipped and the origin moved to the other corner, so drawRect
            // always gets a positive width and height.
            if (height < 0)
            {
                height = -height;
                fy = ty;
            }
            if (width < 0)
            {
                width = -width;
                fx = tx;
            }
            s_tug.m_g.drawRect(fx, fy, width, height);
            return;
        }
    }

    /// <summary>
    /// Land is buyable unless its type is 2 or a train type, the same types getPrice treats as
    /// free.
    /// </summary>
    public byte isBuyLand(int y, int x)
    {
        byte num;
        int mapTyp = getMapTyp(y, x);
        if (mapTyp == 2)
        {
            num = 0;
        }
        else
        {
            if (Map.isTrain(mapTyp) != 0)
            {
                num = 0;
            }
            else
            {
                num = 1;
            }
        }
        return num;
    }

    /// <summary>
    /// A road may go on any mesh except types 27 and 8.
    /// </summary>
    public byte isSetRoad(int y, int x)
    {
        byte num;
        int mapTyp = getMapTyp(y, x);
        if (mapTyp == 27)
        {
            num = 0;
        }
        else
        {
            if (mapTyp == 8)
            {
                num = 0;
            }
            else
            {
                num = 1;
            }
        }
        return num;
    }
}
