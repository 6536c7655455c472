/*
 * Per-frame input handling for the main map canvas, together with the earthworks and tunnel
 * builders that these inputs start. checkFunctionKey reads the key array m_sbaKey, the pending
 * wheel count and whether key code 16 is held (GetKeyState negative). It turns them into speed,
 * zoom, view and driving changes, and sets m_bRepaint whenever the picture must be redrawn. The
 * clickable function strip maps the mouse position to the same actions through getFuncAreaIndex
 * and execFunctionKey. The check*Key methods drive modal windows and return 0 while undecided, a
 * positive value for a choice and a negative value for cancel. constructMorido_main,
 * constructTunnel and changeSeaLevel reshape terrain and lay rails between the stored from and to
 * points, charging the cost to the fund.
 */
using System;
internal partial class MainCanvas : CanvasEx
{
	/// <summary>
	/// Called with the elapsed time ms. Key tests of the form == 1 react to one key state only,
	/// while masking with 3 accepts either of the two low bits. Each wheel loop runs until the
	/// pending wheel count reaches zero, so every queued tick is used in a single call.
	/// </summary>
	public void checkFunctionKey( int ms )
	{
		if( m_sbaKey[ 11 ] == 1 ){	//S
			changeStop();
		}
		if( m_iMouseM > 0 && Module1.GetKeyState( 16 ) < 0 ){
			m_iMouseM = 0;
			changeStop();
		}
		if( m_sbaKey[ 12 ] == 1 ){	//CAPS
			downSpeed();
		}
		if( m_sbaKey[ 13 ] == 1 ){	//ALPHA
			upSpeed();
		}
		while( Module1.GetKeyState( 16 ) < 0 && m_iMouseWheel > 0 ){
			m_iMouseWheel--;			//mouse wheel
			downSpeed();
		}
		while( Module1.GetKeyState( 16 ) < 0 && m_iMouseWheel < 0 ){
			m_iMouseWheel++;			//mouse wheel
			upSpeed();
		}
		if( ( m_sbaKey[ 14 ] & 3 ) != 0 ){			//E
			// The empty loop keeps calling renewBlockSize until it returns nonzero or m_sba[5]
			// reaches 2. This loop also stops once m_swa[2] is 3 or less.
			while( m_swa[ 2 ] > 3 && renewBlockSize( -1 ) == 0 && m_sba[ 5 ] < 2 ){
			}
			m_bRepaint = 1;
		}
		if( ( m_sbaKey[ 15 ] & 3 ) != 0 ){			//F
			while( renewBlockSize( 1 ) == 0 && m_sba[ 5 ] < 2 ){
			}
			m_bRepaint = 1;
		}
		if( m_sbaKey[ 17 ] == 1 ){
			zaimu();
			m_bRepaint = 1;
		}
		// The wheel without key 16 held changes the block size in steps of m_swa[2] / 8 + 1. For
		// example, m_swa[2] = 40 gives a step of 6.
		while( m_iMouseWheel > 0 && Module1.GetKeyState( 16 ) >= 0 ){
			m_iMouseWheel--;			//mouse wheel
			while( m_swa[ 2 ] > 3 && renewBlockSize( -( m_swa[ 2 ] / 8 + 1 ) ) == 0 && m_sba[ 5 ] < 2 ){
			}
			m_bRepaint = 1;
		}
		while( m_iMouseWheel < 0 && Module1.GetKeyState( 16 ) >= 0 ){
			m_iMouseWheel++;			//mouse wheel
			while( renewBlockSize( m_swa[ 2 ] / 8 + 1 ) == 0 && m_sba[ 5 ] < 2 ){
			}
			m_bRepaint = 1;
		}
		if( ( m_sbaKey[ 6 ] & 3 ) != 0 && m_bRailTyp == 0 ){			//Q
			m_iVA += 100;												//viewpoint_angle+
			m_bRepaint = 1;
		}
		if( ( m_sbaKey[ 7 ] & 3 ) != 0 && m_bRailTyp == 0 ){			//W
			if( m_iVA > 100 ){
				m_iVA -= 100;											//viewpoint_angle- : min 100
			}
			m_bRepaint = 1;
		}
		// In these view modes, u/j/h/k move the viewpoint. j stops when m_iVV reaches 2.
		if( m_iTrainView > 0 || m_bTravelerView != 0 || m_bCarView != 0 ){
			if( ( m_sbaKey[ 0 ] & 3 ) != 0 ){						//u
				m_iVV++;											//viewpoint_vertical+
				m_bRepaint = 1;
			}
			if( ( m_sbaKey[ 1 ] & 3 ) != 0 && m_iVV > 2 ){			//j
				m_iVV--;											//viewpoint_vertical-
				m_bRepaint = 1;
			}
			if( ( m_sbaKey[ 2 ] & 3 ) != 0 ){						//h
				m_iVH--;											//viewpoint_horizon-
				m_bRepaint = 1;
			}
			if( ( m_sbaKey[ 3 ] & 3 ) != 0 ){						//k
				m_iVH++;											//viewpoint_horizon+
				m_bRepaint = 1;
			}
			if( ( m_sbaKey[ 18 ] & 3 ) != 0 ){
				if( m_iVR++ >= 360 ){								//rotate-
					m_iVR = 0;
				}
				m_bRepaint = 1;
			}
			if( ( m_sbaKey[ 19 ] & 3 ) != 0 ){
				if( m_iVR-- == 0 ){									//rotate+
					m_iVR -= 360;
				}
				m_bRepaint = 1;
			}
		}
		// m_iDriveBreak is rebuilt on every call. It is 0, becomes 1 when the handle sits at
		// either limit of ±800, and gains 2 more while key slot 4 is held.
		if( m_bDrive != 0 ){
			m_iDriveBreak = 0;
			if( ( m_sbaKey[ 0 ] & 3 ) != 0 ){						//u
				// The speed step scales with ms. The step shrinks or grows with m_sba[17] through
				// pow_2.
				m_iDriveMaxSpeed += ms * pow_2( 6 - m_sba[ 17 ] ) * 3;//speed+
			}
			if( ( m_sbaKey[ 1 ] & 3 ) != 0 ){						//j
				m_iDriveMaxSpeed -= ms * pow_2( 6 - m_sba[ 17 ] ) * 3;//speed-
				if( m_iDriveMaxSpeed < 0 ){
					m_iDriveMaxSpeed = 0;
				}
			}
			if( m_swaKey[ 2 ] > 0 ){								//h
				m_iDriveHandle += ms;								//hansyu+
				m_iDriveHandle = ( m_iDriveHandle < 800 ? m_iDriveHandle : 800 );
			}else if( m_swaKey[ 3 ] > 0 ){							//k
				m_iDriveHandle -= ms;								//hansyu-
				m_iDriveHandle = ( m_iDriveHandle > -800 ? m_iDriveHandle : -800 );
			}else{													//center hansyu relax force
				int	s = ( ms < System.Math.Abs( m_iDriveHandle ) ? ms : System.Math.Abs( m_iDriveHandle ) );
				m_iDriveHandle -= s * getSign( m_iDriveHandle );
			}
			if( System.Math.Abs( m_iDriveHandle ) == 800 ){
				m_iDriveBreak = 1;
			}
			if( ( m_sbaKey[ 18 ] & 3 ) != 0 ){
				if( m_iVR++ >= 360 ){								//rotate-
					m_iVR = 0;
				}
				m_bRepaint = 1;
			}
			if( ( m_sbaKey[ 19 ] & 3 ) != 0 ){
				if( m_iVR-- == 0 ){									//rotate+
					m_iVR -= 360;
				}
				m_bRepaint = 1;
			}
			if( m_swaKey[ 4 ] > 0 ){								//i
				m_iDriveBreak += 2;
			}
		}else{
			// The step is 45 when m_sba[5] is 2 and 3 otherwise. One wrap of 360 is enough because
			// the step is never above 45. For example, 350 + 45 = 395 wraps to 35, and 10 - 45 =
			// -35 wraps to 325.
			int s = ( m_sba[ 5 ] == 2 ? 45 : 3 );
			if( ( m_sbaKey[ 18 ] & 3 ) != 0 ){
				m_swa[ 3 ] = (short)( m_swa[ 3 ] + s );				//rotate-
				if( m_swa[ 3 ] >= 360 ){
					m_swa[ 3 ] -= 360;
				}
				m_bRepaint = 1;
			}
			if( ( m_sbaKey[ 19 ] & 3 ) != 0 ){
				m_swa[ 3 ] = (short)( m_swa[ 3 ] - s );				//rotate+
				if( m_swa[ 3 ] < 0 ){
					m_swa[ 3 ] += 360;
				}
				m_bRepaint = 1;
			}
			if( m_sbaKey[ 16 ] == 1 ){								//j
				change3D();
			}
			if( m_iMouseM > 0 && Module1.GetKeyState( 16 ) >= 0 ){
				m_iMouseM = 0;
				change3D();
			}
		}
	}
	public void changePutFunc()
	{
		// XOR with 1 flips only the low bit. The strip stays shown while any other bit remains
		// set.
		m_sba[ 19 ] = (sbyte)( m_sba[ 19 ] ^ 1 );							//change putfunc_checked
		m_bRepaint = 1;
	}
	/// <summary>
	/// Returns 1 only when the strip flag is set and the three command modes m_bTrain, m_bFormCmd
	/// and m_bBunkiCmd are all off.
	/// </summary>
	public byte	isPutFunc()
	{
		return	( m_sba[ 19 ] != 0 && m_bTrain == 0 && m_bFormCmd == 0 && m_bBunkiCmd == 0 ? (byte)1 : (byte)0 );
	}
	/// <summary>
	/// Returns -3 when the strip is hidden, -2 when the mouse is above it and -1 past the twelfth
	/// cell. Otherwise it returns a cell index 0..11. For example, with getFuncLines 2 there are 6
	/// cells per row, so column 3 on row 1 gives 3 + 1 * 6 = 9.
	/// </summary>
	public int	getFuncAreaIndex()
	{
		if( isPutFunc() == 0 ){
			return	-3;
		}else{
			int	py = TUBase.m_iMouseY - getFuncY();
			if( py < 0 ){
				return	-2;
			}else{
				int	idx = TUBase.m_iMouseX / getFuncWidth();
				idx += py / getFuncHeight() * ( 12 / getFuncLines() );
				return	( idx < 12 ? idx : -1 );
			}
		}
	}
	public byte	clickFuncArea()
	{
		// Negative indexes reach the default case of execFunctionKey, which returns 0.
		return	( execFunctionKey( getFuncAreaIndex() ) );
	}
	public void	syousai()
	{
		while( m_swa[ 2 ] > 3 && renewBlockSize( -1 ) == 0 && m_sba[ 5 ] < 2 ){
		}
		m_bRepaint = 1;
	}
	public void	kouiki()
	{
		while( renewBlockSize( 1 ) == 0 && m_sba[ 5 ] < 2 ){
		}
		m_bRepaint = 1;
	}
	public void zaimu()
	{
		// Cycles m_sba[4] through 0, 1, 2, 3, then repositions the two windows to match.
		m_sba[ 4 ] = (sbyte)( ( m_sba[ 4 ] + 1 ) & 3 );
		renewWndFundY();
	}
	public int getMapHeight()
	{
		// When the function strip is shown, the map ends where the strip starts.
		return	( isPutFunc() == 0 ? getHeight() : getFuncY() );
	}
	/// <summary>
	/// Stacks the fund window tate rows and the cost window tate + 1 rows above the map bottom.
	/// Each row is getFontSize() * 13 / 6, evaluated left to right. With font 12 and tate 2, this
	/// gives 156 / 6 = 26, times 2 = 52.
	/// </summary>
	public void renewWndFundY()
	{
		int	tate = m_sba[ 4 ] & 3;
		if( m_sba[ 4 ] == 4 ){
			tate = 1;
		}
		TUWnd.m_iaY[ m_iWndFund ] = getMapHeight() - getFontSize() * 13 / 6 * tate;
		TUWnd.m_iaY[ m_iWndCost ] = getMapHeight() - getFontSize() * 13 / 6 * ( tate + 1 );
	}
	/// <summary>
	/// Runs the strip cell i. Cells 1 to 6 reuse the keyboard handlers, and 8 to 11 repeat the
	/// rotation and viewpoint-angle steps with modulo wrapping. Success marks the click consumed
	/// through m_bMouseClick and returns 1. Any other i returns 0 without touching it.
	/// </summary>
	public byte	execFunctionKey( int i )
	{
		int s = ( m_sba[ 5 ] == 2 ? 45 : 3 );
		switch( i ){
		case 0:
			m_sbaKey[ 5 ] = 1;
			wm_timer_main( -1, 0 );
			break;
		case 1:			//S
			changeStop();
			break;
		case 2:			//CAPS
			downSpeed();
			break;
		case 3:			//ALPHA
			upSpeed();
			break;
		case 4:			//E
			syousai();
			break;
		case 5:			//F
			kouiki();
			break;
		case 6:			//J
			change3D();
			break;
		case 7:
			zaimu();
			repaint();
			break;
		case 8:
			m_swa[ 3 ] = (short)( ( m_swa[ 3 ] + s ) % 360 );
			m_bRepaint = 1;
			break;
		case 9:
			m_swa[ 3 ] = (short)( ( m_swa[ 3 ] - s + 360 ) % 360 );
			m_bRepaint = 1;
			break;
		case 10:
			m_iVA += 100;												//viewpoint_angle+
			m_bRepaint = 1;
			break;
		case 11:
			// Lowers by 100, but never below 100. For example, 150 becomes 100, not 50.
			m_iVA = ( 100 > m_iVA - 100 ? 100 : m_iVA - 100 );			//viewpoint_angle- : min 100
			m_bRepaint = 1;
			break;
		default:
			return	0;
		}
		m_bMouseClick = 1;
		return	1;
	}
	/// <summary>
	/// m_iBuyTrainP selects a row: 0 to 3 are parameters, and 4 and 5 are the OK/CANCEL buttons.
	/// Each move swaps the colour of the old row back before highlighting the new one, which keeps
	/// exactly one row highlighted. Returns 1 to confirm, -1 to cancel and 0 otherwise.
	/// </summary>
	public int checkBuyTrainPrmKey()
	{
		if( ( m_sbaKey[ 0 ] & 3 ) != 0 && m_iBuyTrainP > 0 ){					//u
			TUW_Text.swapColor( TUWnd.getText( m_iWndBuyTrainPrm, m_iBuyTrainP ) );
			m_iBuyTrainP--;
			TUW_Text.swapColor( TUWnd.getText( m_iWndBuyTrainPrm, m_iBuyTrainP ) );
			m_bRepaint = 1;
		}
		if( ( m_sbaKey[ 1 ] & 3 ) != 0 && m_iBuyTrainP < 5 ){					//j
			TUW_Text.swapColor( TUWnd.getText( m_iWndBuyTrainPrm, m_iBuyTrainP ) );
			m_iBuyTrainP++;
			TUW_Text.swapColor( TUWnd.getText( m_iWndBuyTrainPrm, m_iBuyTrainP ) );
			m_bRepaint = 1;
		}
		int	bx = TUWnd.m_iaY[ m_iWndBuyTrainPrm ];
		int	lx = TUWnd.m_iaX[ m_iWndBuyTrainPrm ];
		// Converts the mouse Y to a parameter row, using rows font * 13 / 12 high below a font / 6
		// margin.
		int	item = ( TUBase.m_iMouseY - bx - getFontSize() / 6 ) / ( getFontSize() * 13 / 12 );
		if( m_bMouseMove != 0 && lx < TUBase.m_iMouseX && TUBase.m_iMouseX < lx + getFontSize() * 50 / 6 ){
			if( 0 <= item && item < 4 ){
				TUW_Text.swapColor( TUWnd.getText( m_iWndBuyTrainPrm, m_iBuyTrainP ) );
				m_iBuyTrainP = item;
				TUW_Text.swapColor( TUWnd.getText( m_iWndBuyTrainPrm, m_iBuyTrainP ) );
				m_bRepaint = 1;
			}else{
				item = TUWnd2.searchTextIndex( m_iWndBuyTrainPrm, TUBase.m_iMouseY, TUBase.m_iMouseX );
				if( item == 4 || item == 5 ){									//mouse cursor is in the OK/CANCEL button
					TUW_Text.swapColor( TUWnd.getText( m_iWndBuyTrainPrm, m_iBuyTrainP ) );
					m_iBuyTrainP = item;
					TUW_Text.swapColor( TUWnd.getText( m_iWndBuyTrainPrm, m_iBuyTrainP ) );
					m_bRepaint = 1;
				}
			}
		}
		if( 0 <= item && item < 4 ){
			if( TUBase.m_iMouseL == 1 || TUBase.m_iMouseL > 200 ){
				// A click or long press on character column 4 or 7 of a parameter row is turned
				// into an h or k key press for the code below.
				int	s = ( TUBase.m_iMouseX - lx - getFontSize() / 6 ) / getFontSize();
				if( s == 4 ){
					m_sbaKey[ 2 ] = 1;
				}
				if( s == 7 ){
					m_sbaKey[ 3 ] = 1;
				}
			}
		}
		int	typ = m_app.m_lvBuyTrain.m_pos;
		int	col = TrainSpec.getColor( typ );
		// Rows 1 to 3 edit one byte of the packed colour: row 1 uses bits 16-23 and row 3 uses
		// bits 0-7. The byte is only changed while it is above 0 or below 0xff, so the carry never
		// spills into a neighbouring byte.
		int	shift = ( 3 - m_iBuyTrainP ) * 8;
		col = ( col >> shift ) & 0xff;
		if( ( m_sbaKey[ 2 ] & 3 ) != 0 ){	//h
			if( m_iBuyTrainP == 0 ){
				if( m_iBuyTrainCom > 0 ){
					m_iBuyTrainCom--;
				}
			}else if( m_iBuyTrainP < 4 && col > 0 ){
				TrainSpec.s_o[ typ ].m_color -= 1 << shift;
			}
			putBuyTrainPrm();
			m_bRepaint = 1;
		}
		if( ( m_sbaKey[ 3 ] & 3 ) != 0 ){	//k
			if( m_iBuyTrainP == 0 ){
				if( m_iBuyTrainCom < getMaxCompose() - 1 ){
					m_iBuyTrainCom++;
				}
			}else if( m_iBuyTrainP < 4 && col < 0xff ){
				TrainSpec.s_o[ typ ].m_color += 1 << shift;
			}
			putBuyTrainPrm();
			m_bRepaint = 1;
		}
		int	ret;
		if( m_sbaKey[ 4 ] == 1 || ( isMouseClickL() != 0 && m_iBuyTrainP == 4 ) ){
			ret = ( m_iBuyTrainP == 5 ? -1 : 1 );
		}else if( m_sbaKey[ 5 ] == 1 || TUBase.m_iMouseR == 1 || ( isMouseClickL() != 0 && m_iBuyTrainP == 5 ) ){
			ret = -1;
		}else{
			ret = 0;
		}
		return	ret;
	}
	public int getDiaDatWndY()
	{
		return	m_fontT.getHeight() * 5 + getFontSize();
	}
	public int getDiaWndSize()
	{
		return	( getHeight() - getDiaDatWndY() - getFontSize() ) / getFontSize();
	}
	/// <summary>
	/// m_iDiaPS is the step. When m_iDiaPF is -1, a step of 1 wraps around 0..count-1. When
	/// m_iDiaPF is 0 or more, a move that would leave m_iDiaPF..m_iDiaPF + count - 1 is undone.
	/// Return values follow checkWndKey.
	/// </summary>
	public int checkDiaKey( int iWnd )
	{
		if( ( m_sbaKey[ 2 ] & 3 ) != 0 ){	//h
			m_iDiaPos -= m_iDiaPS;
			if( m_iDiaPS > 1 && m_iDiaPos < m_iDiaPF ){
				m_iDiaPos += m_iDiaPS;
			}
			if( m_iDiaPS == 1 && m_iDiaPos < 0 ){
				m_iDiaPos = Sub.getDiaCount() - 1;
			}
			m_bRepaint = 1;
		}
		if( ( m_sbaKey[ 3 ] & 3 ) != 0 ){	//k
			m_iDiaPos += m_iDiaPS;
			if( m_iDiaPF == -1 && m_iDiaPos == Sub.getDiaCount() ){
				m_iDiaPos = 0;
			}
			if( m_iDiaPS > 1 && m_iDiaPF != -1 && m_iDiaPF <= m_iDiaPos - Sub.getDiaCount() ){
				m_iDiaPos -= m_iDiaPS;
			}
			if( m_iDiaPF >= 0 && m_iDiaPF + Sub.getDiaCount() - 1 < m_iDiaPos ){
				m_iDiaPos -= m_iDiaPS;
			}
			m_bRepaint = 1;
		}
		if( m_bMouseMove != 0 ){
			int	dp = getDiaPos_Mouse();
			if( dp >= 0 ){
				int	diff = dp - m_iDiaPos;
				// Integer division snaps the mouse jump to a whole number of steps. For example,
				// position 2 with the mouse on 7 and step 2 gives a diff of 5, which becomes 4, so
				// the position moves to 6.
				diff = diff / m_iDiaPS * m_iDiaPS;
				m_iDiaPos += diff;
				m_bRepaint = 1;
			}
		}
		if( m_sbaKey[ 1 ] == 1 ){ 			//j
			TUWnd2.cmdDown( iWnd );
			m_bRepaint = 1;
		}
		if( m_sbaKey[ 0 ] == 1 ){ 			//u
			TUWnd2.cmdUp( iWnd );
			m_bRepaint = 1;
		}
		while( m_iMouseWheel > 0 ){
			m_iMouseWheel--;
			TUWnd2.cmdUp( iWnd );
			m_bRepaint = 1;
		}
		while( m_iMouseWheel < 0 ){
			m_iMouseWheel++;
			TUWnd2.cmdDown( iWnd );
			m_bRepaint = 1;
		}
		int	ret;
		if( m_sbaKey[ 4 ] == 1 || isMouseClickL() != 0 ){	//l
			if( isMouseClickL() != 0 ){
				m_bMouseClick = 1;
				if( TUWnd2.cmdSet( iWnd, TUBase.m_iMouseY, TUBase.m_iMouseX ) != 0 ){
					m_bRepaint = 1;
					return	0;
				}
			}
			ret = TUWnd2.m_ia2Pos[ iWnd ] + 1;
		}else if( m_sbaKey[ 5 ] == 1 || TUBase.m_iMouseR == 1 ){			//left arrow
			ret = ( - TUWnd2.m_ia2Pos[ iWnd ] - 1 );
		}else{
			ret = 0;
		}
		return	ret;
	}
	/// <summary>
	/// Returns the cell under the mouse as row * columns + column, or -1 outside the grid. The grid
	/// has m_sba[25] rows. For example, with 7 columns, row 2 and column 3 give 17.
	/// </summary>
	public int	getDiaPos_Mouse()
	{
		int	dy = ( TUBase.m_iMouseY - getDiaY() ) / m_iDiaSizeY;
		int	dx = ( TUBase.m_iMouseX - getDiaX() ) / m_iDiaSizeX;
		return	( dx < 0 || dx >= Sub.getDiaColumn() ? -1 :
				( dy < 0 || dy >= m_sba[ 25 ] ? -1 :
				  dy * Sub.getDiaColumn() + dx ) );
	}
	/// <summary>
	/// A click counts only if the left button state is -1, no handler has claimed it yet, and the
	/// mouse still sits where m_iMouseLY/m_iMouseLX recorded it, which rejects drags.
	/// </summary>
	public byte	isMouseClickL()
	{
		return	( TUBase.m_iMouseL == -1 && m_bMouseClick == 0 && 
				  m_iMouseLY == TUBase.m_iMouseY && m_iMouseLX == TUBase.m_iMouseX 
				  ? (byte)1 : (byte)0 );
	}
	/// <summary>
	/// Returns the selected command index plus 1, minus the index minus 1 for cancel, or 0. The
	/// offset keeps index 0 distinct from "nothing happened". A click that cmdSet reports as
	/// nonzero returns 0 instead, so it only moves the cursor.
	/// </summary>
	public int checkWndKey( int iWnd )
	{
		if( m_sbaKey[ 1 ] == 1 ){	//j
			TUWnd2.cmdDown( iWnd );
			m_bRepaint = 1;
		}
		if( m_sbaKey[ 0 ] == 1 ){	//u
			TUWnd2.cmdUp( iWnd );
			m_bRepaint = 1;
		}
		if( m_bMouseMove != 0 ){			//mouse move
			m_bMouseMove = 0;
			if( TUWnd2.cmdSet( iWnd, TUBase.m_iMouseY, TUBase.m_iMouseX ) != 0 ){
				m_bRepaint = 1;
			}
		}
		while( m_iMouseWheel > 0 ){			//mouse wheel
			m_iMouseWheel--;
			TUWnd2.cmdUp( iWnd );
			m_bRepaint = 1;
		}
		while( m_iMouseWheel < 0 ){			//mouse wheel
			m_iMouseWheel++;
			TUWnd2.cmdDown( iWnd );
			m_bRepaint = 1;
		}
		int	ret;
		if( m_sbaKey[ 4 ] == 1 || isMouseClickL() != 0 ){	//l
			if( isMouseClickL() != 0 ){
				m_bMouseClick = 1;
				if( TUWnd2.cmdSet( iWnd, TUBase.m_iMouseY, TUBase.m_iMouseX ) != 0 ){
					m_bRepaint = 1;
					return	0;
				}
			}
			m_bRepaint = 1;
			ret = TUWnd2.m_ia2Pos[ iWnd ] + 1;
		}else if( m_sbaKey[ 5 ] == 1 || TUBase.m_iMouseR == 1 ){			//left arrow
			m_bRepaint = 1;
			ret = ( - TUWnd2.m_ia2Pos[ iWnd ] - 1 );
		}else{
			ret = 0;
		}
		return	ret;
	}
	public int checkWndKey()
	{
		return	( checkWndKey( m_vWnd.last() ) );
	}
	/// <summary>
	/// m_iYesNoY is 0 while the focus is on the yes/no window. At -1 or -2, the focus is on text
	/// row m_iYesNoY + 6 of iWnd. While that row has the focus, the yes/no option that is not
	/// selected is drawn in 0x666666, and white restores it. Up moves are accepted only when iWnd
	/// is nonzero.
	/// </summary>
	public int checkYesNoKey( int iWnd, int bSub )
	{
		if( ( iWnd != 0 && ( m_sbaKey[ 0 ] & 3 ) != 0 ) || ( m_sbaKey[ 1 ] & 3 ) != 0 ){		//*->O
			if( m_iYesNoY == 0 ){
				TUWnd.swapTextColor( m_iWndYesNo, TUWnd2.m_ia2Pos[ m_iWndYesNo ] );
				TUWnd.setTextFC( m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[ m_iWndYesNo ], 0x666666 );
			}else{
				TUWnd.swapTextColor( iWnd, m_iYesNoY + 6 );
			}
			if( ( m_sbaKey[ 0 ] & 3 ) != 0 ){	//u
				if( m_iYesNoY > -2 ){
					m_iYesNoY--;
				}
			}else{
				if( m_iYesNoY < 0 ){
					m_iYesNoY++;
				}
			}
			if( m_iYesNoY == 0 ){
				TUWnd.setTextFC( m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[ m_iWndYesNo ], 0xffffff );
				TUWnd.swapTextColor( m_iWndYesNo, TUWnd2.m_ia2Pos[ m_iWndYesNo ] );
			}else{
				TUWnd.swapTextColor( iWnd, m_iYesNoY + 6 );
			}
			m_bRepaint = 1;
		}
		if( ( m_sbaKey[ 2 ] & 3 ) != 0 || ( m_sbaKey[ 3 ] & 3 ) != 0 ){		//h-k
			if( m_iYesNoY == 0 ){
				TUWnd.swapTextColor( m_iWndYesNo, TUWnd2.m_ia2Pos[ m_iWndYesNo ] );
				TUWnd2.m_ia2Pos[ m_iWndYesNo ] = 1 - TUWnd2.m_ia2Pos[ m_iWndYesNo ];
				TUWnd.swapTextColor( m_iWndYesNo, TUWnd2.m_ia2Pos[ m_iWndYesNo ] );
			}
			m_bRepaint = 1;
		}
		if( m_bMouseMove != 0 ){							//mouse move
			m_bMouseMove = 0;
			if( iWnd != 0 ){
				if( m_iYesNoY < 0 ){
					TUWnd.swapTextColor( iWnd, m_iYesNoY + 6 );
				}else{
					TUWnd.swapTextColor( m_iWndYesNo, TUWnd2.m_ia2Pos[ m_iWndYesNo ] );
				}
				int	pos = TUWnd2.searchTextIndex( iWnd, TUBase.m_iMouseY, TUBase.m_iMouseX );
				// Text rows 4 and above map to focus values pos - 6. Otherwise the mouse picks yes
				// (0) or no (1) directly.
				if( pos >= 4 ){
					m_iYesNoY = pos - 6;
				}else{
					m_iYesNoY = 0;
					pos = TUWnd2.searchTextIndex( m_iWndYesNo, TUBase.m_iMouseY, TUBase.m_iMouseX );
					if( pos == 0 ){
						TUWnd2.m_ia2Pos[ m_iWndYesNo ] = 0;
					}
					if( pos == 1 ){
						TUWnd2.m_ia2Pos[ m_iWndYesNo ] = 1;
					}
				}
				if( m_iYesNoY < 0 ){
					TUWnd.swapTextColor( iWnd, m_iYesNoY + 6 );
				}else{
					TUWnd.swapTextColor( m_iWndYesNo, TUWnd2.m_ia2Pos[ m_iWndYesNo ] );
				}
				m_bRepaint = 1;
			}else if( TUWnd2.cmdSet( m_iWndYesNo, TUBase.m_iMouseY, TUBase.m_iMouseX ) != 0 ){
				m_bRepaint = 1;
			}
		}
		int	ret;
		if( m_sbaKey[ 4 ] == 1 || isMouseClickL() != 0 ){	//enter
			if( m_iYesNoY == 0 ){
				TUWnd.swapTextColor( m_iWndYesNo, TUWnd2.m_ia2Pos[ m_iWndYesNo ] );
			}else{
				if( bSub == 0 ){
					return	TUWnd2.m_ia2Pos[ m_iWndYesNo ] + 1;
				}else{
					TUWnd.swapTextColor( iWnd, m_iYesNoY + 2 );
					if( TUWnd2.m_ia2Pos[ m_iWndYesNo ] != 0 ){
						return	0;
					}
					TUWnd.setTextFC( m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[ m_iWndYesNo ], 0xffffff );
					m_iYesNoY = 0;
				}
			}
			m_bYesNo = 0;
			ret = TUWnd2.m_ia2Pos[ m_iWndYesNo ] + 1;
		}else if( m_sbaKey[ 5 ] == 1 || TUBase.m_iMouseR == 1 ){			//left arrow
			if( m_iYesNoY == 0 ){
				TUWnd.swapTextColor( m_iWndYesNo, TUWnd2.m_ia2Pos[ m_iWndYesNo ] );
			}else{
				TUWnd.swapTextColor( iWnd, m_iYesNoY + 6 );
				TUWnd.setTextFC( m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[ m_iWndYesNo ], 0xffffff );
				if( bSub != 0 ){
					m_iYesNoY = 0;
				}
			}
			m_bYesNo = 0;
			ret = ( - TUWnd2.m_ia2Pos[ m_iWndYesNo ] - 1 );
		}else{
			ret = 0;
		}
		return	ret;
	}
	public void	constructMorido( int fy, int fx, int ty, int tx )
	{
		// Uses the terrain height at both end points as the embankment's start and end heights.
		int	fz = (int)Map.getZ_RYX( fy, fx );
		int	tz = (int)Map.getZ_RYX( ty, tx );
		constructMorido_main( fz, fy, fx, tz - fz, ty - fy, tx - fx );
	}
	public void	constructMorido()
	{
		constructMorido_main( m_iFZ, m_iFY, m_iFX,
							  m_iNZ - m_iFZ, m_iNY - m_iFY, m_iNX - m_iFX );
		constructRail();
	}
	/// <summary>
	/// Raises the ground along the line from (fz, fy, fx) by (vz, vy, vx). It runs twice, offset to
	/// each side by the perpendicular (vx, -vy), scaled down by max(xy_max / 24, 1). For example,
	/// vx = 240 and vy = 0 give an offset of 24 on the y axis, once on each side.
	/// </summary>
	public void	constructMorido_main( int fz, int fy, int fx, int vz, int vy, int vx )
	{
		int	out2;
		int	direction_y, direction_x;

		direction_y = vx;
		direction_x = -vy;
		int	xy_max = System.Math.Abs( vy ) > System.Math.Abs( vx ) ? System.Math.Abs( vy ) : System.Math.Abs( vx );
		int	sq = xy_max;
		direction_x /= System.Math.Max( sq / 24, 1 );
		direction_y /= System.Math.Max( sq / 24, 1 );
		for( int i = 0; i < 2; i++ ){
			int	old_f = -1, old_m = -1;
			for( out2 = 0; out2 <= sq / m_swa[ 6 ]; out2++ ){
				int	mz = fz + vz * out2 * m_swa[ 6 ] / sq;
				int	ny = fy + vy * out2 * m_swa[ 6 ] / sq + direction_y;
				int	nx = fx + vx * out2 * m_swa[ 6 ] / sq + direction_x;
				int	sea_ny = ny / m_swa[ 6 ];
				int	sea_nx = nx / m_swa[ 6 ];
				// changeSeaLevel runs only when the sample enters a new map cell or reaches the
				// final step, so each cell is set once per pass.
				if( old_f != sea_ny || old_m != sea_nx || 
					out2 == sq / m_swa[ 6 ] ){
					old_f = sea_ny;
					old_m = sea_nx;
					changeSeaLevel( mz, ny, nx );
				}
			}
			direction_x = -direction_x;
			direction_y = -direction_y;
		}
	}
	/// <summary>
	/// divisionMesh returns flat z, y, x triples. Each consecutive pair of triples becomes one
	/// segment, so the last triple is only ever an end point.
	/// </summary>
	public void	constructTunnel()
	{
		int[]	ab = null;
		ab = Sub.divisionMesh( m_iFZ, m_iFY, m_iFX, m_iNZ, m_iNY, m_iNX );
		for( int i = 0; i < ab.Length - 3; i += 3 )
		{
			int	fz = ab[ i ], fy = ab[ i + 1 ], fx = ab[ i + 2 ];
			int	tz = ab[ i + 3 ], ty = ab[ i + 4 ], tx = ab[ i + 5 ];
			int	typ = 3;
			// A segment whose terrain at either end is less than 50 above the rail becomes type 2
			// instead of 3.
			if( (float)Map.getZ_RYX( fy, fx ) < (float)( fz + 50 ) || (float)Map.getZ_RYX( ty, tx ) < (float)( tz + 50 ) )
			{
				typ = 2;			//half_tunnel
			}
			addRail( typ, m_iRailSpd, fz, fy, fx, tz, ty, tx );
		}
		// The next segment starts at the old end point, and its end is projected one more delta
		// ahead. Both the projected end and m_sdwa[15]/[16] are clamped to the range from m_swa[6]
		// to the map size times m_swa[6].
		int	ddy = m_iNY - m_iFY, ddx = m_iNX - m_iFX, ddz = m_iNZ - m_iFZ;
		m_iFZ = m_iNZ;
		m_iFY = m_iNY;
		m_iFX = m_iNX;
		m_sdwa[ 12 ] = m_iNZ + ddz;
		m_sdwa[ 13 ] = m_iNY + ddy;
		m_sdwa[ 14 ] = m_iNX + ddx;
		m_sdwa[ 15 ] = m_sdwa[ 15 ] + ddy;
		m_sdwa[ 16 ] = m_sdwa[ 16 ] + ddx;
		m_sdwa[ 13 ] = ( m_sdwa[ 13 ] < Map.m_my * m_swa[ 6 ] ? m_sdwa[ 13 ] : Map.m_my * m_swa[ 6 ] );
		m_sdwa[ 14 ] = ( m_sdwa[ 14 ] < Map.m_mx * m_swa[ 6 ] ? m_sdwa[ 14 ] : Map.m_mx * m_swa[ 6 ] );
		m_sdwa[ 13 ] = ( m_sdwa[ 13 ] > m_swa[ 6 ] ? m_sdwa[ 13 ] : m_swa[ 6 ] );
		m_sdwa[ 14 ] = ( m_sdwa[ 14 ] > m_swa[ 6 ] ? m_sdwa[ 14 ] : m_swa[ 6 ] );
		m_sdwa[ 15 ] = ( m_sdwa[ 15 ] < Map.m_my * m_swa[ 6 ] ? m_sdwa[ 15 ] : Map.m_my * m_swa[ 6 ] );
		m_sdwa[ 16 ] = ( m_sdwa[ 16 ] < Map.m_mx * m_swa[ 6 ] ? m_sdwa[ 16 ] : Map.m_mx * m_swa[ 6 ] );
		m_sdwa[ 15 ] = ( m_sdwa[ 15 ] > m_swa[ 6 ] ? m_sdwa[ 15 ] : m_swa[ 6 ] );
		m_sdwa[ 16 ] = ( m_sdwa[ 16 ] > m_swa[ 6 ] ? m_sdwa[ 16 ] : m_swa[ 6 ] );
		m_iPutRailFZ = m_iFZ;
		m_iPutRailFY = m_iFY;
		m_iPutRailFX = m_iFX;
		m_iPutRailTZ = m_sdwa[ 12 ];
		m_iPutRailTY = m_sdwa[ 13 ];
		m_iPutRailTX = m_sdwa[ 14 ];
		m_lSCY = m_la[ 15 ];
		m_lSCX = m_la[ 16 ];
		// The previous scroll values are saved in m_lSCY/m_lSCX before the view is advanced by the
		// same delta.
		m_la[ 15 ] = m_la[ 15 ] + ddy * m_swa[ 6 ] * 10;
		m_la[ 16 ] = m_la[ 16 ] + ddx * m_swa[ 6 ] * 10;
		m_la[ 9 ] = m_la[ 9 ] + m_sqwCost;
		addFund( - m_sqwCost );
	}
	/// <summary>
	/// Covers every cell whose start lies below y + 100 or x + 100, beginning at the cell
	/// containing the point. Each cell also updates the four cells that share its top-left corner.
	/// </summary>
	public void	changeSeaLevel( int z, int y, int x )
	{
		for( int my = y / m_swa[ 6 ]; my * m_swa[ 6 ] < y + 100; my++ ){
			for( int mx = x / m_swa[ 6 ]; mx * m_swa[ 6 ] < x + 100; mx++ ){
				Map.setSLv( my, mx, (short)z );
				toKusamura( my - 1, mx - 1 );
				toKusamura( my - 1, mx );
				toKusamura( my, mx - 1 );
				toKusamura( my, mx );
			}
		}
	}
	public void	toKusamura( int my, int mx )
	{
		if( Map.getTyp( my, mx ) == 5 && Map.isHorizontal( my, mx ) == 0 ){
			Map.setTyp( my, mx, 4 );
		}
	}
	public void	constructRail( int typ, int spd, int fz, int fy, int fx, int tz, int ty, int tx )
	{
		addRail( typ, spd, fz, fy, fx, tz, ty, tx );
		// Setting m_iFY to -1 clears the stored start point after the rail is placed.
		m_iFY = -1;
	}
	public void	constructRail()
	{
		// The embankment's rail (m_iFT 60) is a ground rail, type 0.
		int	cost = extendRail( 1, ( m_iFT == 60 ? 0 : m_iFT ) );
		// m_la[9] accumulates the spent cost, and addFund is given the same amount negated.
		m_la[ 9 ] = m_la[ 9 ] + cost;
		addFund( - cost );
	}
	public void	constructRailMorido( int typ, int spd, int fy, int fx, int ty, int tx )
	{
		constructMorido( fy, fx, ty, tx );
		// After the embankment, a ground rail of type 0 with speed 9 is laid over it.
		addRail( 0, 9, fy, fx, ty, tx );
	}
}
