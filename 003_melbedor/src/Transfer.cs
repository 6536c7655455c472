/*
 * Stores transport legs in parallel arrays, one slot each: a type in m_typ (negative marks the
 * slot free), four coordinates in m_swaP and up to eight route indices in m_swaR, ended by the
 * first negative entry. Entries of 16384 and up name stations rather than routes; removeRoute
 * ignores them and remove_Station matches them. add reuses an identical leg or the first free slot
 * before growing the table up to m_max. Removing a leg releases each of its routes through
 * Route.remove unless another valid leg still lists it. The getters pass the looked-up route index
 * on to Route.
 */
using System;

class Transfer
{
	public static int m_max;

	public static sbyte[] m_typ;

	public static short[] m_swaP;// P[4];

	/// <summary>
	/// Eight entries per slot; -1 ends the list.
	/// </summary>
	public static short[] m_swaR;// R[8];

	public static short[] m_swaC;//圧縮し保存

	/// <summary>
	/// Returns -1 for more than eight routes or a full table. If a valid slot already has the same
	/// type, the same coordinates and matching first ra.Length routes, that slot is returned
	/// instead of adding a new one.
	/// </summary>
	public static int add(int typ,int fgy,int fgx,int tgy,int tgx,int[] ra){
		int i,j,k,res,pi,ri;

		if(ra.Length>8){
			res=-1;
		}else{
			for(i=0;i<size();i++){
				if (isValid(i) != 0 && typ == m_typ[i]){
					pi=i*4;
					ri=i*8;
					if(	fgy==m_swaP[pi]   &&
						fgx==m_swaP[pi+1] &&
						tgy==m_swaP[pi+2] &&
						tgx==m_swaP[pi+3]   )
					{
						for(j=0;j<ra.Length;j++)if(ra[j] != m_swaR[ri+j])break;
						if(j==ra.Length){
							return i;
						}
					}
				}
			}
			for(i=0;i<size();i++)if(isValid(i) == 0)break;

			if(i>=m_max){
				res=-1;
			}else{
				if(i==size())resize(i+1);
				pi=i*4;
				ri=i*8;
				// Writing a non-negative type is what makes a reused slot valid again.
				m_typ[i]   =(sbyte)typ;
				m_swaP[pi] =(short)fgy;
				m_swaP[pi+1] =(short)fgx;
				m_swaP[pi+2] =(short)tgy;
				m_swaP[pi+3] =(short)tgx;
				for(k=0;k<8;k++)m_swaR[ri+k]=-1;
				for(j=0;j<ra.Length;j++)m_swaR[ri+j]=(short)ra[j];
				res=i;
			}
		}
		return res;
	}

	/// <summary>
	/// Builds the two-entry route list {st0, st1} and passes it to the other overload.
	/// </summary>
	public static int add(int typ,int fgy,int fgx,int tgy,int tgx,int st0,int st1)
	{
		int[] ra=null;

		ra=new int[2];

		ra[0]=st0;
		ra[1]=st1;

		int res=add(typ,fgy,fgx,tgy,tgx,ra);

		return res;
	}

	public static int count()
	{
		int i;
		int count=0;
		for(i=size()-1;i>=0;i--)
		{
			if (isValid(i) != 0){
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Counts the leading non-negative route entries, up to 8; reads the slot whether or not it is
	/// valid.
	/// </summary>
	public static int countRoute(int n)
	{
		int i,n2;
		int ri=n*8;

		for(i=0;i<8;i++)
		{
			if(m_swaR[ri+i]<0)
			{
				return i;
			}
		}
		n2=8;
		
		return n2;
	}

	static public void compress()
	{
		m_swaC=TUJLib.compressSW(m_swaR);
	}

	static public void decompress()
	{
		m_swaR=TUJLib.decompressSW(m_swaC);
		freeCompressArea();
	}

	public static void  freeCompressArea()
	{
		m_swaC=new short[0];

		GC.Collect();
	}

	/// <summary>
	/// The route indices are copied before remove marks the slot free, because remove leaves m_swaR
	/// as it is and isUseRoute skips free slots; removeRoute passes over the station entries (16384
	/// up) of a leg by train.
	/// </summary>
	public static void del(int n)
	{
		int i;
		int[] sai=null;

		sai=new int[8];
		for(i=0;i<8;i++)sai[i]=getRI(n,i);

		remove(n);
		
		for(i=0;i<8 && sai[i]>=0;i++)
		{
			removeRoute(sai[i]);
		}
	}

	/// <summary>
	/// Only valid slots count, so a leg freed by remove no longer holds its routes.
	/// </summary>
	public static byte isUseRoute(int rn)
	{
		int i,j;
		for(i=0;i<size();i++)
		{
			if(isValid(i)==0)continue;
			for(j=0;j<8;j++)if(getRI(i,j)==rn)return 1;
		}
		return 0;
	}

	public static float getAngle(int n,int tri)
	{
		float res;

		if (isValid(n) == 0){
			res=-1;
		}else{
			res=Route.getAngle(m_swaR[n*8+tri]);
		}
		return res;
	}

	public static int getEMX(int i)
	{
		return m_swaP[i*4 + 3];
	}
	public static int getEMY(int i)
	{
		return m_swaP[i*4 + 2];
	}
	/// <summary>
	/// Returns null for a free slot; otherwise the end cell as "(x,y)", x first.
	/// </summary>
	public static string getEXY(int i)
	{
		string res=null;

		if (isValid(i) == 0){
			res=null;
		}else{
			res="(";
			res+=getEMX(i);
			res+=",";
			res+=getEMY(i);
			res+=")";
		}
		return res;
	}

	public static int[] getRYX(int n, int tri , int cnt)
	{
		int[] res;

		if (isValid(n) == 0){
			res=null;
		}else{
			res=Route.getRYX(m_swaR[n*8+tri], cnt);
		}
		return res;
	}

	public static long getRYXq(int n, int tri , int cnt)
	{
		long res;

		if (isValid(n) == 0){
			res=-1;
		}else{
			res=Route.getRYXq(m_swaR[n*8+tri], cnt);
		}
		return res;
	}

	public static float[] getRYXf(int n, int tri, int ft)
	{
		float[] res;

		if (isValid(n) == 0){
			res=null;
		}else{
			res=Route.getRYXf(m_swaR[n*8+tri], ft);
		}
		return res;
	}

	public static int[] getRYXStart(int n)
	{
		return Route.getRYX(getRI(n, 0));
	}

	public static int[] getRYXEnd(int n)
	{
		return Route.getRYXEnd(getRIEnd(n));
	}

	/// <summary>
	/// Returns -1 for a free slot or a tri outside 0..7.
	/// </summary>
	public static int getRI(int n , int tri)
	{
		int res;
		
		if (isValid(n) == 0 || tri<0 || tri >= 8){
			res=-1;
		}else{
			res=m_swaR[n*8+tri];
		}
		return res;
	}

	public static int getRIEnd(int n)
	{
		int i;

		for(i=7; i>=0; i--){
			int x=getRI(n, i);
			if(x >= 0)return x;
		}

		return -1;
	}

	public static int getRouteTYXAddress(int n , int tri)
	{
		return Route.getTYXAddress(getRI(n, tri));
	}

	public static int getScheduledSpeedRoute(int n , int tri)
	{
		return Route.getScheduledSpeed(getRI(n, tri));
	}

	/// <summary>
	/// Type at the start of the first route and at the end of the last one (second argument 0 or
	/// 1).
	/// </summary>
	public static int getTypeStart(int n )
	{
		return Route.getType(getRI(n, 0),0);
	}
	public static int getTypeEnd(int n )
	{
		return Route.getType(getRIEnd(n),1);
	}

	public static void init()
	{
		resize(0);
	}

	public static byte isEndRoute(int n , int tri)
	{
		byte res;
		if(getRI(n, tri) < 0){
			res=1;
		}else{
			res=0;
		}
		return res;
	}

	/// <summary>
	/// Compares the slot count, not the number of valid legs, so add may still succeed by reusing a
	/// free slot when this returns 1.
	/// </summary>
	public static byte isMax()
	{
		byte res;
		if(size() >= m_max){
			res=1;
		}else{
			res=0;
		}
		return res;
	}

	public static byte isValid(int n)
	{
		byte res;
		if(n < 0 || n >= size()){
			res=0;
		}else{
			if(m_typ[n] >= 0){
				res=1;
			}else{
				res=0;
			}
		}
		return res;
	}

	public static byte isTrain(int n)
	{
		byte res;

		// Type 6 marks a train leg; isWalk accepts valid types 0 and 1.
		if(isValid(n) != 0 && m_typ[n] == 6){
			res=1;
		}else{
			res=0;
		}
		return res;
	}

	public static byte isWalk(int n)
	{
		byte res;

		if (isValid(n) == 0){
			res=0;
		}else{
			if (m_typ[n] < 2){
				res=1;
			}else{
				res=0;
			}
		}
		return res;
	}


	/// <summary>
	/// The slot is freed first; then each of its routes is removed unless another valid leg still
	/// uses it.
	/// </summary>
	public static void remove(int n)
	{
		int i;

		m_typ[n]=-1;
		for(i=0;i<8;i++)
		{
			removeRoute(m_swaR[n*8+i]);
		}
	}

	/// <summary>
	/// &amp;= does not short-circuit, so every route is tried; the result is 1 only if all of them
	/// were removed.
	/// </summary>
	public static byte removeRoute(int[] ra)
	{
		int i;
		byte res=1;
		for(i=0;i<ra.Length;i++)res &= removeRoute(ra[i]);
		return res;
	}

	public static byte removeRoute(int rn)
	{
		int i,j;

		// -1 and station entries (16384 up) are not routes and return 0 without any change.
		if(rn<0 || rn >= 16384){
			return 0;
		}else{
			for(i=0;i<size();i++)
			{
				if(isValid(i)==0)continue;
				for(j=0;j<8;j++)
				{
					int k=i*8+j;
					// Stops at the end of each leg's list, so entries after the first negative one
					// are not counted.
					if(m_swaR[k]<0)break;
					if(m_swaR[k]==rn){
						return 0;
					}
				}
			}
			Route.remove(rn);
			return 1;
		}

	}


	/// <summary>
	/// Frees every valid leg whose leading station entries include si; the scan of a leg stops at
	/// its first entry below 16384. The returned indices come in descending order, one per leg.
	/// </summary>
	public static int[] remove_Station(int si)
	{
		int i,j;
		int[] res=null;//ステーションを使用してるトランスファ列

		res=new int[0];

		for(i=size()-1;i>=0;i--){
			if(isValid(i)==0)continue;
			for(j=0;j<8;j++){
				int address_ri=i*8+j;
				if(m_swaR[address_ri]<16384)break;
				if(m_swaR[address_ri]-16384==si){
					res=TUJLib.arrayadd(res,i);
					remove(i);
					break;
				}
			}
		}

		System.Int32[] result=res;

		return result;
	}

	public static void resize(int i)
	{
		// m_typ gets -1 as its fill argument so added slots read as free; size follows m_typ, so
		// all three arrays must change together.
		m_typ   =TUJLib.arrayresize(m_typ,   i, -1);
		m_swaP  =TUJLib.arrayresize(m_swaP,  i*4);
		m_swaR  =TUJLib.arrayresize(m_swaR,  i*8);
		m_swaC=new short[0];
	}

	public static int size()
	{
		return (int)m_typ.Length;
	}

}
