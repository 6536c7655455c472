/// <summary>
/// Keeps a pool of points in parallel static arrays, one slot per point, each holding a z,y,x
/// position, a map cell (m_my, m_mx), a rail index in m_ri and a row of Sub.getDiaCount() sbyte
/// flags in m_sbaDia. A slot is free while its m_y is -1. addIndex reuses the first free slot or
/// grows every array by one, up to m_max, and remove frees a slot without shrinking the arrays.
/// isSet decides whether a point may be placed, and add records it. Bit 0 of a flag picks the
/// straight or the other connection in getRailConnect. init must run first, since size reads
/// m_y.Length.
/// </summary>
class Bunki

{
	public static int m_max;
	public static int m_dtSignal;

	public static sbyte[] m_sbaDia;
	public static short[] m_z;
	public static int[] m_y;
	public static int[] m_x;
	public static short[] m_my;
	public static short[] m_mx;
	public static int[] m_ri;


	public static int add(int z, int y, int x, float d)

	{

		int[] ria;
		int i, n;
		float d1, d2, startd;
		float angle0, angle1;

		// The flag row of slot n starts at n*Sub.getDiaCount() and is cleared below for every dia.
		n = addIndex();
		m_z[n] = (short)z;
		m_y[n] = y;
		m_x[n] = x;
		for ( i = 0; i < Sub.getDiaCount() ; i++ ) m_sbaDia[n*Sub.getDiaCount()+i] = 0;

		ria = Rail.getAll_RZYX( z , y , x );
		d1 = d;
		// The three directions are folded into [0,180) so opposite directions compare equal. If d
		// lies along the first rail, d takes the second rail's angle, and the reverse also holds.
		// For example, d=270, angle0=90 and angle1=135 give d1=90 and startd=90, so d becomes 135.
		// If neither rail matches, d is kept.
		angle0 = Rail.getAngleYX360( ria[0] , y , x ); angle1 = Rail.getAngleYX360( ria[1] , y , x ); startd = angle0; d2 = angle1;
		if ( d1 >= 180 )
			d1 -= 180;
		if ( startd >= 180 )
			startd -= 180;
		if ( d2 >= 180 )
			d2 -= 180;
		if ( startd == d1 )
			d = angle1;
		else if ( d2 == d1 )
			d = angle0;

		// The map cell half a cell (Map.m_ms/2) from y,x along d, truncated by the cast; for
		// example, with m_ms 100, y=250 and sin(d)=1, (250+50)/100 gives 3.
		m_my[n] = ( short ) ( ( y + FastMath.sin( d ) * Map.m_ms / 2 ) / Map.m_ms );
		m_mx[n] = ( short ) ( ( x + FastMath.cos( d ) * Map.m_ms / 2 ) / Map.m_ms );

		return n;

	}

	public static int addIndex()

	{

		int i, iR;

		for ( i = 0 ; i < size() ; i ++ )
			if ( m_y[i] == -1 ) break;

		if ( i == size() )
		{
			// A full pool returns -1; otherwise resize(i+1) appends one slot and m_y gets -1 as
			// its fill argument.
			if ( i == m_max )
				iR = -1;
			else
			{
				resize( i+1 );
				iR = i;
			}
		}
		else
			iR = i;

		return iR;

	}

	public static void copyDia( int n , sbyte[] sba )

	{

		int i;

		for ( i = 0 ; i < Sub.getDiaCount() ; i ++ )
			sba[i] = m_sbaDia[n*Sub.getDiaCount()+i];

	}

	public static int count()

	{

		int i, res;

		res = 0;
		for ( i = size() - 1 ; i >= 0 ; i -- )
			if ( isValid( i ) == 1 )
				res ++;

		return res;

	}

	public static int getRailConnect( int ri )

	{

		int ri1;
		int ri2;

		// With no connection this returns -1, and with one it returns that rail. With two, the
		// straight flag of the point at ri's end chooses the first, otherwise the second.
		ri1 = Rail.getConnect( ri , 0 );
		if ( ri1 < 0 )
			return -1;

		ri2 = Rail.getConnect( ri , 1 );
		if ( ri2 < 0 )
			return ri1;

		if ( isStraight_rail( ri ) == 1 )
			return ri1;

		return ri2;

	}

	public static int getDia( int n , int dt )

	{

		// Negative n gives -1, which has bit 0 set, so isStraight reports such points as not
		// straight.
		if ( n < 0 )
			return -1;

		return m_sbaDia[n*Sub.getDiaCount()+dt];

	}

	public static void init( int m )

	{

		m_max = m;
		m_dtSignal = -1;
		resize( 0 );

	}

	public static byte isElevated( int n )

	{

		if ( m_z[n] == 0 )
			return 0;

		return 1;

	}

	public static byte isSet( int z , int y , int x , float d , int w , int v )

	{

		int[] ria;
		int i, body;
		byte bnotbody;

		// Rejects an occupied position, a position with no rail, or the start or end of a lone
		// rail.
		if ( searchIndex( z , y , x ) >= 0 )
			return 0;

		ria = Rail.getAll_RZYX( z , y , x );
		if ( ria.Length == 0 )
			return 0;
		if ( ria.Length == 1 )
		{
			if ( Rail.isStart( ria[0] , z , y , x ) == 1 || Rail.isEnd( ria[0] , z , y , x ) == 1 )
				return 0;
		}

		bnotbody = 0;
		for ( i = 0 ; i < ria.Length ; i ++ )
		{
			// At least one rail must give a diffAngle90f value in (0,47]. Any rail holding both
			// y,x and w,v, or any rail used by a FoBuild, rejects the point.
			body = ( TUJLib.diffAngle90f( d , Rail.getAngleYX360f( ria[i] , y , x ) ) > 0
				&& TUJLib.diffAngle90f( d , Rail.getAngleYX360f( ria[i] , y , x ) ) <= 47 ) ? 1 : 0;
			bnotbody |= ( byte )body;
			if ( Rail.isPointOnLine( ria[i] , z , y , x ) == 1 && Rail.isPointOnLine( ria[i] , z , w , v ) == 1 )
				return 0;
			if ( FoBuild.searchIndex_rail( ria[i] ) >= 0 )
				return 0;
		}
		if ( bnotbody == 0 )
			return 0;

		return 1;
	}

	public static byte isStraight_rail( int ri )

	{

		// If no point sits at the rail's end, the index is -1, and so the result is 0.
		return isStraight( searchIndexRZYX( Rail.getEndZYX( ri ) ) );

	}

	public static byte isStraight( int n , int t )

	{

		if ( ( getDia( n , t ) & 1 ) == 0 )
			return 1;

		return 0;

	}

	public static byte isStraight( int i )

	{

		return isStraight( i , Sub.getDiaIndex() );

	}

	public static byte isValid( int i )

	{

		if ( size() <= i || i < 0 )
			return 0;
		if ( m_y[i] == -1 )
			return 0;

		return 1;

	}

	public static void pasteDia( int n , sbyte[] sba )

	{

		int i;

		for ( i = 0 ; i < Sub.getDiaCount() ; i ++ )
			m_sbaDia[n*Sub.getDiaCount()+i] = sba[i];

	}

	public static byte remove( int z , int y , int x )

	{

		int i;

		for ( i = size() - 1 ; i >= 0 ; i -- )
			if ( isValid( i ) == 1 && m_z[i] == z && m_y[i] == y && m_x[i] == x )
			{
				// Freeing keeps the slot allocated, so addIndex can reuse it.
				m_y[i] = -1;
				return 1;

			}

		return 0;

	}

	public static void remove_rail( int ri )

	{

		remove(Rail.m_iFZ[ri], Rail.m_iFY[ri], Rail.m_iFX[ri]);
		remove(Rail.m_iTZ[ri], Rail.m_iTY[ri], Rail.m_iTX[ri]);

	}

	public static void renewRI( int n )

	{

		if ( isValid( n ) == 0 )
			return;

		// Only live slots are refreshed; freed slots keep their old m_ri.
		m_ri[n] = Rail.searchIndexBunkiJoin( m_z[n] , m_y[n] , m_x[n] );

	}

	public static void renewRI()

	{

		int i;

		for ( i = size() - 1 ; i >= 0 ; i -- )
			renewRI( i );

	}

	public static void renewSignal( int dt )

	{

		int i;

		// m_dtSignal remembers the last dt, so a repeated call returns at once.
		if ( m_dtSignal == dt )
			return;
		else
			m_dtSignal = dt;

		for ( i = size() - 1 ; i >= 0 ; i -- )
		{
			if ( ( getDia( i , dt ) & 2 ) == 0 )
				continue;
		}

	}

	public static void resize( int i )

	{

		// The flag array is sized in rows of Sub.getDiaCount() entries, one row per slot.
		m_sbaDia = TUJLib.arrayresize( m_sbaDia , i*Sub.getDiaCount() );
		m_z = TUJLib.arrayresize( m_z , i );
		m_y = TUJLib.arrayresize( m_y , i , -1);
		m_x = TUJLib.arrayresize( m_x , i );
		m_my = TUJLib.arrayresize( m_my , i );
		m_mx = TUJLib.arrayresize( m_mx , i );
		m_ri = TUJLib.arrayresize( m_ri , i );

	}

	public static int[] searchIndex( int y , int x )

	{

		int i;
		int[] ba;

		ba = new int[0];
		for ( i = 0 ; i < size() ; i ++ )
		{
			if ( m_y[i] == y && m_x[i] == x )
				ba = TUJLib.arrayadd( ba , i );
		}

		return ba;

	}

	public static int searchIndex( int z , int y , int x )

	{

		int i;

		// Does not check isValid, but freed slots hold y -1 and match only a search for y -1.
		for ( i = 0 ; i < size() ; i ++ )
			if ( m_z[i] == z && m_y[i] == y && m_x[i] == x )
				return i;

		return -1;

	}

	public static int searchIndex( int y , int x , byte be )

	{

		int i;

		// be is compared with isElevated, so 0 finds ground points and 1 finds points with nonzero
		// z.
		for ( i = 0 ; i < size() ; i ++ )
			if ( isElevated( i ) == be && m_y[i] == y && m_x[i] == x )
				return i;

		return -1;

	}

	public static int[] searchIndex(int[] yx)

	{

		int[] ba;

		ba = searchIndex( yx[0] , yx[1] );
		return ba;

	}

	public static int searchIndexRZYX(int[] zyx)

	{

		return searchIndex( zyx[0] , zyx[1] , zyx[2] );

	}

	public static int searchIndexM( int my , int mx )

	{

		int i;

		for ( i = 0 ; i < size() ; i ++ )
			if ( isValid( i ) == 1 && m_my[i] == my && m_mx[i] == mx )
				return i;

		return -1;

	}

	public static int[] searchIndex_myx( int my , int mx )

	{

		int[] ba;
		int i;

		ba = new int[0];
		// Scans from the end, so indices come out in descending order, unlike searchIndex(y,x).
		for ( i = size() - 1 ; i >= 0 ; i -- )
			if ( isValid( i ) == 1 && m_my[i] == my && m_mx[i] == mx )
				ba = TUJLib.arrayadd( ba , i );

		return ba;

	}

	public static void setStat(int n, int v, byte b)

	{

	}

	public static int size()

	{
		return m_y.Length;
	}

}
