partial class TrainSpec :JObject
{

	//属性の一覧
	//<field>
	public string m_name;//名前
	public int m_speed;//速度
	public int m_accelera;//加速度
	public int m_breaking;//ブレーキ力
	public int m_middle;//中間車両数
	public int m_length;//車両長
	public string m_dir;//フォルダ
	public int[] m_palette;//カラーパレットの置き場
	public int m_id;
	public int m_color;

	public TU3D[] m_t3d;
	//</field>

	//競売に出てくる列車の属性
	//<constructor>
	public TrainSpec(string dir,J_String str,int id)
	{
		J_String[] sa;

		// Fields come from a field list: name, speed, acceleration, braking, middle count, length,
		// then hex palette entries. Fewer than six fields makes the palette length negative.
		sa = TUJLib.split( str , 9 );

		m_name = sa[0]._toString();
		m_speed = Integer.parseInt(sa[1]);
		m_accelera = Integer.parseInt(sa[2]);
		m_breaking = Integer.parseInt(sa[3]);
		m_middle = Integer.parseInt(sa[4]);
		m_length = Integer.parseInt(sa[5]);
		m_dir = dir;
		
		int i,n;
		n = sa.Length;
		m_palette = new int[n-6];
		for ( i = 6 ; i < n ; i ++ )
			m_palette[i-6] = Integer.parseInt(sa[i]._toString(),16);
		m_id = id;
		m_color = createColor();
	}
	//</constructor>

	//★ スタティック
	//プールに追加する
	//<method>
	public static int add(TrainSpec obj)
	{
		int i;
		i = size();
		resize( i + 1 );
		s_o[i] = obj;
		return i;
	}
	//</method>

	//色
	//<method>
	public int createColor()
	{
		int i,ir,ig,ib;
		for ( i = 0 ; i < m_palette.Length; i ++ )
			if ( m_palette[i] == -2 )
				return readBMP().getPalette( i + 1 );

		// Default colour comes from the id; for id 5: red 153, green 127, blue 170, packed
		// green<<16|red<<8|blue.
		ir = ( m_id / 2 & 1 ) * 102 + 153;
		ig = m_id / 4 * 255 / 2;
		ib = ( m_id & 1 ) * 85 + 170 - m_id / 4 * 85;

		return ( ig << 16 ) + ( ir << 8 ) + ib;

	}
	//</method>

	//スタティック
	//加速度
	//<clss method>
	public static int getAcceleration(int i)
	{
		return s_o[i].m_accelera;
	}
	//</clss method>

	//メソッド
	//α値
	//<method>
	public int[] getAlphaColor()
	{
		int[] res = null;

		res = getArrayNull( "alpha.txt" );
		if(res==null)
			res = new int[3];

		return res;

	}
	//</method>

	//<method>
	public int[] getArray(string str,int n)
	{
		int[] r;
		str = str + "_" + n + ".txt";

		r = getArray( str );

		return r;
	}
	//</method>

	//<method>
	public int[] getArrayNull(string str)
	{
		try
		{
			return getArray(str);
		}
		catch (IOException)
		{
			return null;
		}
	}
	//</method>


	//<method>
	public int[][] getJag(string str,int n)
	{
		int[][] r;
		str = str + "_" + n + ".txt";

		r = getJag( str );

		return r;
	}
	//</method>

	public float[][] getJagf(string str,int n)
	{
		float[][] r;
		str = str + "_" + n + ".txt";

		r = getJagf( str );

		return r;
	}

	//スタティック
	//ブレーキ
	//<clss method>
	public static int getBreaking(int i)
	{
		return s_o[i].m_breaking;
	}
	//</clss method>

	//スタティック
	//<clss method>
	public static int getColor(int i)
	{
		if ( isValid( i ) == 1 )
			return s_o[i].m_color;
		else
			return -1;
	}
	//</clss method>

	//スタティック
	//全長
	//<clss method>
	public static int getLength(int i)
	{
		return s_o[i].m_length;
	}
	//</clss method>

	//スタティック
	//増結
	//<clss method>
	public static int getMiddle(int i)
	{
		if ( isValid( i ) == 1 )
			return s_o[i].m_middle;
		else
			return 0;
	}
	//</clss method>

	//スタティック
	//名前
	//<clss method>
	public static string getName(int i)
	{
		if ( isValid( i ) == 1 )
			return s_o[i].m_name;
		else
			return null;
	}
	//</clss method>

	//スタティック
	//値段
	//<clss method>
	public static int getPrice(int i)
	{
		// Price grows with speed steps of 5; the long constants keep the multiply from overflowing
		// before the divide.
		return (int)(Sub.pow_2_8( getSpeed( i ) / 5 ) * 10000L / 256000L * 2500L);
	}
	//</clss method>

	//交換色
	//<method>
	public int[] getReplaceColor()
	{
		int[] res;
		res = getArrayNull( "replace.txt" );
		return res;
	}
	//</method>

	//スタティック
	//速度
	//<clss method>
	public static int getSpeed(int i)
	{
		if ( isValid( i ) == 1 )
			return s_o[i].m_speed;
		else
			return 1;
	}
	//</clss method>

	//スタティック
	//<clss method>
	public static byte isValid( int i )

	{

		if ( i < 0 || i >= size() )
			return 0;

		return 1;

	}
	//</clss method>

	//スタティック
	//<static clss method>
	public static void resize(int n)
	{
		TrainSpec[] res = null;

		res = new TrainSpec[n];
		// Keeps the existing specs up to the new size; anything past it is dropped.
		if ( n > 0 && s_o != null )
			JSystem.arraycopy( s_o , 0 , res , 0 , n < s_o.Length ? n : s_o.Length );
		s_o = res;

	}
	//</static clss method>

	//スタティック
	//競売に出てくる列車属性の登録個数
	//<clss method>
	public static int size()
	{

		return s_o.Length;

	}
	//</clss method>

	//テクスチャの取得
	//<method>
	public BMP getBMP(int c)
	{
		int i;
		BMP res = null;
		res = readBMP();
		for ( i = m_palette.Length - 1 ; i >= 0 ; i -- )
		{
			int d;
			d = m_palette[i];
			if ( d == -2 )
				res.setPalette( i + 1 , c );
			else if ( d >= 0 )
				res.setPalette( i + 1 , d );
		}
		return res;

	}

	public static TUTexture getTexture(int i, int c)

	{

		if ( isValid( i ) == 1 )
			return s_o[i].getTexture( c );
		else
			return null;
	}

	public TUTexture getTexture(int c)
	{
		try
		{
			return new TUTexture(getBMP(c), getAlphaColor(), getReplaceColor());
		}
		catch (IOException)
		{
			return null;
		}
	}
	//</method>

	//スタティック
	//法線ベクトル
	//<clss method>
	public static int[] getNormalArray(int i, int n)

	{

		return s_o[i].getNormalArray( n );

	}
	//</clss method>

	//法線ベクトルの取得
	//<method>
	public int[] getNormalArray(int n)
	{
		int[] r;
		r = getArray("normal",n);
		return r;
	}
	//</method>

	//スタティック
	//テクスチャ座標
	//<clss method>
		public static int[][] getTextureCoordJag(int i, int n)

	{

		return s_o[i].getTextureCoordJag( n );

	}
	//</clss method>

	//テクスチャ座標の取得
	//<method>
	public int[][] getTextureCoordJag(int n)
	{
		int[][] r;
		r = getJag("coordinate",n);
		return r;

	}
	//</method>

	//スタティック
	//3D
	//<clss method>
		public static float[][] getVertexJagf(int i, int n)

	{

		return s_o[i].getVertexJagf( n );

	}
	//</clss method>

	//頂点情報の取得
	//<method>
	public float[][] getVertexJagf(int n)
	{
		int i1,i2;
		float[][] res = null;
		res = getJagf( "vertex" , n );

		for(i1 = res.Length -1 ; i1 >= 0 ; i1--)
			for(i2 = res[i1].Length -1 ; i2 >= 0 ; i2--)
				res[i1][i2] *= 10;
		return res;
	}
	//</method>

	//スタティック
	//3Dの取得
	//<clss method>
		public static TU3D getTU3D(int i, int n)

	{

		if ( isValid( i ) == 1 )
			return s_o[i].getTU3D( n );
		else
			return null;
	}
	//</clss method>

	//3Dの取得
	//<method>
	public TU3D getTU3D(int n)
	{
		if ( m_t3d == null )
			m_t3d = new TU3D[m_middle];

		if ( m_t3d[n] == null)
			m_t3d[n] = new TU3D(getVertexJagf(n),
					getTextureCoordJag(n),
					getNormalArray(n));

		return m_t3d[n];

	}
	//</method>

	//スタティック
	//<clss method>
		public static void setTexture(int i, TUTexture tex, byte nor)
	{

		if ( isValid( i ) == 1 )
			s_o[i].setTexture( tex , nor );

	}
	//</clss method>

	//スタティック
	//列車属性の読み込み
	//<clss method>
	// resource/train/train.txt holds one tab-separated line per type; the files of type i are in
	// the folder resource/train/<i>/.
	public static void load()
	{
		int i;
		J_String[] sa = TUJLib.readFileTextJS( s_sDir + "train.txt" );

		resize( 0 );
		for ( i = 0 ; i < sa.Length ; i ++ )
			add( new TrainSpec( s_sDir + i + "/" , sa[i] , i ) );
	}
	//</clss method>

	//テクスチャ画像(8ビットのパレット付きBMP)
	//<method>
	public BMP readBMP()
	{
		return new BMP( TUJLib.readFileBytes( m_dir + "train.bmp" ) );
	}
	//</method>

	//フォルダ内のファイルの数値(タブ区切り、全行)
	//<method>
	public int[] getArray(string str)
	{
		return TUJLib.readFileArray( getFileName( str ) );
	}
	//</method>

	//1行ずつの配列
	//<method>
	public int[][] getJag(string str)
	{
		return TUJLib.readFileJag( getFileName( str ) );
	}

	public float[][] getJagf(string str)
	{
		return TUJLib.readFileJagf( getFileName( str ) );
	}

	public J_String getFileName(string str)
	{
		J_String fn = new J_String();
		fn.op_AdditionAssignment( m_dir + str );
		return fn;
	}
	//</method>

	//全車両のモデルへテクスチャを設定する
	//<method>
	public void setTexture(TUTexture tex, byte nor)
	{
		int n;
		for ( n = m_middle - 1 ; n >= 0 ; n -- )
			getTU3D( n ).setTexture( tex , nor );
	}
	//</method>

	public const string s_sDir = "resource:///train/";
	public static TrainSpec[] s_o = new TrainSpec[0];
}
