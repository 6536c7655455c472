/*
 * Keeps every owned train as a slot in parallel static arrays indexed by n, with obj[n] holding
 * the car count and the head of the train's element chain in Train_rs, to which most position and
 * angle getters forward. add takes the first free slot (m_n of -1), growing every array by one
 * through resize, while remove, sell and setNonPlacement free slots or take trains off the track.
 * Each slot owns 2048 timetable entries of form, arrival count and leave count. While the entry
 * after m_DiaIdx still holds clearDia's -2, arrive and leave append entries, and leave cuts the
 * record to one cycle once a leave repeats. researchNextCount, searchForm and searchForm_checkBD
 * plan movement from the speed m_SP, the remaining distance m_NP and the mode m_ac.
 */
using melbedor;
using System;
namespace jp.ne.paypal.obdenix.mbp.S3
{
	internal partial class Train : JObject
	{
		////////////////////////////////////////////////////////////////
		//
		// 車両
		//
		// 所有数、車両プロフィール、編成作成・削除
		//

		public static  Train[] obj;
		/// <summary>
		/// Upper bound on slot indexes: add returns -1 rather than use a slot at or past it.
		/// </summary>
		public static  int m_max;
		/// <summary>
		/// Speed scale: getMaxSP_um multiplies its km/h * 10 limits by m_timesc / 4.
		/// </summary>
		public static  int m_timesc;
		/// <summary>
		/// Number of the train in each slot; -1 marks a free slot, as read by isValid,
		/// isNonPurchase and add's slot search.
		/// </summary>
		public static  short[] m_n;
		/// <summary>
		/// Car count; capacity, length, seat positions and the end-relative indexes of the angle
		/// getters all depend on it.
		/// </summary>
		public  sbyte m_rc;
		/// <summary>
		/// Index of the train's first element in Train_rs; add follows Train_rs.m_ac[ri * 2 + 1]
		/// from here until -1 to find the last one.
		/// </summary>
		public  short m_rs;
		/// <summary>
		/// Last element of that chain; reverse swaps it with m_rs so the other end leads.
		/// </summary>
		public static  short[] m_re;
		/// <summary>
		/// Form the train heads for: -1 makes searchForm look again even with distance left, -3
		/// marks a train off the track for isArrange and isNonPlacement.
		/// </summary>
		public static  short[] m_NF;
		/// <summary>
		/// Distance still to run before the stop or brake point, in the units of length_um; advance
		/// counts it down and never below zero.
		/// </summary>
		public static  int[] m_NP;
		/// <summary>
		/// Timetable index from Sub.getDiaIndex, stored each time searchForm finds a form.
		/// </summary>
		public static  short[] m_di;
		/// <summary>
		/// Speed in movement units per count; a negative value is a wait, and researchNextCount
		/// reads -m_SP as the counts until the train acts again.
		/// </summary>
		public static  int[] m_SP;
		/// <summary>
		/// Movement mode: 0 after setRail or reverse, then 3, 4 or 5 as searchForm_checkBD picks
		/// them; researchNextCount treats 5 as braking and 4 as running to the brake point.
		/// </summary>
		public static  sbyte[] m_ac;
		public static  long[] m_lLastMS;
		/// <summary>
		/// Spec type, the key for color, length, speed, acceleration, braking and price in
		/// TrainSpec.
		/// </summary>
		public static  sbyte[] m_Typ;
		public static  int[] m_Clr;
		/// <summary>
		/// Signal limit in steps of 50 (getSignalSPkm); add starts it at 100 and moveRail updates
		/// it on entering another block.
		/// </summary>
		public static  sbyte[] m_Signal;
		public static  long[] m_IncomeD;
		public static  long[] m_IncomeM;
		public static  long[] m_IncomeY;
		/// <summary>
		/// Current timetable entry of each train, -1 after clearDia.
		/// </summary>
		public static  short[] m_DiaIdx;
		/// <summary>
		/// Flat timetable arrays, 2048 entries per train from n * 2048: form index, arrival count
		/// and leave count. A leave of -2 marks an entry unused since clearDia, -1 the end of a
		/// finished cycle.
		/// </summary>
		public static  short[] m_aDiaFo;
		public static  int[] m_aDiaAr;
		public static  int[] m_aDiaLe;
		/// <summary>
		/// Names, 18 bytes per slot from n * 18.
		/// </summary>
		public static  sbyte[] m_sName;
		public static  int[] m_iPassenger;
		/// <summary>
		/// Cached counts until each train's next event, set by researchNextCount and reused while
		/// positive.
		/// </summary>
		public static  int[] m_iNextCount;

		////////////////////////////////////////////////////////////////
		//
		// 車庫から車両作成

		public Train( int rc,  int gym) : base()
		{
			// Train_rs.add gets the car count and gym; its result is the head index that every
			// Train_rs call for this train passes.
			m_rc = (sbyte) rc;
			m_rs = Train_rs.add( rc, - 1, gym);
		}

		/// <summary>
		/// Empty train for setAry, whose m_rc and m_rs are filled afterwards by setAry_rc and
		/// setAry_rs.
		/// </summary>
		public Train() : base()
		{
		}

		////////////////////////////////////////////////////////////////
		//
		// 車両所有

		// 追加
		public static  int add( int tn,  int tp,  int rc,  int gym)
		{
			int n;

			// Takes the first free slot; if none is free, n ends at size() and a new slot is
			// appended.
			for( n = 0; n < size(); n++)
				if ( isValid( n) == 0)
					break;
			// Checked before growing, so a free slot at or past m_max is refused as well: with
			// m_max 10 and slots 0 to 9 all taken, n is 10 and add returns -1.
			if ( n >= m_max)
				return - 1;
			if ( n == size())
				resize( n + 1);
			
			obj[ n] = new Train( rc, gym);

			m_n[ n] = (short) tn;

			m_Typ[ n] = (sbyte) tp;
			m_Clr[ n] = TrainSpec.getColor( tp);
			// The signal limit starts at 100, which getSignalSPkm turns into 5000.
			m_Signal[ n] = 100;

			m_IncomeD[ n] = 0;
			m_IncomeM[ n] = 0;
			m_IncomeY[ n] = 0;

			setName( n, TrainSpec.s_o[ tp].m_name);

			// A new train starts with an empty timetable, so it records its runs.
			clearDia( n);

			int ri;
			// Walks the chain from the head; m_re ends on the element whose successor is -1.
			for( ri = obj[ n].m_rs; ri != -1; ri = Train_rs.m_ac[ ri * 2 + 1])
                m_re[n] = (short)ri;

			// New trains start off the track until setRail places them.
			setNonPlacement( n);
			
			return n;
		}

		// 乗客加算
		//
		public static  int addPassenger( int n,  int p)
		{
			// Room left: the cap is m_rc * 255 (capacity times 0xff / 100) less those aboard. With
			// 4 cars the cap is 1020; with 1000 aboard and p of 50, a becomes 20, and 20 is added
			// and returned.
			int a = getCapacity( n) * 0xff / 100 - m_iPassenger[ n];
			if ( a >= p)
                a = p;

			m_iPassenger[n] += a;

			return a;
		}

		// 進める
		//
		public static  byte advance( int ti,  int l)
		{
			byte ret_B;
            
            // Zero or negative distance moves nothing and reports 1.
            if ( l <= 0)
				return 1;

			// The train never passes the stop point: l is cut to m_NP.
			if ( l > m_NP[ ti])
				l = m_NP[ ti];
			m_NP[ ti] -= l;  // 停止位置決定以外

			// Returns 0 only when Train_rs.advance returned 0 and distance is still left; reaching
			// the stop point or a nonzero result from Train_rs.advance gives 1.
			ret_B = ( byte) ( Train_rs.advance( l, ti, getRE( ti),
				getSpecLength( ti)) == 0 && m_NP[ ti] > 0 ? 0 : 1);

			return ret_B;
		}
        
        // 到着
        //
        public static byte arrive(int n, int cnt, int fn)
        {
            var ret_B = (byte)0;
            // The time of this arrival, from which getArriveDT counts the later entries.
            m_lLastMS[n] = cnt;
            // i is the entry after the current one; with m_DiaIdx -1 after clearDia it is entry 0
            // of the train's block.
            int i = n * 2048 + m_DiaIdx[n] + 1;

            // Recording: the arrival is appended, and the result is 1 only while the new index is
            // below 2047.
            if (isTestRun(n) != 0)
            {
                m_aDiaFo[i] = (short)fn;
                m_aDiaAr[i] = cnt;
                m_DiaIdx[n]++;

                ret_B = (byte)(m_DiaIdx[n] < 2047 ? 1 : 0);
            }
            else
            {
                // Following a finished timetable: step to the next entry, back to 0 when the entry
                // at i holds a negative leave.
                m_DiaIdx[n]++;
                if (m_aDiaLe[i] < 0)
                {
                    m_DiaIdx[n] = 0;
                }

                {
                    // The arrival must match the form and the time of day (modulo 24*60*60*60
                    // counts) of the entry at i; otherwise the timetable is dropped, and the
                    // recursive call, now recording because m_DiaIdx is -1, stores this arrival as
                    // entry 0.
                    if (m_aDiaFo[i] != fn || m_aDiaAr[i] % (24 * 60 * 60 * 60) != cnt % (24 * 60 * 60 * 60))
                    {
                        clearDia(n);
                        arrive(n, cnt, fn);
                    }
                }
                ret_B = 1;
            }
            return ret_B;
        }

        // ダイヤをクリア
        //
        public static void clearDia(int n)
        {
            // Puts the train back into recording: isTestRun sees index -1, and the -2 leaves keep
            // it true as entries are added. Forms are not cleared.
            m_DiaIdx[n] = -1;

            for (int i = 0; i < 2048; i++)
            {
                m_aDiaAr[n * 2048 + i] = -2;
                m_aDiaLe[n * 2048 + i] = -2;
            }
        }

        // 乗客数クリア
        //
        public static void clearPassenger()
        {
            // A length mismatch means slots were added or removed; the new array starts at zero,
            // so no loop is needed.
            int l = m_iPassenger.Length;
            if (l != size())
            {
                // リサイズ
                m_iPassenger = new int[size()];
            }
            else
            {
                for (int i = l - 1; i >= 0; i--)
                {
                    m_iPassenger[i] = 0;
                }
            }
        }

        // 個数を数える
        //
        public static int count()
        {
            // Counts occupied slots only; size() includes free ones.
            int n = 0;
            for (int i = size() - 1; i >= 0; i--)
                if (isValid(i) != 0)
                    n++;
            return n;
        }

		// アクセサ /////////////////////////////////////////////
		//
		// 各車両値

		public static  int getCapacity( int ti)
		{
			// 100 per car; addPassenger lets the load reach 255% of this.
			return obj[ti].m_rc * 100;
		}

        public static unsafe int getGYM(int ti)
        {
            return (Train_rs.m_gym[obj[ti].m_rs]);
        }

        public static  int getRS( int i)
		{
			return obj[i].m_rs;
		}

		public static  int getRE( int i)
		{
			return m_re[i];
		}

		public static  long getValue( int ti,  int ym)
		{
            return Train_rs.getValueAll(
                TrainSpec.getPrice(m_Typ[ti]), obj[ti].m_rs, ym); 
		}

        // ダイヤクリア時は idx = -1
        //
        public static  int getStartDiaIdx(int n)
        {
            // The entry before the current one; at entry 0 it wraps to the last (getDiaSize - 1),
            // so with 5 entries idx becomes 4. The result is the flat index n * 2048 + idx, not
            // the entry number.
            var idx = m_DiaIdx[n] - 1;
            if (idx < 0)
                idx = Train.getDiaSize(n) - 1;

            return n * 2048 + idx;
        }

        // セット開始駅
        //
        public static  int getStartForm(int n)
        {
            return m_aDiaFo[getStartDiaIdx(n)];
        }

        public static  int getStartStation(int n)
        {
            return Form.m_st[getStartForm(n)];
        }

        // 開始離発時刻 秒
        //
        public static  int getStartMS(int n)
        {
            return m_aDiaLe[getStartDiaIdx(n)];
        }

        // 試運転
        //
        public static byte isTestRun(int n)
        {
            byte ret_B;
            int idx = m_DiaIdx[n];
            // An index out of range counts as recording (-1 after clearDia, 2047 or more once the
            // block is full); otherwise recording lasts while the next entry's leave is still
            // clearDia's -2.
            if (idx < 0 || idx >= 2047)
                ret_B = 1;
            else if (m_aDiaLe[n * 2048 + idx + 1] == -2)
                ret_B = 1;
            else
                ret_B = 0;
            return ret_B;
        }

		////////////////////////////////////////////////////////////////
		//
		//	静的データ
	

		public static  void init()
		{
			// Drops all trains: every array becomes empty.
			resize( 0);
		}

		// 繰り返し変数取得
		//
		public static  void init_ary()
		{
			// Fresh zeroed counts sized to the current slots, discarding cached values.
			m_iNextCount = new int[ size()];
		}

		// 駅（ダイヤ外の場合）にいるならTRUE
		//
		public static  byte isStopStation( int n)
		{
			// Stopped at a form: waiting (negative speed), no distance left, and a form found.
			byte ret_B = ( byte) ( m_SP[n] < 0 && m_NP[ ( int) n] == 0
				&& m_NF[ ( int) n] >= 0  ? 1 : 0);
			return ret_B;
		}

		// ダイヤから現在距離取得
		//
		public static  int getDiaIdx2( int n)
		{
			// Doubles the entry index so even numbers stand for arrivals and odd ones for leaves,
			// as getDiaMin2 reads them: with m_DiaIdx 3 a stopped train gives 6, a moving one 7.
			// At entry 0 a moving train still gives 0.
			int dn = m_DiaIdx[n] * 2;
			if (isStopStation(n) == 0 && dn > 0)
                dn++;
            return dn;
		}
		public static  int getDiaMin2( int n,  int d2)
		{
			int cnt, sec;

			int ti = n * 2048;
			// d2 / 2 is the entry, d2 % 2 picks its arrival or leave.
			var @is = d2 / 2;
			if (d2 % 2 == 0)
                cnt = m_aDiaAr[ti + @is];
			else
                cnt = m_aDiaLe[ti + @is];

			// The marks -1 and -2 pass through; a count is divided by 60 twice and wrapped at
			// 1440, so 5184000 + 324000 gives 1440 + 90, then 90.
			if ( cnt < 0)
                sec = cnt;
			else
				sec = cnt / 60 /60 % 1440;
			return sec;
		}

		// 列車運行があるなら 1 を返す
		//
		public static  byte isConnect( int st0,  int st1)
		{
            // A station never connects to itself.
            if (st0 == st1)
				return 0;

			int i;
			byte n = 0;
            // ORs over all slots; the per-train overload returns 0 for free, unplaced or recording
            // trains.
            for (i = size() - 1; i >= 0; i--)
                n |= isConnect(i, st0, st1);
			return n;
		}
		
		public static  byte isConnect( int n,  int st0,  int st1)
		{
			int i;
			byte f, t;
			byte ret_B = 0;

            // Only trains with a finished timetable count, and yards never connect.
            if (isService(n) == 0)
				return 0;
			if (Station.isYard( st0) != 0 || Station.isYard( st1) != 0)
                return 0;

            t = f = 0;

            int ai = n * 2048;

            // Scans entries up to the first negative leave, noting whether st0 and st1 each
            // appear; order is not checked, so both directions give the same answer.
            for (i = 0; i < 2048 && m_aDiaLe[ai + i] >= 0; i++)
            {
                int s = Form.m_st[m_aDiaFo[ai + i]];
                f |= (byte)(s == st0 ? 1 : 0);
                t |= (byte)(s == st1 ? 1 : 0);
            }
			ret_B = ( byte) ( f & t);
			return ret_B;
		}
		
		//
		public static  int[] searchRoute (int f, int t)
		{
			int i, j, r;
			int[] ar = null;
			int s;
			int[] res = null;
			byte next = 1;
			// Breadth-first search over stations: ar[i] holds the level at which station i was
			// reached, 1 for f and 0 for unreached.
			s = Station.size();
			ar = new int[s];
			ar[f] = 1;
			// Levels 1 to 7 are expanded, so a route has at most 8 stations; the loop also stops
			// when a level reaches nothing new.
			for (j = 1; j < 8 && next != 0; j++)
			{
				next = 0;
				for (i = 0; i < s; i++)
				{
					if (ar[i] != j)
						continue;
					for (r = 0; r < s; r++)
					{
						if (ar[r] > 0)
							continue;
						if (isConnect(i, r) == 0)
							continue;
						ar[r] = j + 1;
						next = 1;
						// On reaching t the route has j + 1 stations with t last; every stored
						// station is or'd with 0x4000.
						if (r != t)
							continue;
						res = new int[j + 1];
						res[j] = t | (0x4000);
						{
						    int i2 = j;
                            int a = t;
						    // Walks back one level at a time, taking the first station of level i2
						    // that connects to the one after it; only f has level 1, so res[0] is
						    // f.
						    while (i2 > 0)
						    {
						        for (int j2 = 0; j2 < s; j2++)
						        {
						            if (ar[j2] != i2)
						                continue;
						            if (isConnect(a, j2) != 0)
						            {
						                a = j2;
						                res[i2 - 1] = j2 | (0x4000);
						                break;
						            }
						        }
						        i2--;
						    }
						}
						return res;
					}
				}
			}
			// No route within the level limit, or f equals t, since t is never marked once ar[f]
			// is set.
			return null;
		}

		////////////////////////////////////////////////////////////////
		//
		// ダイヤ

		// 離発 
		//
		public static byte leave(int n, int cnt)
		{
			int i, j, k, x;
			byte ret_B;
			// A finished timetable is not changed here.
			if (isTestRun(n) == 0)
			{
				ret_B = 1;
			}
			else
			{

				int idx = n * 2048;
				// A leave earlier than the first recorded leave is moved a week on (36288000 is 7
				// * 5184000).
				if (cnt < m_aDiaLe[idx])
					cnt += 36288000;

				// c is the time of day of this leave.
				int c = cnt % 5184000;
				x = idx + m_DiaIdx[n];
				// Looks for an earlier pair of entries with the same two forms as the last pair
				// and the same leave time of day, meaning the record has gone round once.
				for (i = 0; i < m_DiaIdx[n] - 1; i++)
				{
					if (m_aDiaFo[idx + i] != m_aDiaFo[x - 1]
						|| m_aDiaFo[idx + i + 1] != m_aDiaFo[x]
						|| m_aDiaLe[idx + i + 1] % 5184000 != c)
						continue;
					// Entries i + 1 up to the current one move to the start; the copy of the
					// current entry at j - 1 and the entry at j get leave -1, leaving a cycle of j
					// - 1 entries. With m_DiaIdx 5 and a match at i of 1, old entries 2, 3 and 4
					// become the timetable.
					j = m_DiaIdx[n] - i;
					for (k = 0; k < j; k++)
					{
						m_aDiaFo[idx + k] = m_aDiaFo[idx + k + i + 1];
						m_aDiaAr[idx + k] = m_aDiaAr[idx + k + i + 1];
						m_aDiaLe[idx + k] = m_aDiaLe[idx + k + i + 1];
					}
					m_aDiaLe[idx + j] = -1;
					m_aDiaLe[idx + j - 1] = -1;
					// Entry 0 takes the arrival of the current entry, which the copy left in
					// place.
					m_aDiaAr[idx] = m_aDiaAr[idx + j + i];
					m_DiaIdx[n] = 0;
					return 1;
				}

				// Otherwise the leave is recorded, and recording goes on (1) only while less than
				// a week has passed since the first leave.
				m_aDiaLe[x] = cnt;
				ret_B = (byte) (cnt - m_aDiaLe[(int) idx] < 36288000 ? 1 : 0);
			}
			return ret_B;
		}

		//////////////////////////////////////////////////////////////
		//
		// ダイア

		// ダイヤの個数取得
		//
		public static int getDiaSize( int n)
		{
			int i;
			int k = n * 2048;
			// Counts entries before the first negative leave; -1 if all 2048 are set.
			for (i = 0; i < 2048; i++)
				if (m_aDiaLe[k + i] < 0)
					return i;
			return -1;
		}

		// データ取得
		//
		public static  int getSpecLength(int i)
		{
			return TrainSpec.getLength(m_Typ[i]);
		}

		public static  int length_cm( int ti)
		{
			return obj[ti].m_rc * getSpecLength( ti);
		}

		public static  int length_um( int ti)
		{
			return length_cm( ti) * 103680;
		}

		// データ取得
		//
		public static  int getAcceleration(int n)
		{
			// Spec values are scaled down by Sub.s_iTSDenominator.
			return TrainSpec.getAcceleration(m_Typ[n]) / Sub.s_iTSDenominator;
		}

		public static  int getBreaking(int n)
		{
			return TrainSpec.getBreaking(m_Typ[n]) / Sub.s_iTSDenominator;
		}

		public static  long getArriveDT( int n,  int i)
		{
			int j;

			// Time-of-day difference from the current entry's arrival, raised a day at a time
			// until not negative, then added to the last arrival count. Current arrival 5100000
			// and entry arrival 100000 give -5000000, then 184000.
			j = getDiaAr( n, i) - getDiaAr( n);
			while (j < 0)
				j += 5184000;
			long ret_dt = m_lLastMS[n] + j;
			return ret_dt;
		}

		//..................... 要素データ ....................

		////////////////////////////////////////////////////////////////
		//
		// 列車オブジェクト － RailObjectの参照値

		// 要素値取得

		public static  int getAngleYX360( int ti,  int n)
		{
			return Train_rs.getAngleYX360( obj[ti].m_rs, n);
		}

		// 画像用角度取得(0.0 - 360.0)
		//
		public  float getAngleYX360f( int n)
		{
			// A negative n counts from the end: -1 gives m_rc - 1.
			if( n < 0)
				return Train_rs.getAngleYX360f( m_rs, m_rc +n);
			else
				return Train_rs.getAngleYX360f( m_rs, n);
		}

		// 画像用角度取得(0-15)
		//
		public static  int getAngle16(int ti, int n)
		{
			return TUJLib.getAngle16from360(getAngleYX360(ti, n));              
		}

		//........................... Z方向の傾き参照 .............................
		//
		public  float getAngleZ(int n)
		{
            if (n < 0)
                return Train_rs.getAngleZ(m_rs, m_rc + n);
            else
                return Train_rs.getAngleZ(m_rs, n);
		}

        ////////////////////////////////////////////////////////////////
		//
		// ダイヤ参照

		// 配線参照

		public static  int getDiaIdx( int n)
		{
            // An n past the arrays gives -1; negative n is not checked.
            if (n >= m_DiaIdx.Length)
                return -1;
            return m_DiaIdx[n];
		}

		public static  int getDiaFo( int n,  int i)
		{
			return m_aDiaFo[n * 2048 + i];		
		}

		public static  int getDiaSt( int n,  int i)
		{
			return Form.m_st[getDiaFo( n, i)];
		}

		public static  int getDiaAr( int n)
		{
            return getDiaAr(n, m_DiaIdx[n]);	
		}

		// 方向号機に依存しないダイヤの時刻
		//
		public static  int getDiaAr( int n,  int i)
		{
			// Negative i gives -2, the mark clearDia writes.
			if ( i < 0)
				return -2;
			return m_aDiaAr[n * 2048 + i];	
		}

		public static  int getLastDiaAr( int n)
		{
			int i;
			i = m_DiaIdx[n];
			// With index -1 after clearDia, the last entry is used.
			if ( i < 0)
				i = getDiaSize( n) - 1;
			return getDiaAr( n, i); // 終端
		}

		public static  int getDiaLe( int n,  int i)
		{
			if ( i < 0)
				return -2;
			return m_aDiaLe[n * 2048 + i];	
		}

		public static  int getDiaLe_Last( int n)
		{
            return getDiaLe(n, getDiaSize(n) - 1);	
		}

		// 最高速度[km/h]
		//
		public static  int getMaxSP_km( int n)
		{
            // Spec speed times 10, the km/h * 10 scale that getMaxSP_um compares.
            return TrainSpec.getSpeed(m_Typ[n]) * 10;
		}
		public static  int getMaxSP_um( int n)
		{
			int xxxsp1;
            // The limit is the smallest of the train's top speed, the rail limit and the signal
            // limit, all in km/h * 10, scaled by m_timesc / 4 into movement units per count.
			xxxsp1 = ( ( ( getMaxSP_km( n) < Train_rs.getRailMaxSP_km( obj[n].m_rs))
				? getMaxSP_km(n) : Train_rs.getRailMaxSP_km( obj[n].m_rs))
				< ( int) getSignalSPkm( n)
				? ( ( getMaxSP_km( n) < Train_rs.getRailMaxSP_km( obj[n].m_rs))
				? getMaxSP_km( n) : Train_rs.getRailMaxSP_km( obj[n].m_rs))
				: ( int) getSignalSPkm( n)) * m_timesc / 4;
			// Mode 3 (from a stop on to the brake point) goes no faster than 150, nor than the
			// limit above.
			if (m_ac[n] == 3 && xxxsp1 > m_timesc * 150 / 4)
				xxxsp1 = m_timesc * 150 / 4;
			return xxxsp1;
		}

		// 信号の速度制限[m/s]
		//
		public static  int getSignalSPkm( int i)
		{
			// The start value 100 gives 5000.
			return m_Signal[i] * 50;
		}

		// 列車の先端および最後尾の線路位置
		
		// y, x
		public static  int[] getMYX(int n, int p)
		{
            int[] ymyx = null;
            ymyx = getRYX(n, p);
            // Divides the rail coordinates by Map.m_ms in the array getRYX returned, and returns
            // that same array.
            ymyx[0] = ymyx[0] / Map.m_ms;
            ymyx[1] = ymyx[1] / Map.m_ms;
            return ymyx;
        }

		//////////////////////////////////////////////////////////////
		// プロフィールデータ

		// データ要求処理
		//

		// 名前 (18バイト枠, 最大mバイト)
		//
		public static  J_String getJName( int n,  int m)
		{
			// Reads the slot's 18 bytes, at most m of them.
			return new J_String( m_sName, n * 18, ( m < 18) ? m : 18);
		}

		public static  String getName( int n,  int m)
		{
            return getJName(n, m)._toString();
		}

		// 番号表示用
		//
		public static String getNameFromNo(int no, int m)
		{
			return getName(toIndex(no), m);
		}

		// 周期回数[日]
		//
		public static  int getRotationDay( int ti)
		{
			// Whole days between the first and last leave; a negative span gets 7 added, and one
			// more counts the first day. First leave 1000 and last 10368500 give 1, so 2 days.
			int i = (getDiaLe_Last(ti) - getDiaLe(ti, 0)) / 5184000;
			if (i < 0) {
				i += 7;
			}
			return i+1;
		}

		// 要素値取得
		//

		public static  int getRI( int ti,  int p)
		{
			return Train_rs.getRI( obj[ti].m_rs, p);
		}

		public static  int getRP( int ti,  int p)
		{
			return Train_rs.getRP( obj[ti].m_rs, p);
		}

		public static  int getRSIndex( int ti,  int n)
		{
			return Train_rs.getRSIndex( obj[ti].m_rs, n);
		}

		public static  int[] getRYX( int ti,  int p)
		{
			return Train_rs.getRYX( obj[ti].m_rs, p);
		}

		// 乗車位置取得
		//
		public float[] getSeat( byte ed)
		{
			float[] v = null;
			float[] w = null;

			// Nonzero ed takes the last two positions (two per car), otherwise the first two.
			if ( ed != 0)
			{
				var n = m_rc * 2;
                v = getRZYXf(n - 1);
                w = getRZYXf(n - 2);
            }
			else
			{
                v = getRZYXf(0);
                w = getRZYXf(1);
            }

			// Moves v a 32nd of the way toward w, in the array getRZYXf returned.
			v[0] = ( float) ( ( v[0] * 31.0 + w[0]) / 32.0);
			v[1] = ( float) ( ( v[1] * 31.0 + w[1]) / 32.0);
			v[2] = ( float) ( ( v[2] * 31.0 + w[2]) / 32.0);

            return v;
		}

		public  float[] getRZYXf( int p)
		{
			return Train_rs.getRZYXf( m_rs, p);
		}

		public static  int[] getRCYX( int ti,  int n)
		{
			return Train_rs.getRCYX( obj[ti].m_rs, n);
		}

		public static float[] getRCYX(int n)
		{
			// Midpoint of positions 0 and 1.
			return TUJLib.getCenter(getRYX(n, 0), getRYX(n, 1));
		}

		public static  long getRCYXq( int ti,  int n)
		{
			return Train_rs.getRCYXq( obj[ti].m_rs, n);
		}

		public static  float[] getRCYXf( int ti,  int n)
		{
			return Train_rs.getRCYXf( obj[ti].m_rs, n);
		}

		public static  int getRCZ( int ti,  int n)
		{
			return Train_rs.getRCZ( obj[ti].m_rs, n);
		}

		public static  float getRCZf( int ti,  int n)
		{
			return Train_rs.getRCZf( obj[ti].m_rs, n);
		}

		public static  int getRCY( int ti,  int n)
		{
			return Train_rs.getRCY( obj[ti].m_rs, n);
		}

		public static  float getRCYf( int ti,  int n)
		{
			return Train_rs.getRCYf( obj[ti].m_rs, n);
		}

		public static  int getRCX( int ti,  int n)
		{
			return Train_rs.getRCX( obj[ti].m_rs, n);
		}

		public static  float getRCXf( int ti,  int n)
		{
			return Train_rs.getRCXf( obj[ti].m_rs, n);
		}

		public static  int getRZ( int ti,  int n)
		{
			return Train_rs.getRZ( obj[ti].m_rs, n);
		}

		public static  int getRY( int ti,  int n)
		{
			return Train_rs.getRY( obj[ti].m_rs, n);
		}

		public static  int getRX( int ti,  int n)
		{
			return Train_rs.getRX( obj[ti].m_rs, n);
		}

		// 乗客数取得
		//
		public static  int getTakeP( int n)
		{
			return m_iPassenger[ n];
		}

		// 乗車率取得 [%]
		//
		public static  int getTakeRate( int n)
		{
			// Passengers per car, a percentage of the 100-per-car capacity: 150 aboard in 2 cars
			// gives 75.
			return getTakeP( n) / obj[n].m_rc;
		}

		// 型番号取得 
		//
		public static  int getType_num( int num)
		{
			// Takes a train number, not a slot; an unknown number makes toIndex return -1.
			return m_Typ[ toIndex( num)];
		}

		////////////////////////////////////////////////////////////////
		//
		// ベクトル取得，方位計算

		public static  int[] getVectorYX( int ti,  int n)
		{
			// Uses positions 2n and 2n + 1 of the chain.
			return TUJLib.subVector( getRYX( ti, n * 2), getRYX( ti, n * 2 + 1));
		}

		public static  int getVY( int ti,  int n)
		{
			return getVectorYX( ti, n)[0];
		}

		public static  int getVX( int ti,  int n)
		{
			return getVectorYX( ti, n)[1];
		}


		////////////////////////////////////////////////////////////////
		//
		// 状態

		// 配備された状態のなら
		//
		public static byte isArrange(int n)
		{
            // Owned and on the track; setNonPlacement's -3 is the off-track mark.
            return (byte)(isValid(n) != 0 && (m_NF[n] != -3) ? 1 : 0);
		}

		// 配備中かつ列車ならTRUE
		//
		public static  byte isService( int n)
		{
            // Placed and following a finished timetable, not recording.
            return (byte)(isArrange(n)!=0&& isTestRun(n)==0 ? 1 : 0); 
		}

		public static  byte isElevated( int n)
		{
			return Train_rs.isElevated_st( obj[n].m_rs);
		}

		// 中間車なら
		//
		public static  byte isMiddle( int n,  int s)
		{
            return ( byte) ( s > 0 && s < ( int) obj[n].m_rc - 1 ? 1 : 0);
		}

		// 最終車なら
		//
		public static  byte isLast( int n,  int s)
		{
            return (byte)(s == (int)obj[n].m_rc - 1 ? 1 : 0);
		}

		public static  byte isValid(int n)
        {
            // Out-of-range n counts as free.
            return (byte) (n < 0 || n >= size()
								? 0
								: m_n[n] == -1 ? 0 : 1 );
		}

        ////////////////////////////////////////////////////////////////
        //
        // 移動

        // 線路上の列車を移動
        //
        public static byte moveRail( int ti,  int rb)
        {
            // If Train_rs cannot move the train, it waits 60 counts (negative speed) and 0 is
            // returned.
            if (Train_rs.moveRail(ti, obj[ti].m_rs, rb) == 0)
            {
                m_SP[ti] = -60;
                return 0;
            }
            // On entering rail rb in a block other than that of the rail at position 0, the signal
            // limit is taken from rb.
            if (Rail.getHS(Train_rs.getRI(obj[ti].m_rs, 0)) != Rail.getHS(rb))
            {
                m_Signal[ti] = Heisoku.getSignalSP_rail(rb);
            }
            searchForm(ti);
            return 1;
        }

		//////////////////////////////////////////////////////////////
		//
		//	線路

		public static  byte isNonPlacement(int n)
		{
		    // Out-of-range n gives 0 here but 1 in isNonPurchase.
		    return (byte) (size() <= n || n < 0 ? 0 : m_NF[n] == -3 ? 1 : 0);
		}

		public static  byte isNonPlacementFromNo( int n)
		{
			return isNonPlacement( toIndex( n));
		}

        public static byte isNonPurchase(int n)
        {
            return (byte)(size() <= n || n < 0 ? 1 : m_n[n] == -1 ? 1 : 0);
        }

        public static byte isNonPurchaseFromNo(int n)
        {
            return isNonPurchase(toIndex(n));
        }

		public static  byte isOnTheWay( int ti)
		{
            return (byte) (isOnTheRail(ti) != 0 && m_NP[ti] > 0 ? 1 : 0);
		}

		public static  byte isOnTheRail( int ti)
		{
            // Reads the first value of the head element's pair in Train_rs.m_arp;
            // researchNextCount also caps distance by it.
            return ( byte) ( Train_rs.m_arp[ obj[ti].m_rs * 2] > 0 ? 1 : 0);
		}

		// 入庫中
		//
		public static  byte isYard( int ti)
		{
            return ( byte) ( isStopStation( ti) != 0 && Station.isYard_fi( m_NF[ ti]) != 0
				? 1 : 0);
		}

		////////////////////////////////////////////////////////////////
		//
		// 閉塞・位置の更新

		// 配備中の列車の閉塞を作り直す
		//
		public static  void renewHeisoku()
		{
			// Every placed train leaves the blocks before any re-enters, so each one re-enters
			// only alongside trains already rebuilt; a train that cannot be set again goes off the
			// track.
			int i;
			for( i = 0; i < size(); i++)
				if( isArrange( i) != 0)
					Heisoku.delTrain( i);
			for( i = 0; i < size(); i++)
				if( isArrange( i) != 0 && Train_rs.setHeisoku( i, obj[i].m_rs, 1) == 0)
					setNonPlacement( i);
		}

		public static  byte renewRZYX( int n)
		{
			// Trains off the track count as success.
			if( isArrange( n) == 0)
				return 1;
			return Train_rs.renewRZYX( obj[n].m_rs);
		}

		// 失敗した最後のインデックス（無ければ -1）
		//
		public static  int renewRZYX()
		{
			int i;
			// Keeps only the last failure; earlier ones are overwritten.
			int n = -1;
			for( i = 0; i < size(); i++)
				if( isValid( i) != 0 && renewRZYX( i) == 0)
					n = i;
			return n;
		}

		////////////////////////////////////////////////////////////////
		//
		//	リサイズ
		//
		public static  unsafe void resize( int n)
		{
			// Shrinks or grows every parallel array to n slots; obj keeps the first min(n, old
			// length) trains, and new slots stay null until add or setAry fill them.
			Train[] new_el = null;
			new_el = new Train[n];
			if ( n > 0 && obj != null)
				JSystem.arraycopy( obj, 0,
				                   new_el, 0, n < obj.Length ? n : obj.Length);
			obj = new_el;
			// m_n alone passes -1, the free mark isValid reads.
			m_n = TUJLib.arrayresize( m_n, n, -1);
			m_re = TUJLib.arrayresize( m_re, n);
			m_NF = TUJLib.arrayresize( m_NF, n);
			m_NP = TUJLib.arrayresize( m_NP, n);

			m_di = TUJLib.arrayresize( m_di, n);
			m_SP = TUJLib.arrayresize( m_SP, n);
			m_ac = TUJLib.arrayresize( m_ac, n);
            m_lLastMS = TUJLib.arrayresize(m_lLastMS, n);
            m_Typ = TUJLib.arrayresize( m_Typ, n);
			
			m_Clr = TUJLib.arrayresize( m_Clr, n);
			
			m_IncomeD = TUJLib.arrayresize( m_IncomeD, n);
			m_IncomeM = TUJLib.arrayresize( m_IncomeM, n);
			m_IncomeY = TUJLib.arrayresize( m_IncomeY, n);
			m_Signal = TUJLib.arrayresize( m_Signal, n);

			m_DiaIdx = TUJLib.arrayresize( m_DiaIdx, n);
			// Timetables take 2048 entries and names 18 bytes per slot.
			m_aDiaFo = TUJLib.arrayresize( m_aDiaFo, n * 2048);
			m_aDiaAr = TUJLib.arrayresize( m_aDiaAr, n * 2048);
			m_aDiaLe = TUJLib.arrayresize( m_aDiaLe, n * 2048);

			m_sName = TUJLib.arrayresize( m_sName, n * 18);

			m_iPassenger = TUJLib.arrayresize( m_iPassenger, n);

			m_iNextCount = TUJLib.arrayresize( m_iNextCount, n);
		}

		//
		public static  void resizeDia()
		{
			// Brings every array up to the length of m_n, which size() reports.
			if ( m_DiaIdx == null || m_DiaIdx.Length < size())
				resize( size());
		}

		// 必要あれば拡大
		// やる気が今一つない状態で作成
		//
		public static  void resizeAuto( int i)
		{
			// Only grows; a smaller i leaves the arrays as they are.
			if ( m_n.Length < i)
				resize( i);
		}

		////////////////////////////////////////////////////////////////
		//
		// タイム処理

		// 最少時間をNextCountに代入
		//
		// タイム処理
		//
		public static int researchNextCount(int cnt)
		{
			int i;

			// cnt comes in as an upper bound and is lowered to the fewest counts until any placed
			// train next needs attention; 0 means one needs it now.
			for( i = 0; i < size(); i++)
			{
				if( isArrange(i) == 0)
					continue;

				// A positive cached count is used without recomputing.
				if( m_iNextCount[i] > 0)
				{
					cnt = m_iNextCount[i] > cnt ? cnt : m_iNextCount[i];
					continue;
				}
				int vn = m_SP[i];
				int brk;
				// A waiting train acts after -m_SP counts.
				if( vn < 0)
				{
					cnt = cnt < -vn ? cnt :-vn;
					continue;
				}
				int diff_B = getMaxSP_um( i) - vn;
				// Above the current limit, for example after a lower signal, speed drops to the
				// limit at once; mode 4 forgets its target and searches again, and mode 5 rechecks
				// braking.
				if( diff_B < 0)
				{
					diff_B = 0;
					m_SP[i] = getMaxSP_um( i);
					vn = m_SP[i];
					if( m_ac[i] == 4)
					{
						m_NF[i] = -1;
						m_NP[i] = 0;

					    searchForm(i);
					} 
					else if( m_ac[i] == 5)
						searchForm_checkBD( i, 1);
				}

				// Distance is the smaller of m_NP and the head element's value in Train_rs.m_arp.
				int np1 = ( Train_rs.m_arp[obj[i].m_rs * 2] < m_NP[i])
					? Train_rs.m_arp[obj[i].m_rs * 2] : m_NP[i];

				// No distance left: stop the search and report 0.
				if( np1 <= 0)
				{
					return 0;
				}
				// Braking: vn / brk counts bring speed to 0; brk turns negative for the test
				// below.
				if( m_ac[i] == 5)
				{
					brk = getBreaking( i);
					cnt = (vn / brk) < cnt ? (vn / brk) : cnt;
					brk = -brk;
				}
				else
				{
					// At full speed, j is distance over speed, rounded up, and the bound is
					// lowered to it whether or not j was rounded, since the indented line runs
					// either way. np1 of 1000 at vn of 300 gives j of 4.
					if( diff_B == 0) // 最高速ならすでに値が入っている
					{
						int j;
						j = np1 / vn;
						if( j * vn != np1)
							j++;
							cnt = cnt > j ? j : cnt;
						if( j < 0x7fffffff)
							m_iNextCount[i] = j;
						continue;
					}
					// Accelerating: counts to reach the limit, rounded up.
					brk = getAcceleration( i);
					int ac_cnt = diff_B / brk;
					if( ac_cnt * brk != diff_B)
						ac_cnt++;
					cnt = ac_cnt < cnt ? ac_cnt : cnt;
					
					
				}
				
				// sb is the squared speed at the end of distance np1 (v squared plus 2 a d), n1
				// the squared speed after cnt counts. Speeding up past sb, or slowing to at most
				// sb, means the distance ends before cnt counts.
				long sb = ((long) np1 * 2 * brk + (long) vn * vn);
				long n1 = (long) (cnt * brk + vn);
				n1 = n1 * n1;
				if(( brk >= 0 && n1 > sb)
					|| ( brk < 0 && n1 <= sb))
				{
					{
						
						// Counts to cover np1: TUJLib's root of sb less vn, over brk, rounded up,
						// at least 1, and cached. With vn 10, brk 2 and np1 100, sb is 500; a root
						// of 23 gives 13, so 7 counts.
						int xxxcn = TUJLib.sqrti_sqw_up(sb) - vn;
						int cxx = xxxcn / brk; //cnt
						if( cxx * brk != xxxcn)
							cxx++;
						cnt = cxx < cnt ? cxx : cnt;
						cnt = cnt > 1 ? cnt : 1;
						m_iNextCount[i] = cxx;
					}
					continue;
				}
			}
			return( cnt);
		}

		// 
		//
		public static  byte reverse( int ti,  byte sf)
		{
			int xysx;
			byte ret_B;

			// After Train_rs reverses the chain, m_rs and m_re swap so the former last element
			// leads.
			xysx = Train_rs.reverse( obj[ti].m_rs, ti, getSpecLength( ti));

			var t = m_re[ti];
			m_re[ti] = obj[ti].m_rs;
			obj[ti].m_rs = t;

			// A negative rail position in the result means failure; a waiting train keeps its
			// wait; otherwise the train stops and, if sf is set, looks for a form ahead.
			if ( Train_rs.getRailPos( xysx, 0) < 0)
				ret_B = ( byte) 0;
			else if ( m_SP[ti] < 0)
				ret_B =( byte) 1;
			else
			{
				m_ac[ti] = 0;
				m_SP[ti] = 0;
				if ( sf != 0)
					searchForm( ti);
				ret_B = ( byte) 1;
			}
			return ret_B;
		}

		////////////////////////////////////////////////////////////////
		//
		// 削除

		// 車両削除
		//
		public static  void remove( int ti)
		{
			// Frees the Train_rs chain and the slot.
			Train_rs.remove( obj[ti].m_rs);

			m_n[ti] = -1;
		}

		public static  int[] searchLeaveSt( int si)
		{
			int i;
			int[] res = null;

			res = new int[0];
            // Service trains heading for form si with no distance left and speed exactly 0, so
            // waiting trains (negative speed) are left out.
            for (i = 0; i < size(); i++)
            {
                if (isService(i) == 0)
                    continue;
                if (si != m_NF[i])                    
                    continue;
                if (m_NP[i] <= 0 && m_SP[i] == 0)
                    res = TUJLib.arrayadd(res, i);
            }
            return res;
		}

		public static  int searchTimeRequired( int n,  int fs,  int ts)
		{
			int i;

			// Answers only when the current entry is at fs; int.MaxValue means ts does not come
			// before fs comes round again.
			int c = m_DiaIdx[n];
			if (getDiaSt( n, c) != fs)
                return int.MaxValue;
            for (i = (c + 1) % 2048; i != c; i = (i + 1) % 2048)
            {
                var st = getDiaSt(n, i);
                if (st == fs)
                    return int.MaxValue;
                // From the current leave to the arrival at ts, across midnight: leave 5100000 and
                // arrival 200000 give 284000.
                if (st == ts)
                    return (getDiaAr(n, i) + 5184000 - getDiaLe(n, c)) % 5184000;
                // Past the last entry the timetable starts again at entry 0.
                if (getDiaLe(n, i) < 0)
                    i = -1;
            }
            return int.MaxValue;
        }

		public static  long searchArrive( int n,  int fs,  int ts)
		{
			int i, j;
			long ret_l;
			
            // 0 means no arrival found; otherwise the count at which train n should reach ts after
            // leaving fs.
            if (isService(n) == 0)
                return 0;

            i = m_DiaIdx[n];
            // A moving train has left its current entry, so the search starts at the next one.
            if (m_SP[n] > 0)
                i = i + 1;
            // Finds the next entry at fs, wrapping at the end marker; 0 if it comes back to the
            // current entry.
            while (getDiaSt(n, i) != fs)
            {
                i = (i + 1) % 2048;
                if (i == m_DiaIdx[n])
                    return 0;
                if (getDiaLe(n, i) < 0)
                    i = 0;
                if (i == m_DiaIdx[n])
                    return 0;
            }
            {
                int dn;
                long lsa = 0;
                // From fs, walks to ts; meeting fs again or coming full circle gives 0. Passing
                // the current entry adds one rotation of getRotationDay days, since getArriveDT
                // wraps only by single days.
                for (j = i; ;)
                {
                    j = (j + 1) % 2048;
                    if (getDiaLe(n, j) < 0)
                        j = 0;
                    if (j == m_DiaIdx[n])
                        lsa = getRotationDay(n) * 5184000L;
                    if (i == j)
                        return 0;
                    dn = getDiaSt(n, j);
                    if (dn == ts)
                        break;
                    if (dn == fs)
                        return 0;
                }
                ret_l = getArriveDT(n, j) + lsa;
            }
            return ret_l;
		}

		public static  int searchFirstArrive( int fs,  int ts)
		{
			int i;
			int n = -1;
			long l, ll = 0;
			// Keeps the train with the smallest positive arrival; on a tie the one checked first,
			// the higher slot, stays; -1 if none.
			for( i = size() - 1; i >= 0; i--)
			{
				l = searchArrive( i, fs, ts);
                if (ll <= l && ll != 0)
                    continue;

                if (l <= 0)
                    continue;
				
				ll = l;
				n = i;
			}
			return n;
		}

		////////////////////////////////////////////////////////////////
		//
		//  SetForm

		// データ取得

		// トンネル相対進行距離[m]
		//
		public static  long getBrakingDistance( int n,  int ts)
		{
			return Sub.getBrakingDistance( getBreaking( n), m_SP[n], ts);
		}

		// 前方駅定義番号セット
		public static  void searchForm( int ti)
		{
            // A train with a form and distance left keeps them; -1 in m_NF forces a new search.
            if (m_NF[ti] != -1 && m_NP[ti] > 0)
                return;
            int fi = Form.searchIndex_rib(getRI(ti, 0), m_NF[ti]);
			m_NF[ti] = ( short) fi;
			// No form: run to the end of the rail at position 0.
			if ( fi < 0)
            {
                m_NP[ti] = Rail.length_um(getRI(ti, 0));
                return;
            }

            int n;
			n = Sub.getDiaIndex();
			m_di[ti] = ( short) n;

            searchForm_setNP( ti, fi);

            // Braking is planned only if the form has an entry for timetable n and is long enough
            // for the whole train.
            if (Form.getDD(fi, n) == 0 ||
			FoBuild.getFormTotalLength( fi) < length_cm( ti))
                return;
            searchForm_checkBD( ti, 1);
        }
		public static  void searchForm_setNP( int ti,  int fi)
		{
			// (form length + train length) / 2, plus the position on the rail at position 0, less
			// that rail's length. Form 1000, train 600 and position 300 on a 500-long rail give
			// 600.
			m_NP[ti] = Form.getLength_um( fi);
			m_NP[ti] += length_um(ti);
			m_NP[ti] /= 2;
			m_NP[ti] += getRP(ti, 0);
			m_NP[ti] -= Rail.length_um( getRI( ti, 0));
		}

		// ブレーキチェック
		public static  void searchForm_checkBD( int ti,  byte ac)
		{
			long bl;
			bl = getBrakingDistance( ti, 0);
			// If stopping would take the whole remaining distance or more, mode 5 brakes now.
			if( bl < m_NP[ti])
			{
				// Only below the limit too: at it, the train goes on to mode 4.
				if( ac != 0 && m_SP[ti] < m_timesc * 150 / 4 && m_SP[ti] < getMaxSP_um( ti))
					m_ac[ti] = 3;
				else
				{
					// m_NP now ends where braking must begin.
					m_ac[ti] = 4;
				    m_NP[ti] -= ( int) bl;

				}
			}
			else
				m_ac[ti] = 5;

		}

		//
		// (eraseAll, setAS4(s)) 列車と列車データ(DiaSender引数)間に矛盾が無いようにする
		//
		public static  void setAS4R()
		{
			int i;
			// Placed trains are registered with Train_rs and others erased, so each valid slot
			// matches its placement.
			for( i = size() - 1; i >= 0; i--)
			{
				if( isValid( i) == 0)
					continue;
				if( isArrange( i) != 0)
					Train_rs.setAS4R( obj[i].m_rs, getSpecLength( i));
				else
					Train_rs.eraseAS4R( obj[i].m_rs);
			}
		}

		public static  void eraseAS4( int ti,  int n)
		{
			Train_rs.eraseAS4( obj[ti].m_rs, (int) n);
		}

		public static  void setAS4( int ti,  int n,  int[] syx)
		{
			Train_rs.setAS4( obj[ti].m_rs, (int) n, syx);
		}

		// リストNoを直接TrainNo（車庫番号）に変換
		//
		public static int fromTRS(int rs)
        {
            // Maps a Train_rs element to the slot whose head index equals Train_rs.getSI of it; -1
            // if none.
            return searchIndex_rs(Train_rs.getSI(rs));
        }

        // 左位置 のTrainを検出。 0 <= y < ymax, 0< x < xmax
		public static  int[] searchIndex_myx(int my, int mx)
		{
			int i;
			int[] res = null;
			// Train_rs returns chain elements; after mapping them to slots, repeats from several
			// elements of one train are removed.
			res = Train_rs.searchIndex_myx(my, mx);
			for ( i = 0; i <res.Length; i++)
				res[i] = fromTRS( res[i]);
			return TUJLib.eraseRepeat( res);
		}

		// 左位置 のTrainを検出。 -512 <= sy < ymax*0x20, -512 < sx < xmax
		public static  int[] searchIndex_syx( int sy,  int sx)
		{
			int i;
			int[] res = null;
			res = Train_rs.searchIndex_syx( sy, sx);
			for ( i = 0; i < res.Length; i++)
				res[i] = fromTRS( res[i]);
			return TUJLib.eraseRepeat( res);
		}

		// rsを持つインデックスを見つける
        //
        public static int searchIndex_rs(int st)
        {
            int i;
            if (st < 0)
                return -1;
            // Linear search over valid slots; a negative st gives -1 at once.
            for (i = 0; i < size(); i++)
                if (isValid(i) != 0 && obj[i].m_rs == st)
                    return i;
            return -1;
        }

		public static  int searchStIndex( int n)
		{
			int i;
			// The rail index is masked with Rail.MASK before the form lookup.
			i = Form.searchIndex_ri( getRI( n, 0) & Rail.MASK);
			return i;
		}

		////////////////////////////////////////////////////////////////
		//
		// 初期化
		
        // 名義車両を売却
		//
		public static  void sell( int ti)
		{
			// Frees the slot only; unlike remove, the Train_rs chain is left.
			m_n[ti] = -1;
		}

		public static  void setNonPlacement( int ti)
		{
            // m_NF of -3 is the mark isArrange and isNonPlacement read.
            Heisoku.delTrain(ti);
            m_NP[ti] = 0;
            m_NF[ti] = -3;
            m_iPassenger[ti] = 0;
            Train_rs.setNonPlacement(obj[ti].m_rs);
		}

		public static  void setNonPlacement_Rail( int[] rn)
		{
			int i;
			// Only every fifth value, from index 0, is taken as a rail.
			for ( i = 0; i < rn.Length; i = i + 5)
				setNonPlacement_Rail( rn[i]);
		}
		
		public static  void setNonPlacement_Rail( int rn)
		{
			int i, j;

			// Every valid train with any element on rail rn, by either of its two masked rail
			// values, goes off the track; the walk goes on, so further matches call
			// setNonPlacement again.
			for ( i = 0; i < size(); i++)
			{
				if( isValid( i) == 0)
					continue;
				j = obj[i].m_rs;
				while( j != -1)
				{
					if( ( ( Train_rs.m_ari[j * 2] & Rail.MASK) == rn)
						|| ( ( Train_rs.m_ari[j * 2 + 1] & Rail.MASK) == rn))
						setNonPlacement( i);
					j = Train_rs.m_ac[j * 2 + 1];
				}

			}
		}

		////////////////////////////////////////////////////////////////

		public static  void setName( int n,  String s)
		{
			TUJLib.toByteAryNull( m_sName, n * 18, s, 18);
		}
		public static unsafe  void setName( int n, sbyte * s)
		{
			int i;
            // Free slots are skipped.
            if (isValid(n)== 0)
                return;
            // Copies up to 18 bytes, stopping after a 0 byte; a longer name fills the slot with no
            // terminator.
            for (i = 0; i < 18; i++)
            {
                m_sName[n * 18 + i] = *(s + i);
                if (*(s + i) == 0)
                    return;
            }
		}
		// setName( , string)
		public static  void setName( int n,  J_String s)
		{
			TUJLib.toByteAryNull( m_sName, n * 18, s, 18);
		}

		////////////////////////////////////////////////////////////////
		//
		// 配備先の線路から配備

		// @return false on fail
		//
		public static  byte setRail( int n,  int y,  int x, int rb)
		{
            // A negative rail code fails.
            if (rb < 0)
                return 0;
			var i = rb & Rail.MASK;
			// Registers slot n on the rail's block before Train_rs places the chain.
			Heisoku.setTI_Rail( i, n);
			Train_rs.setTrain( obj[n].m_rs,
				getSpecLength( n), rb, y, x);
			// Starts stopped in mode 0 and empty; the result of renewRZYX is not checked.
			m_SP[ n] = 0;
			m_ac[ n] = 0;
			m_iPassenger[ n] = 0;
			searchForm( n);
			renewRZYX( n);
			return 1;
		}

		public static  byte setRail( int n,  int z,  int y,  int x,  int w,  int v)
		{
			return setRail( n, y, x, Rail.getRB_rzyxwv( z, y, x, w, v));
		}

		public static  byte setRail( int n,  int y,  int x,  int w,  int v)
		{
			return setRail( n, y, x, Rail.getRB_ryxwv( y, x, w, v));
		}
		
		////////////////////////////////////////////////////////////////
		//
		// 内部処理

		// 有効なインデックスのサイズ
		//
		public static  int size()
		{
			// Slot count, free slots included.
			return m_n.Length;
		}

		// 添え字をインデックスに変換
		//
		public static  int toIndex( int a)
		{
			int i;
			// Maps a train number to its slot, -1 if none; an input of -1 finds the first free
			// slot, since free slots hold -1.
			for (i = 0; i < size(); i++)
				if ( m_n[i] == a)
					return i;
			return -1;
		}

		////////////////////////////////////////////////////////////////
		//
		// セーバー系

		// サイズ対応なので重い
		//
		public static  sbyte[] getAry_rc()
		{
			int i;
			sbyte[] ret_B = null;
			// Per-slot copies for saving; every obj entry must be non-null.
			ret_B = new sbyte[ obj.Length];
			for (i = 0; i < obj.Length; i++)
				ret_B[i] = obj[i].m_rc;
			return ret_B;
		}
		public static  short[] getAry_rs()
		{
			int i;
			short[] ret_B = null;
			ret_B = new short[ obj.Length];
			for (i = 0; i < obj.Length; i++)
				ret_B[i] = obj[i].m_rs;
			return ret_B;
		}

		public static  void setAry( int size)
		{
            int i;


			// Loading order: setAry sizes the arrays and fills obj with empty trains, then
			// setAry_rc and setAry_rs set their fields.
			resize( size);
			for( i = 0; i < size; i++)
				obj[ i] = new Train();
		}
		public static  void setAry_rc( sbyte[] src)
		{
			int i;
			// src must not be longer than obj.
			for ( i = 0; i < src.Length; i++)
				obj[ i].m_rc = src[i];
		}
		public static  void setAry_rs( short[] src)
		{
			int i;
			for ( i = 0; i < src.Length; i++)
				obj[ i].m_rs = src[i];
		}
	}
}
