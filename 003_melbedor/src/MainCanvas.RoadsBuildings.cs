/*
 * Builds and grows a tile map of roads and buildings. Road generators walk a point in fine
 * coordinates, m_swa[6] units per tile, and lay a road on the tile under the midpoint of each step
 * through createRoad. createRoad then recomputes the type code of the new road tile and of each
 * adjacent road tile. develop lets stations and StBuild entries place buildings around them and
 * moves each RoadExtend entry forward one tile. Placement goes through constructBuilding*, which
 * sets the tile type, registers the building and invalidates the cached ground or draw cell for
 * that tile.
 */
using melbedor;
using System;
using System.Collections.Generic;

internal partial class MainCanvas : CanvasEx
{
	/// <summary>
	/// Walks from fine position (ry,rx) in direction (vy,vy/vx), one road tile per step, in runs of
	/// fork_cnt steps. The loop ends only when a laid tile sits exactly on row or column 5 or on
	/// size minus 6. Returns the final position and direction as {ry, rx, scan_vy, scan_vx}.
	/// </summary>
	public int[] createMap_extendRoadN(int ry, int rx, int vy, int vx)
	{
		var result=default(int[]);
		int scan_ry;
		int scan_rx=rx;
		int scan_vy=vy;
		int scan_vx=vx;
		int my;
		int mx;
		int fork;
		int num_fork=0;
		int fork_lenM;
		var isLoop00=true;
		while(isLoop00)
		{
			// If m_sba[17] is 5, fork_lenM is 4 and the run length is 8 plus RND_get(16).
			fork_lenM=9-m_sba[17];
			int fork_cnt = RND_get(fork_lenM*4)+fork_lenM*2;
			// From the third run on, the road may bend. For a horizontal road (vy 0), a zero
			// vertical component gets RND_get(3)-1 added. A nonzero one is dropped back to 0 only
			// when rx is on a tile boundary and RND_get(2) returns 0. Vertical roads do the same
			// with the axes swapped.
			if(num_fork>1)
			{
				if(vy==0)
				{
					if(scan_vy==0)
					{
						scan_vy += RND_get(3)-1;
					}
					else if(rx%m_swa[6]==0 && RND_get(2)==0)
					{
						scan_vy=0;
					}
				}
				else
				{
					if(scan_vx==0)
					{
						scan_vx += RND_get(3)-1;
					}
					else if(ry%m_swa[6]==0 && RND_get(2)==0)
					{
						scan_vx=0;
					}
				}
			}
			for(fork=fork_cnt;fork>0;fork--)
			{
				scan_rx=rx;
				scan_ry=ry;
				// A diagonal step moves half a tile on each axis, so it ends on tile boundaries or
				// centres just as a straight full-tile step does.
				if(scan_vy!=0 && scan_vx!=0)
				{
					scan_ry += scan_vy * (m_swa[6]/2);
					scan_rx += scan_vx * (m_swa[6]/2);
				}
				else
				{
					scan_ry += scan_vy * m_swa[6];
					scan_rx += scan_vx * m_swa[6];
				}
				// The laid tile is the one under the midpoint of the step. With a tile size of 16,
				// a step from ry 8 to 24 gives (8+24)/2/16 = row 1.
				my=(ry+scan_ry)/2/m_swa[6];
				mx=(rx+scan_rx)/2/m_swa[6];
				ry=scan_ry;
				rx=scan_rx;
				createRoad(my, mx);
				// Setting fork to 0 ends the current run, and isLoop00 ends the outer loop, so no
				// further runs start.
				if(my==5 || my==m_swa[0]-6 || mx==5 || mx==m_swa[1]-6)
				{
					fork=0;
					isLoop00=false;
				}
			}
			num_fork++;
		}
		result=new int[]{ry,rx,scan_vy,scan_vx};
		return result;
	}

	/// <summary>
	/// p holds points as groups of four ints (y, x, vy, vx). j is the next point after idx,
	/// wrapping to the start of p. The target tile is the midpoint of the two points, pushed a
	/// random distance away from the map centre. Two roads are then drawn to it, one turned +90
	/// degrees from point idx and one turned -90 degrees from point j.
	/// </summary>
	public int[] createMap_extendRoadP(int[] p, int idx)
	{
		var result=default(int[]);
		int j;
		int i;
		int k;
		j=(idx+4)%p.Length;
		i=(p[idx]+p[j])/2/m_swa[6];
		k=(p[idx+1]+p[j+1])/2/m_swa[6];
		// Pushes the row toward the nearer edge and keeps it within 3..m_swa[0]-4. For example,
		// with m_swa[0] at 64 and i at 20, i becomes 20 minus RND_get(16), floored at 3. Columns
		// are handled the same way with m_swa[1].
		if(i<m_swa[0]/2)
		{
			i=i-RND_get(m_swa[0]/4);
			if(i<=3)
			{
				i = 3;
			}
		}
		else
		{
			i=i+RND_get(m_swa[0]/4);
			if(i>=m_swa[0]-4)
			{
				i=m_swa[0]-4;
			}
		}
		if(k<m_swa[1]/2)
		{
			k=k-RND_get(m_swa[1]/4);
			if(k<=3)
			{
				k = 3;
			}
		}
		else
		{
			k=k+RND_get(m_swa[1]/4);
			if(k>=m_swa[1]-4)
			{
				k=m_swa[1]-4;
			}
		}
		createMap_extendRoadP_main(curve(p, idx, 90), i, k);
		createMap_extendRoadP_main(curve(p, j, -90), i, k);
		result=new int[]{i,k};
		return result;
	}

	/// <summary>
	/// Lays road from the start point and direction in p until the laid tile equals (my,mx). Steps
	/// 0 and 1 always keep the starting direction. Later steps keep it up to step 9 while the tile
	/// stays more than 1 tile inside the map. After that, each step is re-aimed with getSign of the
	/// remaining row and column differences, giving diagonal moves until one axis matches, then
	/// straight moves.
	/// </summary>
	public void createMap_extendRoadP_main(int[] p, int my, int mx)
	{
		int ey;
		int ex;
		int sy;
		int sx;
		int by;
		int bx;
		int ry;
		int rx;
		int i;
		by=p[2];
		bx=p[3];
		ry=p[0];
		rx=p[1];
		for(i=0;;i++)
		{
			ey=ry;
			ex=rx;
			if(by==0)
			{
				ex += bx * m_swa[6];
			}
			else if(bx==0)
			{
				ey += by * m_swa[6];
			}
			else
			{
				ey += by * (m_swa[6]/2);
				ex += bx * (m_swa[6]/2);
			}
			sy=(ry+ey)/2/m_swa[6];
			sx=(rx+ex)/2/m_swa[6];
			createRoad(sy, sx);
			if(sy==my && sx==mx)
			{
				break;
			}
			ry=ey;
			rx=ex;
			if(i<2)
			{
				continue;
			}
			if(i<10 && sy>1 && sy<m_swa[0]-2 && sx>1 && sx<m_swa[1]-2)
			{
				continue;
			}
			by=getSign(my-sy);
			bx=getSign(mx-sx);
		}
	}

	/// <summary>
	/// Picks random tiles from smy+RND_get(rmy), smx+RND_get(rmx) until one has no road neighbour.
	/// It then lays a road there and sends four arms outward from the midpoints of its right,
	/// bottom, left and top edges.
	/// </summary>
	public int[] createMap_extendRoadC(int rmy, int smy, int rmx, int smx)
	{
		var result=default(int[]);
		int my;
		int mx;
		do
		{
			my=smy+RND_get(rmy);
			mx=smx+RND_get(rmx);
		}
		while(searchNeiRoad4(my, mx, 0)>=0);
		createRoad(my, mx);
		createMap_extendRoadC_main(my*m_swa[6]+m_swa[6]/2, mx*m_swa[6]+m_swa[6], 0, 1);
		createMap_extendRoadC_main(my*m_swa[6]+m_swa[6], mx*m_swa[6]+m_swa[6]/2, 1, 0);
		createMap_extendRoadC_main(my*m_swa[6]+m_swa[6]/2, mx*m_swa[6], 0, -1);
		createMap_extendRoadC_main(my*m_swa[6], mx*m_swa[6]+m_swa[6]/2, -1, 0);
		result=new int[]{my,mx};
		return result;
	}

	/// <summary>
	/// Extends one arm step by step. After the first step it stops when createRoad returns 18, 22
	/// or 24..26, which are type codes createRoad_main builds from the set of adjacent road tiles.
	/// It also stops within 2 tiles of the map edge. From step 8 on, every fourth step may bend the
	/// arm the way createMap_extendRoadN does, testing the new position scan_rx or scan_ry for the
	/// boundary check.
	/// </summary>
	public void createMap_extendRoadC_main(int ry, int rx, int vy, int vx)
	{
		int scan_ry;
		int scan_rx;
		int scan_vy=vy;
		int scan_vx=vx;
		int my;
		int mx;
		int ans_01;
		for(int j=0;;j++)
		{
			scan_ry=ry;
			scan_rx=rx;
			if(scan_vy==0)
			{
				scan_rx += scan_vx * m_swa[6];
			}
			else if(scan_vx==0)
			{
				scan_ry += scan_vy * m_swa[6];
			}
			else
			{
				scan_ry += scan_vy * (m_swa[6]/2);
				scan_rx += scan_vx * (m_swa[6]/2);
			}
			my=(scan_ry+ry)/2/m_swa[6];
			mx=(scan_rx+rx)/2/m_swa[6];
			ans_01=createRoad(my, mx);
			if(j>0)
			{
				if(ans_01==18 || ans_01==22)
				{
					break;
				}
				if(ans_01>=24 && ans_01<=26)
				{
					break;
				}
			}
			ry=scan_ry;
			rx=scan_rx;
			if(j>5 && j%4==0)
			{
				if(vy==0)
				{
					if(scan_vy==0)
					{
						scan_vy += RND_get(3)-1;
					}
					else if(scan_rx%m_swa[6]==0 && RND_get(2)==0)
					{
						scan_vy=0;
					}
				}
				else
				{
					if(scan_vx==0)
					{
						scan_vx += RND_get(3)-1;
					}
					else if(scan_ry%m_swa[6]==0 && RND_get(2)==0)
					{
						scan_vx=0;
					}
				}
			}
			if(my<2 || my>m_swa[0]-3)
			{
				break;
			}
			if(mx<2 || mx>m_swa[1]-3)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Returns a new (y, x, vy, vx) for the point at idx. It backs up half a tile against the
	/// point's direction, rotates that direction by an degrees, and keeps only the signs of sin and
	/// cos. It then advances half a tile along the new direction. Adding 360 keeps the angle
	/// non-negative before the modulo when an is -90.
	/// </summary>
	public int[] curve(int[] p, int idx, int an)
	{
		var result=default(int[]);
		result=new int[4];
		result[0]=p[idx]-p[idx+2]*(m_swa[6]/2);
		result[1]=p[idx+1]-p[idx+3]*(m_swa[6]/2);
		int added_theta=(TUJLib.getAngleYX360(p[idx+2], p[idx+3])+360+an)%360;
		result[2]=TUJLib.getSign(FastMath.sin(added_theta));
		result[3]=TUJLib.getSign(FastMath.cos(added_theta));
		result[0]=result[0]+result[2]*(m_swa[6]/2);
		result[1]=result[1]+result[3]*(m_swa[6]/2);
		return result;
	}

	/// <summary>
	/// Returns -2 outside Map.m_my by Map.m_mx, and -1 for a tile of type 27, which is left
	/// untouched. Otherwise it returns the new road type. Adjacent road tiles are rebuilt
	/// afterwards so their codes include the new link.
	/// </summary>
	public int createRoad(int my, int mx)
	{
		var result=default(int);
		int scan;
		int sx;
		int sy;
		int tmp_01;
		if(my<0 || my>=Map.m_my || mx<0 || mx>=Map.m_mx)
		{
			result=-2;
		}
		else if(getMapTyp(my, mx)==27)
		{
			result=-1;
		}
		else
		{
			tmp_01=createRoad_main(my, mx);
			for(scan=0;scan<4;scan++)
			{
				sy=my+getVY4(scan);
				sx=mx+getVX4(scan);
				if(isRoad(sy, sx)!=0)
				{
					createRoad_main(sy, sx);
				}
			}
			result=tmp_01;
		}
		return result;
	}

	/// <summary>
	/// Takes (y,x) pairs and lays them from the last pair to the first. m_sqwCost is charged once
	/// for the whole list.
	/// </summary>
	public void createRoad(int[] myx)
	{
		for(int i=myx.Length-2;i>=0;i -= 2)
		{
			createRoad(myx[i], myx[i+1]);
		}
		addFund(-m_sqwCost);
	}

	/// <summary>
	/// A negative m_sqwCost skips building entirely, with no charge.
	/// </summary>
	public void createRoad()
	{
		var tmp_01 = m_sqwCost;
		if(tmp_01<0L)
		{
			return;
		}
		createRoad(m_swa[4], m_swa[5]);
		addFund(-m_sqwCost);
	}

	/// <summary>
	/// Each pass finds the next direction at or above scan that has a road, and scan++ moves past
	/// it, so each of the four directions is counted at most once. The type is 11 plus the pow_2
	/// sum, which falls in the range isRoad accepts. Any building on the tile is removed before the
	/// type is overwritten.
	/// </summary>
	public int createRoad_main(int my, int mx)
	{
		var result=default(int);
		int scan;
		int ans_01=0;
		for(scan=0;scan<4;scan++)
		{
			scan=searchNeiRoad4(my, mx, scan);
			if(scan<0)
			{
				break;
			}
			ans_01=ans_01+pow_2(scan);
		}
		Building.remove(my, mx);
		setMapTyp(my, mx, ans_01+11, 1);
		if(Map.isRoadCross(my, mx)!=0)
		{
			Crossing.add(my, mx);
		}
		clearGroundID(my, mx);
		result=ans_01+11;
		return result;
	}

	/// <summary>
	/// Makes 8 tries within 3 tiles and 16 tries within 5 tiles, building only on tiles of type 5.
	/// Each building gets the next m_iIdx value as its last argument.
	/// </summary>
	public void createMap_building(int my, int mx)
	{
		int ey;
		int scan;
		int sx;
		int sy;
		int num_kogata;
		int num_ookata;
		for(num_kogata=0;num_kogata<8;num_kogata++)
		{
			sy=my+RND_get(7)-3;
			sx=mx+RND_get(7)-3;
			if(getMapTyp(sy, sx)==5)
			{
				ey=m_iIdx;
				m_iIdx++;
				constructBuilding_main(sy, sx, RND_get(5)/3+40, -1, ey);
			}
		}
		for(num_ookata=0;num_ookata<16;num_ookata++)
		{
			sy=my+RND_get(11)-5;
			sx=mx+RND_get(11)-5;
			if(getMapTyp(sy, sx)==5)
			{
				scan=m_iIdx;
				m_iIdx++;
				constructBuilding_main(sy, sx, RND_get(5)/3+28, -1, scan);
			}
		}
	}

	public byte isRoad(int my, int mx)
	{
		var result=default(byte);
		result=isRoad(getMapTyp(my, mx));
		return result;
	}

	/// <summary>
	/// Road type codes are 11..26, the span createRoad_main can produce.
	/// </summary>
	public byte isRoad(int t)
	{
		var result=default(byte);
		if(t<11 || t>26)
		{
			result=0;
		}
		else
		{
			result=1;
		}
		return result;
	}

	/// <summary>
	/// Returns the first direction d4..3 whose neighbour is a road, or -1. Directions are 0:(0,+1),
	/// 1:(+1,0), 2:(0,-1) and 3:(-1,0) as (y,x) offsets, matching getVY4 and getVX4.
	/// </summary>
	public int searchNeiRoad4(int my, int mx, int d4)
	{
		var result=-1;
		int scan;
		for(scan=d4;scan<4;scan++)
		{
			if(isRoad(getMapTyp(my+getVY4(scan), mx+getVX4(scan)))!=0)
			{
				result=scan;
				break;
			}
		}
		return result;
	}

	public int getVY4(int d4)
	{
		var result=default(int);
		if(d4==1)
		{
			result=1;
		}
		else if(d4==3)
		{
			result=-1;
		}
		else
		{
			result=0;
		}
		return result;
	}

	public int getVX4(int d4)
	{
		var result=default(int);
		if(d4==0)
		{
			result=1;
		}
		else if(d4==2)
		{
			result=-1;
		}
		else
		{
			result=0;
		}
		return result;
	}

	/// <summary>
	/// d8 counts 45-degree steps, and the offset is the sign of sin or cos of that angle.
	/// </summary>
	public int getVY8(int d8)
	{
		var result=default(int);
		result=TUJLib.getSign(FastMath.sin(d8*45));
		return result;
	}

	public int getVX8(int d8)
	{
		var result=default(int);
		result=TUJLib.getSign(FastMath.cos(d8*45));
		return result;
	}

	/// <summary>
	/// Treats nine ints from idx as three vertices and returns the cross of the edges v1-v0 and
	/// v2-v0, giving the face normal.
	/// </summary>
	public Vector3D createNormalArray(int[] ia, int idx)
	{
		var result=default(Vector3D);
		var tmp_01=default(Vector3D);
		tmp_01=new Vector3D(ia[idx+3]-ia[idx], ia[idx+4]-ia[idx+1], ia[idx+5]-ia[idx+2]);
		result=new Vector3D(ia[idx+6]-ia[idx], ia[idx+7]-ia[idx+1], ia[idx+8]-ia[idx+2]);
		tmp_01.cross(result);
		return tmp_01;
	}

	/// <summary>
	/// Does nothing while m_bBuNorNow is 0. Primitive type 3 uses a stride of 9 ints per face, and
	/// other types use 12, but only the first three vertices feed the normal. Each normal is stored
	/// in fixed point scaled by 4096, then passed to Primitive.normalize.
	/// </summary>
	public void createNormalArray(Primitive pr)
	{
		int scan;
		var ia=default(int[]);
		var tmp_01=default(Vector3D);
		if(m_bBuNorNow==0)
		{
			return;
		}
		var tmp_02 = 12;
		if(pr.getPrimitiveType()==3)
		{
			tmp_02 = 9;
		}
		ia=pr.getNormalArray();
		for(scan=0;scan<pr.size();scan++)
		{
			tmp_01=createNormalArray(pr.getVertexArray(), scan*tmp_02);
			ia[scan*3]=(int)(tmp_01.getX()*4096);
			ia[scan*3+1]=(int)(tmp_01.getY()*4096);
			ia[scan*3+2]=(int)(tmp_01.getZ()*4096);
			Primitive.normalize(ia, scan*3);
		}
	}

	public void checkMapVal_myx(int my, int mx)
	{
		// Map values are kept per block of Map.m_bms tiles. checkMapVal splits a flat index by
		// Sub.m_iBX into row and column.
		checkMapVal_byx(my/Map.m_bms, mx/Map.m_bms);
	}

	public void checkMapVal(int i)
	{
		checkMapVal_byx(i/Sub.m_iBX, i%Sub.m_iBX);
	}

	/// <summary>
	/// Acts only on odd values. If the highest neighbour exceeds v+m_sba[17], the value rises by 1,
	/// otherwise it falls by 1. For example, v 5, m_sba[17] 3 and a neighbour maximum of 9 gives a
	/// rise, since 9 &gt; 8. The four neighbours are then flagged through setMapValBit_byx.
	/// </summary>
	public void checkMapVal_byx(int by, int bx)
	{
		int v=getMapVal_byx(by, bx);
		if((v&1)==0)
		{
			return;
		}
		if(getNeiMapValMax_byx(by, bx)>v+m_sba[17])
		{
			addMapVal_byx(by, bx, 1);
		}
		else
		{
			addMapVal_byx(by, bx, -1);
		}
		setMapValBit_byx(by-1, bx, 1);
		setMapValBit_byx(by+1, bx, 1);
		setMapValBit_byx(by, bx-1, 1);
		setMapValBit_byx(by, bx+1, 1);
	}

	/// <summary>
	/// Stations that are valid and not yards develop first, then valid StBuild entries, then each
	/// valid RoadExtend entry advances.
	/// </summary>
	public void develop()
	{
		int scan;
		int my;
		int mx;
		int t;
		for(scan=Station.size()-1;scan>=0;scan--)
		{
			if(Station.isValid(scan)!=0 && Station.isYard(scan)==0)
			{
				develop_main(scan, -1);
			}
		}
		for(scan=StBuild.size()-1;scan>=0;scan--)
		{
			if(StBuild.isValid(scan)!=0)
			{
				develop_main(-1, scan);
			}
		}
		for(scan=0;scan<RoadExtend.size();scan++)
		{
			if(RoadExtend.isValid(scan)==0)
			{
				continue;
			}
			my=RoadExtend.m_my[scan];
			mx=RoadExtend.m_mx[scan];
			int vy=RoadExtend.m_vy[scan];
			int vx=RoadExtend.m_vx[scan];
			// t is the tile ahead of the extension. Types 7..9 make it try to turn, and type 27
			// removes it.
			t=getMapTyp(my+vy, mx+vx);
			switch(t)
			{
			case 7:
			case 8:
			case 9:
				extendRoadCurve(scan);
				break;
			case 27:
				RoadExtend.erase(scan);
				break;
			default:
				// When the current tile and the tile ahead share type 16 or 21, vy and vx are
				// swapped and nothing else happens this tick.
				if(getMapTyp(my, mx)==t) {
					if(t==16 || t==21) {
						RoadExtend.m_vy[scan]=(sbyte)vx;
						RoadExtend.m_vx[scan]=(sbyte)vy;
						break;
					}
				}
				// The extension advances only when RND_get(16) returns 0.
				if(RND_get(16)>0) {
					break;
				}
				int sb=RoadExtend.m_sb[scan];
				// Requires the local map value to be at least a quarter of the Manhattan distance
				// to the entry's StBuild. A tile 20 tiles away needs a value of 5.
				if(getMapVal_myx(my, mx)<(abs(StBuild.obj[sb].m_my-my)+abs(StBuild.obj[sb].m_mx-mx))/4)
				{
					break;
				}
				if(extendRoad(my, mx, vy, vx)!=0)
				{
					RoadExtend.advance(scan);
					if(Map.isRoadCurve(my+vy, mx+vx)!=0)
					{
						extendRoadCurve(scan);
					}
					int tmp_01;
					// After a successful step, the map value is raised to within m_sba[17] of its
					// highest neighbour.
					tmp_01=getNeiMapValMax_myx(my, mx)-getMapVal_myx(my, mx);
					if(tmp_01>m_sba[17])
					{
						addMapVal_myx(my, mx, tmp_01-m_sba[17]);
					}
				}
				else
				{
					RoadExtend.erase(scan);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Tries one quarter-turn, then the opposite one, and drops the extension if neither is open.
	/// </summary>
	public void extendRoadCurve(int i)
	{
		if(extendRoadCurveL(i)!=0)
		{
			return;
		}
		if(extendRoadCurveR(i)!=0)
		{
			return;
		}
		RoadExtend.erase(i);
	}

	/// <summary>
	/// Rotates (0,1) to (1,0), (1,0) to (0,-1), (0,-1) to (-1,0), and any other direction to (0,1).
	/// extendRoadCurveR rotates the opposite way.
	/// </summary>
	public byte extendRoadCurveL(int i)
	{
		var result=default(byte);
		int tmp_01;
		int tmp_02;
		tmp_01=RoadExtend.m_vy[i];
		tmp_02=RoadExtend.m_vx[i];
		if(tmp_02==1)
		{
			tmp_01=1;
			tmp_02=0;
		}
		else if(tmp_01==1)
		{
			tmp_01=0;
			tmp_02=-1;
		}
		else if(tmp_02==-1)
		{
			tmp_01=-1;
			tmp_02=0;
		}
		else
		{
			tmp_01=0;
			tmp_02=1;
		}
		result=extendRoadCurve_main(i, tmp_01, tmp_02);
		return result;
	}

	public byte extendRoadCurveR(int i)
	{
		var result=default(byte);
		int tmp_01;
		int tmp_02;
		tmp_01=RoadExtend.m_vy[i];
		tmp_02=RoadExtend.m_vx[i];
		if(tmp_02==1)
		{
			tmp_01=-1;
			tmp_02=0;
		}
		else if(tmp_01==1)
		{
			tmp_01=0;
			tmp_02=1;
		}
		else if(tmp_02==-1)
		{
			tmp_01=1;
			tmp_02=0;
		}
		else
		{
			tmp_01=0;
			tmp_02=-1;
		}
		result=extendRoadCurve_main(i, tmp_01, tmp_02);
		return result;
	}

	/// <summary>
	/// Accepts the new direction only if the next tile is neither rail nor road and the tile after
	/// it is not road. It only rewrites the direction and does not move the entry.
	/// </summary>
	public byte extendRoadCurve_main(int i, int vy, int vx)
	{
		var result=default(byte);
		int my1;
		int mx1;
		int t0;
		int t1;
		my1=RoadExtend.m_my[i]+vy;
		mx1=RoadExtend.m_mx[i]+vx;
		t0=getMapTyp(my1, mx1);
		t1=getMapTyp(my1+vy, mx1+vx);
		if(Map.isTrain(t0)==0 && Map.isRoad(t0)==0 && Map.isRoad(t1)==0)
		{
			RoadExtend.m_vy[i]=(sbyte)vy;
			RoadExtend.m_vx[i]=(sbyte)vx;
			result=1;
		}
		else
		{
			result=0;
		}
		return result;
	}

	public byte isConstruct(int my, int mx)
	{
		var result=default(byte);
		int t=getMapTyp(my, mx);
		if(t==0)
		{
			result=0;
		}
		else if(t==1)
		{
			result=0;
		}
		else if(t==2)
		{
			result=0;
		}
		else if(t==10)
		{
			result=0;
		}
		else if(Map.isTrain(t)!=0)
		{
			result=0;
		}
		else if(isRoad(t)!=0)
		{
			result=0;
		}
		else
		{
			result=1;
		}
		return result;
	}

	/// <summary>
	/// Exactly one of st and sb is used: a non-negative sb takes its station and position from
	/// StBuild, otherwise from Station st. The first part may place a type 28..39 building drawn
	/// against m_PDH. The second uses m_PDO over half the radius and places type 40..51.
	/// </summary>
	public void develop_main(int st, int sb)
	{
		int x0;
		int y0;
		int r;
		int oy;
		int ox;
		int y1;
		int x1;
		int y2;
		int h;
		int plus;
		int ii;
		int tmp_01;
		int tmp_02;
		if(sb>=0)
		{
			st=StBuild.obj[sb].m_st;
			y0=StBuild.obj[sb].m_my;
			x0=StBuild.obj[sb].m_mx;
		}
		else
		{
			y0=Station.m_y[st];
			x0=Station.m_x[st];
		}
		if(st<0)
		{
			return;
		}
		// On a 1-in-32 roll, the centre value moves toward the square root of m_PLM>>4, rising by
		// 3 below it and falling by 1 otherwise.
		if(RND_get(32)==0)
		{
			if(getMapVal_myx(y0, x0)<System.Math.Sqrt(Station.m_PLM[st]>>4))
			{
				addMapVal_myx(y0, x0, 3);
			}
			else
			{
				addMapVal_myx(y0, x0, -1);
			}
		}
		// An offset is the product of two RND_get(r) values over 4096 with a random sign, so most
		// offsets land near the centre. If m_sba[17] is 4, r is 512.
		r=2048/m_sba[17];
		tmp_01=Station.m_PDH[st];
		if(tmp_01>=16)
		{
			oy=RND_get(r)*RND_get(r)/4096*(RND_get(2)*2-1);
			ox=RND_get(r)*RND_get(r)/4096*(RND_get(2)*2-1);
			y1=oy+y0;
			x1=ox+x0;
			if(isConstruct(y1, x1)!=0)
			{
				checkMapVal_myx(y1, x1);
				y2=eviction(y1, x1);
				tmp_02=getRoadNeighbor(y1, x1);
				// plus is 5, 2 or 1 when getRoadNeighbor returns 0, 1 or 2 or more, so sites with
				// fewer roads next to them get lower buildings.
				plus=5/(tmp_02+1);
				// The cap keeps tmp_01*500 + tmp_01*400 within int range: 2386092*900 =
				// 2147482800.
				if(tmp_01>2386092)
				{
					tmp_01 = 2386092;
				}
				// The height is the fourth root of the size draw, divided by the distance term,
				// minus y2, the cost eviction gives the existing tile. It must reach 1, and reach
				// y2 unless the tile is type 6. It is capped at 12 and costs h*h<<7 from the pool,
				// so a height of 3 costs 1152.
				h=(int)(System.Math.Sqrt(System.Math.Sqrt(RND_get(tmp_01*500)+tmp_01*400))/((abs(oy)+abs(ox))*plus/(7-m_sba[17])+5)-y2);
				if(!(h<1 || (h<y2 && getMapTyp(y1, x1)!=6)))
				{
					if(h>=12)
					{
						h = 12;
					}
					Station.m_PDH[st] -= h*h<<7;
					if(Station.m_PDH[st]<0)
					{
						Station.m_PDH[st] = 0;
					}
					constructBuilding(y1, x1, h-1+28, -1);
					addMapVal_myx(y1, x1, 1);
				}
			}
		}
		// ii stays -1, lowering the height by one, unless some neighbour is type 40 or higher.
		// Each neighbour of type 41 or higher doubles the pool value before the cap.
		ii=-1;
		tmp_01=Station.m_PDO[st];
		r=r/2;
		if(tmp_01<16)
		{
			return;
		}
		oy=RND_get(r)*RND_get(r)/4096*(RND_get(2)*2-1);
		ox=RND_get(r)*RND_get(r)/4096*(RND_get(2)*2-1);
		y1=oy+y0;
		x1=ox+x0;
		if(isConstruct(y1, x1)==0)
		{
			return;
		}
		checkMapVal_myx(y1, x1);
		y2=eviction(y1, x1);
		if(getMapTyp(y1-1, x1)>=40)
		{
			ii=0;
		}
		if(getMapTyp(y1+1, x1)>=40)
		{
			ii=0;
		}
		if(getMapTyp(y1, x1-1)>=40)
		{
			ii=0;
		}
		if(getMapTyp(y1, x1+1)>=40)
		{
			ii=0;
		}
		if(getMapTyp(y1-1, x1)>=41)
		{
			tmp_01=tmp_01<<1;
		}
		if(getMapTyp(y1+1, x1)>=41)
		{
			tmp_01=tmp_01<<1;
		}
		if(getMapTyp(y1, x1-1)>=41)
		{
			tmp_01=tmp_01<<1;
		}
		if(getMapTyp(y1, x1+1)>=41)
		{
			tmp_01=tmp_01<<1;
		}
		tmp_02=getRoadNeighbor(y1, x1);
		plus=5/(tmp_02+1);
		if(tmp_01>2386092)
		{
			tmp_01 = 2386092;
		}
		h=(int)(System.Math.Sqrt(System.Math.Sqrt(RND_get(tmp_01*500)+tmp_01*400))/((abs(oy)+abs(ox))*plus/(7-m_sba[17])+5)-y2+ii);
		if(h<1 || (h<y2 && getMapTyp(y1, x1)!=6))
		{
			return;
		}
		if(h>=12)
		{
			h = 12;
		}
		Station.m_PDO[st] -= h*h<<7;
		if(Station.m_PDO[st]<0)
		{
			Station.m_PDO[st] = 0;
		}
		constructBuilding(y1, x1, h-1+40, -1);
		addMapVal_myx(y1, x1, 1);
	}

	/// <summary>
	/// Succeeds when the tile ahead took a road, meaning it is inside the map and not type 27.
	/// </summary>
	public byte extendRoad(int my, int mx, int vy, int vx)
	{
		var result=default(byte);
		createRoad(my, mx);
		if(createRoad(my+vy, mx+vx)>=0)
		{
			result=1;
		}
		else
		{
			result=0;
		}
		return result;
	}

	/// <summary>
	/// Draw cells form a 49 by 49 grid of 2401 entries with wrapping indices. getDI_ryx uses 800
	/// fine units per cell.
	/// </summary>
	public int getDI_dyx(int dy, int dx)
	{
		var result=default(int);
		result=dy%49*49+dx%49;
		return result;
	}

	public int getDI_ryx(int ry, int rx)
	{
		var result=default(int);
		result=getDI_dyx(ry/800, rx/800);
		return result;
	}

	public int getDI_myx(int my, int mx)
	{
		var result=default(int);
		result=getDI_ryx(my*m_swa[6], mx*m_swa[6]);
		return result;
	}

	public void constructBuilding(int my, int mx, int t, int owner)
	{
		constructBuilding2(my, mx, t, rndID(t), owner);
	}

	public void constructBuilding2(int my, int mx, int t, int id, int owner)
	{
		setMapTyp(my, mx, t, 1);
		Building.add(my, mx, t, id, owner);
		clearGroundID(my, mx);
	}

	/// <summary>
	/// Unlike constructBuilding2, this overload marks the draw cell with -1 instead of clearing the
	/// ground cell.
	/// </summary>
	public void constructBuilding_main(int my, int mx, int t, int id, int owner, int a)
	{
		setMapTyp(my, mx, t, 1);
		Building.add_main(my, mx, t, id, owner, a);
		m_iaDraw[getDI_myx(my, mx)]=-1;
	}

	public void constructBuilding_main(int my, int mx, int t, int owner, int a)
	{
		constructBuilding_main(my, mx, t, rndID(t), owner, a);
	}

	public void checkTanbo(int my, int mx)
	{
		if(getMapTyp(my, mx)==5)
		{
			// Applies to the 2-aligned block containing the tile, via the six-argument setMapTyp.
			setMapTyp(my/2*2, mx/2*2, 2, 2, 4, 5);
		}
	}

	public void clearGroundID(int[] am)
	{
		for(int i=0;i<am.Length;i += 2)
		{
			clearGroundID(am[i], am[i+1]);
		}
	}

	/// <summary>
	/// Ground cells cover 8 by 8 tiles, with the flat index wrapped into the 2401-entry table.
	/// </summary>
	public void clearGroundID(int my, int mx)
	{
		int ig;
		ig=my/8*Map.m_pux+mx/8;
		ig=ig%2401;
		clearGroundID(ig);
	}

	public void clearGroundID(int ig)
	{
		m_iaGroundID[ig]=-1;
		if(m_baGroundP_DL!=null && m_baGroundP_DL[ig]!=0)
		{
			m_baGroundP_DL[ig]=0;
		}
	}

	public void clearGroundID()
	{
		for(int i=0;i<2401;i++)
		{
			clearGroundID(i);
		}
	}

	/// <summary>
	/// getBuildingList always holds the leading 0, so RND_get never gets a length of 0.
	/// </summary>
	public int rndID(int t)
	{
		var result=default(int);
		var ia=default(int[]);
		var tmp_01=default(int);
		ia=getBuildingList(t);
		tmp_01=ia[RND_get(ia.Length)];
		result=tmp_01;
		return result;
	}

	/// <summary>
	/// Types 28..39 select the list by m_iMPHL level 1..12, and types 40 and up by m_iMPOL.
	/// Matching indices are returned offset by 65536.
	/// </summary>
	public int[] getBuildingList(int t)
	{
		var result=default(int[]);
		int scan;
		int ho=0;
		int ol=0;
		var tmp_01=new List<int>(new int[]{0});
		if(t>=40)
		{
			ol=t-40+1;
		}
		else
		{
			ho=t-28+1;
		}
		for(scan=0;scan<m_iMPCnt;scan++)
		{
			if(ho==m_iMPHL[scan] && ol==m_iMPOL[scan])
			{
				tmp_01.Add(scan+65536);
			}
		}
		result=tmp_01.ToArray();
		return result;
	}

	/// <summary>
	/// Gives the shorter way around 8 directions. For example, 1 and 7 differ by 6, giving 8-6 = 2.
	/// </summary>
	public int diffVector(int a, int b)
	{
		var result=default(int);
		int abs_01;
		var tmp_01=default(int);
		abs_01=abs(a-b);
		if(abs_01<4)
		{
			tmp_01=abs_01;
		}
		else
		{
			tmp_01=8-abs_01;
		}
		result=tmp_01;
		return result;
	}

	public float distance(int a, int b)
	{
		var result=default(float);
		int dy;
		int dx;
		dy=Station.m_y[a]-Station.m_y[b];
		dx=Station.m_x[a]-Station.m_x[b];
		result=(float)System.Math.Sqrt(dy*dy+dx*dx);
		return result;
	}

	/// <summary>
	/// The result is l times pow_2(m_sba[17]-1) times 21600, divided by cnt.
	/// </summary>
	public int getScheduledSpeed(float l, long cnt)
	{
		var result=default(int);
		result=(int)((double)l*(float)pow_2(m_sba[17]-1)*360d*60d/(float)cnt);
		return result;
	}

	/// <summary>
	/// Skipped when m_sba[5] exceeds 1. The arrow vector is scaled by half the block size over 50.
	/// The tip lies twice that vector ahead of the point at m_sdwa[13] and m_sdwa[14]. The base is
	/// a quarter-vector back, spread sideways by half the vector.
	/// </summary>
	public void drawArrow()
	{
		int scan;
		int sx;
		var wx_vex=default(int[]);
		var wy_vex=default(int[]);
		var tmp_01=default(int[]);
		var tmp_04=default(int);
		var tmp_05=default(int);
		tmp_01=null;
		if(m_sba[5]>1)
		{
			return;
		}
		tmp_04=(m_iBlockSize+1)/2;
		tmp_01=getArrowVYX();
		tmp_05=tmp_01[0]*tmp_04/50;
		tmp_04=tmp_01[1]*tmp_04/50;
		scan=getPYfromRY(m_sdwa[13]);
		sx=getSXfromRX(m_sdwa[14]);
		wy_vex=new int[3];
		wx_vex=new int[3];
		wy_vex[0]=scan-tmp_05*2;
		wx_vex[0]=sx+tmp_04*2;
		scan=scan+tmp_05/4;
		sx=sx-tmp_04/4;
		wx_vex[1]=sx+tmp_05/2;
		wy_vex[1]=scan+tmp_04/2;
		wx_vex[2]=sx-tmp_05/2;
		wy_vex[2]=scan-tmp_04/2;
		s_tug.setColor(16711680);
		s_tug.m_g.fillPolygon(wx_vex, wy_vex, 3);
	}

	/// <summary>
	/// Returns the cost of replacing the tile's current contents. The cost is int.MaxValue for
	/// off-map, rail, road or type 2 tiles, and 0 for types 3..5. For buildings it is level plus
	/// one, so type 30 gives 4.
	/// </summary>
	public int eviction(int y, int x)
	{
		var result=default(int);
		int t=getMapTyp(y, x);
		if(t==-1)
		{
			result=int.MaxValue;
		}
		else if(Map.isTrain(t)!=0 || isRoad(t)!=0 || t==2)
		{
			result=int.MaxValue;
		}
		else if(t==3 || t==4 || t==5)
		{
			result=0;
		}
		else if(t==6)
		{
			result=2;
		}
		else if(t<=39)
		{
			result=t-28+2;
		}
		else
		{
			result=t-40+2;
		}
		return result;
	}

	/// <summary>
	/// Returns -1 when there is no rail at (z,y,x), -2 when there is more than one, and otherwise
	/// the angle difference against the single rail found.
	/// </summary>
	public int getDiffAngle(int z, int y, int x, int w, int v)
	{
		var result=default(int);
		var ia=default(int[]);
		ia=Rail.getAll_RZYX(z, y, x);
		if(ia.Length==0)
		{
			result=-1;
		}
		else if(ia.Length==1)
		{
			result=Rail.diffAngleYX360(w, v, ia[0]);
		}
		else
		{
			result=-2;
		}
		return result;
	}
}
