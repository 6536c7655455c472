partial class Put3D {
	/// <summary>
	/// Per-level caches of built block objects for block sizes 1, 2, 4 and 8. init sizes them 1024,
	/// 256, 64 and 16, which is a square 32, 16, 8 and 4 wide. getIndex wraps block coordinates
	/// into that square, so a slot may hold a block far from the one asked for.
	/// </summary>
	public static Put3D[] obj;
	public static Put3D[] ob2;
	public static Put3D[] ob4;
	public static Put3D[] ob8;
	/// <summary>
	/// Nonzero when normals are wanted. It is passed as nor when a block's models are added, and it
	/// shapes the placeholder quad in render. Changing it through start or clear discards every
	/// cached object.
	/// </summary>
	public static byte s_bNormal;
	public static Graphics3D s_g3;
	public static TUTexture s_tex;
	/// <summary>
	/// Passed unchanged to every getListBYX call in addObject3D, together with the block
	/// coordinates and the block size.
	/// </summary>
	public static int[] s_exclusion;
	/// <summary>
	/// Side length of a level-1 block in world units; a level-bs block spans bs times as much.
	/// </summary>
	public static int s_iBlockSize;
	/// <summary>
	/// Center of view in level-1 block coordinates, set together with s_iCY by setCYX from world
	/// coordinates.
	/// </summary>
	public static int s_iCX;
	public static int s_iCY;
	/// <summary>
	/// View radius in level-1 blocks; getPFY to getPTX and getScopeLength derive the visible range
	/// from it.
	/// </summary>
	public static int s_iScope;
	public static byte s_bRepaint;
	public static byte s_iCreate;
	public static TU3D s_3dGround;
	public static TU3D s_3dStBuild;
	public static TU3D s_3dTanbo;
	public static TU3D s_3dWoods;
	public static TU3D s_3dRoadH;
	public static TU3D s_3dRoadL;
	public static TU3D s_3dRoadT;
	public static TU3D s_3dRoadC;
	public static TU3D s_3dPoleH;
	public static TU3D s_3dPoleL;
	public static TU3D[] s_3dHouse;
	public static TU3D[] s_3dOffice;
	/// <summary>
	/// Creation queues per level, with the same sizes and slot layout as the caches. A slot holds
	/// -1 when empty, or a block ID from getID that waits to be built by create(bs, cnt).
	/// </summary>
	public static int[] s_iaCreate1;
	public static int[] s_iaCreate2;
	public static int[] s_iaCreate4;
	public static int[] s_iaCreate8;
	/// <summary>
	/// Merged model group of this block. At level 1 it holds the models placed inside the block; at
	/// larger levels it is assembled from the four child groups one level down.
	/// </summary>
	public TU3DGroup m_3dg;
	/// <summary>
	/// Block row, column and level (1, 2, 4 or 8) of this object; getObj compares the row and
	/// column to detect a wrapped slot.
	/// </summary>
	public int m_iBY;
	public int m_iBX;
	public int m_iBS;
	/// <summary>
	/// Builds the content at once with the current s_bNormal. For bs above 1 the four children must
	/// already be cached, which newObj checks before it calls this.
	/// </summary>
	public Put3D(int by, int bx, int bs) {
		this.create(s_bNormal, by, bx, bs);
	}
	/// <summary>
	/// Empties every cache level and records the new normals flag; the creation queues are left as
	/// they are. init must have run, since each array's Length is read.
	/// </summary>
	public static void clear(byte nor) {
		s_bNormal = nor;
		for (int i = obj.Length - 1; i >= 0; i = i - 1) {
			obj[i] = null;
		}
		for (int i = ob2.Length - 1; i >= 0; i = i - 1) {
			ob2[i] = null;
		}
		for (int i = ob4.Length - 1; i >= 0; i = i - 1) {
			ob4[i] = null;
		}
		for (int i = ob8.Length - 1; i >= 0; i = i - 1) {
			ob8[i] = null;
		}
		setScope(s_iScope);
	}
	/// <summary>
	/// Collects everything drawn in a level-1 block: road tiles first, then the lists for station
	/// buildings, for types 5 and 6, for building types 28 to 39 as houses 0 to 11, and for types
	/// 40 to 51 as offices 0 to 11. Every list entry becomes one placed copy of the matching model.
	/// </summary>
	public void addObject3D(byte nor) {
		addObject3DGround(nor, m_iBY, m_iBX);
		addObject3D(s_3dStBuild, nor, StBuild.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion));
		addObject3D(s_3dTanbo, nor, BaseBuildEx.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, 5));
		addObject3D(s_3dWoods, nor, BaseBuildEx.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, 6));
		for (int i = 0; i < 12; i = i + 1) {
			addObject3D(s_3dHouse[i], nor, Building.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, i + 28));
		}
		for (int i = 0; i < 12; i = i + 1) {
			addObject3D(s_3dOffice[i], nor, Building.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, i + 40));
		}
	}
	/// <summary>
	/// Adds the road tiles of this block. A road type minus 11 is the mask of its connected sides
	/// (bit d4: 0 east, 1 south, 2 west, 3 north); each model is drawn for sides east-west (RoadH),
	/// east-south (RoadL), all but north (RoadT) or all four (RoadC) and turned by 90 degrees per
	/// step, since a quarter turn takes side d4 to d4 + 1.
	/// </summary>
	public void addObject3DGround(byte nor, int by, int bx) {
		// Map cells covered by the block run from fy up to, but not including, ty. With
		// s_iBlockSize 400 and cell size Map.m_ms 100, block row 2 covers rows 8 to 11; the loop
		// bounds also stop at the map edge.
		int fy = by * s_iBlockSize / Map.m_ms;
		int fx = bx * s_iBlockSize / Map.m_ms;
		int ty = (by + 1) * s_iBlockSize / Map.m_ms;
		int tx = (bx + 1) * s_iBlockSize / Map.m_ms;
		for (int my = fy; my < ty && my < Map.m_my; my = my + 1) {
			for (int mx = fx; mx < tx && mx < Map.m_mx; mx = mx + 1) {
				if (Map.isRoad(my, mx) == 0) {
					continue;
				}
				// Only the low four bits are counted into n, and the number of connected sides
				// picks the case below.
				int m = Map.getTyp(my, mx) - 11;
				int n = (m & 1) + (m >> 1 & 1) + (m >> 2 & 1) + (m >> 3 & 1);
				TU3D t3;
				int turn = 0;
				if (n == 4) {
					t3 = s_3dRoadC;
				} else if (n == 3) {
					t3 = s_3dRoadT;
					// Finds the turn that moves RoadT's missing north side onto the side without a
					// road. For m 11 (binary 1011, west missing) the loop tests bits 3, 0, 1 and 2
					// and stops at turn 3, since three quarter turns take north to west.
					while ((m >> (turn + 3) % 4 & 1) != 0) {
						turn = turn + 1;
					}
				} else if (n == 2 && m != 5 && m != 10) {
					t3 = s_3dRoadL;
					// Finds the first turn where sides turn and turn + 1 are both connected, which
					// is where RoadL's east-south corner must go. For m 9 (east and north) turns 0
					// to 2 fail and turn 3 matches, taking east to north and south to east.
					while ((m >> turn & 1) == 0 || (m >> (turn + 1) % 4 & 1) == 0) {
						turn = turn + 1;
					}
				} else {
					t3 = s_3dRoadH;
					// Straight pieces, dead ends and cells with no side use RoadH. It is turned
					// only when neither east nor west is set but some side is, so m 10
					// (north-south) or m 2 (south only) becomes vertical while m 0 and m 1 stay
					// east-west.
					if ((m & 5) == 0 && m != 0) {
						turn = 1;
					}
				}
				// World coordinates of the cell center are used only to sample the ground height.
				// The position passed on is the same center taken relative to the block origin
				// through getY_my and getX_mx.
				int ry = my * Map.m_ms + Map.m_ms / 2;
				int rx = mx * Map.m_ms + Map.m_ms / 2;
				// The height is cut to a whole number before it is passed, and the angle is turn
				// quarter turns in radians.
				m_3dg.addElement(t3, nor, (double)(int)Map.getZ_RYX(ry, rx), (double)getY_my(my), (double)getX_mx(mx), turn * Math.PI / 2d);
			}
		}
	}
	/// <summary>
	/// Places one copy of t3 for each building in ol, from the last list entry to the first. Each
	/// copy sits at the building's center, lifted to the map height there and shifted by the block
	/// origin so it is relative to the group, and it is turned by the building's own angle.
	/// </summary>
	public void addObject3D(TU3D t3, byte nor, Vector ol) {
		for (int i = ol.size() - 1; i >= 0; i = i - 1) {
			BaseBuild build = (BaseBuild)ol.elementAt(i);
			int ry = build.getRCY();
			int rx = build.getRCX();
			m_3dg.addElement(t3, nor, (double)(int)(double)Map.getZ_RYX(ry, rx), (double)(ry - getRY()), (double)(rx - getRX()), build.getAngle());
		}
	}
	/// <summary>
	/// Rebuilds this object's group. Any previous group's display list is deleted first, so it is
	/// not left behind when m_3dg is replaced.
	/// </summary>
	public void create(byte nor, int by, int bx, int bs) {
		m_iBY = by;
		m_iBX = bx;
		m_iBS = bs;
		// A level-1 group is anchored at the block's world origin with the shared texture, and its
		// elements are positioned relative to that origin.
		if (bs == 1) {
			if (m_3dg != null) {
				m_3dg.deleteDList();
			}
			m_3dg = new TU3DGroup((float)getRX(), (float)getRY(), 0f, s_tex);
			addObject3D(nor);
		} else {
			by = by * 2;
			bx = bx * 2;
			bs = bs / 2;
			if (m_3dg != null) {
				m_3dg.deleteDList();
			}
			// Children one level finer sit at twice the coordinates: block (1, 2) at level 4 is
			// made of level-2 blocks (2, 4), (2, 5), (3, 4) and (3, 5). The group is constructed
			// from the first child's group, then all four child groups are added, the first
			// included. Each getObj here must return a cached child, or reading m_3dg fails.
			m_3dg = new TU3DGroup(getObj(by, bx, bs).m_3dg);
			m_3dg.add(getObj(by, bx, bs).m_3dg);
			m_3dg.add(getObj(by, bx + 1, bs).m_3dg);
			m_3dg.add(getObj(by + 1, bx, bs).m_3dg);
			m_3dg.add(getObj(by + 1, bx + 1, bs).m_3dg);
		}
	}
	/// <summary>
	/// Builds one block now and stores it in its cache slot; for bs above 1 the stored value is
	/// null if any child is missing.
	/// </summary>
	public static void create(int by, int bx, int bs) {
		setObj(getIndex(by, bx, bs), bs, newObj(by, bx, bs));
	}
	/// <summary>
	/// Works through the level's creation queue from the last slot down and builds up to cnt
	/// blocks. A slot is cleared only when its block was really built, so a block whose children
	/// are still missing keeps its request. Returns the unused budget, which is below cnt exactly
	/// when something was built.
	/// </summary>
	public static int create(int bs, int cnt) {
		int[] ids = getCreate(bs);
		for (int i = ids.Length - 1; i >= 0; i = i - 1) {
			int id = ids[i];
			if (id >= 0 && create_id(bs, id) != 0) {
				setCreate_i(i, bs, -1);
				cnt = cnt - 1;
				if (cnt <= 0) {
					return cnt;
				}
			}
		}
		return cnt;
	}
	/// <summary>
	/// Spends the budget on the finest level that has any buildable request and stops there, so
	/// coarser merges wait until no level-1 work is left. create(3) with five buildable level-1
	/// requests builds three of them, returns 1 and never reaches level 2. Returns 0 when no level
	/// built anything.
	/// </summary>
	public static byte create(int cnt) {
		int rest = create(1, cnt);
		byte created;
		if (rest != cnt) {
			created = 1;
		} else {
			rest = create(2, cnt);
			if (rest != cnt) {
				created = 1;
			} else {
				rest = create(4, cnt);
				if (rest != cnt) {
					created = 1;
				} else {
					if (create(8, cnt) != cnt) {
						created = 1;
					} else {
						created = 0;
					}
				}
			}
		}
		return created;
	}
	/// <summary>
	/// Turns a queued ID back into block coordinates, builds the block and stores the result, null
	/// included, in its cache slot. Returns 1 only when an object was built.
	/// </summary>
	public static byte create_id(int bs, int id) {
		return setObj(getIndex(bs, id), bs, newObj(bs, id));
	}
	/// <summary>
	/// Drops the level-1 object of block (by, bx), then the level-2, level-4 and level-8 objects
	/// whose area contains it, since those groups were assembled from it. Climbing stops at the
	/// first level whose slot is empty or out of range. Returns 1 when a level-1 object was
	/// present, else 0 with nothing touched.
	/// </summary>
	public static byte deleteObject(int by, int bx) {
		int index = getIndex(by, bx, 1);
		byte result;
		if (index < 0 || obj[index] == null) {
			result = 0;
		} else {
			obj[index] = null;
			// Parent coordinates come from integer division by the level: block (13, 6) has
			// parents (6, 3), (3, 1) and (1, 0).
			index = getIndex(by / 2, bx / 2, 2);
			if (index < 0 || ob2[index] == null) {
				result = 1;
			} else {
				ob2[index] = null;
				index = getIndex(by / 4, bx / 4, 4);
				if (index < 0 || ob4[index] == null) {
					result = 1;
				} else {
					ob4[index] = null;
					index = getIndex(by / 8, bx / 8, 8);
					if (index < 0 || ob8[index] == null) {
						result = 1;
					} else {
						ob8[index] = null;
						result = 1;
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// The array holds (my, mx) map-cell pairs; a null array does nothing.
	/// </summary>
	public static void deleteObject_myx(int[] myx) {
		if (myx == null) {
			return ;
		}
		// Walks the pairs from the end, two entries at a time, starting at index Length - 2.
		for (int i = myx.Length - 2; i >= 0; i = i - 2) {
			deleteObject_myx(myx[i], myx[i + 1]);
		}
	}
	/// <summary>
	/// Converts a map cell to its level-1 block: with cell size 100 and block size 400, cell (9,
	/// 13) lies in block (2, 3).
	/// </summary>
	public static byte deleteObject_myx(int my, int mx) {
		return deleteObject(my * Map.m_ms / s_iBlockSize, mx * Map.m_ms / s_iBlockSize);
	}
	/// <summary>
	/// Inverts getID, whose IDs count blocks row by row over the whole level grid.
	/// </summary>
	public static int getBY(int bs, int id) {
		return id / getBXMax(bs);
	}
	public static int getBX(int bs, int id) {
		return id % getBXMax(bs);
	}
	/// <summary>
	/// Number of whole blocks at level bs, with any remainder dropped. With getRYMax 6400 and block
	/// size 400 this gives 16 at level 1 and 2 at level 8.
	/// </summary>
	public static int getBYMax(int bs) {
		return Map.getRYMax() / s_iBlockSize / bs;
	}
	public static int getBXMax(int bs) {
		return Map.getRXMax() / s_iBlockSize / bs;
	}
	/// <summary>
	/// Any bs other than 1, 2 or 4 selects the level-8 queue; getObj, setObj and setCreate_i choose
	/// their level the same way.
	/// </summary>
	public static int[] getCreate(int bs) {
		int[] result;
		if (bs == 1) {
			result = s_iaCreate1;
		} else if (bs == 2) {
			result = s_iaCreate2;
		} else if (bs == 4) {
			result = s_iaCreate4;
		} else {
			result = s_iaCreate8;
		}
		return result;
	}
	/// <summary>
	/// Returns the cached block only if it is in range and its slot holds these exact coordinates,
	/// so a different block that wraps to the same slot counts as absent. At level 1, blocks (0, 5)
	/// and (32, 5) share slot 5.
	/// </summary>
	public static Put3D getObj(int by, int bx, int bs) {
		int index = getIndex(by, bx, bs);
		if (index < 0) {
			return null;
		}
		Put3D ob = getObj(index, bs);
		if (ob != null && (ob.m_iBY != by || ob.m_iBX != bx)) {
			return null;
		}
		return ob;
	}
	/// <summary>
	/// Raw slot access with no range or coordinate check, so i must be a valid index for the level.
	/// </summary>
	public static Put3D getObj(int i, int bs) {
		Put3D result;
		if (bs == 1) {
			result = obj[i];
		} else if (bs == 2) {
			result = ob2[i];
		} else if (bs == 4) {
			result = ob4[i];
		} else {
			result = ob8[i];
		}
		return result;
	}
	/// <summary>
	/// Row-major ID over the full level grid. Unlike getIndex it does not wrap, so it can exceed
	/// the array sizes; the queues store it as a value and never use it as an index.
	/// </summary>
	public static int getID(int by, int bx, int bs) {
		return by * getBXMax(bs) + bx;
	}
	/// <summary>
	/// Out-of-range blocks give -1. Otherwise both coordinates are taken modulo the level width 32
	/// / bs and combined row-major: at level 2 (width 16), block (18, 3) goes to slot 2 * 16 + 3 =
	/// 35.
	/// </summary>
	public static int getIndex(int by, int bx, int bs) {
		int result;
		if (by < 0 || bx < 0 || by >= getBYMax(bs) || bx >= getBXMax(bs)) {
			result = -1;
		} else {
			int width = 32 / bs;
			result = by % width * width + bx % width;
		}
		return result;
	}
	public static int getIndex(int bs, int id) {
		return getIndex(getBY(bs, id), getBX(bs, id), bs);
	}
	/// <summary>
	/// World-unit origin of the block, used as the group anchor and to make positions relative to
	/// it.
	/// </summary>
	public int getRY() {
		return m_iBY * s_iBlockSize;
	}
	public int getRX() {
		return m_iBX * s_iBlockSize;
	}
	/// <summary>
	/// First visible row at level bs: the center minus the radius, divided by bs and clamped at 0.
	/// Integer division truncates toward zero, so center 1 and radius 3 give -1 at level 2, which
	/// is clamped to 0.
	/// </summary>
	public static int getPFY(int bs) {
		int result;
		if (0 > (s_iCY - s_iScope) / bs) {
			result = 0;
		} else {
			result = (s_iCY - s_iScope) / bs;
		}
		return result;
	}
	public static int getPFX(int bs) {
		int result;
		if (0 > (s_iCX - s_iScope) / bs) {
			result = 0;
		} else {
			result = (s_iCX - s_iScope) / bs;
		}
		return result;
	}
	/// <summary>
	/// Last visible row, included in the range, clamped to the last block at that level. With
	/// center 10, radius 3 and bs 2 the rows run from 3 to 6.
	/// </summary>
	public static int getPTY(int bs) {
		int result;
		if (getBYMax(bs) - 1 < (s_iCY + s_iScope) / bs) {
			result = getBYMax(bs) - 1;
		} else {
			result = (s_iCY + s_iScope) / bs;
		}
		return result;
	}
	public static int getPTX(int bs) {
		int result;
		if (getBXMax(bs) - 1 < (s_iCX + s_iScope) / bs) {
			result = getBXMax(bs) - 1;
		} else {
			result = (s_iCX + s_iScope) / bs;
		}
		return result;
	}
	public static int getScopeArea() {
		return getScopeLength() * getScopeLength();
	}
	/// <summary>
	/// Number of level-1 blocks across the view: radius 3 gives 7 per side and a getScopeArea of
	/// 49.
	/// </summary>
	public static int getScopeLength() {
		return s_iScope * 2 + 1;
	}
	/// <summary>
	/// Center of map row my, relative to the block origin: cell size 100, block size 400, block row
	/// 2 and my 9 give 900 + 50 - 800 = 150.
	/// </summary>
	public int getY_my(int my) {
		return my * Map.m_ms + Map.m_ms / 2 - getRY();
	}
	public int getX_mx(int mx) {
		return mx * Map.m_ms + Map.m_ms / 2 - getRX();
	}
	/// <summary>
	/// Mean height of the first face's four vertices, read from entries 2, 5, 8 and 11 of its flat
	/// x, y, z list; that face needs at least 12 entries.
	/// </summary>
	public static float getZAvr(TU3D t3d) {
		return (float)(((double)t3d.m_ve[0][2] + t3d.m_ve[0][5] + t3d.m_ve[0][8] + t3d.m_ve[0][11]) / 4d);
	}
	/// <summary>
	/// Must run before any other member here. It allocates the caches and queues, sets the block
	/// size, scope and normals flag, and builds every shared model. A second call drops every
	/// cached object and every request.
	/// </summary>
	public static void init(int bs, int sc, byte nor) {
		obj = new Put3D[1024];
		ob2 = new Put3D[256];
		ob4 = new Put3D[64];
		ob8 = new Put3D[16];
		s_iBlockSize = bs;
		setScope(sc);
		s_bNormal = nor;
		// Every queue slot starts at -1, the empty mark that create(bs, cnt) skips.
		s_iaCreate1 = new int[1024];
		s_iaCreate2 = new int[256];
		s_iaCreate4 = new int[64];
		s_iaCreate8 = new int[16];
		TUJLib.fillArray(s_iaCreate1, -1);
		TUJLib.fillArray(s_iaCreate2, -1);
		TUJLib.fillArray(s_iaCreate4, -1);
		TUJLib.fillArray(s_iaCreate8, -1);
		// Each model is a list of faces, each face a flat x, y, z list of three or four vertices,
		// with one color per face. Textured models also carry one u, v list per face. The ground
		// quad spans one map cell at height 0.
		float[][] groundVerts = new float[1][];
		groundVerts[0] = new float[]{0f, 0f, 0f, (float)Map.m_ms, 0f, 0f, 0f, (float)Map.m_ms, 0f, (float)Map.m_ms, (float)Map.m_ms, 0f};
		int[] groundColors = new int[]{0};
		s_3dGround = new TU3D(groundVerts, groundColors, -1);
		// Box for station buildings, 80 by 80 and 39 high around the origin, given a color per
		// face and no texture list.
		float[][] stBuildVerts = new float[6][];
		stBuildVerts[0] = new float[]{ -40f, -40f, 0f, 40f, -40f, 0f, 40f, 40f, 0f};
		stBuildVerts[1] = new float[]{40f, 40f, 0f, -40f, 40f, 0f, 40f, 40f, 39f, -40f, 40f, 39f};
		stBuildVerts[2] = new float[]{ -40f, 40f, 0f, -40f, -40f, 0f, -40f, 40f, 39f, -40f, -40f, 39f};
		stBuildVerts[3] = new float[]{ -40f, -40f, 0f, 40f, -40f, 0f, -40f, -40f, 39f, 40f, -40f, 39f};
		stBuildVerts[4] = new float[]{40f, -40f, 0f, 40f, 40f, 0f, 40f, -40f, 39f, 40f, 40f, 39f};
		stBuildVerts[5] = new float[]{40f, 40f, 39f, -40f, 40f, 39f, 40f, -40f, 39f, -40f, -40f, 39f};
		int[] stBuildColors = new int[]{0, 16777215, 16777215, 16777215, 16777215, 15658734};
		s_3dStBuild = new TU3D(stBuildVerts, stBuildColors, -1);
		float[][] poleHVerts = new float[2][];
		poleHVerts[0] = new float[]{0f, -35f, 0f, 0f, -35f, 50f};
		poleHVerts[1] = new float[]{0f, 35f, 0f, 0f, 35f, 50f};
		int[] poleHColors = new int[]{13421772, 13421772};
		s_3dPoleH = new TU3D(poleHVerts, poleHColors, 0);
		float[][] poleLVerts = new float[1][];
		poleLVerts[0] = new float[]{0f, 0f, 0f, 0f, 0f, 50f};
		int[] poleLColors = new int[]{13421772};
		s_3dPoleL = new TU3D(poleLVerts, poleLColors, 0);
		s_3dHouse = new TU3D[12];
		// Textured house models 0 to 3 follow; each texture list holds one u, v pair per vertex of
		// the matching face.
		float[][] house0Verts = new float[8][];
		house0Verts[0] = new float[]{0f, -30f, 34f, -24f, -30f, 22f, 24f, -30f, 22f};
		house0Verts[1] = new float[]{ -24f, -30f, 22f, -24f, -30f, 0f, 24f, -30f, 22f, 24f, -30f, 0f};
		house0Verts[2] = new float[]{ -24f, 40f, 22f, -24f, 40f, 0f, -24f, -30f, 22f, -24f, -30f, 0f};
		house0Verts[3] = new float[]{24f, -30f, 22f, 24f, -30f, 0f, 24f, 40f, 22f, 24f, 40f, 0f};
		house0Verts[4] = new float[]{0f, 40f, 34f, 24f, 40f, 22f, -24f, 40f, 22f};
		house0Verts[5] = new float[]{24f, 40f, 22f, 24f, 40f, 0f, -24f, 40f, 22f, -24f, 40f, 0f};
		house0Verts[6] = new float[]{0f, 42f, 34f, -26f, 42f, 21f, 0f, -32f, 34f, -26f, -32f, 21f};
		house0Verts[7] = new float[]{0f, -32f, 34f, 26f, -32f, 21f, 0f, 42f, 34f, 26f, 42f, 21f};
		int[][] house0Tex = new int[8][];
		house0Tex[0] = new int[]{15, 39, 0, 46, 30, 46};
		house0Tex[1] = new int[]{0, 47, 0, 63, 31, 47, 31, 63};
		house0Tex[2] = new int[]{32, 47, 32, 63, 63, 47, 63, 63};
		house0Tex[3] = new int[]{32, 47, 32, 63, 63, 47, 63, 63};
		house0Tex[4] = new int[]{15, 39, 0, 46, 30, 46};
		house0Tex[5] = new int[]{32, 47, 32, 63, 63, 47, 63, 63};
		house0Tex[6] = new int[]{0, 0, 0, 20, 63, 0, 63, 20};
		house0Tex[7] = new int[]{0, 0, 0, 20, 63, 0, 63, 20};
		int[] house0Colors = new int[]{ -1, -1, -1, -1, -1, -1, -1, -1};
		s_3dHouse[0] = new TU3D(house0Verts, house0Tex, house0Colors, 0, 0);
		float[][] house1Verts = new float[12][];
		house1Verts[0] = new float[]{ -40f, -20f, 60f, -40f, -20f, 30f, 40f, -20f, 60f, 40f, -20f, 30f};
		house1Verts[1] = new float[]{ -40f, -20f, 30f, -40f, -35f, 30f, 40f, -20f, 30f, 40f, -35f, 30f};
		house1Verts[2] = new float[]{ -40f, -35f, 30f, -40f, -35f, 0f, 40f, -35f, 30f, 40f, -35f, 0f};
		house1Verts[3] = new float[]{ -40f, 40f, 60f, -40f, 40f, 30f, -40f, -20f, 60f, -40f, -20f, 30f};
		house1Verts[4] = new float[]{ -40f, 40f, 30f, -40f, 40f, 0f, -40f, -35f, 30f, -40f, -35f, 0f};
		house1Verts[5] = new float[]{40f, -20f, 60f, 40f, -20f, 30f, 40f, 40f, 60f, 40f, 40f, 30f};
		house1Verts[6] = new float[]{40f, -35f, 30f, 40f, -35f, 0f, 40f, 40f, 30f, 40f, 40f, 0f};
		house1Verts[7] = new float[]{40f, 40f, 60f, 40f, 40f, 0f, -40f, 40f, 60f, -40f, 40f, 0f};
		house1Verts[8] = new float[]{ -10f, 10f, 70f, -45f, -25f, 59f, 10f, 10f, 70f, 45f, -25f, 59f};
		house1Verts[9] = new float[]{10f, 10f, 70f, 45f, 45f, 59f, -10f, 10f, 70f, -45f, 45f, 59f};
		house1Verts[10] = new float[]{ -10f, 10f, 70f, -45f, 45f, 59f, -45f, -25f, 59f};
		house1Verts[11] = new float[]{10f, 10f, 70f, 45f, -25f, 59f, 45f, 45f, 59f};
		int[][] house1Tex = new int[12][];
		house1Tex[0] = new int[]{0, 40, 0, 51, 31, 40, 31, 51};
		house1Tex[1] = new int[]{0, 21, 0, 39, 31, 21, 31, 39};
		house1Tex[2] = new int[]{0, 52, 0, 63, 31, 52, 31, 63};
		house1Tex[3] = new int[]{32, 40, 32, 51, 63, 40, 63, 51};
		house1Tex[4] = new int[]{32, 52, 32, 63, 63, 52, 63, 63};
		house1Tex[5] = new int[]{32, 40, 32, 51, 63, 40, 63, 51};
		house1Tex[6] = new int[]{32, 52, 32, 63, 63, 52, 63, 63};
		house1Tex[7] = new int[]{32, 21, 32, 39, 63, 21, 63, 39};
		house1Tex[8] = new int[]{26, 0, 0, 20, 37, 0, 63, 20};
		house1Tex[9] = new int[]{26, 0, 0, 20, 37, 0, 63, 20};
		house1Tex[10] = new int[]{32, 0, 0, 20, 63, 20};
		house1Tex[11] = new int[]{32, 0, 0, 20, 63, 20};
		int[] house1Colors = new int[]{ -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1};
		s_3dHouse[1] = new TU3D(house1Verts, house1Tex, house1Colors, 0, 64);
		float[][] house2Verts = new float[33][];
		house2Verts[0] = new float[]{ -46f, -40f, 90f, -46f, -40f, 0f, -4f, -40f, 90f, -4f, -40f, 0f};
		house2Verts[1] = new float[]{ -4f, -40f, 90f, -4f, -40f, 0f, -4f, 46f, 90f, -4f, 46f, 0f};
		house2Verts[2] = new float[]{ -4f, 46f, 90f, -4f, 46f, 0f, -46f, 46f, 90f, -46f, 46f, 0f};
		house2Verts[3] = new float[]{ -46f, 46f, 90f, -46f, 46f, 0f, -46f, -40f, 90f, -46f, -40f, 0f};
		house2Verts[4] = new float[]{ -25f, 0f, 102f, -48f, -48f, 90f, -2f, -48f, 90f};
		house2Verts[5] = new float[]{ -25f, 0f, 102f, -2f, -48f, 90f, -2f, 48f, 90f};
		house2Verts[6] = new float[]{ -25f, 0f, 102f, -2f, 48f, 90f, -48f, 48f, 90f};
		house2Verts[7] = new float[]{ -25f, 0f, 102f, -48f, 48f, 90f, -48f, -48f, 90f};
		house2Verts[8] = new float[]{ -46f, -48f, 46f, -46f, -48f, 30f, -4f, -48f, 46f, -4f, -48f, 30f};
		house2Verts[9] = new float[]{ -4f, -48f, 46f, -4f, -48f, 30f, -4f, -40f, 46f, -4f, -40f, 30f};
		house2Verts[10] = new float[]{ -46f, -40f, 46f, -46f, -40f, 30f, -46f, -48f, 46f, -46f, -48f, 30f};
		house2Verts[11] = new float[]{ -46f, -48f, 30f, -46f, -40f, 30f, -4f, -48f, 30f, -4f, -40f, 30f};
		house2Verts[12] = new float[]{ -46f, -48f, 76f, -46f, -48f, 60f, -4f, -48f, 76f, -4f, -48f, 60f};
		house2Verts[13] = new float[]{ -4f, -48f, 76f, -4f, -48f, 60f, -4f, -40f, 76f, -4f, -40f, 60f};
		house2Verts[14] = new float[]{ -46f, -40f, 76f, -46f, -40f, 60f, -46f, -48f, 76f, -46f, -48f, 60f};
		house2Verts[15] = new float[]{ -46f, -48f, 60f, -46f, -40f, 60f, -4f, -48f, 60f, -4f, -40f, 60f};
		house2Verts[16] = new float[]{ -50f, -50f, 16f, -50f, -50f, 0f, -40f, -50f, 16f, -40f, -50f, 0f};
		house2Verts[17] = new float[]{0f, 50f, 16f, 0f, 50f, 0f, -50f, 50f, 16f, -50f, 50f, 0f};
		house2Verts[18] = new float[]{ -50f, 50f, 16f, -50f, 50f, 0f, -50f, -50f, 16f, -50f, -50f, 0f};
		house2Verts[19] = new float[]{4f, -38f, 96f, 4f, -38f, 0f, 46f, -38f, 96f, 46f, -38f, 0f};
		house2Verts[20] = new float[]{46f, -38f, 96f, 46f, -38f, 0f, 46f, 46f, 96f, 46f, 46f, 0f};
		house2Verts[21] = new float[]{46f, 46f, 96f, 46f, 46f, 0f, 4f, 46f, 96f, 4f, 46f, 0f};
		house2Verts[22] = new float[]{4f, 46f, 96f, 4f, 46f, 0f, 4f, -38f, 96f, 4f, -38f, 0f};
		house2Verts[23] = new float[]{4f, -38f, 96f, 46f, -38f, 96f, 4f, 46f, 96f, 46f, 46f, 96f};
		house2Verts[24] = new float[]{4f, -48f, 48f, 4f, -48f, 32f, 46f, -48f, 48f, 46f, -48f, 32f};
		house2Verts[25] = new float[]{46f, -48f, 48f, 46f, -48f, 32f, 46f, -38f, 48f, 46f, -38f, 32f};
		house2Verts[26] = new float[]{4f, -38f, 48f, 4f, -38f, 32f, 4f, -48f, 48f, 4f, -48f, 32f};
		house2Verts[27] = new float[]{4f, -48f, 32f, 4f, -38f, 32f, 46f, -38f, 32f, 46f, -38f, 32f};
		house2Verts[28] = new float[]{4f, -48f, 80f, 4f, -48f, 64f, 46f, -48f, 80f, 46f, -48f, 64f};
		house2Verts[29] = new float[]{46f, -48f, 80f, 46f, -48f, 64f, 46f, -38f, 80f, 46f, -38f, 64f};
		house2Verts[30] = new float[]{4f, -38f, 80f, 4f, -38f, 64f, 4f, -48f, 80f, 4f, -48f, 64f};
		house2Verts[31] = new float[]{4f, -48f, 64f, 4f, -38f, 64f, 46f, -38f, 64f, 46f, -38f, 64f};
		house2Verts[32] = new float[]{0f, -50f, 16f, 0f, -50f, 0f, 50f, -50f, 16f, 50f, -50f, 0f};
		int[][] house2Tex = new int[33][];
		house2Tex[0] = new int[]{0, 32, 0, 63, 11, 32, 11, 63};
		house2Tex[1] = new int[]{0, 0, 0, 31, 31, 0, 31, 31};
		house2Tex[2] = new int[]{16, 0, 16, 31, 31, 0, 31, 31};
		house2Tex[3] = new int[]{0, 0, 0, 31, 31, 0, 31, 31};
		house2Tex[4] = new int[]{22, 63, 31, 41, 12, 41};
		house2Tex[5] = new int[]{22, 63, 31, 41, 12, 41};
		house2Tex[6] = new int[]{22, 63, 31, 41, 12, 41};
		house2Tex[7] = new int[]{22, 63, 31, 41, 12, 41};
		house2Tex[8] = new int[]{12, 32, 12, 40, 31, 32, 31, 40};
		house2Tex[9] = new int[]{25, 32, 25, 40, 31, 32, 31, 40};
		house2Tex[10] = new int[]{12, 32, 12, 40, 17, 32, 17, 40};
		house2Tex[11] = new int[]{19, 36, 19, 39, 22, 36, 22, 39};
		house2Tex[12] = new int[]{12, 32, 12, 40, 31, 32, 31, 40};
		house2Tex[13] = new int[]{25, 32, 25, 40, 31, 32, 31, 40};
		house2Tex[14] = new int[]{12, 32, 12, 40, 17, 32, 17, 40};
		house2Tex[15] = new int[]{19, 36, 19, 39, 22, 36, 22, 39};
		house2Tex[16] = new int[]{12, 58, 12, 63, 13, 58, 13, 63};
		house2Tex[17] = new int[]{12, 58, 12, 63, 13, 58, 13, 63};
		house2Tex[18] = new int[]{12, 58, 12, 63, 13, 58, 13, 63};
		house2Tex[19] = new int[]{32, 32, 32, 63, 46, 32, 46, 63};
		house2Tex[20] = new int[]{32, 0, 32, 31, 63, 0, 63, 31};
		house2Tex[21] = new int[]{48, 0, 48, 31, 60, 0, 60, 31};
		house2Tex[22] = new int[]{32, 0, 32, 31, 63, 0, 63, 31};
		house2Tex[23] = new int[]{47, 40, 47, 57, 63, 40, 63, 57};
		house2Tex[24] = new int[]{47, 32, 47, 39, 63, 32, 63, 39};
		house2Tex[25] = new int[]{47, 32, 47, 39, 52, 32, 52, 39};
		house2Tex[26] = new int[]{58, 32, 58, 39, 63, 32, 63, 39};
		house2Tex[27] = new int[]{54, 37, 54, 38, 55, 37, 55, 38};
		house2Tex[28] = new int[]{47, 32, 47, 39, 63, 32, 63, 39};
		house2Tex[29] = new int[]{47, 32, 47, 39, 52, 32, 52, 39};
		house2Tex[30] = new int[]{58, 32, 58, 39, 63, 32, 63, 39};
		house2Tex[31] = new int[]{54, 37, 54, 38, 55, 37, 55, 38};
		house2Tex[32] = new int[]{47, 58, 47, 63, 63, 58, 63, 63};
		int[] house2Colors = new int[]{
			-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
			-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
			-1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1};
		s_3dHouse[2] = new TU3D(house2Verts, house2Tex, house2Colors, 0, 128);
		float[][] house3Verts = new float[9][];
		house3Verts[0] = new float[]{ -50f, -38f, 100f, -50f, -38f, 0f, 50f, -38f, 100f, 50f, -38f, 0f};
		house3Verts[1] = new float[]{50f, -38f, 100f, 50f, -38f, 0f, 50f, 38f, 100f, 50f, 38f, 0f};
		house3Verts[2] = new float[]{50f, 38f, 100f, 50f, 38f, 0f, -50f, 38f, 100f, -50f, 38f, 0f};
		house3Verts[3] = new float[]{ -50f, 38f, 100f, -50f, 38f, 0f, -50f, -38f, 100f, -50f, -38f, 0f};
		house3Verts[4] = new float[]{ -50f, -38f, 100f, 50f, -38f, 100f, -50f, 38f, 100f, 50f, 38f, 100f};
		house3Verts[5] = new float[]{ -48f, -36f, 98f, -48f, -36f, 0f, 48f, -36f, 98f, 48f, -36f, 0f};
		house3Verts[6] = new float[]{48f, -36f, 98f, 48f, -36f, 0f, 48f, 36f, 98f, 48f, 36f, 0f};
		house3Verts[7] = new float[]{48f, 36f, 98f, 48f, 36f, 0f, -48f, 36f, 98f, -48f, 36f, 0f};
		house3Verts[8] = new float[]{ -48f, 36f, 98f, -48f, 36f, 0f, -48f, -36f, 98f, -48f, -36f, 0f};
		int[][] house3Tex = new int[9][];
		house3Tex[0] = new int[]{0, 0, 0, 47, 63, 0, 63, 47};
		house3Tex[1] = new int[]{0, 0, 0, 47, 63, 0, 63, 47};
		house3Tex[2] = new int[]{0, 0, 0, 47, 63, 0, 63, 47};
		house3Tex[3] = new int[]{0, 0, 0, 47, 63, 0, 63, 47};
		house3Tex[4] = new int[]{0, 50, 0, 63, 30, 50, 30, 63};
		house3Tex[5] = new int[]{33, 50, 33, 63, 63, 50, 63, 63};
		house3Tex[6] = new int[]{33, 50, 33, 63, 63, 50, 63, 63};
		house3Tex[7] = new int[]{33, 50, 33, 63, 63, 50, 63, 63};
		house3Tex[8] = new int[]{33, 50, 33, 63, 63, 50, 63, 63};
		int[] house3Colors = new int[]{ -1, -1, -1, -1, -1, 0, 0, 0, 0};
		s_3dHouse[3] = new TU3D(house3Verts, house3Tex, house3Colors, 0, 192);
		// Each larger house is the previous model with another copy of model 3 added, raised by
		// 100 units (one more storey). Model 4 therefore adds a height of 100, and model 11 adds 800.
		for (int i = 4; i < 12; i = i + 1) {
			s_3dHouse[i] = new TU3D(s_3dHouse[i - 1]);
			s_3dHouse[i].addTU3DBase(s_3dHouse[3], i * 100 - 300, 0, 0);
		}
		s_3dOffice = new TU3D[12];
		float[][] office0Verts = new float[8][];
		office0Verts[0] = new float[]{ -45f, -45f, 35f, -45f, -45f, 23f, 45f, -45f, 35f, 45f, -45f, 23f};
		office0Verts[1] = new float[]{ -45f, -40f, 35f, -45f, -40f, 0f, 45f, -40f, 35f, 45f, -40f, 0f};
		office0Verts[2] = new float[]{ -45f, -40f, 35f, -45f, -40f, 23f, -45f, -45f, 35f, -45f, -45f, 23f};
		office0Verts[3] = new float[]{45f, -45f, 35f, 45f, -45f, 23f, 45f, -40f, 35f, 45f, -40f, 23f};
		office0Verts[4] = new float[]{ -45f, 45f, 35f, -45f, 45f, 0f, -45f, -40f, 35f, -45f, -40f, 0f};
		office0Verts[5] = new float[]{45f, -40f, 35f, 45f, -40f, 0f, 45f, 45f, 35f, 45f, 45f, 0f};
		office0Verts[6] = new float[]{45f, 45f, 35f, 45f, 45f, 0f, -45f, 45f, 35f, -45f, 45f, 0f};
		office0Verts[7] = new float[]{ -45f, 45f, 35f, -45f, -45f, 35f, 45f, 45f, 35f, 45f, -45f, 35f};
		int[][] office0Tex = new int[8][];
		office0Tex[0] = new int[]{0, 0, 0, 10, 63, 0, 63, 10};
		office0Tex[1] = new int[]{0, 11, 0, 35, 63, 11, 63, 35};
		office0Tex[2] = new int[]{0, 36, 0, 60, 63, 36, 63, 60};
		office0Tex[3] = new int[]{60, 0, 60, 10, 63, 0, 63, 10};
		office0Tex[4] = new int[]{0, 36, 0, 60, 63, 36, 63, 60};
		office0Tex[5] = new int[]{0, 36, 0, 60, 63, 36, 63, 60};
		office0Tex[6] = new int[]{0, 36, 0, 60, 63, 36, 63, 60};
		office0Tex[7] = new int[]{0, 36, 0, 60, 63, 36, 63, 60};
		int[] office0Colors = new int[]{ -1, -1, -1, -1, -1, -1, -1, -1};
		s_3dOffice[0] = new TU3D(office0Verts, office0Tex, office0Colors, 64, 0);
		float[][] office1Verts = new float[11][];
		office1Verts[0] = new float[]{45f, -40f, 35f, -48f, -40f, 35f, 45f, -40f, 0f, -48f, -40f, 0f};
		office1Verts[1] = new float[]{45f, -40f, 35f, 45f, -40f, 0f, 45f, 48f, 35f, 45f, 48f, 0f};
		office1Verts[2] = new float[]{ -48f, -40f, 0f, -48f, -40f, 35f, -48f, 48f, 0f, -48f, 48f, 35f};
		office1Verts[3] = new float[]{ -48f, 48f, 0f, -48f, 48f, 35f, 45f, 48f, 0f, 45f, 48f, 35f};
		office1Verts[4] = new float[]{45f, 48f, 35f, -48f, 48f, 35f, 45f, -40f, 35f, -48f, -40f, 35f};
		office1Verts[5] = new float[]{46f, -41f, 36f, -46f, -41f, 36f, 46f, -41f, 29f, -46f, -41f, 29f};
		office1Verts[6] = new float[]{46f, 39f, 29f, 46f, 39f, 36f, 46f, -41f, 29f, 46f, -41f, 36f};
		office1Verts[7] = new float[]{44f, -39f, 34f, -47f, -39f, 34f, 44f, -39f, 0f, -47f, -39f, 0f};
		office1Verts[8] = new float[]{ -47f, -39f, 34f, -47f, 47f, 34f, -47f, -39f, 0f, -47f, 47f, 0f};
		office1Verts[9] = new float[]{ -47f, 47f, 34f, 44f, 47f, 34f, -47f, 47f, 0f, 44f, 47f, 0f};
		office1Verts[10] = new float[]{44f, 47f, 34f, 44f, -39f, 34f, 44f, 47f, 0f, 44f, -39f, 0f};
		int[][] office1Tex = new int[11][];
		office1Tex[0] = new int[]{63, 14, 0, 14, 63, 38, 0, 38};
		office1Tex[1] = new int[]{0, 38, 0, 62, 63, 38, 63, 62};
		office1Tex[2] = new int[]{63, 62, 63, 38, 0, 62, 0, 38};
		office1Tex[3] = new int[]{63, 62, 63, 38, 0, 62, 0, 38};
		office1Tex[4] = new int[]{1, 63, 1, 63, 1, 63, 1, 63};
		office1Tex[5] = new int[]{63, 0, 0, 0, 63, 13, 0, 13};
		office1Tex[6] = new int[]{63, 13, 63, 0, 0, 13, 0, 0};
		office1Tex[7] = new int[]{0, 63, 0, 63, 0, 63, 0, 63};
		office1Tex[8] = new int[]{0, 63, 0, 63, 0, 63, 0, 63};
		office1Tex[9] = new int[]{0, 63, 0, 63, 0, 63, 0, 63};
		office1Tex[10] = new int[]{0, 63, 0, 63, 0, 63, 0, 63};
		int[] office1Colors = new int[]{ -1, -1, -1, -1, -1, 0, 0, 0, 0, 0, 0};
		s_3dOffice[1] = new TU3D(office1Verts, office1Tex, office1Colors, 64, 64);
		float[][] office2Verts = new float[10][];
		office2Verts[0] = new float[]{ -48f, -45f, 100f, -48f, -45f, 0f, -2f, -45f, 100f, -2f, -45f, 0f};
		office2Verts[1] = new float[]{ -2f, -45f, 100f, -2f, -45f, 0f, -2f, 47f, 100f, -2f, 47f, 0f};
		office2Verts[2] = new float[]{ -2f, 47f, 100f, -2f, 47f, 0f, -48f, 47f, 100f, -48f, 47f, 0f};
		office2Verts[3] = new float[]{ -48f, 47f, 100f, -48f, 47f, 0f, -48f, -45f, 100f, -48f, -45f, 0f};
		office2Verts[4] = new float[]{ -48f, 47f, 90f, -48f, -45f, 90f, -2f, 47f, 90f, -2f, -45f, 90f};
		office2Verts[5] = new float[]{2f, -46f, 112f, 2f, -46f, 0f, 48f, -46f, 112f, 48f, -46f, 0f};
		office2Verts[6] = new float[]{48f, -46f, 112f, 48f, -46f, 0f, 48f, 48f, 112f, 48f, 48f, 0f};
		office2Verts[7] = new float[]{48f, 48f, 112f, 48f, 48f, 0f, 2f, 48f, 112f, 2f, 48f, 0f};
		office2Verts[8] = new float[]{2f, 48f, 112f, 2f, 48f, 0f, 2f, -46f, 112f, 2f, -46f, 0f};
		office2Verts[9] = new float[]{2f, 48f, 112f, 2f, -46f, 112f, 48f, 48f, 112f, 48f, -46f, 112f};
		int[][] office2Tex = new int[10][];
		office2Tex[0] = new int[]{0, 32, 0, 63, 16, 32, 16, 63};
		office2Tex[1] = new int[]{0, 0, 0, 31, 31, 0, 31, 31};
		office2Tex[2] = new int[]{22, 0, 22, 31, 31, 0, 31, 31};
		office2Tex[3] = new int[]{31, 0, 31, 31, 0, 0, 0, 31};
		office2Tex[4] = new int[]{17, 32, 17, 63, 31, 32, 31, 63};
		office2Tex[5] = new int[]{32, 32, 32, 63, 63, 32, 63, 63};
		office2Tex[6] = new int[]{32, 0, 32, 31, 63, 0, 63, 31};
		office2Tex[7] = new int[]{54, 0, 54, 31, 63, 0, 63, 31};
		office2Tex[8] = new int[]{63, 0, 63, 31, 32, 0, 32, 31};
		office2Tex[9] = new int[]{32, 33, 32, 34, 33, 33, 33, 34};
		int[] office2Colors = new int[]{ -1, -1, -1, -1, -1, -1, -1, -1, -1, -1};
		s_3dOffice[2] = new TU3D(office2Verts, office2Tex, office2Colors, 64, 128);
		float[][] office3Verts = new float[9][];
		office3Verts[0] = new float[]{ -50f, -45f, 100f, -50f, -45f, 0f, 50f, -45f, 100f, 50f, -45f, 0f};
		office3Verts[1] = new float[]{50f, -45f, 100f, 50f, -45f, 0f, 50f, 45f, 100f, 50f, 45f, 0f};
		office3Verts[2] = new float[]{50f, 45f, 100f, 50f, 45f, 0f, -50f, 45f, 100f, -50f, 45f, 0f};
		office3Verts[3] = new float[]{ -50f, 45f, 100f, -50f, 45f, 0f, -50f, -45f, 100f, -50f, -45f, 0f};
		office3Verts[4] = new float[]{ -50f, -45f, 100f, 50f, -45f, 100f, -50f, 45f, 100f, 50f, 45f, 100f};
		office3Verts[5] = new float[]{ -48f, -43f, 98f, -48f, -43f, 0f, 48f, -43f, 98f, 48f, -43f, 0f};
		office3Verts[6] = new float[]{48f, -43f, 98f, 48f, -43f, 0f, 48f, 43f, 98f, 48f, 43f, 0f};
		office3Verts[7] = new float[]{48f, 43f, 98f, 48f, 43f, 0f, -48f, 43f, 98f, -48f, 43f, 0f};
		office3Verts[8] = new float[]{ -48f, 43f, 98f, -48f, 43f, 0f, -48f, -43f, 98f, -48f, -43f, 0f};
		int[][] office3Tex = new int[9][];
		office3Tex[0] = new int[]{0, 0, 0, 56, 63, 0, 63, 56};
		office3Tex[1] = new int[]{0, 0, 0, 56, 63, 0, 63, 56};
		office3Tex[2] = new int[]{0, 0, 0, 56, 63, 0, 63, 56};
		office3Tex[3] = new int[]{0, 0, 0, 56, 63, 0, 63, 56};
		office3Tex[4] = new int[]{0, 59, 0, 63, 30, 59, 30, 63};
		office3Tex[5] = new int[]{33, 59, 33, 63, 63, 59, 63, 63};
		office3Tex[6] = new int[]{33, 59, 33, 63, 63, 59, 63, 63};
		office3Tex[7] = new int[]{33, 59, 33, 63, 63, 59, 63, 63};
		office3Tex[8] = new int[]{33, 59, 33, 63, 63, 59, 63, 63};
		int[] office3Colors = new int[]{ -1, -1, -1, -1, -1, 0, 0, 0, 0};
		s_3dOffice[3] = new TU3D(office3Verts, office3Tex, office3Colors, 64, 192);
		// Offices 4 to 11 stack the same way as the houses: office i copies office i - 1 and adds
		// office 3 raised by i * 100 - 300.
		for (int i = 4; i < 12; i = i + 1) {
			s_3dOffice[i] = new TU3D(s_3dOffice[i - 1]);
			s_3dOffice[i].addTU3DBase(s_3dOffice[3], i * 100 - 300, 0, 0);
		}
		// Types 5 and 6 from addObject3D use these two models: a low textured slab, and a set of
		// upright textured panels 125 high.
		float[][] tanboVerts = new float[3][];
		tanboVerts[0] = new float[]{ -49f, 50f, 8f, -49f, -49f, 8f, 50f, 50f, 8f, 50f, -49f, 8f};
		tanboVerts[1] = new float[]{ -49f, 50f, 8f, -49f, 50f, 0f, -49f, -49f, 8f, -49f, -49f, 0f};
		tanboVerts[2] = new float[]{ -49f, -49f, 8f, -49f, -49f, 0f, 50f, -49f, 8f, 50f, -49f, 0f};
		int[][] tanboTex = new int[3][];
		tanboTex[0] = new int[]{0, 0, 0, 47, 63, 0, 63, 47};
		tanboTex[1] = new int[]{0, 47, 0, 63, 63, 47, 63, 63};
		tanboTex[2] = new int[]{0, 47, 0, 63, 63, 47, 63, 63};
		int[] tanboColors = new int[]{ -1, -1, -1};
		s_3dTanbo = new TU3D(tanboVerts, tanboTex, tanboColors, 128, 0);
		float[][] woodsVerts = new float[16][];
		woodsVerts[0] = new float[]{ -55f, -31f, 125f, -55f, -31f, 0f, 5f, -31f, 125f, 5f, -31f, 0f};
		woodsVerts[1] = new float[]{5f, -29f, 125f, 5f, -29f, 0f, -55f, -29f, 125f, -55f, -29f, 0f};
		woodsVerts[2] = new float[]{ -24f, -60f, 125f, -24f, -60f, 0f, -24f, 0f, 125f, -24f, 0f, 0f};
		woodsVerts[3] = new float[]{ -26f, 0f, 125f, -26f, 0f, 0f, -26f, -60f, 125f, -26f, -60f, 0f};
		woodsVerts[4] = new float[]{0f, -26f, 125f, 0f, -26f, 0f, 60f, -26f, 125f, 60f, -26f, 0f};
		woodsVerts[5] = new float[]{60f, -24f, 125f, 60f, -24f, 0f, 0f, -24f, 125f, 0f, -24f, 0f};
		woodsVerts[6] = new float[]{31f, -55f, 125f, 31f, -55f, 0f, 31f, 5f, 125f, 31f, 5f, 0f};
		woodsVerts[7] = new float[]{29f, 5f, 125f, 29f, 5f, 0f, 29f, -55f, 125f, 29f, -55f, 0f};
		woodsVerts[8] = new float[]{ -5f, 29f, 125f, -5f, 29f, 0f, 55f, 29f, 125f, 55f, 29f, 0f};
		woodsVerts[9] = new float[]{55f, 31f, 125f, 55f, 31f, 0f, -5f, 31f, 125f, -5f, 31f, 0f};
		woodsVerts[10] = new float[]{26f, 0f, 125f, 26f, 0f, 0f, 26f, 60f, 125f, 26f, 60f, 0f};
		woodsVerts[11] = new float[]{24f, 60f, 125f, 24f, 60f, 0f, 24f, 0f, 125f, 24f, 0f, 0f};
		woodsVerts[12] = new float[]{ -60f, 24f, 125f, -60f, 24f, 0f, 0f, 24f, 125f, 0f, 24f, 0f};
		woodsVerts[13] = new float[]{0f, 26f, 125f, 0f, 26f, 0f, -60f, 26f, 125f, -60f, 26f, 0f};
		woodsVerts[14] = new float[]{ -29f, -5f, 125f, -29f, -5f, 0f, -29f, 55f, 125f, -29f, 55f, 0f};
		woodsVerts[15] = new float[]{ -31f, 55f, 125f, -31f, 55f, 0f, -31f, -5f, 125f, -31f, -5f, 0f};
		int[][] woodsTex = new int[16][];
		woodsTex[0] = new int[]{0, 0, 0, 63, 31, 0, 31, 63};
		woodsTex[1] = new int[]{0, 0, 0, 63, 31, 0, 31, 63};
		woodsTex[2] = new int[]{0, 0, 0, 63, 31, 0, 31, 63};
		woodsTex[3] = new int[]{0, 0, 0, 63, 31, 0, 31, 63};
		woodsTex[4] = new int[]{32, 0, 32, 63, 63, 0, 63, 63};
		woodsTex[5] = new int[]{32, 0, 32, 63, 63, 0, 63, 63};
		woodsTex[6] = new int[]{32, 0, 32, 63, 63, 0, 63, 63};
		woodsTex[7] = new int[]{32, 0, 32, 63, 63, 0, 63, 63};
		woodsTex[8] = new int[]{64, 0, 64, 63, 95, 0, 95, 63};
		woodsTex[9] = new int[]{64, 0, 64, 63, 95, 0, 95, 63};
		woodsTex[10] = new int[]{64, 0, 64, 63, 95, 0, 95, 63};
		woodsTex[11] = new int[]{64, 0, 64, 63, 95, 0, 95, 63};
		woodsTex[12] = new int[]{96, 0, 96, 63, 127, 0, 127, 63};
		woodsTex[13] = new int[]{96, 0, 96, 63, 127, 0, 127, 63};
		woodsTex[14] = new int[]{96, 0, 96, 63, 127, 0, 127, 63};
		woodsTex[15] = new int[]{96, 0, 96, 63, 127, 0, 127, 63};
		int[] woodsColors = new int[]{ -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1};
		s_3dWoods = new TU3D(woodsVerts, woodsTex, woodsColors, 128, 128);
		// The four road models share the same 100 by 100 quad centered on the origin and differ
		// only in their texture rectangle; addObject3DGround picks one and turns it.
		float[][] roadHVerts = new float[1][];
		roadHVerts[0] = new float[]{ -50f, -50f, 0f, 50f, -50f, 0f, -50f, 50f, 0f, 50f, 50f, 0f};
		int[][] roadHTex = new int[1][];
		roadHTex[0] = new int[]{0, 192, 63, 192, 0, 255, 63, 255};
		int[] roadHColors = new int[]{ -1};
		s_3dRoadH = new TU3D(roadHVerts, roadHTex, roadHColors, 0, 0);
		float[][] roadLVerts = new float[1][];
		roadLVerts[0] = new float[]{ -50f, -50f, 0f, 50f, -50f, 0f, -50f, 50f, 0f, 50f, 50f, 0f};
		int[][] roadLTex = new int[1][];
		roadLTex[0] = new int[]{64, 192, 127, 192, 64, 255, 127, 255};
		int[] roadLColors = new int[]{ -1};
		s_3dRoadL = new TU3D(roadLVerts, roadLTex, roadLColors, 0, 0);
		float[][] roadTVerts = new float[1][];
		roadTVerts[0] = new float[]{ -50f, -50f, 0f, 50f, -50f, 0f, -50f, 50f, 0f, 50f, 50f, 0f};
		int[][] roadTTex = new int[1][];
		roadTTex[0] = new int[]{128, 192, 191, 192, 128, 255, 191, 255};
		int[] roadTColors = new int[]{ -1};
		s_3dRoadT = new TU3D(roadTVerts, roadTTex, roadTColors, 0, 0);
		float[][] roadCVerts = new float[1][];
		roadCVerts[0] = new float[]{ -50f, -50f, 0f, 50f, -50f, 0f, -50f, 50f, 0f, 50f, 50f, 0f};
		int[][] roadCTex = new int[1][];
		roadCTex[0] = new int[]{192, 192, 255, 192, 192, 255, 255, 255};
		int[] roadCColors = new int[]{ -1};
		s_3dRoadC = new TU3D(roadCVerts, roadCTex, roadCColors, 0, 0);
	}
	/// <summary>
	/// Returns 1 when the block is cached at this level under its own coordinates, else 0.
	/// </summary>
	public static byte isObj(int by, int bx, int bs) {
		Put3D ob = getObj(by, bx, bs);
		byte result;
		if (ob != null && ob.m_iBY == by && ob.m_iBX == bx) {
			result = 1;
		} else {
			result = 0;
		}
		return result;
	}
	/// <summary>
	/// Level-1 blocks are always built. A coarser block is built only when all four of its children
	/// one level down are cached, so merges happen bottom up; otherwise the result is null.
	/// </summary>
	public static Put3D newObj(int by, int bx, int bs) {
		if (bs == 1) {
			return new Put3D(by, bx, bs);
		}
		int half = bs / 2;
		for (int y = by * 2; y < by * 2 + 2; y = y + 1) {
			for (int x = bx * 2; x < bx * 2 + 2; x = x + 1) {
				if (isObj(y, x, half) == 0) {
					return null;
				}
			}
		}
		return new Put3D(by, bx, bs);
	}
	public static Put3D newObj(int bs, int id) {
		return newObj(getBY(bs, id), getBX(bs, id), bs);
	}
	/// <summary>
	/// With force nonzero, a missing block is built right away before drawing. For bs above 1 this
	/// still yields nothing unless its children are cached.
	/// </summary>
	public static byte render(int by, int bx, int bs, byte force) {
		if (force != 0 && getObj(by, bx, bs) == null) {
			create(by, bx, bs);
		}
		return render(by, bx, bs);
	}
	/// <summary>
	/// Draws the cached block and returns 1. When a level-1 block is missing, it draws one
	/// flat-colored quad over the block, with corner heights taken from the map, and returns 0. A
	/// missing coarser block draws nothing.
	/// </summary>
	public static byte render(int by, int bx, int bs) {
		Put3D ob = getObj(by, bx, bs);
		if (ob != null) {
			ob.render();
		} else if (bs == 1) {
			// Flag bits for the placeholder primitive; 512 is added only when normals are on,
			// matching the createNormalArrayFace call below.
			int flags = 2048;
			if (s_bNormal != 0) {
				flags = flags | 512;
			}
			PrimitiveEx prim = new PrimitiveEx(4, flags, 1);
			int ry = by * s_iBlockSize;
			int rx = bx * s_iBlockSize;
			int[] vertices = prim.getVertexArray();
			// The corners go around the block in the order (rx, ry), (rx + size, ry), (rx + size,
			// ry + size), (rx, ry + size), and each height is read from the map cell at that
			// corner.
			vertices[0] = rx;
			vertices[1] = ry;
			vertices[2] = Map.getZ(ry / Map.m_ms, rx / Map.m_ms);
			vertices[3] = rx + s_iBlockSize;
			vertices[4] = ry;
			vertices[5] = Map.getZ(ry / Map.m_ms, (rx + s_iBlockSize) / Map.m_ms);
			vertices[6] = rx + s_iBlockSize;
			vertices[7] = ry + s_iBlockSize;
			vertices[8] = Map.getZ((ry + s_iBlockSize) / Map.m_ms, (rx + s_iBlockSize) / Map.m_ms);
			vertices[9] = rx;
			vertices[10] = ry + s_iBlockSize;
			vertices[11] = Map.getZ((ry + s_iBlockSize) / Map.m_ms, rx / Map.m_ms);
			prim.getColorArray()[0] = 8960819;
			if (s_bNormal != 0) {
				TU3D.createNormalArrayFace(prim);
			}
			s_g3.renderObject3D(prim, null);
		}
		byte result;
		if (ob != null) {
			result = 1;
		} else {
			result = 0;
		}
		return result;
	}
	/// <summary>
	/// Draws the merged group with the shared graphics object, and the result comes from the group.
	/// </summary>
	public byte render() {
		return m_3dg.render(s_g3);
	}
	/// <summary>
	/// Draws a block at level bs if it is cached and returns 1. Otherwise it queues the block for
	/// building and, above level 1, recurses into the four children. The area is then covered by
	/// finer objects or, at the bottom, by placeholders, and the result is 0.
	/// </summary>
	public static byte put(int by, int bx, int bs, byte force) {
		byte result;
		if (render(by, bx, bs, force) != 0) {
			result = 1;
		} else {
			setCreate(by, bx, bs);
			if (bs == 1) {
				result = 0;
			} else {
				bs = bs / 2;
				by = by * 2;
				bx = bx * 2;
				put(by, bx, bs, force);
				put(by, bx + 1, bs, force);
				put(by + 1, bx, bs, force);
				put(by + 1, bx + 1, bs, force);
				result = 0;
			}
		}
		return result;
	}
	/// <summary>
	/// Draws every level-1 block from getPFY(1) to getPTY(1) and from getPFX(1) to getPTX(1), both
	/// ends included, and counts the blocks not yet built. Each of those has been queued by put, so
	/// later create(cnt) calls can bring the count down.
	/// </summary>
	public static int putAll(byte force) {
		int missing = 0;
		for (int y = getPFY(1); y <= getPTY(1); y = y + 1) {
			for (int x = getPFX(1); x <= getPTX(1); x = x + 1) {
				if (put(y, x, 1, force) == 0) {
					missing = missing + 1;
				}
			}
		}
		return missing;
	}
	/// <summary>
	/// Queues a block by writing its ID into its wrapped slot, so a later request for another block
	/// that shares the slot replaces it. The block must be in range, since getIndex gives -1
	/// otherwise.
	/// </summary>
	public static void setCreate(int by, int bx, int bs) {
		setCreate_i(getIndex(by, bx, bs), bs, getID(by, bx, bs));
	}
	public static void setCreate_i(int i, int bs, int v) {
		if (bs == 1) {
			s_iaCreate1[i] = v;
		} else if (bs == 2) {
			s_iaCreate2[i] = v;
		} else if (bs == 4) {
			s_iaCreate4[i] = v;
		} else {
			s_iaCreate8[i] = v;
		}
	}
	/// <summary>
	/// World coordinates become level-1 block coordinates: with block size 400, cy 1250 and cx 830
	/// give block row 3 and column 2.
	/// </summary>
	public static void setCYX(int cy, int cx) {
		cy = cy / s_iBlockSize;
		cx = cx / s_iBlockSize;
		s_iCY = cy;
		s_iCX = cx;
	}
	/// <summary>
	/// Stores ob, null included, in slot i of the level chosen by bs, and returns 1 only when ob is
	/// not null.
	/// </summary>
	public static byte setObj(int i, int bs, Put3D ob) {
		if (bs == 1) {
			obj[i] = ob;
		} else if (bs == 2) {
			ob2[i] = ob;
		} else if (bs == 4) {
			ob4[i] = ob;
		} else {
			ob8[i] = ob;
		}
		byte result;
		if (ob != null) {
			result = 1;
		} else {
			result = 0;
		}
		return result;
	}
	public static void setScope(int sc) {
		if (s_iScope == sc && obj != null) {
			return ;
		}
		s_iScope = sc;
	}
	/// <summary>
	/// Keeps the graphics object, texture and exclusion list for later building and drawing. If the
	/// normals flag differs from the one the cached objects were built with, clear drops them all,
	/// and that needs init to have run.
	/// </summary>
	public static void start(Graphics3D g3, TUTexture tex, int[] ex, byte nor) {
		s_g3 = g3;
		s_tex = tex;
		s_exclusion = ex;
		if (s_bNormal != nor) {
			clear(nor);
		}
	}
}
