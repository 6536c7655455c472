using System;
using melbedor;

/// <summary>
/// Rail pieces: straight segments from (m_iFZ, m_iFY, m_iFX) to (m_iTZ, m_iTY, m_iTX) kept as
/// parallel static arrays indexed by rail number; a slot is free while m_typ is -1. Types: 0
/// normal, 1 elevated, 2 half tunnel, 3 tunnel. m_spd is the speed class (4, 6, 8, 12, 24, or 9
/// on an embankment). m_iHS is the block (Heisoku), m_iSS / m_iSE the signal at the from / to end,
/// m_iRL 1 for a piece laid above the ground. A rail value may carry bit 30 (0x40000000): the
/// piece run backwards, from its to end to its from end; the start of a rail value is then the to
/// end. Pieces meet only at their ends; getConnect follows them on from the end of a rail value.
/// </summary>
class Rail
{
	public static sbyte[] m_typ;
	public static sbyte[] m_spd;
	public static short[] m_iFZ;
	public static int[] m_iFY;
	public static int[] m_iFX;
	public static short[] m_iTZ;
	public static int[] m_iTY;
	public static int[] m_iTX;
	public static short[] m_iHS;
	public static short[] m_iSS;
	public static short[] m_iSE;
	public static sbyte[] m_iRL;
	/// <summary>
	/// Draw list of the rails in the put area (Map.m_rfy..m_rty, m_rfx..m_rtx), twelve ints per
	/// rail: elevated, speed class, block, from z, y, x, to z, y, x, type, rail, length in cm; the
	/// ground rails come first. null until renewPutList, and again after any change to the rails.
	/// </summary>
	public static int[] m_iaPutList;

	public const int DIR = 0x40000000;
	public const int MASK = 0x3fffffff;

	public static int size()
	{
		return m_typ != null ? m_typ.Length : 0;
	}

	public static void resize( int n )
	{
		// Slots added by growth get type, block and signals -1, so they count as free.
		m_typ = TUJLib.arrayresize( m_typ , n , -1 );
		m_spd = TUJLib.arrayresize( m_spd , n );
		m_iFZ = TUJLib.arrayresize( m_iFZ , n );
		m_iFY = TUJLib.arrayresize( m_iFY , n );
		m_iFX = TUJLib.arrayresize( m_iFX , n );
		m_iTZ = TUJLib.arrayresize( m_iTZ , n );
		m_iTY = TUJLib.arrayresize( m_iTY , n );
		m_iTX = TUJLib.arrayresize( m_iTX , n );
		m_iHS = TUJLib.arrayresize( m_iHS , n , -1 );
		m_iSS = TUJLib.arrayresize( m_iSS , n , -1 );
		m_iSE = TUJLib.arrayresize( m_iSE , n , -1 );
		m_iRL = TUJLib.arrayresize( m_iRL , n );
		m_iaPutList = null;
	}

	/// <summary>
	/// The direction bit is ignored, so a rail value may be tested as it is.
	/// </summary>
	public static byte isValid( int ri )
	{
		if ( ri < 0 || ( ri & MASK ) >= size() )
			return 0;

		if ( m_typ[ri & MASK] < 0 )
			return 0;

		return 1;
	}

	/// <summary>
	/// Lays a piece from f to t (or t to f, see below) in the lowest free slot, with no block (m_iHS
	/// -1) and no signals.
	/// Returns -1, and lays nothing, for a piece without length in y, x or for one that runs along an
	/// existing piece at the same height over more than a point.
	/// </summary>
	public static int add( int typ , int spd , int fz , int fy , int fx , int tz , int ty , int tx )
	{
		int i;

		if ( fy == ty && fx == tx )
			return -1;

		for ( i = size() - 1 ; i >= 0 ; i -- )
		{
			if ( isValid( i ) == 0 )
				continue;
			if ( isOverlap( i , fz , fy , fx , tz , ty , tx ) != 0 )
				return -1;
		}

		// The piece is turned round when more pieces meet it head to head (from end to from end, or
		// to end to to end) than in line, so a run of pieces keeps one direction and the two ends
		// of a block get opposite direction bits (Heisoku.getSignalSP_rail).
		if ( countJoint( fz , fy , fx , 1 ) + countJoint( tz , ty , tx , 0 ) > countJoint( fz , fy , fx , 0 ) + countJoint( tz , ty , tx , 1 ) )
			return put( typ , spd , tz , ty , tx , fz , fy , fx , -1 , isAbove( typ , tz , ty , tx , fz , fy , fx ) );

		return put( typ , spd , fz , fy , fx , tz , ty , tx , -1 , isAbove( typ , fz , fy , fx , tz , ty , tx ) );
	}

	/// <summary>
	/// Frees the piece and its signals; returns both its ends as z,y,x triples for the antenna
	/// check, or null for no live piece.
	/// </summary>
	public static int[] erase( int ri )
	{
		int[] o;

		if ( isValid( ri ) == 0 )
			return null;

		ri &= MASK;
		o = getZYX2( ri );
		delSignal( ri );
		delSignal( ri | DIR );
		m_iHS[ri] = -1;
		m_typ[ri] = -1;
		m_iaPutList = null;

		return o;
	}

	/// <summary>
	/// Splits the piece that passes through z,y,x (not at one of its ends) in two there: the old
	/// index keeps the from half and its from signal, a new piece takes the to half and its to
	/// signal. Returns the new piece, or -1 when no piece passes through the point.
	/// </summary>
	public static int division( int z , int y , int x )
	{
		int ri, n;
		int[] o;

		for ( ri = size() - 1 ; ri >= 0 ; ri -- )
			if ( isValid( ri ) != 0 && onLine( ri , z , y , x ) == 2 )
				break;
		if ( ri < 0 )
			return -1;

		o = getZYX2( ri );
		n = put( m_typ[ri] , m_spd[ri] , z , y , x , m_iTZ[ri] , m_iTY[ri] , m_iTX[ri] , m_iHS[ri] , m_iRL[ri] );
		m_iSE[n] = m_iSE[ri];
		m_iTZ[ri] = ( short )z;
		m_iTY[ri] = y;
		m_iTX[ri] = x;
		m_iSE[ri] = -1;
		moveTrain( ri , o , new int[] { ri , n } );

		return n;
	}

	/// <summary>
	/// Joins the two pieces that end at z,y,x into one when they run on in a straight line with the
	/// same type, speed class and block, and nothing holds the point (antenna, switch or platform).
	/// The first piece keeps its index and takes over the far end of the second, which is freed.
	/// Returns the joined piece, or -1.
	/// </summary>
	public static int merge( int z , int y , int x )
	{
		int[] ha;
		int a, b;
		int[] e, oa, ob;

		ha = getAll_StartEnd( z , y , x );
		if ( ha == null || ha.Length != 2 )
			return -1;
		if ( Antenna.searchIndex( z , y , x ) >= 0 || Bunki.searchIndex( z , y , x ) >= 0 )
			return -1;

		a = ha[0] & MASK;
		b = ha[1] & MASK;
		if ( m_typ[a] != m_typ[b] || m_spd[a] != m_spd[b] || m_iHS[a] != m_iHS[b] )
			return -1;
		if ( FoBuild.searchIndex_rail( a ) >= 0 || FoBuild.searchIndex_rail( b ) >= 0 )
			return -1;
		// Straight on: the two pieces leave the point in opposite directions.
		if ( isParallel( ha[0] , getVectorY( ha[1] ) , getVectorX( ha[1] ) ) >= 0 )
			return -1;

		oa = getZYX2( a );
		ob = getZYX2( b );
		delSignal( ha[0] );
		delSignal( ha[1] );
		// The far end of b, with its signal, becomes the end of a that lay at the point.
		e = getEndZYX( ha[1] );
		if ( ( ha[0] & DIR ) == 0 )
		{
			m_iFZ[a] = ( short )e[0]; m_iFY[a] = e[1]; m_iFX[a] = e[2];
			m_iSS[a] = ( short )getSignal( ha[1] ^ DIR );
		}
		else
		{
			m_iTZ[a] = ( short )e[0]; m_iTY[a] = e[1]; m_iTX[a] = e[2];
			m_iSE[a] = ( short )getSignal( ha[1] ^ DIR );
		}
		m_iRL[a] |= m_iRL[b];
		moveTrain( a , oa , new int[] { a } );
		moveTrain( b , ob , new int[] { a } );
		m_iSS[b] = -1;
		m_iSE[b] = -1;
		m_typ[b] = -1;
		m_iHS[b] = -1;
		m_iaPutList = null;

		return a;
	}

	/// <summary>
	/// The piece with these two ends, in either order, without the direction bit; -1 for none.
	/// </summary>
	public static int getIndex( int fz , int fy , int fx , int tz , int ty , int tx )
	{
		int i;

		for ( i = 0 ; i < size() ; i ++ )
		{
			if ( isValid( i ) == 0 )
				continue;
			if ( isStart( i , fz , fy , fx ) == 1 && isEnd( i , tz , ty , tx ) == 1 )
				return i;
			if ( isStart( i , tz , ty , tx ) == 1 && isEnd( i , fz , fy , fx ) == 1 )
				return i;
		}

		return -1;
	}

	/// <summary>
	/// Building rate of a speed class, per 100 units of length (MainCanvas.getRailCost).
	/// </summary>
	public static int getCost( int typ )
	{
		return typ * 100;
	}

	public static int getSpd( int ri )
	{
		return m_spd[ri & MASK];
	}

	public static void setSpd( int ri , int spd )
	{
		m_spd[ri & MASK] = ( sbyte )spd;
		m_iaPutList = null;
	}

	/// <summary>
	/// Top speed of the piece in the units of Train.getMaxSP_km (km/h * 10): the speed class is
	/// tens of km/h, so class 12 gives 1200.
	/// </summary>
	public static int getMaxSP_km( int ri )
	{
		return getSpd( ri ) * 100;
	}

	public static byte isElevated( int ri )
	{
		return ( byte )( m_iRL[ri & MASK] != 0 ? 1 : 0 );
	}

	/// <summary>
	/// Height of the piece at y,x: an end's own height there, else the height along the piece.
	/// </summary>
	public static int getZ( int ri , int y , int x )
	{
		ri &= MASK;
		if ( m_iFY[ri] == y && m_iFX[ri] == x )
			return m_iFZ[ri];
		if ( m_iTY[ri] == y && m_iTX[ri] == x )
			return m_iTZ[ri];

		return ( int )System.Math.Round( getZf( ri , y , x ) );
	}

	public static void renewPutList()
	{
		int i, el, n;
		int[] a;

		n = 0;
		a = new int[size() * 12];
		// Ground rails first, then the elevated ones, so elevated pieces are drawn over the rest.
		for ( el = 0 ; el < 2 ; el ++ )
		{
			for ( i = 0 ; i < size() ; i ++ )
			{
				if ( isValid( i ) == 0 || isElevated( i ) != el )
					continue;
				if ( isLineInRect( i , Map.m_rfy , Map.m_rfx , Map.m_rty , Map.m_rtx ) == 0 )
					continue;
				a[n] = el;
				a[n + 1] = m_spd[i];
				a[n + 2] = m_iHS[i];
				a[n + 3] = m_iFZ[i];
				a[n + 4] = m_iFY[i];
				a[n + 5] = m_iFX[i];
				a[n + 6] = m_iTZ[i];
				a[n + 7] = m_iTY[i];
				a[n + 8] = m_iTX[i];
				a[n + 9] = m_typ[i];
				a[n + 10] = i;
				a[n + 11] = length_cm( i );
				n += 12;
			}
		}

		m_iaPutList = TUJLib.arrayresize( a , n );
	}

	//////////////////////////////////////////////////////////////
	// Geometry of a rail value: start, end, direction, length and positions along it

	static int[] getStartZYX( int rb )
	{
		int ri = rb & MASK;

		if ( ( rb & DIR ) != 0 )
			return new int[] { m_iTZ[ri] , m_iTY[ri] , m_iTX[ri] };

		return new int[] { m_iFZ[ri] , m_iFY[ri] , m_iFX[ri] };
	}

	public static int[] getEndZYX( int rb )
	{
		return getStartZYX( rb ^ DIR );
	}

	// Coordinate k (0 z, 1 y, 2 x) of the start of rail value rb, read without a new array.
	static int getStart( int rb , int k )
	{
		int ri = rb & MASK;
		bool r = ( rb & DIR ) != 0;

		if ( k == 0 )
			return r ? m_iTZ[ri] : m_iFZ[ri];
		if ( k == 1 )
			return r ? m_iTY[ri] : m_iFY[ri];
		return r ? m_iTX[ri] : m_iFX[ri];
	}

	public static long getStartRYXq( int rb )
	{
		int[] s = getStartZYX( rb );

		return TUJLib.toLong( s[1] , s[2] );
	}

	public static int getVectorY( int rb )
	{
		return getStart( rb ^ DIR , 1 ) - getStart( rb , 1 );
	}

	public static int getVectorX( int rb )
	{
		return getStart( rb ^ DIR , 2 ) - getStart( rb , 2 );
	}

	public static float getAngle( int rb )
	{
		return TUJLib.getAngle( getVectorY( rb ) , getVectorX( rb ) );
	}

	public static int getAngleYX360( int rb )
	{
		return TUJLib.getAngleYX360( getVectorY( rb ) , getVectorX( rb ) );
	}

	public static float getAngleYX360f( int rb )
	{
		return TUJLib.getAngleYX360f( getVectorY( rb ) , getVectorX( rb ) );
	}

	/// <summary>
	/// Direction of the piece seen from y,x: from its to end when y,x is that end, else from its
	/// from end.
	/// </summary>
	public static int getAngleYX360( int ri , int y , int x )
	{
		return TUJLib.getAngleYX360( getVectorY( fromYX( ri , y , x ) ) , getVectorX( fromYX( ri , y , x ) ) );
	}

	public static float getAngleYX360f( int ri , int y , int x )
	{
		return TUJLib.getAngleYX360f( getVectorY( fromYX( ri , y , x ) ) , getVectorX( fromYX( ri , y , x ) ) );
	}

	/// <summary>
	/// Angle between the vector w,v and the piece's from-to direction, 0 to 180.
	/// </summary>
	public static int diffAngleYX360( int w , int v , int ri )
	{
		return TUJLib.diffAngle360( TUJLib.getAngleYX360( w , v ) , getAngleYX360( ri & MASK ) );
	}

	/// <summary>
	/// Slope in degrees, rising from start to end.
	/// </summary>
	public static float getAngleZ( int rb )
	{
		return FastMath.asin( ( float )( ( getEndZYX( rb )[0] - getStartZYX( rb )[0] ) / lengthf( rb ) ) );
	}

	public static int length_cm( int ri )
	{
		return ( int )lengthf( ri );
	}

	/// <summary>
	/// Length in the units of Train_rs positions, 103680 to the cm.
	/// </summary>
	public static int length_um( int ri )
	{
		return ( int )( lengthf( ri ) * 103680 );
	}

	/// <summary>
	/// z, y or x of the point cm along the rail value from its start; beyond either end the line is
	/// carried on.
	/// </summary>
	public static float getPosRZf( int rb , float cm )
	{
		return getPosf( rb , cm , 0 );
	}

	public static float getPosRYf( int rb , float cm )
	{
		return getPosf( rb , cm , 1 );
	}

	public static float getPosRXf( int rb , float cm )
	{
		return getPosf( rb , cm , 2 );
	}

	public static int getPosRZ( int rb , int cm )
	{
		return ( int )getPosf( rb , cm , 0 );
	}

	public static int getPosRY( int rb , int cm )
	{
		return ( int )getPosf( rb , cm , 1 );
	}

	public static int getPosRX( int rb , int cm )
	{
		return ( int )getPosf( rb , cm , 2 );
	}

	public static int[] getPosRYX( int rb , int cm )
	{
		return new int[] { getPosRY( rb , cm ) , getPosRX( rb , cm ) };
	}

	public static float[] getPosRYXf( int rb , float cm )
	{
		return new float[] { getPosRYf( rb , cm ) , getPosRXf( rb , cm ) };
	}

	public static float getPosRZf_um( int rb , int um )
	{
		return getPosRZf( rb , ( float )( um / 103680.0 ) );
	}

	public static float[] getPosRZYXf_um( int rb , int um )
	{
		float cm = ( float )( um / 103680.0 );

		return new float[] { getPosRZf( rb , cm ) , getPosRYf( rb , cm ) , getPosRXf( rb , cm ) };
	}

	/// <summary>
	/// Distance in cm from the start of the rail value to the point on it nearest y,x.
	/// </summary>
	public static int getPos_cm_yx( int rb , int y , int x )
	{
		return ( int )( getT( rb , y , x ) * lengthf( rb ) );
	}

	//////////////////////////////////////////////////////////////
	// Points on a piece

	public static byte isStart( int rb , int z , int y , int x )
	{
		int[] s = getStartZYX( rb );

		return ( byte )( s[0] == z && s[1] == y && s[2] == x ? 1 : 0 );
	}

	public static byte isEnd( int rb , int z , int y , int x )
	{
		return isStart( rb ^ DIR , z , y , x );
	}

	public static byte isStartEnd( int rb , int z , int y , int x )
	{
		return ( byte )( isStart( rb , z , y , x ) | isEnd( rb , z , y , x ) );
	}

	public static byte isPointOnLine( int ri , int z , int y , int x )
	{
		return ( byte )( onLine( ri , z , y , x ) != 0 ? 1 : 0 );
	}

	//////////////////////////////////////////////////////////////
	// Searches

	/// <summary>
	/// Pieces through z,y,x, ends included, at that height; never null.
	/// </summary>
	public static int[] getAll_RZYX( int z , int y , int x )
	{
		int i;
		int[] a = new int[0];

		for ( i = 0 ; i < size() ; i ++ )
			if ( isValid( i ) != 0 && onLine( i , z , y , x ) != 0 )
				a = TUJLib.arrayadd( a , i );

		return a;
	}

	/// <summary>
	/// Pieces through y,x at any height; never null.
	/// </summary>
	public static int[] getAll_RYX( int y , int x )
	{
		int i;
		int[] a = new int[0];

		for ( i = 0 ; i < size() ; i ++ )
			if ( isValid( i ) != 0 && onLine( i , getZ( i , y , x ) , y , x ) != 0 )
				a = TUJLib.arrayadd( a , i );

		return a;
	}

	/// <summary>
	/// Rail values starting at z,y,x: the index for a piece whose from end is there, with bit 30 for
	/// one whose to end is there. null for none.
	/// </summary>
	public static int[] getAll_StartEnd( int z , int y , int x )
	{
		int i;
		int[] a = null;

		for ( i = 0 ; i < size() ; i ++ )
		{
			if ( isValid( i ) == 0 )
				continue;
			if ( isStart( i , z , y , x ) != 0 )
				a = TUJLib.arrayadd( a , i );
			else if ( isEnd( i , z , y , x ) != 0 )
				a = TUJLib.arrayadd( a , i | DIR );
		}

		return a;
	}

	/// <summary>
	/// Pieces with an end at y,x at any height, without the direction bit; null for none.
	/// </summary>
	public static int[] getAll_StartEnd( int y , int x )
	{
		int i;
		int[] a = null;

		for ( i = 0 ; i < size() ; i ++ )
			if ( isValid( i ) != 0 && ( isStart( i , m_iFZ[i] , y , x ) | isEnd( i , m_iTZ[i] , y , x ) ) != 0 )
				a = TUJLib.arrayadd( a , i );

		return a;
	}

	/// <summary>
	/// Rail values ending at z,y,x (those of getAll_StartEnd turned round); null for none.
	/// </summary>
	public static int[] searchRailEnd( int z , int y , int x )
	{
		int i;
		int[] a = getAll_StartEnd( z , y , x );

		if ( a == null )
			return null;
		for ( i = 0 ; i < a.Length ; i ++ )
			a[i] ^= DIR;

		return a;
	}

	/// <summary>
	/// The rail value ending at a switch from which two ways go on (see Bunki.getRailConnect), or -1.
	/// </summary>
	public static int searchIndexBunkiJoin( int z , int y , int x )
	{
		int i;
		int[] a = searchRailEnd( z , y , x );

		for ( i = 0 ; a != null && i < a.Length ; i ++ )
			if ( getConnect( a[i] , 1 ) >= 0 )
				return a[i];

		return -1;
	}

	/// <summary>
	/// The n-th rail value a train can run on to from the end of rb: the pieces starting at that
	/// point, other than rb's own, that turn less than 90 degrees from rb's direction, the
	/// straightest first. -1 when there is no n-th way.
	/// </summary>
	public static int getConnect( int rb , int n )
	{
		int[] e, ca;
		float[] turn;
		float a;
		int i, k, m;

		e = getEndZYX( rb );
		ca = getAll_StartEnd( e[0] , e[1] , e[2] );
		if ( ca == null )
			return -1;

		a = getAngleYX360f( rb );
		turn = new float[ca.Length];
		for ( i = 0 ; i < ca.Length ; i ++ )
			turn[i] = ( ca[i] & MASK ) == ( rb & MASK ) ? 360 : TUJLib.diffAngle360f( a , getAngleYX360f( ca[i] ) );

		// The straightest way left is taken out until the n-th is reached.
		for ( k = 0 ; ; k ++ )
		{
			m = -1;
			for ( i = 0 ; i < ca.Length ; i ++ )
				if ( turn[i] < 90 && ( m < 0 || turn[i] < turn[m] ) )
					m = i;
			if ( m < 0 )
				return -1;
			if ( k == n )
				return ca[m];
			turn[m] = 360;
		}
	}

	/// <summary>
	/// Directions (y, x pairs) of the rail values starting at z,y,x.
	/// </summary>
	public static int[] getAllDVYX( int z , int y , int x )
	{
		int i;
		int[] a = getAll_StartEnd( z , y , x );
		int[] v = new int[0];

		for ( i = 0 ; a != null && i < a.Length ; i ++ )
			v = TUJLib.arrayadd( v , getVectorY( a[i] ) , getVectorX( a[i] ) );

		return v;
	}

	/// <summary>
	/// Both directions (y, x pairs) of a piece.
	/// </summary>
	public static int[] getAllDVYX( int ri )
	{
		return new int[] { getVectorY( ri ) , getVectorX( ri ) , -getVectorY( ri ) , -getVectorX( ri ) };
	}

	/// <summary>
	/// The rail value through z,y,x running along w,v (bit 30 when the piece runs the other way),
	/// or -1.
	/// </summary>
	public static int getRB_rzyxwv( int z , int y , int x , int w , int v )
	{
		return getRB( getAll_RZYX( z , y , x ) , w , v );
	}

	public static int getRB_ryxwv( int y , int x , int w , int v )
	{
		return getRB( getAll_RYX( y , x ) , w , v );
	}

	/// <summary>
	/// Pieces using map cell my,mx (the cells of Sub.getUseMeshRail with the 19 margin of the
	/// land a rail buys) whose height meets lz..hz; never null.
	/// </summary>
	public static int[] getAllM_main( int my , int mx , int lz , int hz )
	{
		int i;
		int[] a = new int[0];

		for ( i = 0 ; i < size() ; i ++ )
		{
			if ( isValid( i ) == 0 )
				continue;
			if ( System.Math.Max( m_iFZ[i] , m_iTZ[i] ) < lz || System.Math.Min( m_iFZ[i] , m_iTZ[i] ) > hz )
				continue;
			if ( TUJLib.searchIndex2( Sub.getUseMeshRail( m_iFY[i] , m_iFX[i] , m_iTY[i] , m_iTX[i] , 19 ) , my , mx ) >= 0 )
				a = TUJLib.arrayadd( a , i );
		}

		return a;
	}

	public static int[] getAllM( int my , int mx , int lz , int hz )
	{
		return getAllM_main( my , mx , lz , hz );
	}

	/// <summary>
	/// Pieces using map cell my,mx that are elevated (be 1) or not (be 0).
	/// </summary>
	public static int[] getAllM( int my , int mx , byte be )
	{
		return byLevel( getAllM_main( my , mx , short.MinValue , short.MaxValue ) , be );
	}

	/// <summary>
	/// Pieces through y,x, elevated (be 1) or not (be 0).
	/// </summary>
	public static int[] getAllR( int y , int x , byte be )
	{
		return byLevel( getAll_RYX( y , x ) , be );
	}

	/// <summary>
	/// Pieces crossing the rectangle with corners fy,fx and ty,tx, elevated (be 1) or not (be 0).
	/// </summary>
	public static int[] getAllR( int fy , int fx , int ty , int tx , byte be )
	{
		int i;
		int[] a = new int[0];

		for ( i = 0 ; i < size() ; i ++ )
			if ( isValid( i ) != 0 && isElevated( i ) == be
				&& isLineInRect( i , System.Math.Min( fy , ty ) , System.Math.Min( fx , tx ) , System.Math.Max( fy , ty ) , System.Math.Max( fx , tx ) ) != 0 )
				a = TUJLib.arrayadd( a , i );

		return a;
	}

	/// <summary>
	/// The part of the piece inside map cell my,mx as fy, fx, ty, tx; the whole piece when it only
	/// passes the cell's margin.
	/// </summary>
	public static int[] getCrossM( int ri , int my , int mx )
	{
		double t0 = 0, t1 = 1;
		ri &= MASK;
		double[] p = new double[] { m_iFY[ri] , m_iFX[ri] };
		double[] d = new double[] { m_iTY[ri] - m_iFY[ri] , m_iTX[ri] - m_iFX[ri] };
		double[] lo = new double[] { my * Map.m_ms , mx * Map.m_ms };
		int k;
		double a, b;

		// Clips the segment to the cell on each axis in turn (Liang-Barsky).
		for ( k = 0 ; k < 2 ; k ++ )
		{
			if ( d[k] == 0 )
			{
				if ( p[k] < lo[k] || p[k] > lo[k] + Map.m_ms )
					t1 = -1;
				continue;
			}
			a = ( lo[k] - p[k] ) / d[k];
			b = ( lo[k] + Map.m_ms - p[k] ) / d[k];
			t0 = System.Math.Max( t0 , System.Math.Min( a , b ) );
			t1 = System.Math.Min( t1 , System.Math.Max( a , b ) );
		}
		if ( t0 > t1 )
		{
			t0 = 0;
			t1 = 1;
		}

		return new int[] { ( int )( p[0] + d[0] * t0 ) , ( int )( p[1] + d[1] * t0 ) , ( int )( p[0] + d[0] * t1 ) , ( int )( p[1] + d[1] * t1 ) };
	}

	//////////////////////////////////////////////////////////////
	// Blocks (Heisoku) and signals

	public static int getHS( int rb )
	{
		if ( rb < 0 )
			return -1;

		return m_iHS[rb & MASK];
	}

	/// <summary>
	/// Gives block hs to rail ri and to every piece joined to it through the block it had, except
	/// rail rs; the pieces on the far side of rs stay unless another way reaches them.
	/// </summary>
	public static void changeHeisokuOne( int ri , int hs , int rs )
	{
		int old, r, i;
		int[] st;

		ri &= MASK;
		rs = rs < 0 ? -1 : rs & MASK;
		old = m_iHS[ri];
		if ( old == hs )
			return;

		m_iHS[ri] = ( short )hs;
		st = new int[] { ri };
		while ( st.Length > 0 )
		{
			r = st[st.Length - 1];
			st = TUJLib.arrayresize( st , st.Length - 1 );
			for ( i = 0 ; i < size() ; i ++ )
			{
				if ( i == rs || isValid( i ) == 0 || m_iHS[i] != old )
					continue;
				if ( isJoined( r , i ) == 0 )
					continue;
				m_iHS[i] = ( short )hs;
				st = TUJLib.arrayadd( st , i );
			}
		}
		m_iaPutList = null;
	}

	public static void changeHeisokuOne( int ri , int hs )
	{
		changeHeisokuOne( ri , hs , -1 );
	}

	/// <summary>
	/// Moves every piece of rf's block into rt's block; returns the block left empty, or -1.
	/// </summary>
	public static int mergeHeisoku( int rf , int rt )
	{
		int hf, ht, i;

		hf = getHS( rf );
		ht = getHS( rt );
		if ( hf < 0 || hf == ht )
			return -1;

		for ( i = 0 ; i < size() ; i ++ )
			if ( isValid( i ) != 0 && m_iHS[i] == hf )
				m_iHS[i] = ( short )ht;
		m_iaPutList = null;

		return hf;
	}

	/// <summary>
	/// Takes the piece out of its block; returns the block when no other piece is left in it, else -1.
	/// </summary>
	public static int eraseHeisoku( int rn )
	{
		int h, i;

		rn &= MASK;
		h = m_iHS[rn];
		m_iHS[rn] = -1;
		for ( i = 0 ; i < size() ; i ++ )
			if ( isValid( i ) != 0 && m_iHS[i] == h )
				return -1;

		return h;
	}

	/// <summary>
	/// The ends of block hs, as rail values starting there and pointing into the block: the ends of
	/// its pieces that no other piece of the block shares.
	/// </summary>
	public static int[] getHeisokuBoth( int hs )
	{
		int i, j, d, rb;
		int[] l = new int[0];
		int[] a = new int[0];
		int[] s;

		for ( i = 0 ; i < size() ; i ++ )
			if ( isValid( i ) != 0 && m_iHS[i] == hs )
				l = TUJLib.arrayadd( l , i );

		for ( i = 0 ; i < l.Length ; i ++ )
		{
			for ( d = 0 ; d < 2 ; d ++ )
			{
				rb = l[i] | ( d * DIR );
				s = getStartZYX( rb );
				for ( j = 0 ; j < l.Length ; j ++ )
					if ( j != i && isStartEnd( l[j] , s[0] , s[1] , s[2] ) != 0 )
						break;
				if ( j == l.Length )
					a = TUJLib.arrayadd( a , rb );
			}
		}
		// A train reads the signal of side 1 with bit 30 set (Heisoku.getSignalSP_rail), and its
		// rail value points the other way from the one starting at the side it entered by; so side
		// 0 is the end with bit 30.
		if ( a.Length >= 2 && ( a[0] & DIR ) == 0 && ( a[1] & DIR ) != 0 )
		{
			d = a[0];
			a[0] = a[1];
			a[1] = d;
		}

		return a;
	}

	/// <summary>
	/// The signal at the start of the rail value, -1 for none.
	/// </summary>
	public static int getSignal( int rb )
	{
		if ( isValid( rb ) == 0 )
			return -1;
		if ( ( rb & DIR ) == 0 )
			return m_iSS[rb & MASK];

		return m_iSE[rb & MASK];
	}

	/// <summary>
	/// Puts a signal at the start of the rail value, unless one is there.
	/// </summary>
	public static void addSignal( int rb )
	{
		if ( isValid( rb ) == 0 || Signal.isValid( getSignal( rb ) ) != 0 )
			return;

		if ( ( rb & DIR ) == 0 )
			m_iSS[rb & MASK] = ( short )Signal.add();
		else
			m_iSE[rb & MASK] = ( short )Signal.add();
	}

	/// <summary>
	/// Signals on every piece starting at z,y,x when the antenna there carries them (type above 0).
	/// </summary>
	public static void setSignalAdd( int z , int y , int x )
	{
		int i;
		int[] a;

		if ( Antenna.getType( z , y , x ) <= 0 )
			return;

		a = getAll_StartEnd( z , y , x );
		for ( i = 0 ; a != null && i < a.Length ; i ++ )
			addSignal( a[i] );
	}

	public static void removeSignal( int z , int y , int x )
	{
		int i;
		int[] a = getAll_StartEnd( z , y , x );

		for ( i = 0 ; a != null && i < a.Length ; i ++ )
			delSignal( a[i] );
	}

	/// <summary>
	/// Removes the antenna at z,y,x and the signals there; 1 when there was either.
	/// </summary>
	public static byte eraseSignalAntenna( int z , int y , int x )
	{
		int i;
		byte r;
		int[] a;

		r = Antenna.setType( Antenna.searchIndex( z , y , x ) , -1 );
		a = getAll_StartEnd( z , y , x );
		for ( i = 0 ; a != null && i < a.Length ; i ++ )
		{
			if ( getSignal( a[i] ) >= 0 )
				r = 1;
			delSignal( a[i] );
		}

		return r;
	}

	/// <summary>
	/// The antenna the layout needs at z,y,x: 2 where three or more pieces meet (a junction), 1 at
	/// the edge of a platform (the pieces there belong to different forms, or one to none), 3 where
	/// the player's signal stands between two pieces (Heisoku.checkSignalAntennaHeisoku keeps it),
	/// -1 elsewhere, so an antenna there may be erased.
	/// </summary>
	public static int investigateAntenna( int z , int y , int x )
	{
		int[] a = getAll_StartEnd( z , y , x );

		if ( a == null || a.Length < 2 )
			return -1;
		if ( a.Length >= 3 )
			return 2;
		if ( FoBuild.searchForm_rail( a[0] ) != FoBuild.searchForm_rail( a[1] ) )
			return 1;
		if ( Antenna.getType( z , y , x ) == 3 )
			return 3;

		return -1;
	}

	//////////////////////////////////////////////////////////////
	// Platforms (FoBuild, Form)

	/// <summary>
	/// Sets the two ends of form fo (Form.setFB) to its buildings whose ends no other building of the
	/// form shares, with bit 14 where the building's rail starts there at its to end, so that
	/// Form.getRI gives the rail value starting at the form's edge and pointing into it.
	/// </summary>
	public static void renewFormRIRP( int fo )
	{
		int[] fb;
		int i, j, e, p, ri;
		int[] s;

		if ( Form.isValid( fo ) == 0 )
			return;
		fb = FoBuild.searchFoBuild_Form( fo );

		p = 0;
		for ( i = 0 ; fb != null && i < fb.Length && p < 2 ; i ++ )
		{
			for ( e = 0 ; e < 2 && p < 2 ; e ++ )
			{
				s = FoBuild.getRZYX( fb[i] );
				for ( j = 0 ; j < fb.Length ; j ++ )
					if ( j != i && ( isAt( FoBuild.getRZYX( fb[j] ) , 0 , s , e * 3 ) | isAt( FoBuild.getRZYX( fb[j] ) , 3 , s , e * 3 ) ) != 0 )
						break;
				if ( j < fb.Length )
					continue;
				ri = FoBuild.getRI( fb[i] );
				Form.setFB( fo , p , fb[i] | ( isStart( ri , s[e * 3] , s[e * 3 + 1] , s[e * 3 + 2] ) != 0 ? 0 : 16384 ) );
				p ++;
			}
		}
	}

	/// <summary>
	/// The point z, y, x where end p of form fo lies; null when the form has no such end.
	/// </summary>
	public static int[] getPosRZYX_um_Form( int fo , int p )
	{
		int rb = Form.getRI( fo , p );

		if ( isValid( rb ) == 0 )
			return null;

		return getStartZYX( rb );
	}

	/// <summary>
	/// Removes the platform building between the two points and renews the ends of its form.
	/// </summary>
	public static void removeFoBuild( int fz , int fy , int fx , int tz , int ty , int tx )
	{
		renewForm( Station.removeFoBuild( fz , fy , fx , tz , ty , tx ) );
	}

	/// <summary>
	/// Removes the platform building on the piece; 1 when there was one.
	/// </summary>
	public static byte removeFoBuild_rail( int ri )
	{
		int fb = Station.removeFoBuild_rail( ri & MASK );

		if ( fb < 0 )
			return 0;
		renewForm( fb );

		return 1;
	}

	//////////////////////////////////////////////////////////////
	// Helpers

	static void renewForm( int fb )
	{
		// Bit 14 means the form lost its last building and is gone.
		if ( fb >= 0 && ( fb & 16384 ) == 0 )
			renewFormRIRP( fb & 16383 );
	}

	/// <summary>
	/// Stores a piece, without signals, in the lowest free slot; returns the slot.
	/// </summary>
	static int put( int typ , int spd , int fz , int fy , int fx , int tz , int ty , int tx , int hs , int rl )
	{
		int i;

		for ( i = 0 ; i < size() ; i ++ )
			if ( isValid( i ) == 0 )
				break;
		if ( i == size() )
			resize( i + 1 );

		m_typ[i] = ( sbyte )typ;
		m_spd[i] = ( sbyte )spd;
		m_iFZ[i] = ( short )fz;
		m_iFY[i] = fy;
		m_iFX[i] = fx;
		m_iTZ[i] = ( short )tz;
		m_iTY[i] = ty;
		m_iTX[i] = tx;
		m_iHS[i] = ( short )hs;
		m_iSS[i] = -1;
		m_iSE[i] = -1;
		m_iRL[i] = ( sbyte )rl;
		m_iaPutList = null;

		return i;
	}

	static int[] getZYX2( int ri )
	{
		return new int[] { m_iFZ[ri] , m_iFY[ri] , m_iFX[ri] , m_iTZ[ri] , m_iTY[ri] , m_iTX[ri] };
	}

	/// <summary>
	/// Carries the car ends (Train_rs) on piece r, whose ends were o (from z, y, x, to z, y, x),
	/// over to the piece of ra that now holds their point, keeping the way they head.
	/// </summary>
	static void moveTrain( int r , int[] o , int[] ra )
	{
		int e, i, c;
		double t, y, x, vy, vx, tc, d, best;

		for ( e = 0 ; Train_rs.m_ari != null && e < Train_rs.m_ari.Length ; e ++ )
		{
			if ( ( Train_rs.m_ari[e] & MASK ) != r || Train_rs.isValid( e / 2 ) == 0 )
				continue;
			vy = o[4] - o[1];
			vx = o[5] - o[2];
			t = Train_rs.m_arp[e] / 103680.0 / System.Math.Sqrt( ( o[3] - o[0] ) * ( o[3] - o[0] ) + vy * vy + vx * vx );
			if ( ( Train_rs.m_ari[e] & DIR ) != 0 )
				t = 1 - t;
			y = o[1] + vy * t;
			x = o[2] + vx * t;
			// The piece whose span holds the point, or the nearest one beyond a piece's end.
			c = ra[0];
			tc = 0;
			best = double.MaxValue;
			for ( i = 0 ; i < ra.Length ; i ++ )
			{
				double ty = getVectorY( ra[i] ), tx = getVectorX( ra[i] );
				double ti = ( ( y - m_iFY[ra[i]] ) * ty + ( x - m_iFX[ra[i]] ) * tx ) / ( ty * ty + tx * tx );
				d = System.Math.Max( 0 , System.Math.Max( -ti , ti - 1 ) );
				if ( d < best )
				{
					best = d;
					c = ra[i];
					tc = ti;
				}
			}
			c |= ( Train_rs.m_ari[e] & DIR ) ^ ( vy * getVectorY( c ) + vx * getVectorX( c ) > 0 ? 0 : DIR );
			if ( ( c & DIR ) != 0 )
				tc = 1 - tc;
			Train_rs.m_ari[e] = c;
			Train_rs.m_arp[e] = ( int )( tc * lengthf( c ) * 103680 );
		}
	}

	/// <summary>
	/// Number of pieces with their from end (s 1) or to end (s 0) at z,y,x.
	/// </summary>
	static int countJoint( int z , int y , int x , int s )
	{
		int i, n = 0;

		for ( i = 0 ; i < size() ; i ++ )
			if ( isValid( i ) != 0 && isStart( i | ( s == 0 ? DIR : 0 ) , z , y , x ) != 0 )
				n ++;

		return n;
	}

	/// <summary>
	/// 1 for an elevated piece (type 1), whose ends may stand on the ground, or when either end
	/// is above the ground, as Train_rs.isElevated tests a car.
	/// </summary>
	static int isAbove( int typ , int fz , int fy , int fx , int tz , int ty , int tx )
	{
		return ( typ == 1 || fz > Map.getZ_RYX( fy , fx ) || tz > Map.getZ_RYX( ty , tx ) ) ? 1 : 0;
	}

	static void delSignal( int rb )
	{
		Signal.remove( getSignal( rb ) );
		if ( ( rb & DIR ) == 0 )
			m_iSS[rb & MASK] = -1;
		else
			m_iSE[rb & MASK] = -1;
	}

	static double lengthf( int rb )
	{
		int ri = rb & MASK;
		double z = m_iTZ[ri] - m_iFZ[ri], y = m_iTY[ri] - m_iFY[ri], x = m_iTX[ri] - m_iFX[ri];

		return System.Math.Sqrt( z * z + y * y + x * x );
	}

	static float getPosf( int rb , float cm , int k )
	{
		int s = getStart( rb , k );

		return ( float )( s + ( getStart( rb ^ DIR , k ) - s ) * cm / lengthf( rb ) );
	}

	/// <summary>
	/// Where y,x falls along the rail value, 0 at its start and 1 at its end, held to that range.
	/// </summary>
	static double getT( int rb , int y , int x )
	{
		int[] s = getStartZYX( rb );
		long vy = getVectorY( rb ), vx = getVectorX( rb );
		double t = ( double )( ( y - s[1] ) * vy + ( x - s[2] ) * vx ) / ( vy * vy + vx * vx );

		return System.Math.Min( 1.0 , System.Math.Max( 0.0 , t ) );
	}

	static double getZf( int ri , int y , int x )
	{
		return m_iFZ[ri] + ( m_iTZ[ri] - m_iFZ[ri] ) * getT( ri , y , x );
	}

	/// <summary>
	/// 0 when z,y,x is off the piece, 1 at one of its ends (same height), 2 inside it, where the
	/// height along the piece may differ by 1 from rounding.
	/// </summary>
	static int onLine( int ri , int z , int y , int x )
	{
		ri &= MASK;
		if ( isStartEnd( ri , z , y , x ) != 0 )
			return 1;

		return isInner( m_iFZ[ri] , m_iFY[ri] , m_iFX[ri] , m_iTZ[ri] , m_iTY[ri] , m_iTX[ri] , z , y , x ) != 0 ? 2 : 0;
	}

	/// <summary>
	/// 1 when y,x lies on the segment fy,fx - ty,tx.
	/// </summary>
	static byte isBetween( int fy , int fx , int ty , int tx , int y , int x )
	{
		if ( ( long )( y - fy ) * ( tx - fx ) != ( long )( x - fx ) * ( ty - fy ) )
			return 0;
		if ( y < System.Math.Min( fy , ty ) || y > System.Math.Max( fy , ty ) || x < System.Math.Min( fx , tx ) || x > System.Math.Max( fx , tx ) )
			return 0;

		return 1;
	}

	/// <summary>
	/// 1 when piece i and the segment f-t run along each other at the same height over more than a
	/// point.
	/// </summary>
	static byte isOverlap( int i , int fz , int fy , int fx , int tz , int ty , int tx )
	{
		if ( isStart( i , fz , fy , fx ) + isEnd( i , tz , ty , tx ) == 2 || isStart( i , tz , ty , tx ) + isEnd( i , fz , fy , fx ) == 2 )
			return 1;
		if ( isParallel( i , ty - fy , tx - fx ) == 0 )
			return 0;
		if ( onLine( i , fz , fy , fx ) == 2 || onLine( i , tz , ty , tx ) == 2 )
			return 1;
		// An end of piece i inside the new segment, at the new segment's height there.
		if ( isInner( fz , fy , fx , tz , ty , tx , m_iFZ[i] , m_iFY[i] , m_iFX[i] ) != 0 )
			return 1;
		if ( isInner( fz , fy , fx , tz , ty , tx , m_iTZ[i] , m_iTY[i] , m_iTX[i] ) != 0 )
			return 1;

		return 0;
	}

	/// <summary>
	/// 1 when z,y,x lies on the segment f-t, not at an end, where the height along it may differ by
	/// 1 from rounding.
	/// </summary>
	static byte isInner( int fz , int fy , int fx , int tz , int ty , int tx , int z , int y , int x )
	{
		double t;

		if ( ( y == fy && x == fx ) || ( y == ty && x == tx ) || isBetween( fy , fx , ty , tx , y , x ) == 0 )
			return 0;
		t = ( double )( ( long )( y - fy ) * ( ty - fy ) + ( long )( x - fx ) * ( tx - fx ) ) / ( ( long )( ty - fy ) * ( ty - fy ) + ( long )( tx - fx ) * ( tx - fx ) );

		return ( byte )( System.Math.Abs( fz + ( tz - fz ) * t - z ) <= 1 ? 1 : 0 );
	}

	/// <summary>
	/// For a piece and the vector w,v: 0 when not parallel, 1 when parallel and the same way, -1
	/// when the other way.
	/// </summary>
	static int isParallel( int rb , int w , int v )
	{
		long vy = getVectorY( rb ), vx = getVectorX( rb );

		if ( vy * v != vx * w )
			return 0;

		return vy * w + vx * v > 0 ? 1 : -1;
	}

	static int getRB( int[] ra , int w , int v )
	{
		int i;

		for ( i = 0 ; i < ra.Length ; i ++ )
			if ( isParallel( ra[i] , w , v ) != 0 )
				return isParallel( ra[i] , w , v ) > 0 ? ra[i] : ra[i] | DIR;

		return -1;
	}

	/// <summary>
	/// The rail value of ri that starts at y,x when its to end lies there, else ri.
	/// </summary>
	static int fromYX( int ri , int y , int x )
	{
		ri &= MASK;

		return ( m_iTY[ri] == y && m_iTX[ri] == x ) ? ri | DIR : ri;
	}

	/// <summary>
	/// 1 when pieces a and b share an end.
	/// </summary>
	static byte isJoined( int a , int b )
	{
		return ( byte )( isStartEnd( b , m_iFZ[a] , m_iFY[a] , m_iFX[a] ) | isStartEnd( b , m_iTZ[a] , m_iTY[a] , m_iTX[a] ) );
	}

	static byte isLineInRect( int ri , int fy , int fx , int ty , int tx )
	{
		return TUJLib.isLineInRectangle2_yx( m_iFY[ri] , m_iFX[ri] , m_iTY[ri] , m_iTX[ri] , fy , fx , ty , tx );
	}

	static int[] byLevel( int[] ra , byte be )
	{
		int i;
		int[] a = new int[0];

		for ( i = 0 ; i < ra.Length ; i ++ )
			if ( isElevated( ra[i] ) == be )
				a = TUJLib.arrayadd( a , ra[i] );

		return a;
	}

	/// <summary>
	/// 1 when the z,y,x triple of a at ai is the one of b at bi.
	/// </summary>
	static byte isAt( int[] a , int ai , int[] b , int bi )
	{
		return ( byte )( a[ai] == b[bi] && a[ai + 1] == b[bi + 1] && a[ai + 2] == b[bi + 2] ? 1 : 0 );
	}
}
