/*
 * Part of the main canvas: turns stored settings into colours and values, draws the timetable
 * grid, rails, grid marks and signals, fills the train-list and traveler panels, moves the cursor
 * onto a train or traveler, and reads save-data fields. Drawing goes through the shared s_tug
 * graphics, the m_sba settings array and the m_iDiaSize/m_iBlockSize sizes. putPointDia and
 * putFormDia call putDiaMain, which draws the window, hour labels and scale lines, before
 * putDiaData fills the cells and the cursor over them. Each readDISAry overload reads a byte-count
 * int and then the elements through the matching readDIS.
 */
using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;
using System;
using System.IO;

partial class MainCanvas : CanvasEx
{
	//--------
	//!< ****************************************************************
	//!< 設定値変換
	//!< ****************************************************************

	public float get3DPosX()
	{return (float)(FastMath.cos(m_swa[3]) * 13856);}

	/// <summary>
	/// Integer division rounds m_swa[3]+45 down to a multiple of 90, so only four directions occur:
	/// 100 gives 145/90*90 = 90.
	/// </summary>
	public float get3DVY()
	{return FastMath.sin((m_swa[3]+45) / 90*90);}
	public float get3DVX()
	{return FastMath.cos((m_swa[3]+45) / 90*90);}

	public int getRailColor(int rn)
	{
		int clr;

		// The colour comes only from the rail's stored speed value, through getRailColor_spd.
		clr=getRailColor_spd(Rail.m_spd[rn]);

		return(clr);
	}

	public int getRailColor_spd( /*!<in*/ int spd )
	{
		int clr;

		// Packs speed bits into RGB: bits 0-1 give blue 0x00-0xFF in steps of 0x55, bits 2-3 give
		// green from 0x33 in steps of 0x44, and the rest give red from 0x33 in steps of 0x22. For
		// spd 9: blue 0x55, green 0xBB, red 0x33, so 0x33BB55.
		clr = (spd&3) *0x55;
		spd>>=2;
		clr += (spd&3)*0x4400 + 0x3300;
		spd>>=2;
		clr+=spd*0x220000 + 0x330000;
		// The mask keeps the result within 24 bits.
		clr &= 0xffffff;

		return(clr);
	}

	public int getSignalType_spd( /*!<in*/ int spd )
	{
		int	sht;

		// Speeds up to 9 give signal type 0; anything higher gives 1.
		if( spd <= 9 )
		{sht = 0;}
		else
		{sht = 1;}

		return( sht );
	}

	public unsafe void putMsg( /*!<in*/ sbyte* s, /*!<in*/ int t )
	{
		J_String str=null;

		// The raw pointer text is wrapped, then copied once more before the J_String overload
		// copies it again.
		str = new J_String(s);
		J_String str2 = new J_String(str);
		putMsg( str2, t );
	}

	public void putMsg( /*!<in*/ J_String s, /*!<in*/ int t )
	{
		J_String str = new J_String(s);

		// The message goes into row 0 of the message window, and t is stored as the remaining wait
		// for it.
		TUWnd.setString( m_iWndMsg, 0, str );
		m_iMsgWait = t;
	}


	//----------------------------------------------------------------
	//	画面表示
	//----------------------------------------------------------------
	public int getDiaY()
	{return(TUWnd.m_iaY[m_iWndDiaM] + getFontSizeSmall());}

	public int getDiaX()
	{return(getFontSizeSmall()*9/4);}

	/***
	 * ダイヤを表示。線路分岐、編成長、成果物いずれも可
	 * @param asb 線路分岐、編成長、成果物
	 ***/
	public void putDiaData( /*!<in*/ sbyte[] asb )
	{
	int x,y;
	int i;
	int f,t,tr;
	J_String hs=null;
	J_String s=null;
	byte ck;
	int DiaColumn = Sub.getDiaColumn();
	int DiaCount = Sub.getDiaCount();

		// asb holds DiaCount entries for each index, so tr skips to the block for m_iIdx.
		tr=m_iIdx*DiaCount;

		y=getDiaY();
		x=getDiaX();

		//描画メイン
		for( i = 0; i < DiaCount; ++i )
		{
			// Cell i sits at row i/DiaColumn and column i%DiaColumn; with a DiaColumn of 12, cell
			// 13 is row 1, column 1.
			y=getDiaY() + i/DiaColumn*m_iDiaSizeY;
			x=getDiaX() + i%DiaColumn*m_iDiaSizeX;
			//選択ビット
			if((asb[i+tr]&0x20)!=0)
			{ck=1;}
			else
			{ck=0;}

			// Low five bits pick the colour; only values 0 to 7 draw, and other values leave the
			// cell unpainted. Bit 0x20 marks a selected cell, which is drawn 2 pixels narrower.
			switch(asb[i+tr]&0x1f)
			{
			case 0:
				putDiaData_fill(x,y, 0x00ff00, ck);
				break;
			case 1:
				putDiaData_fill(x,y, 0xff00ff, ck);
				break;
			case 2:
				putDiaData_fill(x,y, 0x00ffff, ck );
				break;
			case 3:
				putDiaData_fill(x,y, 0xffffcc, ck );
				break;
			case 4:
				putDiaData_fill(x,y, 0xffff00, ck );
				break;
			case 5:
				putDiaData_fill(x,y, 0xffaa00, ck );
				break;
			case 6:
				putDiaData_fill(x,y, 0xff5500, ck );
				break;
			case 7:
				putDiaData_fill(x,y, 0xff0000, ck );
				break;
			}
		}
		//カーソル表示
		s_tug.setColor(0x000066);

		// A range start of -1 means no range is being picked, so only the single cursor cell and
		// its time are shown; this colour is also used for the range fill below.
		if(m_iDiaPF== -1)
		{
			//カーソル表示
			int xx,yy;
			//座標を求める
			yy=getDiaY() + m_iDiaPos/DiaColumn*m_iDiaSizeY;
			xx=getDiaX() + m_iDiaPos%DiaColumn*m_iDiaSizeX;

			s_tug.m_g.drawRect(xx + 1, yy + 4, m_iDiaSizeX -2, m_iDiaSizeY-7);

			//時刻文字列
			createTimeString( ref hs, Sub.getDiaHour(m_iDiaPos), Sub.getDiaMinutes(m_iDiaPos) );
			TUWnd.setString(m_iWndDiaTime, 0, hs);
			TUWnd.setString(m_iWndDiaTime, 1, "");
			TUWnd.setString(m_iWndDiaTime, 2, "");
		}
		else
		{
			f=m_iDiaPF;
			t=m_iDiaPos;
			// A range that passes midnight is unrolled: with DiaCount 48, f 46 and t 1, t becomes
			// 49, so cells 0-1 are drawn first and then 46-47.
			if(t<f)
			{
				//0時を含む場合
				t+=DiaCount;
			}

			if(t>=DiaCount)
			{
				//時刻変更の範囲表示
				putDiaData_plan( 0, t-DiaCount);
				t=DiaCount-1;
			}

			//時刻変更の範囲表示
			putDiaData_plan( f, t);


			// Row 0 is not written in this branch and keeps the start time from earlier. The end
			// time adds one unit of minutes, less one, to the cursor cell's start.
			TUWnd.setString(m_iWndDiaTime, 1, "-");
			createTimeString( ref s, Sub.getDiaHour(m_iDiaPos), Sub.getDiaMinutes(m_iDiaPos) + m_sba[24] - 1 );
			TUWnd.setString(m_iWndDiaTime, 2, s);
		}

		// The time window is drawn in the small font, and the standard font is restored after.
		setFontSmall();
		TUWnd2.put( m_iWndDiaTime );
		setFontStandard();
	}

	public void putDiaData_fill( /*!<in*/ int x, /*!<in*/ int y, /*!<in*/ int c, /*!<in*/ byte e )
	{
		int w;

		// A selected cell keeps the same left edge but loses 2 pixels of width.
		w = m_iDiaSizeX;
		if(e != 0)
		{w-=2;}

		s_tug.setColor(c);
		s_tug.m_g.fillRect( x, y+3, w , m_iDiaSizeY-5);
	}

	public void putDiaData_plan( /*!<in*/ int f,  /*!<in*/ int t)
	{
	// Splits the range f..t into one piece per grid row. With DiaColumn 12, f 10 and t 25, the
	// pieces are 10-11, 12-23 and 24-25.
	int i,w,k;
	int DiaColumn = Sub.getDiaColumn();

			//一式に直して描画
			i=f/DiaColumn;

			//一行ごとに範囲を表示。
			for( ; i <= t/DiaColumn; ++i)
			{
				//点灯終了位置
				if( (i+1)*DiaColumn -1 <t)
				{w=(i+1)*DiaColumn -1;}
				else
				{w=t;}

				//点灯位置
				if(i*DiaColumn>f)
				{k=i*DiaColumn;}
				else
				{k=f;}

				putDiaData_plan_main( k, w );
			}
	}

	//行内の指定幅を色表示
	public void putDiaData_plan_main( /*!<in*/ int f, /*!<in*/ int t )
	{
		int x,y;
		int DiaColumn = Sub.getDiaColumn();

		y=getDiaY();
		x=getDiaX();

		// f and t must lie on the same row; they are turned into columns of row j, and y moves
		// down j rows.
		int j = f/DiaColumn;
		if(j>0)
		{
			f-=j*DiaColumn;
			t-=j*DiaColumn;

			y+=j*m_iDiaSizeY;
		}
		// The band runs from column f through column t, 2 pixels short, and is taller than a
		// filled cell, whose top is inset 3 pixels.
		s_tug.m_g.fillRect( x +f*m_iDiaSizeX, y+1,
				m_iDiaSizeX*(t-f+1) -2, m_iDiaSizeY -2);

	}

	/***
	 * ダイヤ目盛りを描画
	 ***/
	public void putDiaGraduation()
	{
	int y,x,px,v,i;
	int DiaColumn = Sub.getDiaColumn();

		y=TUWnd.m_iaY[m_iWndDiaM];
		x=getDiaX() - 1;

		for( i=0; i<= DiaColumn; ++i)
		{
			px=x + m_iDiaSizeX * i;

			// v is the minute within the hour at boundary i. With a unit of 5, boundary 6 gives 30
			// and is drawn in the half-hour colour.
			v= i*m_sba[24] %60;

			//minutes
			if(v==0)
			{s_tug.setColor(0xffff00);}
			else if(v==30)
			{s_tug.setColor(0xcccc99);}
			else if(v%10==0)
			{s_tug.setColor(0x9999cc);}
			else if(v%5==0)
			{s_tug.setColor(0x666699);}
			else
			{s_tug.setColor(0x0000cc);}

			// DiaColumn+1 lines run from the top of the timetable window to the bottom of the
			// canvas.
			s_tug.m_g.drawLine(px,y, px, (getHeight()-1));

		}
	}

	/***
	 * ダイヤ垂線を描画
	 ***/
	public void putDiaMain()
	{
	string str=null;
	int y=0;
	int h=0;

		// The text is centred in each row, and each label moves one row down. The hour steps by
		// 24/m_sba[25]: a value of 8 labels 0, 3 … 21.
		TUWnd2.put( m_iWndDiaM );
		setFontSmall();

		//文字位置
		y= TUWnd.m_iaY[ m_iWndDiaM ] + getFontSizeSmall()
		+ ( m_iDiaSizeY - getFontSizeSmall() ) / 2;

		//24時間の1時間目、2時間目・・・
		for( h = 0; h < 24; h+=24/m_sba[25])
		{
			str= h + "時";

			s_tug.drawString(str, getFontSizeSmall() / 4, y, 0xffffff);
			y+=m_iDiaSizeY;
		}

		setFontStandard();

		//目盛りを表示
		putDiaGraduation();
	}

	public void putPointDia()
	{
		// Order matters: the window and scale go first, and the cells and cursor are painted over
		// them.
		putDiaMain();
		putDiaData( Bunki.m_sbaDia );

		// A zero m_bBunkiDia shows the command window; any other value shows the timetable window.
		if(m_bBunkiDia==0)
		{TUWnd2.put( m_iWndPointCmd );}
		else
		{TUWnd2.put( m_iWndBunkiDia );}
	}

	public void putFormDia()
	{
		putDiaMain();
		putDiaData( Form.m_DD );
		// The station shown is the one stored for the formation at m_iIdx, not m_iIdx itself.
		putStationState( m_iWndStationNameS, Form.m_st[m_iIdx] );	//新旧駅名。

		//編成の状態表示
		putFormState();

		//ウィンドウ表示
		TUWnd2.put( m_iWndStationNameS);
		TUWnd2.put( m_iWndForm_p);
		if(m_bFormDia==0)
		{TUWnd2.put( m_iWndFormCmd);}
		else
		{TUWnd2.put( m_iWndFormDia);}
	}

	public void putStation()
	{
		putStationState( m_iWndStationName, m_iIdx );

		TUWnd2.put( m_iWndStationName);
		TUWnd2.put( m_iWndStation_p);
		TUWnd2.put( m_iWndStationCmd);
	}

	/***
	y軸・x軸の整合を求める
	返値 0=NG,1=OK
	***/
  public byte isScreen( /*!<in*/ int y, /*!<in*/ int x )
  {
  	// Returns 1 only when y is in 0..height-1 and x is in 0..width-1.
  	byte	ret;
  	if(y<0)			{ ret=0; }
  	else if(y>=getHeight())	{ ret=0; }
  	else if(x<0)			{ ret=0; }
  	else if(x>=getWidth())	{ ret=0; }
  	else			{ ret=1; }

  	return( ret );
  }

  public void putRail(
  	/*!<in*/ int	fz,
  	/*!<in*/ int	fy,
  	/*!<in*/ int	fx,
  	/*!<in*/ int	tz,
  	/*!<in*/ int	ty,
  	/*!<in*/ int	tx,
  	/*!<in*/ int	c,
  	/*!<in*/ byte	el )
  {
  	// Modes 0 and 1 draw in 2D at once, with mode 0 using the thin style (hs=1). Other modes only
  	// store the endpoints and colour in the m_iPutRail fields and set m_bPutRail3D; nothing is
  	// drawn here. Between paints (extendRail pricing the embankment for renewToolCost) nothing is
  	// drawn or stored.
  	if(m_bPaint==0) { return; }
  	if(m_sba[5]<2)
  	{
  	byte	hs;
  		if(m_sba[5]==0){hs=1;} else {hs=0;}
  		putRail2D(   fy,fx,ty,tx, c,el, hs);
		putRailGrid2D(   fy,fx,ty,tx);
	}
  	else
  	{
  		// el is not kept for the deferred draw; only the endpoints and colour are stored.
  		m_bPutRail3D=1;
		m_iPutRailFZ=fz;
		m_iPutRailFY=fy;
		m_iPutRailFX=fx;
	 	m_iPutRailTZ=tz;
	 	m_iPutRailTY=ty;
	 	m_iPutRailTX=tx;
	 	m_iPutRailCol=c;

	}

  }

  public void putRail2D( /*!<in*/ int	rn, /*!<in*/ int	c, /*!<in*/ byte el, /*!<in*/ byte hs )
  {
    // Draws rail rn, then the grid marks along it.
    putRail2D_main( rn, c, el, hs);
    putRailGrid2D( 	Rail.m_iFY[rn], Rail.m_iFX[rn],
    			Rail.m_iTY[rn], Rail.m_iTX[rn] );
  }

  public void putRail2D( /*!<in*/ int	fy, /*!<in*/ int	fx, /*!<in*/ int	ty, /*!<in*/ int	tx, /*!<in*/ int	c, /*!<in*/ byte el, /*!<in*/ byte hs )
  {
  int fsx, fsy, t, stp;

  	// t and stp are the screen y and x of the rail's end point.
  	fsy = getPYfromRY( fy );
  	fsx = getSXfromRX( fx );
  	t = getPYfromRY( ty );
  	stp = getSXfromRX( tx );

	// In the thin style an elevated rail gets a black 13-pixel line, a 9-pixel colour line and a
	// black 7-pixel line, giving colour edges, and then a 3-pixel colour core.
	if(hs != 0)
	{
		if(el != 0)
		{
			s_tug.setColor(0x000000);
			s_tug.drawLineD( fsx, fsy, stp, t, 13 );
			s_tug.setColor( c );
			s_tug.drawLineD( fsx, fsy, stp, t, 9 );
			s_tug.setColor(0x000000);
			s_tug.drawLineD( fsx, fsy,stp, t, 7 );
		}
		s_tug.setColor( c );
		s_tug.drawLineD( fsx, fsy, stp, t, 3 );
	}
	else
	{
		// The thick style scales with block size and is clamped: a block of 30 gives an embankment
		// of 20, a rail of 18 and a black centre of 9.
		if(el != 0)
		{
			s_tug.setColor(0xaa4422);
			s_tug.drawLineD( fsx, fsy, stp, t, (System.Math.Min( System.Math.Max(6, m_iBlockSize *2/3), 28)) );
		}

		s_tug.setColor( c );
		s_tug.drawLineD( fsx, fsy, stp, t, (System.Math.Min( System.Math.Max(4, m_iBlockSize *3/5), 24)) );

		s_tug.setColor( 0x000000);
		s_tug.drawLineD( fsx, fsy, stp, t, (System.Math.Min( System.Math.Max(3, m_iBlockSize *3/10), 12)) );
	}
  }

  /// <summary>
  /// Reads one put-list record from offset idx. Offsets 0, 1, 2, 4, 5, 7 and 8 become el, rt, hi,
  /// fy, fx, ty and tx; offsets 3 and 6 are not read.
  /// </summary>
  public void putRail2D( /*!<in*/ int idx )
	{putRail2D_main(	Rail.m_iaPutList[idx],		Rail.m_iaPutList[idx+1],	Rail.m_iaPutList[idx+2],
				Rail.m_iaPutList[idx+4],	Rail.m_iaPutList[idx+5],	Rail.m_iaPutList[idx+7],
				Rail.m_iaPutList[idx+8]);}


  //線路状態を考慮して、線路を表示する
  public void putRail2D_main( /*!<in*/ int	rn, /*!<in*/ int	c, /*!<in*/ byte el, /*!<in*/ byte hs )
  {
  // Rails that Rail.isValid reports as 0 draw nothing.
  int	i;

   	//出力有効?
  	if( Rail.isValid(rn)==0)
  	{
  		return;
  	}

  	// Speed colours apply only when the option is on and the caller passed white, so other colours
  	// are kept.
  	if(m_sba[14]!=0)
  	{
  		if(c==0xFFFFFF)
  		{c=getRailColor(rn);}
  	}

	if(hs != 0)
	{
		if(m_sba[12]!=0)
		{
			// The rail's block maps to a train index through Heisoku.m_ti; a negative index means
			// no train, and the colour is left as it is.
			i= Heisoku.m_ti[(int)Rail.m_iHS[rn]];
			if(i>=0)
			{
				c = Train.m_Clr[i];
			}
		}

		putRail2D( Rail.m_iFY[rn], Rail.m_iFX[rn], Rail.m_iTY[rn], Rail.m_iTX[rn], c, el, hs );
	}
	else
	{
		putRail2D( Rail.m_iFY[rn], Rail.m_iFX[rn], Rail.m_iTY[rn], Rail.m_iTX[rn], c, el, hs );

		// In the thick style the rail keeps its own colour, and an occupying train is shown as an
		// extra centre line over it.
		if(m_sba[12]==0)
		{return;}

		i= Heisoku.m_ti[(int)Rail.m_iHS[rn]];
		if(i<0)
		{return;}

		s_tug.setColor( Train.m_Clr[i] );
		s_tug.drawLineD(
			getSXfromRX( Rail.m_iFX[rn] ), getPYfromRY( Rail.m_iFY[rn] ),
			getSXfromRX( Rail.m_iTX[rn] ), getPYfromRY( Rail.m_iTY[rn]), System.Math.Max(2, m_iBlockSize *3/10) );
	}
  }

  public void putRail2D_main(
  	/*!<in>*/ int		el,
  	/*!<in>*/ int		rt,
  	/*!<in>*/ int		hi,
  	/*!<in>*/ int		fy,
  	/*!<in>*/ int		fx,
  	/*!<in>*/ int		ty,
  	/*!<in>*/ int		tx )
  {
  // Unlike the rail-number overload, this one checks neither validity nor m_bPaint and takes speed
  // and block from the record.
  int	clr,i;
  int fsx, fsy, t, stp;

  	fsy = getPYfromRY( fy );
  	fsx = getSXfromRX( fx );
  	t = getPYfromRY( ty );
  	stp = getSXfromRX( tx );

     	// Setting 0 is the thin style; any other value is the thick, block-scaled style.
     	if( m_sba[5] ==0 )
  	{
  	//平面
		clr=0xffffff;
	  	if(m_sba[14]!=0)
  		{clr=getRailColor_spd(rt);}

  		if(m_sba[12]!=0)
  		{
			if(hi>=0)
			{
				i= Heisoku.m_ti[hi];
				if(i>=0)
				{
					clr = Train.m_Clr[i];
				}
			}
  		}

		if(el>0)
		{
			s_tug.setColor(0x000000);
			s_tug.drawLineD( fsx, fsy, stp, t, 13 );
			s_tug.setColor(clr );
			s_tug.drawLineD( fsx, fsy, stp, t, 9 );
			s_tug.setColor(0x000000);
			s_tug.drawLineD( fsx, fsy, stp, t, 7 );
		}

		s_tug.setColor(clr );
		s_tug.drawLineD( fsx, fsy, stp, t, 3 );

		putRailGrid2D(fy, fx, ty, tx);
	}
	else
	{
  		//bg
		if(el>0)
		{
			s_tug.setColor(0xaa4422);
			s_tug.drawLineD( fsx, fsy, stp, t, (System.Math.Min( System.Math.Max(5, m_iBlockSize *2/3), 24)) );
		}

		//レール
		clr=16777215;
		if(m_sba[14]!=0)
  		{clr=getRailColor_spd(rt);}

		s_tug.setColor(clr);
		s_tug.drawLineD( fsx, fsy, stp, t, (System.Math.Min( System.Math.Max(3, m_iBlockSize *3/6), 20)) );

		//列車色
		clr=0;
  		// When no train is found the centre line stays black (clr 0). With a block of 30 the
  		// widths are 20, 15 and 7.
  		if(m_sba[12]!=0 && hi>=0)
		{
			i= Heisoku.m_ti[hi];
			if(i>=0)
			{
				clr = Train.m_Clr[i];
			}
		}

		s_tug.setColor( clr );
		s_tug.drawLineD( fsx, fsy, stp, t, (System.Math.Min( System.Math.Max(2, m_iBlockSize *3/12), 10)) );

		//グリッド表示
		putRailGrid2D(fy, fx, ty, tx);
	}
  }

  public void putRailGrid2D(
  	/*!<in>*/ int fy,
  	/*!<in>*/ int fx,
  	/*!<in>*/ int ty,
  	/*!<in>*/ int tx )
  {
  	// Marks are drawn only while the rail grid is switched on.
  	if(m_bRailGrid==0)
  	{return;}

  int	x,y,i,j,r,g;
  int	fsx,fsy;

	g=ty-fy;
	r=tx-fx;

	// Dividing both deltas by their GCD gives the smallest whole step along the rail; a rail from
	// (0,0) to (40,60) steps by (2,3).
	i= TUJLib.getGCD(g, r);
	j= g/i;
	i= r/i;
  //線路上の点をグリッドに合わせる

  	s_tug.setColor(0xff0000);
  	for( r=0; true ; ++r )
  	{
  		y=fy + j*r;
  		x=fx + i*r;

  		// Marks points whose y and x are both multiples of m_swa[7]. With 10, the rail above is
  		// marked at (0,0), (20,30) and (40,60).
  		if(y/m_swa[7]*m_swa[7] ==y && x/m_swa[7]*m_swa[7] ==x)
  		{
			fsy = getPYfromRY(y);
			fsx = getSXfromRX(x);
  			s_tug.m_g.drawRect( fsx -2, fsy -2, 5, 5 );
  			s_tug.m_g.drawRect( fsx -1, fsy -1, 3, 3 );
  		}

  		// The GCD step lands exactly on the end point, which ends the loop.
  		if(y==ty && x==tx)
  		{break;}
  	}
  }

 public void putSignal2D( /*!<in*/ int rn )
 {
 int	x,y;
 int  sn,i;
 long v;

	// Rails with no signal (-1) draw nothing.
	sn = Rail.getSignal( rn );
	if(sn==-1)
	{return;}

	//設置位置を決める
	v = Rail.getStartRYXq( rn );
	// The signal sits at the rail's start, moved 1/8 block along the mirrored rail angle.
	y = TUJLib.toInt(v, 0);
	x = TUJLib.toInt(v, 1);
	//設置方向を決める

	i= 360 - (int)Rail.getAngle( rn );

	//setSymbolY + sin(A/360)*m_iBlockSize*1/8
	y=getPYfromRY(y) + (int)(FastMath.sin(i) * (float)m_iBlockSize/8);
	//setSymbolX+-cos(A/360)*m_iBlockSize*1/8
	x=getSXfromRX(x) + (int)(FastMath.cos(i) * (float)m_iBlockSize/8);

	// Turning by 270 degrees moves the signal a further 1/5 block to the side of the rail.
	i= (i+270)%360;
	//setSymbolY+-sin(A/360)*m_iBlockSize*1/5
	y=y+(int)(FastMath.sin(i) * (float)m_iBlockSize/5);
	//setSymbolX+-cos(A/360)*m_iBlockSize*1/5
	x=x+(int)(FastMath.cos(i) * (float)m_iBlockSize/5);

	i= Signal.m_st[sn];
	// States 0, 1 and 5 set red, yellow and green; other states keep the current colour.
	switch(i)
	{
	case 0:
		s_tug.setColor(0xff0000);
		break;
	case 1:
		s_tug.setColor(0xffff00);
		break;
	case 5:
		s_tug.setColor(0x00ff00);
		break;
	}
	// The square is at least 1 pixel wide and is offset by a tenth of a block.
	s_tug.m_g.fillRect(x-m_iBlockSize/10, y-m_iBlockSize/10, System.Math.Max(1, m_iBlockSize/6), System.Math.Max(1, m_iBlockSize/6));
 }

	public void createTrainList()
	{
	int i;
	string[] sa =null;

		// One row for each train number, from 0 to Train.m_max-1.
		sa = new string[Train.m_max];

		for( i=0; i<Train.m_max; ++i)
		{
			// The number is padded to 3 digits with zeros, followed by a position column.
			sa[i] = IntToString( i, 3, "0" ) + " ";

			if(Train.isNonPurchaseFromNo(i)!=0)
			{
				sa[i]+=" --------- ";
			}
			else
			if(Train.isNonPlacementFromNo(i)!=0)
			{
				sa[i]+="  未配置   ";
			}
			else
			{
				int idx = Train.toIndex(i);
				// Position is shown in map units, divided by m_swa[6] and padded to 4 characters.
				sa[i]+= "("+IntToString( Train.getRX( idx,0)/m_swa[6], 4, " ")+","
						+ IntToString( Train.getRY( idx,0)/m_swa[6], 4, " ")+")";
			}

			// A number not bought has no train and so no name.
			if(Train.isNonPurchaseFromNo(i)==0)
			{
				sa[i]+=" "+Train.getNameFromNo( i, 32);
			}
		}
		// The finished rows replace the app's train list view.
		m_app.m_lvTrainList = createListView(sa);
	}

	/***
	 * 旅客画面の表示
	 **/
	public void putTravelerPrm()
	{
	int i,di;
		J_String s=null;
		J_String sx=null;

		// Invalid travelers leave the panel unchanged.
		if(Traveler.obj[m_iIdx].isValid()==0)
		{return;}

		di=Traveler.obj[m_iIdx].m_swDI;

		// Row 0 holds the start; rows 1-6 hold stations from getStationIndex, and the first
		// negative index puts the end in that row instead.
		for( i=0;i<7;++i)
		{
			if(i==0)
			{
				Destination.getSXY( ref sx, di );
				TUWnd.setString( m_iWndTravelerPrm, i, sx );
				continue;
			}

			int j;
		  	j = Destination.getStationIndex( di, 1, i-1);
			if( j<0)
			{
				Destination.getEXY( ref s, di );
				TUWnd.setString( m_iWndTravelerPrm, i, s );
				// Clears every later row and leaves i at 7, which also ends the outer loop. If all
				// six lookups give a station, no end row is written.
				for( ++i; i<7; ++i )
				{
					TUWnd.setString( m_iWndTravelerPrm, i, "" );
				}
			}
			else
			{
				TUWnd.setString( m_iWndTravelerPrm, i, Station.getName(j));
				continue;
			}
		}
	}
	/***
	描画高さ値を求める。
	***/
	public int getMainHeight()
	{
		// Leaves room for three big-font lines below.
		return(getHeight() - getFontSizeBig() *3);
	}

	/***
	 * 対象エンド(0)の旅客は直前到着列車の旅客数と列車リストを求める。
	 ***/
	public void setTakeTrainInf()
	{
		// A negative train index leaves the previous list and count unchanged.
		if(m_iTrainIdx<0)
		{return;}

		m_iaTakeTrain=Traveler.getTakeTrainList(m_iTrainIdx);

		m_iTakeTrainNum=0;
	int i;

	    // The count is the sum of m_swNP over every traveler in the list.
	    for( i=m_iaTakeTrain.Length -1; i>=0; --i)
	    {
			m_iTakeTrainNum+= Traveler.obj[ m_iaTakeTrain[i] ].m_swNP;
	    }
	}

	public long getAssets()
	{
		// The sum of slots 4, 6, 8 and 10 of m_la.
		return (m_la[4] +m_la[6] +m_la[8] +m_la[10]);
	}

	/***
	 * 一覧画面から列車点をカーソル設定する
	 ***/
	public void setCursorTrain()
	{
		// Slots 15/16 and 13/14 of m_sdwa both get the train's y and x, and the height is scaled
		// by 1000.
		m_sdwa[15]=Train.getRCY(m_iTrainIdx, 0);
		m_sdwa[16]=Train.getRCX(m_iTrainIdx, 0);

		m_sdwa[13]=m_sdwa[15];
		m_sdwa[14]=m_sdwa[16];

		m_lMCZ =  Train.getRZ( m_iTrainIdx, 0 )*1000;

		m_la[17]=m_sdwa[15] *1000;
		m_la[15] =  m_la[17];
		m_la[18]=m_sdwa[16] *1000;
		m_la[16] =  m_la[18];

		// The scale is 1000/10/m_swa[6]/m_swa[6] with integer division; with m_swa[6] of 10, the
		// value comes back unchanged.
		m_swa[4] = (short)(m_la[15] /10 / m_swa[6] / m_swa[6]);
		m_swa[5] = (short)(m_la[16] /10 / m_swa[6] / m_swa[6]);
	}

	/***
	 * 一覧画面から旅客点をカーソル設定する
	 ***/
	public byte setCursorTraveler()
	{
	int[] iary=null;

	int idx;
    	// m_iIdx moves to the merged traveler even when no position is then found.
    	idx=Traveler.getMerge(m_iIdx);
    	if(idx>=0)
    	{
    	  	//合流したのならばそちらの旅客とする
    		m_iIdx=idx;
   		}

	// Returns 0 without moving the cursor when the traveler has no position.
	iary = Traveler.getRYX( m_iIdx );
	if(iary == null)
		{return(0);}

		m_sdwa[15]=iary[0];
		m_sdwa[16] = iary[1];

		m_sdwa[13]=m_sdwa[15];
		m_sdwa[14]=m_sdwa[16];

		// Height comes from the map at the traveler's point. Unlike setCursorTrain, m_la[17] and
		// [18] are not set.
		m_lMCZ = (long)(Map.getZ_RYX(iary[0], iary[1] )  *1000d);

		m_la[15] = m_sdwa[15] *1000;
		m_la[16] = m_sdwa[16] *1000;

		m_swa[4] = (short)(m_la[15] /10 / m_swa[6] / m_swa[6]);
		m_swa[5] = (short)(m_la[16] /10 / m_swa[6] / m_swa[6]);

	return(1);
	}

	/***
	 * 時刻表設定時間を変更する。
	 ***/
	public void renewDiaUnit()
	{
		setDiaUnit( m_sba[24]);
	}

	public void setDiaUnit( int du )
	{
		// The unit is stored in both the settings array and Sub before the arrays are sized.
		m_sba[24] = (sbyte)du;
		Sub.s_sbDiaUnit = (sbyte)du;
		// Both timetable arrays are replaced by new, zeroed arrays sized from Sub.getDiaCount, so
		// earlier contents are dropped.
		m_sbaDiaForm = new sbyte[Sub.getDiaCount()];
		m_sbaDiaBunki =new sbyte[Sub.getDiaCount()];
	}

	/***
	 * セーブデータファイルを作成する
	 ***/
	public byte createSavedata_0()
	{
	DataOutputStream dos = null;

		try
		{
			// Slot 0 gets a single zero byte; any exception returns 0.
			dos = openSavedataOutput(0);
			dos.writeByte( 0 );
			dos.close();
		}
		catch( System.Exception ){ return(0); }

		return(1);
	}

	/***
	 * セーブデータファイルを開く
	 ***/
    	public DataInputStream openSavedata_0()
    	{
    	DataInputStream dis = null;

	    dis = null;

	    // A failed open creates the file and tries again; null is returned only when creating it
	    // fails.
	    do
	    {
	        try
	        {
	        	dis = openSavedataInput(0);
	        }
	        catch( IOException ){}
	        if( dis == null )
	        {
				//ファイルがなければ作る
				if(createSavedata_0()==0)
				{return(null);}
		    }
		}while(dis == null);

		return(dis);
    	}

        /***
        建物の合計レベルを再計算する。
        既存建物の位置情報が変更された場合等に呼ばれる。
        建物変更、削除、設置画面の次ボタン押下直前等
        ***/
       public void renewSumLv()
	{
	int num,type;

		// Both totals restart from zero and skip invalid entries.
		m_iSumHouseLv =0;
		m_iSumOfficeLv =0;

       		for( num = 0; num < Building.size(); ++num)
       		{
       			if(Building.isValid(num)==0)
       			{continue;}

		    	type = Building.obj[num].m_type;

		    	if( isHouse(type)!=0)
		    	{
		    		// House level counts from type 28 as 1, so type 30 adds 3; offices count from
		    		// 40 the same way.
		    		m_iSumHouseLv+= (type - 28 +1);
		    	}

		    	if( isOffice(type)!=0)
		    	{
		    		m_iSumOfficeLv+= (type - 40 +1);
		    	}
	    	}

	}


	public int readDIS( /*!<in*/ dratanix.FileDataInput fdi, ref J_String s )
	{
		int num;
		int string_length;
		sbyte[] msg =null;
		msg = new sbyte[4096];

		num=0;
		try
		{
			// The length byte is an sbyte, so zero or a value with the high bit set reads nothing.
			// At most 4096 bytes are read.
			for( string_length = fdi.readByte(); string_length > 0; --string_length )
			{
				msg[num]=fdi.readByte();
				// A zero byte stops the read but is counted and kept: 'A','B',0 gives num 3.
				if(msg[num++]==0){break;}

				if(num >= msg.Length)
				{break;}
			}

			// If reading throws before this line, s keeps its old value and the count so far is
			// returned.
			s = new J_String(msg,0,num);
		}
		catch( System.Exception ){}

		return(num);
	}

	public int readDIS( /*!<in*/ DataInputStream dis, ref J_String s )
	{
		int num;
		int string_length;
		sbyte[] msg =null;
		msg = new sbyte[4096];

		num=0;
		try
		{

			for( string_length = dis.readByte(); string_length > 0; --string_length )
			{
				msg[num]=dis.readByte();
				if(msg[num++]==0){break;}

				if(num >= msg.Length)
				{break;}
			}

			s = new J_String(msg,0,num);
		}
		catch( System.Exception ){}

		return(num);
	}

	public void readDIS( /*!<in*/ dratanix.FileDataInput fdi,  /*!<in*/ long[] v)
	{
		int i;

		try
		{
			// Every element is filled in order; an exception is swallowed, and the remaining
			// elements keep their old values.
			for( i=0; i<v.Length; ++i)
				v[i] = fdi.readLong();
		}
		catch( System.Exception ){}
	}

	public void readDIS( /*!<in*/ DataInputStream dis,  /*!<in*/ long[] v)
	{
		int i;

		try
		{
			for( i=0; i<v.Length; ++i)
				v[i] = dis.readLong();
		}
		catch( System.Exception ){}
	}

	public void readDIS( /*!<in*/ dratanix.FileDataInput fdi,  /*!<in*/ int[] v)
	{
		int i;

		try
		{
			for( i=0; i<v.Length; ++i)
				v[i] = fdi.readInt();
		}
		catch( System.Exception ){}
	}

	public void readDIS( /*!<in*/ DataInputStream dis,  /*!<in*/ int[] v)
	{
		int i;

		try
		{
			for( i=0; i<v.Length; ++i)
				v[i] = dis.readInt();
		}
		catch( System.Exception ){}
	}

	public void readDIS( /*!<in*/ dratanix.FileDataInput fdi,  /*!<in*/ short[] v)
	{
		int i;

		try
		{
			for( i=0; i<v.Length; ++i)
				v[i] = fdi.readShort();
		}
		catch( System.Exception ){}
	}

	public void readDIS( /*!<in*/ DataInputStream dis,  /*!<in*/ short[] v)
	{
		try
		{
			dis.read(v);
		}
		catch( System.Exception ){}
	}

	public void readDIS( /*!<in*/ dratanix.FileDataInput fdi,  /*!<in*/ sbyte[] v)
	{
		try
		{
			fdi.readFully(v);
		}
		catch( System.Exception ){}
	}

	public void readDIS( /*!<in*/ DataInputStream dis,  /*!<in*/ sbyte[] v)
	{
		try
		{
			dis.read(v);
		}
		catch( System.Exception ){}
	}

	public long[] readDISAry( /*!<in*/ dratanix.FileDataInput fdi, /*!<in*/ long[] v )
	{
	int i;

		// The leading int is a byte count, so 24 means 3 longs. This read is outside any try, so
		// its exceptions reach the caller.
		i = fdi.readInt();

		// The caller's array is reused when the size matches; otherwise a new one is returned, and
		// callers must use the returned array.
		if(i/8 != v.Length)
		{
			v = new long[i/8];
		}

		readDIS(fdi, v);

		return(v);
	}

	public long[] readDISAry( /*!<in*/ DataInputStream dis, /*!<in*/ long[] v )
	{
	int i;

		i = dis.readInt();

		if(i/8 != v.Length)
		{
			v = new long[i/8];
		}

		readDIS(dis, v);

		return(v);
	}

	public int[] readDISAry( /*!<in*/ dratanix.FileDataInput fdi, /*!<in*/ int[] v )
	{
	int i;

		i = fdi.readInt();

		if(i/4 != v.Length)
		{
			v = new int[i/4];
		}

		readDIS(fdi, v);

		return(v);
	}

	public int[] readDISAry( /*!<in*/ DataInputStream dis, /*!<in*/ int[] v )
	{
	int i;

		i = dis.readInt();

		if(i/4 != v.Length)
		{
			v = new int[i/4];
		}

		readDIS(dis, v);

		return(v);
	}

	public short[] readDISAry( /*!<in*/ dratanix.FileDataInput fdi, /*!<in*/ short[] v,  /*!<in*/ int typ )
	{
	int i;
	short[] t;

		i = fdi.readInt();

		if(i/2 != v.Length)
		{
			v = new short[i/2];
		}

		readDIS(fdi, v);
		// Type 2 returns the decompressed result instead of the raw words; any other type returns
		// the raw array.
		if(typ == 2)
		{t=TUJLib.decompressSW(v);}
		else
		{t= v;}

		return(t);
	}

	public short[] readDISAry( /*!<in*/ DataInputStream dis, /*!<in*/ short[] v,  /*!<in*/ int typ )
	{
	int i;
	short[] t;

		i = dis.readInt();

		if(i/2 != v.Length)
		{
			v = new short[i/2];
		}

		readDIS(dis, v);
		if(typ == 2)
		{t=TUJLib.decompressSW(v);}
		else
		{t= v;}

		return(t);
	}

	public sbyte[] readDISAry( /*!<in*/ dratanix.FileDataInput fdi, /*!<in*/ sbyte[] v,  /*!<in*/ int typ )
	{
	int i;
	sbyte[] t;

		i = fdi.readInt();

		// Here the count is in bytes and equals the length; type 1 decompresses.
		if(i != v.Length)
		{
			v = new sbyte[i];
		}

		readDIS(fdi, v);
		if(typ == 1)
		{t=TUJLib.decompressSB(v);}
		else
		{t= v;}

		return(t);
	}

	public sbyte[] readDISAry( /*!<in*/ DataInputStream dis, /*!<in*/ sbyte[] v,  /*!<in*/ int typ )
	{
	int i;
	sbyte[] t;

		i = dis.readInt();

		if(i != v.Length)
		{
			v = new sbyte[i];
		}

		readDIS(dis, v);
		if(typ == 1)
		{t=TUJLib.decompressSB(v);}
		else
		{t= v;}

		return(t);
	}

	public void changeRail()
	{
	int	ri,p;

		if(m_iaRailList==null)
		{return;}

		// m_iaRailList holds records of 5 ints whose first is the rail index.
		for( p=0; p< m_iaRailList.Length; p+=5)
		{
			ri=m_iaRailList[p];

			// Only rails whose speed differs are changed and charged, so a repeated rail index is
			// charged once.
			if(Rail.getSpd( ri ) != m_iRailSpd)
			{
				//運転速度の変更
				Rail.setSpd(ri , m_iRailSpd);
				// The cost uses the rail's length and the new speed and is taken from the funds.
				addFund(-getRailCost(Rail.length_cm(ri), m_iRailSpd));
			}
		}
	}
}
