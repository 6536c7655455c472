
/*
 * Keeps every station in parallel static arrays indexed by station number, where m_y = -1 marks a
 * free slot and m_PLM below zero marks a yard. Stations are found or created when platforms
 * (FoBuild through Form) and station buildings (StBuild) are added, and each new one gets an
 * automatic name in an 18-byte slot of m_sName. A separate mesh index (m_my, m_mx, m_mi) maps map
 * cells to station numbers for lookups. After buildings are removed, checkStation moves or frees
 * the owning station and renewMesh rebuilds that index from all valid buildings.
 */
namespace melbedor
{
	internal partial class Station
	{
		/// <summary>
		/// Cap on slot indices: add refuses when the first free slot would be at or past this
		/// value.
		/// </summary>
		public static int m_max;
		public static short[] m_y;
		public static short[] m_x;
		public static int[] m_PDH;
		public static int[] m_PDO;
		public static int[] m_PLM;
		public static int[] m_PTM;
		public static sbyte[] m_sName;
		public static WaitingRide[] m_wrT;
		/// <summary>
		/// Per-station char arrays filled lazily by getNameCA; each setName clears the entry so it
		/// is made again from the new name.
		/// </summary>
		public static char[][] m_wcjName;
		/// <summary>
		/// Mesh index: entry i maps cell (m_my[i], m_mx[i]) to station m_mi[i]; setMesh keeps at
		/// most one entry per cell.
		/// </summary>
		public static int[] m_my;
		public static int[] m_mx;
		public static int[] m_mi;
		/// <summary>
		/// Base names for an 8 by 8 grid of map areas, row by row; setNameAuto reads index (7 -
		/// areaY) * 8 + areaX, so all 64 entries are reachable.
		/// </summary>
		public static string[] m_sPlaceName = new string[]
		{
			"坂戸",
			"桶川",
			"上尾",
			"蓮田",
			"久喜",
			"春日部",
			"野田",
			"つくば",
			"高麗川",
			"狭山",
			"川越",
			"大宮",
			"岩槻",
			"越谷",
			"三郷",
			"守谷",
			"飯能",
			"入間",
			"志木",
			"与野",
			"浦和",
			"草加",
			"八潮",
			"流山",
			"羽村",
			"所沢",
			"朝霞",
			"戸田",
			"川口",
			"竹ノ塚",
			"流山",
			"柏",
			"拝島",
			"村山",
			"練馬",
			"板橋",
			"赤羽",
			"千住",
			"松戸",
			"鎌ヶ谷",
			"立川",
			"国分寺",
			"三鷹",
			"中野",
			"池袋",
			"上野",
			"市川",
			"船橋",
			"日野",
			"府中",
			"調布",
			"代々木",
			"新宿",
			"日本橋",
			"亀戸",
			"葛西",
			"多摩",
			"稲城",
			"狛江",
			"世田谷",
			"渋谷",
			"品川",
			"木場",
			"浦安"
		};
		/// <summary>
		/// Name affixes for setNameAuto: indices 0 to 4 go before the base name, 5 to 7 after it.
		/// </summary>
		public static string[] m_sPlaceAdd = new string[]
		{
			"新",
			"上",
			"中",
			"下",
			"武蔵",
			"本町",
			"公園",
			"台"
		};
		/// <summary>
		/// Finds the lowest free slot first and returns -1 when it is at or past m_max, even if a
		/// station already stands at (y, x). Otherwise an existing valid station at that cell is
		/// returned as is; else the slot is filled, growing the arrays by one when no slot was
		/// free. A yard gets m_PLM = -1 and m_PDH = 0 in place of 0 and 100. The name is set last
		/// because setNameAuto checks isYard.
		/// </summary>
		public static int @add(byte yard, int y, int x)
		{
			int i = 0;
			while(i < Station.size())
			{
				if(Station.m_y[i] == -1)
				{
					break;
				}
				i++;
			}
			int result;
			if(i >= Station.m_max)
			{
				result = -1;
			}
			else
			{
				for(int j = 0; j < Station.size(); j++)
				{
					if(Station.isValid(j) != 0 && (int)Station.m_y[j] == y && (int)Station.m_x[j] == x)
					{
						result = j;
						return result;
					}
				}
				if(i == Station.size())
				{
					Station.resize(i + 1);
				}
				Station.m_y[i] = (short)y;
				Station.m_x[i] = (short)x;
				Station.m_PLM[i] = 0;
				Station.m_PTM[i] = 0;
				Station.m_PDH[i] = 100;
				Station.m_PDO[i] = 0;
				if(yard != 0)
				{
					Station.m_PLM[i] = -1;
					Station.m_PDH[i] = 0;
				}
				Station.setNameAuto(i, y, x);
				result = i;
			}
			return result;
		}
		/// <summary>
		/// With si below zero, reuses a station near the rail from (fy, fx) to (ty, tx) or creates
		/// one; the new platform's cells are then put in the mesh index and its FoBuild index is
		/// returned.
		/// </summary>
		public static int addFoBuild(byte yard, int ri, int fz, int fy, int fx, int tz, int ty, int tx, int si, int fi, int gym)
		{
			if(si < 0)
			{
				si = Station.getStIndexNeighbor(yard, fz, fy, fx, tz, ty, tx);
			}
			return Station.setMeshFo(Form.addFoBuild(yard, si, fi, ri, fz, fy, fx, tz, ty, tx, gym));
		}
		/// <summary>
		/// With st below zero, finds or creates the station at cell (my, mx). Returns -1 if
		/// StBuild.add fails; otherwise the station's anchor moves to the new building when no
		/// building stands at the old anchor, and the building's cell goes into the mesh index.
		/// </summary>
		public static int addStBuild(byte yard, int my, int mx, int st, int gym)
		{
			if(st < 0)
			{
				st = Station.add(yard, my, mx);
			}
			int result;
			int sbi = StBuild.add(my, mx, st, gym);
			if(sbi < 0)
			{
				return -1;
			}
			if(StBuild.searchIndex((int)Station.m_y[st], (int)Station.m_x[st]) < 0)
			{
				Station.m_y[st] = (short)my;
				Station.m_x[st] = (short)mx;
			}
			result = Station.setMeshSB(sbi);
			return result;
		}
		public static void addWaitingRide(int n, int tr)
		{
			Station.m_wrT[n].addTraveler(tr);
		}
		public static void delWaitingRide(int n, int tr)
		{
			Station.m_wrT[n].delTraveler(tr);
		}
		public static int count()
		{
			int num = 0;
			for(int i = Station.size() - 1; i >= 0; i--)
			{
				if(Station.isValid(i) != 0)
				{
					num++;
				}
			}
			return num;
		}
		public static int countNoYard()
		{
			int num = 0;
			for(int i = Station.size() - 1; i >= 0; i--)
			{
				if(Station.isValid(i) != 0 && Station.isYard(i) == 0)
				{
					num++;
				}
			}
			return num;
		}
		public static int countYard()
		{
			int num = 0;
			for(int i = Station.size() - 1; i >= 0; i--)
			{
				if(Station.isValid(i) != 0 && Station.isYard(i) != 0)
				{
					num++;
				}
			}
			return num;
		}
		/// <summary>
		/// Returns a flat array of (station index, waiting count) pairs for valid stations, ordered
		/// by TUJLib.sortAry over records of two values.
		/// </summary>
		public static int[] getList()
		{
			int[] array = null;
			array = new int[0];
			for(int i = 0; i < Station.size(); i++)
			{
				if(Station.isValid(i) != 0)
				{
					array = TUJLib.arrayadd(array, i, Station.getWaitingNum(i));
				}
			}
			return TUJLib.sortAry(array, 2, 1, 1);
		}
		/// <summary>
		/// The smaller of the station building and platform values for station n.
		/// </summary>
		public static int getGYM(int n)
		{
			int result;
			if(StBuild.getGYM_si(n) < Form.getGYM_si(n))
			{
				result = StBuild.getGYM_si(n);
			}
			else
			{
				result = Form.getGYM_si(n);
			}
			return result;
		}
		public static int getValue(int n, int ym)
		{
			return StBuild.getValue_si(n, ym) + Form.getValue_si(n, ym);
		}
		/// <summary>
		/// The station's 18-byte name slot; the text ends at its first zero byte.
		/// </summary>
		public static J_String getName(int n)
		{
			return new J_String(Station.m_sName, n * 18, 18);
		}
		/// <summary>
		/// Name of the lowest-numbered valid station anchored at cell (my, mx), or null when none
		/// is.
		/// </summary>
		public static J_String getName(int my, int mx)
		{
			int[] array = null;
			array = Station.searchIndex_myx(my, mx);
			J_String result;
			if(array.Length > 0)
			{
				result = Station.getName(array[0]);
			}
			else
			{
				result = null;
			}
			return result;
		}
		/// <summary>
		/// Converts once and caches the result; setName clears the cache.
		/// </summary>
		public static char[] getNameCA(int n)
		{
			if(Station.m_wcjName[n] == null)
			{
				Station.m_wcjName[n] = Station.getName(n).toCharArray();
			}
			return Station.m_wcjName[n];
		}
		/// <summary>
		/// Copies all 18 name bytes and writes a zero at cp[18], so cp must have room for 19 bytes.
		/// </summary>
		public static unsafe sbyte* getNamecp(sbyte* cp, int n)
		{
			for(int i = 0; i < 18; i++)
			{
				cp[i] = Station.m_sName[n * 18 + i];
			}
			cp[18] = 0;
			return cp;
		}
		public static J_String getName_Form(int n)
		{
			return Station.getName((int)Form.m_st[n]);
		}
		/// <summary>
		/// Centre of the station's anchor cell in finer units where one cell spans Map.m_ms; with
		/// m_ms 16 and m_y 3, the y value is 3 * 16 + 8 = 56.
		/// </summary>
		public static int[] getRYX(int i)
		{
			int[] array = null;
			array = new int[2];
			array[0] = (int)Station.m_y[i] * Map.m_ms + Map.m_ms / 2;
			array[1] = (int)Station.m_x[i] * Map.m_ms + Map.m_ms / 2;
			return array;
		}
		/// <summary>
		/// Same centre as getRYX, y then x, packed by TUJLib.toLong.
		/// </summary>
		public static long getRYXq(int i)
		{
			int x = (int)Station.m_y[i] * Map.m_ms + Map.m_ms / 2;
			int y = (int)Station.m_x[i] * Map.m_ms + Map.m_ms / 2;
			return TUJLib.toLong(x, y);
		}
		/// <summary>
		/// Checks the cells used by the rail between the two points, widened by Sub.extendMesh9,
		/// and returns the first station found in the mesh index. If none is found, creates a
		/// station at the midpoint cell: with fy 100, ty 140 and Map.m_ms 16, the row is 120 / 16 =
		/// 7. The z values are not used.
		/// </summary>
		public static int getStIndexNeighbor(byte yard, int fz, int fy, int fx, int tz, int ty, int tx)
		{
			int[] array = null;
			int result;
			array = Sub.getUseMeshRail(fy, fx, ty, tx, 19);
			array = Sub.extendMesh9(array);
			for(int i = 0; i < array.Length; i += 2)
			{
				int[] found = Station.searchStIndex_myx(array[i], array[i + 1]);
				if(found.Length > 0)
				{
					result = found[0];
					return result;
				}
			}
			result = Station.add(yard, (fy + ty) / 2 / Map.m_ms, (fx + tx) / 2 / Map.m_ms);
			return result;
		}
		/// <summary>
		/// Non-yard valid stations whose anchor lies within Manhattan distance len of (my, mx),
		/// listed from the highest index down; with len 2, a station 1 row and 1 column away is
		/// included, one 2 rows and 1 column away is not.
		/// </summary>
		public static int[] getStList(int my, int mx, int len)
		{
			int[] array = null;
			array = new int[0];
			int i;
			for(i = Station.size() - 1; i >= 0; i--)
			{
				if(Station.isValid(i) != 0)
				{
					if(Station.isYard(i) == 0)
					{
						if((double)FastMath.abs(my - (int)Station.m_y[i]) + (double)FastMath.abs(mx - (int)Station.m_x[i]) <= (double)(float)len)
						{
							array = TUJLib.arrayadd(array, i);
						}
					}
				}
			}
			return array;
		}
		public static int getWaitingNum(int n)
		{
			return Station.m_wrT[n].getNum();
		}
		/// <summary>
		/// Returns 1 when a station building stands at (y, x) and its station is the
		/// lowest-numbered station anchored at that same cell.
		/// </summary>
		public static byte isOriginStBuild(int y, int x)
		{
			int[] array = null;
			array = StBuild.searchStIndex(y, x);
			byte result;
			if(array.Length == 0)
			{
				result = 0;
			}
			else
			{
				int num = array[0];
				array = Station.searchIndex_myx(y, x);
				if(array.Length > 0 && num == array[0])
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
			return result;
		}
		/// <summary>
		/// A slot is valid when it is in range and m_y is not -1; m_x is not checked.
		/// </summary>
		public static byte isValid(int i)
		{
			byte result;
			if(i < 0 || Station.size() <= i)
			{
				result = 0;
			}
			else if(Station.m_y[i] != -1)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// No range check: n must index the arrays.
		/// </summary>
		public static byte isYard(int n)
		{
			byte result;
			if(Station.m_PLM[n] < 0)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public static byte isYard_fi(int fi)
		{
			return Form.isYard(fi);
		}
		/// <summary>
		/// Removes every station anchored at (y, x); see the array overload for the result.
		/// </summary>
		public static int[] remove(int y, int x)
		{
			return Station.remove(Station.searchIndex_myx(y, x));
		}
		/// <summary>
		/// Frees the slot (m_y = -1, as add looks for). Returns 0 when n is no valid station.
		/// </summary>
		public static byte remove(int n)
		{
			if(Station.isValid(n) == 0)
			{
				return 0;
			}
			Station.m_y[n] = -1;
			Station.m_x[n] = -1;
			return 1;
		}
		/// <summary>
		/// Removes each listed station and overwrites with -1, in the given array, the entries that
		/// were not valid; returns that same array.
		/// </summary>
		public static int[] remove(int[] ia)
		{
			for(int i = ia.Length - 1; i >= 0; i--)
			{
				if(Station.remove(ia[i]) == 0)
				{
					ia[i] = -1;
				}
			}
			return ia;
		}
		public static void remove_rail(int ri)
		{
			Station.checkStation(Form.remove_rail(ri));
		}
		/// <summary>
		/// Re-anchors station n only when it is the lowest-numbered valid station at its anchor
		/// cell; an invalid n is ignored.
		/// </summary>
		public static void checkStation(int n)
		{
			int[] array = null;
			if(Station.isValid(n) == 0)
			{
				return;
			}
			array = Station.searchIndex_myx((int)Station.m_y[n], (int)Station.m_x[n]);
			if(array.Length == 0 || array[0] == n)
			{
				Station.changeStation(n);
			}
		}
		/// <summary>
		/// The station is looked up before the platform is removed, while the search can still find
		/// it; afterwards it is re-anchored or freed and the mesh index rebuilt. Returns
		/// Form.removeFoBuild's result.
		/// </summary>
		public static int removeFoBuild(int fz, int fy, int fx, int tz, int ty, int tx)
		{
			int result;
			int st = Station.searchStIndex(fz, fy, fx);
			int num = Form.removeFoBuild(fz, fy, fx, tz, ty, tx);
			Station.checkStation(st);
			Station.renewMesh();
			result = num;
			return result;
		}
		/// <summary>
		/// Same order as removeFoBuild, with the platform found by rail index.
		/// </summary>
		public static int removeFoBuild_rail(int ri)
		{
			int result;
			int st = Station.searchStIndex_rail(ri);
			int num = Form.removeFoBuild_rail(ri);
			Station.checkStation(st);
			Station.renewMesh();
			result = num;
			return result;
		}
		/// <summary>
		/// Station ids at (y, x) are read before the building is removed. The station is
		/// re-anchored only if its anchor was the removed building's cell; the mesh index is
		/// rebuilt in every case.
		/// </summary>
		public static int removeStBuild(int y, int x)
		{
			int result;
			int[] array = null;
			array = StBuild.searchStIndex(y, x);
			int num = StBuild.remove(y, x);
			if(array.Length > 0 && (int)Station.m_y[array[0]] == y && (int)Station.m_x[array[0]] == x)
			{
				Station.changeStation(array[0]);
			}
			Station.renewMesh();
			result = num;
			return result;
		}
		/// <summary>
		/// Rebuilds the mesh index from scratch: platform cells first, then station building cells,
		/// so where both cover a cell the building's station wins, because setMesh overwrites an
		/// existing entry.
		/// </summary>
		public static void renewMesh()
		{
			Station.m_my = null;
			Station.m_mx = null;
			Station.m_mi = null;
			Station.renewMeshFo();
			Station.renewMeshSB();
		}
		public static void renewMeshFo()
		{
			for(int i = FoBuild.size() - 1; i >= 0; i--)
			{
				if(FoBuild.isValid(i) != 0)
				{
					Station.setMeshFo(i);
				}
			}
		}
		public static void renewMeshSB()
		{
			for(int i = StBuild.size() - 1; i >= 0; i--)
			{
				if(StBuild.isValid(i) != 0)
				{
					Station.setMeshSB(i);
				}
			}
		}
		/// <summary>
		/// Index of the mesh entry for cell (my, mx), or -1 when there is none or the index is
		/// empty.
		/// </summary>
		public static int searchMesh(int my, int mx)
		{
			int result;
			if(Station.m_my == null)
			{
				result = -1;
			}
			else
			{
				for(int i = Station.m_my.Length - 1; i >= 0; i--)
				{
					if(Station.m_my[i] == my && Station.m_mx[i] == mx)
					{
						result = i;
						return result;
					}
				}
				result = -1;
			}
			return result;
		}
		public static void setMesh(int[] myx, int mi)
		{
			if(myx == null)
			{
				return;
			}
			for(int i = myx.Length - 2; i >= 0; i -= 2)
			{
				Station.setMesh(myx[i], myx[i + 1], mi);
			}
		}
		/// <summary>
		/// Updates the cell's entry if there is one, else appends a new entry to all three arrays,
		/// keeping them the same length.
		/// </summary>
		public static void setMesh(int my, int mx, int mi)
		{
			if(Station.setMesh(Station.searchMesh(my, mx), mi) != 0)
			{
				return;
			}
			Station.m_my = TUJLib.arrayadd(Station.m_my, my);
			Station.m_mx = TUJLib.arrayadd(Station.m_mx, mx);
			Station.m_mi = TUJLib.arrayadd(Station.m_mi, mi);
		}
		/// <summary>
		/// Returns 0 for an out-of-range i, including -1 from searchMesh, so the caller appends
		/// instead.
		/// </summary>
		public static byte setMesh(int i, int mi)
		{
			byte result;
			if(i < 0 || i >= Station.m_mi.Length)
			{
				result = 0;
			}
			else
			{
				Station.m_mi[i] = mi;
				result = 1;
			}
			return result;
		}
		/// <summary>
		/// Maps each cell used by platform fbi to the station of the Form it belongs to.
		/// </summary>
		public static int setMeshFo(int fbi)
		{
			Station.setMesh(FoBuild.getUseMesh(fbi), (int)Form.m_st[(int)FoBuild.m_fo[fbi]]);
			return fbi;
		}
		public static int setMeshSB(int sbi)
		{
			StBuild stBuild = null;
			stBuild = StBuild.obj[sbi];
			Station.setMesh((int)stBuild.m_my, (int)stBuild.m_mx, (int)stBuild.m_st);
			return sbi;
		}
		/// <summary>
		/// Moves station n's anchor to one of its station buildings if it has any; else to the cell
		/// holding the centre of its first platform, where a centre of 200 with Map.m_ms 16 gives
		/// 12.5, cut to 12; else frees the station.
		/// </summary>
		public static void changeStation(int n)
		{
			int[] array = null;
			int num = StBuild.searchStation(n);
			if(num != -1)
			{
				Station.m_y[n] = StBuild.obj[num].m_my;
				Station.m_x[n] = StBuild.obj[num].m_mx;
				return;
			}
			array = Form.searchFoBuild_Station(n);
			if(array != null)
			{
				Station.m_y[n] = (short)((double)FoBuild.getCY(array[0]) / (double)Map.m_ms);
				Station.m_x[n] = (short)((double)FoBuild.getCX(array[0]) / (double)Map.m_ms);
				return;
			}
			Station.remove(n);
		}
		/// <summary>
		/// resize() runs first so that m_wrT has an entry for every index the loop touches.
		/// </summary>
		public static void clearWaitingRide()
		{
			Station.resize();
			for(int i = Station.size() - 1; i >= 0; i--)
			{
				Station.m_wrT[i].clearTraveler();
			}
		}
		/// <summary>
		/// Grows or shrinks all per-station arrays to i stations; m_sName takes 18 bytes per
		/// station.
		/// </summary>
		public static void resize(int i)
		{
			Station.m_y = TUJLib.arrayresize(Station.m_y, i);
			Station.m_x = TUJLib.arrayresize(Station.m_x, i);
			Station.m_PDH = TUJLib.arrayresize(Station.m_PDH, i);
			Station.m_PDO = TUJLib.arrayresize(Station.m_PDO, i);
			Station.m_PLM = TUJLib.arrayresize(Station.m_PLM, i);
			Station.m_PTM = TUJLib.arrayresize(Station.m_PTM, i);
			Station.m_sName = TUJLib.arrayresize(Station.m_sName, i * 18);
			Station.m_wrT = Station.arrayresize(Station.m_wrT, i);
			Station.m_wcjName = TUJLib.jagresize(Station.m_wcjName, i);
		}
		/// <summary>
		/// Brings m_wrT and m_wcjName to size() when their length differs, without touching the
		/// other arrays.
		/// </summary>
		public static void resize()
		{
			if(Station.m_wrT == null || Station.m_wrT.Length != Station.size())
			{
				Station.m_wrT = Station.arrayresize(Station.m_wrT, Station.size());
			}
			if(Station.m_wcjName == null || Station.m_wcjName.Length != Station.size())
			{
				Station.m_wcjName = TUJLib.jagresize(Station.m_wcjName, Station.size());
			}
		}
		/// <summary>
		/// Keeps the existing objects up to the smaller of the two lengths and fills every further
		/// slot with a new WaitingRide, so no entry is null.
		/// </summary>
		public static WaitingRide[] arrayresize(WaitingRide[] src, int length)
		{
			WaitingRide[] array = null;
			array = new WaitingRide[length];
			int num = 0;
			if(src != null)
			{
				if(src.Length < length)
				{
					num = src.Length;
				}
				else
				{
					num = length;
				}
				for(int i = 0; i < num; i++)
				{
					array[i] = src[i];
				}
			}
			for(int j = num; j < length; j++)
			{
				array[j] = new WaitingRide();
			}
			return array;
		}
		/// <summary>
		/// Valid stations whose anchor is at (my, mx), in ascending index order; several may share
		/// a cell.
		/// </summary>
		public static int[] searchIndex_myx(int my, int mx)
		{
			int[] array = null;
			array = new int[0];
			for(int i = 0; i < Station.size(); i++)
			{
				if(Station.isValid(i) != 0)
				{
					if((int)Station.m_y[i] == my && (int)Station.m_x[i] == mx)
					{
						array = TUJLib.arrayadd(array, i);
					}
				}
			}
			return array;
		}
		/// <summary>
		/// Index of the highest-numbered valid station whose first 18 name bytes compare equal to
		/// s, or -1.
		/// </summary>
		public static int searchIndex_Name(J_String s)
		{
			int result;
			for(int i = Station.size() - 1; i >= 0; i--)
			{
				if(Station.isValid(i) != 0 && TUJLib.m_strncmp(Station.m_sName, i * 18, s.getBytes(), 0, 18) == 0)
				{
					result = i;
					return result;
				}
			}
			result = -1;
			return result;
		}
		/// <summary>
		/// Prefers a station building at the point; otherwise asks the platform found there for its
		/// station.
		/// </summary>
		public static int searchStIndex(int z, int y, int x)
		{
			int num = StBuild.searchStIndex(z, y, x);
			int result;
			if(num >= 0)
			{
				result = num;
			}
			else
			{
				num = FoBuild.searchFoIndex(z, y, x);
				result = Form.getSt(num);
			}
			return result;
		}
		public static int[] searchStIndex_gyx(int gy, int gx)
		{
			int[] array = null;
			int[] formList = null;
			array = StBuild.searchStIndex_gyx(gy, gx);
			formList = Form.searchStIndex_gyx(gy, gx);
			return TUJLib.arrayadd(array, formList);
		}
		/// <summary>
		/// Concatenates the lookups for each (my, mx) pair, last pair first.
		/// </summary>
		public static int[] searchStIndex_myx(int[] myx)
		{
			int[] array = null;
			array = new int[0];
			for(int i = myx.Length - 2; i >= 0; i -= 2)
			{
				array = TUJLib.arrayadd(array, Station.searchStIndex_myx(myx[i], myx[i + 1]));
			}
			return array;
		}
		/// <summary>
		/// Looks the cell up in the mesh index rather than in station anchors; since setMesh keeps
		/// one entry per cell, the result holds at most one station.
		/// </summary>
		public static int[] searchStIndex_myx(int my, int mx)
		{
			int[] array = null;
			array = new int[0];
			int[] result;
			if(Station.m_mi == null)
			{
				result = array;
			}
			else
			{
				for(int i = Station.m_mi.Length - 1; i >= 0; i--)
				{
					if(Station.m_my[i] == my && Station.m_mx[i] == mx)
					{
						array = TUJLib.arrayadd(array, Station.m_mi[i]);
					}
				}
				result = array;
			}
			return result;
		}
		/// <summary>
		/// As the overload above, but returns the station number directly, or -1.
		/// </summary>
		public static int searchStIndex_myx_0(int my, int mx)
		{
			int result;
			if(Station.m_mi == null)
			{
				result = -1;
			}
			else
			{
				for(int i = Station.m_mi.Length - 1; i >= 0; i--)
				{
					if(Station.m_my[i] == my && Station.m_mx[i] == mx)
					{
						result = Station.m_mi[i];
						return result;
					}
				}
				result = -1;
			}
			return result;
		}
		public static int searchStIndex_rail(int ri)
		{
			return Form.getSt_fb(FoBuild.searchIndex_rail(ri));
		}
		/// <summary>
		/// Copies up to 18 bytes and stops after the first zero, which is copied too; later bytes
		/// of the slot keep their old values.
		/// </summary>
		public static unsafe void setName(int n, sbyte* s)
		{
			if(Station.isValid(n) == 0)
			{
				return;
			}
			// The name cache of getNameCA is made again from the new name.
			Station.m_wcjName[n] = null;
			for(int i = 0; i < 18; i++)
			{
				Station.m_sName[n * 18 + i] = s[i];
				if(s[i] == 0)
				{
					return;
				}
			}
		}
		public static void setName(int n, string s)
		{
			Station.m_wcjName[n] = null;
			TUJLib.toByteAryNull(Station.m_sName, n * 18, s, 18);
		}
		public static void setName(int n, J_String s)
		{
			Station.m_wcjName[n] = null;
			TUJLib.toByteAryNull(Station.m_sName, n * 18, s, 18);
		}
		/// <summary>
		/// Picks a name for station n from the map area of cell (y, x), trying in turn the area's
		/// base name, a direction prefix plus it, each affix in Sub.RND_getAry(8) order, and then
		/// the base name with a rising block number and fixed suffix, until no valid station has
		/// the name. Yards get a fixed suffix, which only the first try keeps. For a map 64 rows
		/// high, y 10 gives areaY 1 and row 6 of m_sPlaceName.
		/// </summary>
		public static void setNameAuto(int n, int y, int x)
		{
			J_String name = null;
			int areaY = y * 8 / Map.m_my;
			int areaX = x * 8 / Map.m_mx;
			int placeIndex = (7 - areaY) * 8 + areaX;
			name = new J_String();
			name.op_Assign(Station.m_sPlaceName[placeIndex]);
			if(Station.isYard(n) != 0)
			{
				name.op_AdditionAssignment("操車場");
			}
			if(Station.searchIndex_Name(new J_String(name)) < 0)
			{
				Station.setName(n, name);
				return;
			}
			// Offset from the area's centre: with Map.m_my 64, areaY 1 and y 10, dy = 10 - 8 - 4 =
			// -2. The axis with the larger offset picks the prefix, and ties go to x.
			int dy = y - areaY * Map.m_my / 8 - Map.m_my / 16;
			int dx = x - areaX * Map.m_mx / 8 - Map.m_mx / 16;
			if(TUJLib.abs(dy) > TUJLib.abs(dx))
			{
				if(dy > 0)
				{
					name.op_Assign("北");
				}
				else
				{
					name.op_Assign("南");
				}
			}
			else if(dx > 0)
			{
				name.op_Assign("東");
			}
			else
			{
				name.op_Assign("西");
			}
			name.op_AdditionAssignment(Station.m_sPlaceName[placeIndex]);
			if(Station.searchIndex_Name(new J_String(name)) < 0)
			{
				Station.setName(n, name);
				return;
			}
			int[] array = null;
			array = Sub.RND_getAry(8);
			for(int i = 0; i < 8; i++)
			{
				int addIndex = array[i];
				if(addIndex < 5)
				{
					name.op_Assign(Station.m_sPlaceAdd[addIndex]);
					name.op_AdditionAssignment(Station.m_sPlaceName[placeIndex]);
				}
				else
				{
					name.op_Assign(Station.m_sPlaceName[placeIndex]);
					name.op_AdditionAssignment(Station.m_sPlaceAdd[addIndex]);
				}
				if(Station.searchIndex_Name(new J_String(name)) < 0)
				{
					Station.setName(n, name);
					return;
				}
			}
			// Ends only once a free name is found; block counts up from 1.
			int block = 1;
			while(true)
			{
				name.op_Assign(Station.m_sPlaceName[placeIndex]);
				name.op_AdditionAssignment(block);
				name.op_AdditionAssignment("丁目");
				if(Station.searchIndex_Name(new J_String(name)) < 0)
				{
					break;
				}
				block++;
			}
			Station.setName(n, name);
		}
		/// <summary>
		/// Moves the anchor of a valid station; other slots are ignored.
		/// </summary>
		public static void setYX(int n, int y, int x)
		{
			if(Station.isValid(n) == 0)
			{
				return;
			}
			Station.m_y[n] = (short)y;
			Station.m_x[n] = (short)x;
		}
		/// <summary>
		/// Requires m_y to be allocated; there is no null check.
		/// </summary>
		public static int size()
		{
			return Station.m_y.Length;
		}
	}
}
