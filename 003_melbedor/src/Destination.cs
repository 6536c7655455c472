/*
 * Keeps a table of travel records in parallel short arrays, one slot per record. Each slot has
 * four coordinates in m_swaP (start y, x, end y, x) and up to eight transfer indices in m_swaT, a
 * list ended by the first negative entry. A slot is free when its first transfer entry is
 * negative, and add reuses freed slots before growing the table, up to m_max slots. Most getters
 * take a slot and a leg position, look up the transfer index with getTI and pass it to the
 * matching Transfer method, so a free slot or an out-of-range leg reaches Transfer as -1. del ties
 * a removal to Block and to Transfer, dropping the transfers that no remaining record uses.
 */
using System;

//終点
class Destination
{
	public static int m_max;
	public static short[] m_swaP;//[4]  { sy,sx,ey,ex } 
	/// <summary>
	/// Eight transfer indices per slot; entry 0 also serves as the slot's free flag.
	/// </summary>
	public static short[] m_swaT;//[8] 
	/// <summary>
	/// Compressed copy of m_swaT made by compress; decompress and resize empty it.
	/// </summary>
	public static short[] m_swaC;

	/// <summary>
	/// Returns an existing slot with the same four coordinates whose first ta.Length transfer
	/// entries equal ta. Otherwise it stores a new record in the first free slot and grows by one
	/// only when no slot is free; it returns -2 when that slot would reach m_max. Example: with
	/// slots 0 and 2 valid and 1 free, slot 1 is used; with size 3, all valid and m_max 5, the
	/// table grows to 4 and 3 is returned.
	/// </summary>
	public static int add(int fgy,int fgx,int tgy,int tgx,int[] ta)
	{
		int i,j,k,res,id_s,id_t;

		for(i=0;i<size();i++)
		{
			if (isValid(i) == 0)continue;
			
			id_s=i*4;
			id_t=i*8;
			if(	fgy==m_swaP[id_s]   &&
				fgx==m_swaP[id_s+1] &&
				tgy==m_swaP[id_s+2] &&
				tgx==m_swaP[id_s+3]	)
			{
				for(j=0;j<ta.Length;j++)if(ta[j] != m_swaT[id_t+j])break;
				if(j==ta.Length){
					return i;
				}
			}
		}

		for(i=0;i<size();i++)if(isValid(i) == 0)break;

		if(i>=m_max){
			res=-2;
		}else{
			if(i==size())resize(i+1);
			id_s=i*4;
			id_t=i*8;

			m_swaP[id_s  ]=(short)fgy;
			m_swaP[id_s+1]=(short)fgx;
			m_swaP[id_s+2]=(short)tgy;
			m_swaP[id_s+3]=(short)tgx;
			// All eight entries are cleared first, so a shorter ta leaves the rest at -1 and
			// countTI and getTIEnd stop at its end.
			for(j=0;j<8;j++)m_swaT[id_t+j]=-1;
			if(ta == null){
				m_swaT[id_t]=-1;
			}else{
				for(k=0;k<ta.Length;k++)m_swaT[id_t+k]=(short)ta[k];
			}
			res=i;
		}
		return res;
	}

	public static int count()
	{
		int i;
		int c=0;
		for(i=size()-1;i>=0;i--)
		{
			if (isValid(i) != 0){
				c++;
			}
		}
		return c;
	}

	/// <summary>
	/// Number of leading non-negative transfer entries, 8 when none is negative; a free slot gives
	/// 0.
	/// </summary>
	public static int countTI(int n)
	{
		int i;

		for(i=0;i<8;i++)
		{
			if(getTI(n,i)<0)
			{
				return i;
			}
		}

		return 8;
	}

	static public void compress()
	{
		m_swaC=TUJLib.compressSW(m_swaT);
	}

	/// <summary>
	/// m_swaC is emptied after restoring, so compress must run again before another decompress.
	/// </summary>
	static public void decompress()
	{
		m_swaT=TUJLib.decompressSW(m_swaC);
		freeCompressArea();
	}

	public static void freeCompressArea()
	{
		m_swaC=new short[0];

		GC.Collect();
	}

	/// <summary>
	/// Transfer indices are saved before remove, because afterwards getTI returns -1 for the freed
	/// slot. A transfer is deleted only when no valid record still refers to it, and this record no
	/// longer counts once it is freed.
	/// </summary>
	public static void del(int n)
	{
		int i;
		int[] sai=null;//転送インデックスリスト Save Array Index

		sai=new int[8];
		for(i=0;i<8;i++)sai[i]=getTI(n,i);

		remove(n);
		
		Block.delDestination(n);

		for(i=0;i<8 && sai[i]>=0;i++)
		{
			if(isUseTransfer(sai[i])==0)Transfer.del(sai[i]);
		}
	}

	/// <summary>
	/// Coordinate i (0 sy, 1 sx, 2 ey, 3 ex) divided by Map.m_bms, with no validity check.
	/// </summary>
	public static int getPB(int n , int i)
	{
		return  m_swaP[n*4 + i] / Map.m_bms;
	}

	//ブロックのインデックスを得る
	public static int getBI( int n , int i)
	{
		int res;
		
		if (isValid(n) == 0){
			res=-1;
		}else{
			// i 0 takes the start cell, 1 the end. Example with Map.m_bms 8 and Sub.m_iBX 10:
			// start (y 17, x 40) gives row 2, column 5, index 25.
			res=getPB(n,i*2) * Sub.m_iBX + getPB(n,i*2+1);
		}
		return res;
	}

	public static int getSY(int n)
	{
		return (int)m_swaP[n*4]  ;
	}

	public static int getSX(int n)
	{
		return (int)m_swaP[n*4 + 1];
	}

	public static int getEY(int n)
	{
		return (int)m_swaP[n*4 + 2];
	}

	public static int getEX(int n)
	{
		return (int)m_swaP[n*4 + 3];
	}

	/// <summary>
	/// Start and end cell as text "(x,y)", as the traveller window shows them.
	/// </summary>
	public static void getSXY(ref J_String s, int n)
	{
		s = new J_String();
		// The text puts x first although storage keeps y first.
		s.op_Assign("(" + getSX(n) + "," + getSY(n) + ")");
	}

	public static void getEXY(ref J_String s, int n)
	{
		s = new J_String();
		s.op_Assign("(" + getEX(n) + "," + getEY(n) + ")");
	}

	public static string getTransferEXY(int i , int dti)
	{
		return Transfer.getEXY(getTI(i, dti));
	}

	public static int getStationIndex(int n , int dti, int tri)
	{
		// Route entries of 16384 and up hold station indices offset by 16384; any other entry, or
		// -1 for none, gives a negative result.
		int res=Transfer.getRI(getTI(n, dti) , tri) - 16384;
		return res;
	}

	public static int[] getStationList(int n)
	{
		int i;
		int[] res=null;
		int[] sl_si=null;

		sl_si=new int[0];

		// Only a record whose second leg is a train yields stations; up to seven are read from
		// that leg, stopping at the first negative index.
		if(isTrain(n)==0)
		{
			res=sl_si;
		}
		else
		{
			for(i=0;i<7;i++)
			{
				int si=getStationIndex(n,1,i);
				if(si<0)break;
				sl_si=TUJLib.arrayadd(sl_si,si);
			}
			res=sl_si;
		}
		return res;
	}

	public static byte isUseTransfer(int n,int[] ta)
	{
		int i;
		for(i=ta.Length-1;i>=0;i--)
		{
			if(isUseTransfer(n,ta[i]) != 0 ){
				return 1;
			}
		}

		return 0;
	}

	/// <summary>
	/// Reads all eight entries of slot n without checking that the slot is valid.
	/// </summary>
	public static byte isUseTransfer(int n,int ti)
	{
		int i;
		for(i=0;i<8;i++)
		{
			if(m_swaT[n*8+i] == ti)return 1;
		}
		return 0;
	}

	public static byte isUseTransfer(int tn)
	{
		int i,j;
		for(i=0;i<size();i++)
		{
			if(isValid(i)==0)continue;
			for(j=0;j<8;j++)if(getTI(i,j)==tn)return 1;
		}
		return 0;
	}

	public static int getRoute(int n,int dti,int tri)
	{
		int res = Transfer.getRI(getTI(n, dti), tri);
		return res;
	}

	public static int getRouteEnd(int n, int dti)
	{
		int res = Transfer.getRIEnd(getTI(n, dti));
		return  res;
	}

	public static float getAngle(int n, int dti, int tri)
	{
		float res = Transfer.getAngle(getTI(n, dti), tri);
		return  res;
	}


	public static int[] getRYX(int n,int dti, int tri, int cnt)
	{
		int[] res = Transfer.getRYX(getTI(n, dti), tri, cnt);
		return res;
	}
	public static long getRYXq(int n,int dti, int tri, int cnt)
	{
		long res = Transfer.getRYXq(getTI(n, dti), tri, cnt);
		return res;
	}

	public static float[] getRYXf(int n,int dti, int tri, int ft)
	{
		float[] res = Transfer.getRYXf(getTI(n, dti), tri,ft);
		return res;
	}

	public static int[] getRYXStart(int n)
	{
		return Transfer.getRYXStart(getTI(n, 0));
	}

	public static int[] getRYXEnd(int n)
	{
		return Transfer.getRYXEnd(getTIEnd(n));
	}

	public static int getRouteIndex(int n , int dti , int tri)
	{
		return Transfer.getRI(getTI(n, dti), tri);
	}

	public static int getRouteTYXAddress(int n , int dti , int tri)
	{
		return Transfer.getRouteTYXAddress(getTI(n, dti), tri);
	}

	public static int getScheduledSpeedRoute(int n , int dti , int tri)
	{
		return Transfer.getScheduledSpeedRoute(getTI(n, dti), tri);
	}

	public static int getTransferTyp(int n , int dti){
		int res;

		int ti = getTI(n, dti);
		if(Transfer.isValid(ti)==0){
			res=-1;
		}else{
			res=Transfer.m_typ[ti];
		}

		return res;
	}

	public static int getTypeStart(int n)
	{
		return Transfer.getTypeStart(getTI(n, 0));
	}

	public static int getTypeEnd(int n)
	{
		return Transfer.getTypeEnd(getTIEnd(n));
	}

	/// <summary>
	/// Returns -1 for a free slot or a dti outside 0..7, so callers can pass any leg number.
	/// </summary>
	public static int getTI(int n , int dti)
	{
		int res;
		
		if (isValid(n) == 0 || dti<0 || dti >= 8){
			res=-1;
		}else{
			res=m_swaT[n*8+dti];
		}
		return res;
	}

	/// <summary>
	/// Transfer of the last leg: scans from entry 7 down to the first non-negative one; -1 if there
	/// is none.
	/// </summary>
	public static int getTIEnd(int n)
	{
		int i;

		for(i=7; i>=0; i--){
			int x=getTI(n, i);
			if(x >= 0)return x;
		}
		return -1;
	}

	public static void init()
	{
		resize(0);
	}

	public static byte isEndRoute(int n, int dti , int tri)
	{
		byte res=Transfer.isEndRoute(getTI(n, dti), tri);
		return res;
	}
	
	public static byte isEndTransfer(int n , int dti)
	{
		byte res;
		if(getTI(n, dti) < 0){
			res=1;
		}else{
			res=0;
		}
		return res;
	}

	public static byte isTrain(int n , int dti)
	{
		byte res=Transfer.isTrain(getTI(n, dti));
		return res;
	}

	/// <summary>
	/// Looks at the second leg (dti 1), while isWalk looks at the first.
	/// </summary>
	public static byte isTrain(int n)
	{
		byte res=Transfer.isTrain(getTI(n, 1));
		return res;
	}

	public static byte isValid(int n)
	{
		byte res;
		if(n < 0 || n >= size()){
			res=0;
		}else{
			if(m_swaT[n*8] >= 0){
				res=1;
			}else{
				res=0;
			}
		}
		return res;
	}

	public static byte isWalk(int n)
	{
		byte res=Transfer.isWalk(getTI(n , 0));
		return res;
	}

	/// <summary>
	/// Only entry 0 is set to -1, which marks the slot free; the other seven entries keep their
	/// values.
	/// </summary>
	public static void remove(int n)
	{
		m_swaT[n*8]=-1;
	}

	/// <summary>
	/// Frees transfer tn only when no valid record refers to it; returns 1 when freed, 0 otherwise.
	/// </summary>
	public static byte removeTransfer(int tn)
	{
		int i,j;
		for(i=0;i<size();i++)
		{
			if(isValid(i) == 0)continue;
			for(j=0;j<8;j++)
			{
				if(m_swaT[i*8+j] == tn)
				{
					return 0;
				}
			}
		}
		Transfer.remove(tn);

		return 1;
	}

	public static void renewBlockDestiantion()
	{
		int i;
		for(i=0;i<size();i++)
		{
			if(isValid(i)==0)continue;
			// Each valid record is filed under the block of its start cell, as a house entry when
			// its start type is a house.
			if(Map.isHouse(getTypeStart(i))!=0){
				Block.addDestinationH(getSY(i)/Map.m_bms,getSX(i)/Map.m_bms,i);
			}else{
				Block.addDestinationO(getSY(i)/Map.m_bms,getSX(i)/Map.m_bms,i);
			}
		}
	}

	public static int[] remove_Transfer(int[] ta)
	{
		int i;
		int[] res=null;

		res=new int[0];

		// Scans from the top, so the returned indices come in descending order.
		for(i=size()-1;i>=0;i--)
		{
			if(isUseTransfer(i,ta)!=0)
			{
				remove(i);
				res=TUJLib.arrayadd(res,i);
			}
		}

		int[] result=res;

		return result;
	}

	public static void resize(int n)
	{
		m_swaP=TUJLib.arrayresize(m_swaP,n*4);
		// size is derived from m_swaP, so both arrays must be resized together; m_swaT gets -1 as
		// its fill argument, the value isValid reads as free.
		m_swaT=TUJLib.arrayresize(m_swaT,n*8, -1);
		m_swaC=new short[0];
	}

	public static int size()
	{
		return m_swaP.Length / 4;
	}

}
