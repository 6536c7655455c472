/*
 * Groups rails into blocks. Each block slot holds in m_ti -1 when empty, a train index when
 * occupied, or -2 when freed. m_ri caches two rail indices per block at i*2 and i*2+1, and getRI
 * rebuilds it whenever m_bCreateRI is 0; changes to blocks or signals clear that flag. Adding or
 * removing rails and FoBuilds splits blocks at points (division), merges them (merge), and then
 * checkSignalAntennaHeisoku matches each point's antenna to what Rail.investigateAntenna reports.
 * renewSignal sets a block's signal states from its occupancy and from that of the neighbouring
 * blocks.
 */
using melbedor;
class Heisoku
{
	public static short[] m_ti;
	public static int[] m_ri;
	public static byte m_bCreateRI;

	public static short add()

	{

		// Reuses the first slot freed with -2, else grows by one. The new block starts empty (-1),
		// and the rail cache is marked stale.
		int i;
		for ( i = 0 ; i < size() ; i ++ )
			if ( isValid( i ) == 0 )
				break;
		if ( i == size() )
			resize( i + 1 );
		m_ti[i] = -1;
		m_bCreateRI = 0;
		return (short)i;

	}

	public static int addFoBuild( byte yard , int fz , int fy , int fx , int tz , int ty , int tx , int si , int fi , int gym )

	{

		int fo;
		int[] zyx2 = null;

		// Splits rails at both ends first, so the span from f to t exists as a single rail for
		// Rail.getIndex.
		Rail.division( fz , fy , fx );
		Rail.division( tz , ty , tx );

		fo = Station.addFoBuild( yard , Rail.getIndex( fz , fy , fx , tz , ty , tx ) , fz , fy , fx , tz , ty , tx , si , fi , gym );
		if ( fo < 0 )
			return fo;

		int form;
		form = FoBuild.m_fo[fo];
		// zyx2 collects the form's points from before and after renewFormRIRP, so points the form
		// left are checked as well.
		zyx2 = Form.getRZYX( form );
		Rail.renewFormRIRP( form );
		zyx2 = TUJLib.arrayadd( zyx2 , Form.getRZYX( form ) );

		checkSignalAntennaHeisoku( zyx2 );

		return fo;

	}

	public static byte addSignalAntennaHeisoku( int z , int y , int x , int t )

	{

		// division returns an antenna index at the point, creating one if needed, and setType
		// gives it type t.
		return Antenna.setType( division( z , y , x ) , t );

	}

	public static void checkSignalAntennaHeisoku( int z , int y , int x )

	{

		int n;
		int t;

		// n is the antenna already present and t is the type the rails need there. Neither present
		// removes the signal, and matching types only re-add the signal. Only t adds an antenna,
		// and only n erases it. Otherwise the type changes, and type 0 drops the signal.
		n = Antenna.searchIndex( z , y , x );
		t = Rail.investigateAntenna( z , y , x );

		if ( n < 0 && t < 0 )
		{

			Rail.eraseSignalAntenna( z , y , x );
			return;

		}

		if ( Antenna.getType( n ) == t )
		{

			Rail.setSignalAdd( z , y , x );
			return;

		}

		if ( n < 0 && t >= 0 )
		{

			addSignalAntennaHeisoku( z , y , x , t );
			return;

		}

		if ( n >= 0 && t < 0 )
		{

			eraseSignalAntennaHeisoku( z , y , x );
			return;

		}

		Antenna.setType( n , t );
		if ( t == 0 )
			Rail.removeSignal( z , y , x );
		else
			Rail.setSignalAdd( z , y , x );

	}

	public static void checkSignalAntennaHeisoku( int[] zyx )

	{

		int a;

		if ( zyx == null )
			return;

		// zyx is read as consecutive z,y,x triples.
		for ( a = 0 ; a < zyx.Length ; a += 3 )
			checkSignalAntennaHeisoku( zyx[a] , zyx[a + 1] , zyx[a + 2] );

	}

	public static void checkSignalAntennaHeisoku_rail(int ri)

	{

		if(Rail.isValid(ri)==0) return;

		checkSignalAntennaHeisoku((int)Rail.m_iFZ[ri], Rail.m_iFY[ri], Rail.m_iFX[ri]);
		checkSignalAntennaHeisoku((int)Rail.m_iTZ[ri], Rail.m_iTY[ri], Rail.m_iTX[ri]);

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

	public static void eraseSignalAntennaHeisoku( int z , int y , int x )

	{

		// Erases only when the rails no longer need an antenna and Rail.eraseSignalAntenna reports
		// a change. The blocks meeting there are then merged, and the ends of the merged rail are
		// rechecked because they changed.
		if( Rail.investigateAntenna( z , y , x ) >= 0 ) return;

		if ( Rail.eraseSignalAntenna( z , y , x ) == 0 )
			return;

		merge( z , y , x );

		int ri;
		ri = Rail.merge( z , y , x );
		checkSignalAntennaHeisoku_rail( ri );

	}

	public static int getSI( int i , int j )

	{

		return Rail.getSignal( getRI( i , j ) );

	}

	public static sbyte getSignalSP_rail( int ri )

	{

		int j;
		// The DIR bit of ri selects side 0 or side 1 of its block.
		j = (ri & Rail.DIR) == 0 ? 0 : 1;
		return getSignalSP( Rail.getHS( ri ) , j );

	}

	public static sbyte getSignalSP( int i , int j )

	{

		int si;
		si = getSI( i , j );
		// -1 means no signal; state 1 yields 9, and any other state yields 100.
		if ( si < 0 )
			return -1;
		if ( Signal.m_st[si] == 1 )
			return 9;

		return 100;

	}

	public static int getTI_ri( int ri )

	{

		return m_ti[Rail.m_iHS[ri]];

	}

	public static void merge( int rf , int rt )

	{

		// Rail.mergeHeisoku returns the block left over, which is freed.
		remove( Rail.mergeHeisoku( rf , rt ) );

	}

	public static void merge( int z , int y , int x )

	{

		int[] ba;
		int i;

		ba = Rail.getAll_StartEnd( z , y , x );
		if ( ba == null )
			return;

		// Every rail at the point whose block differs from the first rail's is merged into that
		// rail's block.
		for ( i = 1 ; i < ba.Length ; i ++ )
			if ( Rail.getHS( ba[0] ) != Rail.getHS( ba[i] ) )
				merge( ba[i] , ba[0] );

	}

	public static void renewForm( int fo )

	{

		Rail.renewFormRIRP( fo );
		division( Rail.getPosRZYX_um_Form( fo , 0 ) );
		division( Rail.getPosRZYX_um_Form( fo , 1 ) );

	}

	public static void checkRail()

	{

		int i;

		for ( i = 0 ; i < Rail.size() ; i ++ )
		{

			if ( Rail.isValid( i ) == 0 )
				continue;

			// Each valid rail without a block gets a new block of its own.
			if ( Rail.m_iHS[i] == -1 )
				Rail.changeHeisokuOne( i , add() );

		}

	}

	public static int addRail( int typ , int spd , int fz , int fy , int fx , int tz , int ty , int tx )

	{

		int ri;

		ri = Rail.add( typ , spd , fz , fy , fx , tz , ty , tx );
		if ( ri < 0 )
			return -1;

		// The endpoints are read back from the rail that Rail.add created.
		fz = Rail.m_iFZ[ri];
		fy = Rail.m_iFY[ri];
		fx = Rail.m_iFX[ri];
		tz = Rail.m_iTZ[ri];
		ty = Rail.m_iTY[ri];
		tx = Rail.m_iTX[ri];

		// A rail without a block gets a new one, plus type-0 antennas at both ends.
		if ( Rail.m_iHS[ri] == -1 )
		{

			Rail.m_iHS[ri] = add();
			Antenna.add( 0 , fz , fy , fx );
			Antenna.add( 0 , tz , ty , tx );

		}

		if ( Antenna.getType( fz , fy , fx ) > 0 )
		{

			Rail.addSignal( ri );
			m_bCreateRI = 0;

		}

		if ( Antenna.getType( tz , ty , tx ) > 0 )
		{

			// A signal at the to end faces the opposite way, so the rail index is flipped with
			// DIR.
			Rail.addSignal( ri ^ Rail.DIR );
			m_bCreateRI = 0;

		}

		return ri;

	}

	public static int removeFoBuild( int fz , int fy , int fx , int tz , int ty , int tx )

	{

		int fo;
		int len;

		fo = FoBuild.searchIndex( fz , fy , fx , tz , ty , tx );
		if ( fo < 0 )
			return 0;

		int fz2; int fy2; int fx2; int tz2; int ty2; int tx2;
		// The length and the FoBuild's own endpoints are saved before Rail.removeFoBuild runs,
		// because they may differ from the arguments. All four points are then rechecked, and
		// checkRail gives blocks to rails left without one. The return is 0 when no FoBuild
		// matches.
		len = FoBuild.getFormTotalLength( FoBuild.m_fo[fo] );
		fz2 = FoBuild.m_fz[fo];
		fy2 = FoBuild.m_fy[fo];
		fx2 = FoBuild.m_fx[fo];
		tz2 = FoBuild.m_tz[fo];
		ty2 = FoBuild.m_ty[fo];
		tx2 = FoBuild.m_tx[fo];

		Rail.removeFoBuild( fz , fy , fx , tz , ty , tx );

		checkSignalAntennaHeisoku( fz , fy , fx );
		checkSignalAntennaHeisoku( tz , ty , tx );
		checkSignalAntennaHeisoku( fz2 , fy2 , fx2 );
		checkSignalAntennaHeisoku( tz2 , ty2 , tx2 );

		checkRail();

		return len;

	}

	public static byte removeFoBuild_rail( int ri )

	{

		return Rail.removeFoBuild_rail( ri );

	}

	public static void removeRail( int ri )

	{

		// The Bunki points at the rail's ends go first; Rail.erase returns the points to recheck.
		Bunki.remove_rail( ri );
		checkSignalAntennaHeisoku( Rail.erase( ri ) );

	}

	public static void delTrain( int ti )

	{

		int i;

		// Every block holding the train is emptied, and its signals and those of its neighbours
		// are refreshed.
		for ( i = size() - 1 ; i >= 0 ; i -- )
			if ( m_ti[i] == ti )
			{
				m_ti[i] = -1;
				renewSignal( i );
			}

	}

	public static int division( int z , int y , int x )

	{

		int numha;
		int[] ha;

		ha = Rail.getAll_StartEnd( z , y , x );
		if ( ha == null )
		{

			Rail.division( z , y , x );
			ha = Rail.getAll_StartEnd( z , y , x );

		}

		// A lone rail end gives -1. Two rails already in different blocks give the existing
		// antenna.
		if ( ha.Length == 1 )
			return -1;
		if ( ha.Length == 2 && Rail.getHS( ha[0] ) != Rail.getHS( ha[1] ) )
			return Antenna.searchIndex( z , y , x );

		// Otherwise an antenna of type 1 is added, ha[1] moves to a new block, and both rails get
		// signals.
		numha = Antenna.add( 1 , z , y , x );
		Rail.changeHeisokuOne( ha[1] , add() , ha[0] );
		Rail.addSignal( ha[0] );
		Rail.addSignal( ha[1] );
		m_bCreateRI = 0;

		if ( ha.Length == 2 )
			return numha;

		Rail.addSignal( ha[2] );
		m_bCreateRI = 0;

		// The direction bits are masked off before m_iHS is indexed. At a three-rail point, each
		// of ha[0] and ha[1] that still shares ha[2]'s block moves to a new block and adds a
		// type-2 antenna. The type-1 antenna index is still returned.
		ha[0] &= Rail.MASK;
		ha[1] &= Rail.MASK;
		ha[2] &= Rail.MASK;

		if ( Rail.m_iHS[ha[0]] == Rail.m_iHS[ha[2]] )
		{

			Antenna.add( 2 , z , y , x );
			Rail.changeHeisokuOne( ha[0] , add() , ha[2] );

		}
		if ( Rail.m_iHS[ha[1]] == Rail.m_iHS[ha[2]] )
		{

			Antenna.add( 2 , z , y , x );
			Rail.changeHeisokuOne( ha[1] , add() , ha[2] );

		}

		return numha;

	}

	public static int division( int[] zyx )

	{

		if ( zyx == null )
			return -1;

		return division( zyx[0] , zyx[1] , zyx[2] );
	}

	public static void erase_Rail( int rn )

	{

		remove( Rail.eraseHeisoku( rn ) );

	}

	public static int getSpd( int i )

	{

		return Rail.getSpd( getRI( i , 0 ) );

	}

	public static int getSignalType( int i )

	{

		// Speeds of 9 or less give type 0; only type 1 blocks check their neighbours in
		// renewSignal_main.
		if ( getSpd( i ) <= 9 )
			return 0;
		else
			return 1;

	}

	public static int getTI_Rail( int rn )

	{

		return m_ti[Rail.m_iHS[rn]];

	}

	public static int searchAntenna( int z , int y , int x )

	{

		int[] ha;

		ha = Rail.getAll_StartEnd( z , y , x );
		if ( ha == null || ha.Length == 1 )
			return -1;

		// Three rails give 0, and two rails in different blocks give 1. Everything else, including
		// null, gives -1.
		if ( ha.Length == 3 )
			return 0;

		if ( Rail.getHS( ha[0] ) != Rail.getHS( ha[1] ) )
			return 1;

		return -1;

	}

	public static void setTI_Rail( int rn , int v )

	{

		m_ti[Rail.m_iHS[rn]] = (short)v;

	}

	public static byte isValid( int n )

	{

		if ( n < 0 || n >= size() )
			return 0;

		if ( m_ti[n] == -2 )
			return 0;

		return 1;

	}

	public static byte remove( int n )

	{

		if ( n < 0 || n >= size() )
			return 0;

		// The slot is only marked -2, so add can reuse it.
		m_ti[n] = -2;

		return 1;

	}

	public static void renewSignal( int n )

	{

		// The neighbours on both sides are refreshed too, because their signals depend on this
		// block's occupancy.
		renewSignal_main( n );
		renewSignal_main( getConnect( n , 0 ) );
		renewSignal_main( getConnect( n , 1 ) );

	}

	public static void renewSignal_main( int n )

	{

		if ( isValid( n ) == 0 )
			return;

		// An occupied block sets both signals to 0; an empty one sets 5, and type 1 may lower a
		// side to 1.
		if ( m_ti[n] >= 0 )
		{

			setSignalSt( n , 0 , 0 );
			setSignalSt( n , 1 , 0 );

		}
		else
		{

			setSignalSt( n , 0 , 5 );
			setSignalSt( n , 1 , 5 );

			if ( getSignalType( n ) > 0 )
			{

				renewSignalConnect( n , 0 );
				renewSignalConnect( n , 1 );
			}

		}

	}

	public static void renewSignalConnect( int n , int i )

	{

		int cn;
		int i2;

		// Looking past side i sets the signal on the other side, i2; for example, i=0 sets side 1.
		// It becomes 1 when no rail follows or the next block is occupied.
		i2 = i ^ 1;

		cn = getRailConnect( n , i );
		if ( cn < 0 )
		{
			setSignalSt( n , i2 , 1 );
			return;
		}

		if ( m_ti[Rail.getHS( cn )] >= 0 )
		{
			setSignalSt( n , i2 , 1 );
			return;
		}

	}

	public static int getConnect( int n , int i )

	{

		return Rail.getHS( getRailConnect( n , i ) );

	}

	public static int getRailConnect( int n , int i )

	{

		// The rail is reversed with DIR, and Bunki picks the rail that follows it by the switch
		// flag.
		return Bunki.getRailConnect( getRI( n , i ) ^ Rail.DIR );

	}

	public static int getRI( int i , int j )

	{

		// The first read after any change rebuilds the whole cache once.
		if ( m_bCreateRI == 0 )
		{

			m_bCreateRI = 1;
			renewRail();

		}

		return m_ri[i*2 + j];

	}

	public static void renewRail( int i )

	{

		int[] ba;

		ba = Rail.getHeisokuBoth( i );
		// With fewer than two rails, the unfilled entries keep the 0 from the new array.
		if ( ba.Length > 0 )
			m_ri[i*2] = ba[0];
		if ( ba.Length > 1 )
			m_ri[i*2+1] = ba[1];

	}

	public static void renewRail()

	{

		int i;

		// The array is rebuilt at twice the block count; freed blocks keep zeros.
		m_ri = new int[size() * 2];
		for ( i = size() - 1 ; i >= 0 ; i -- )
		{
			if ( isValid( i ) == 0 )
				continue;
			renewRail( i );
		}

	}

	public static void resize( int n )

	{

		// New slots get -2 as their fill argument, so they begin free.
		m_ti = TUJLib.arrayresize( m_ti , n , -2 );
		m_ri = TUJLib.arrayresize( m_ri , n*2 );

	}

	public static void setSignalSt( int i , int j , int v )

	{

		Signal.setSt( getSI( i , j ) , v );

	}

	public static int size()

	{

		// A null m_ti counts as zero blocks, so add works before any resize.
		return m_ti != null ? m_ti.Length : 0;

	}

}
