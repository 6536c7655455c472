/*
 * Draws the map canvas and updates the train-purchase parameter panel. putMap first drains pending
 * train placements and updates the cursor locks. It then uses m_sba[5] to pick the 3D view, the
 * one-pixel-per-cell overview in putMapS, or the block-scale view. The block-scale view fills
 * tiles, can overlay a stretched bitmap and sketch lines, and then layers rails, signals,
 * antennas, trains, travelers and station labels. putMapH is a second block-scale style that draws
 * a red grid and building segments instead of tiles. Both styles build Rail.m_iaPutList lazily and
 * draw it in two passes, so later records and elevated objects paint over ground-level trains.
 */
using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;

partial class MainCanvas:CanvasEx{
//-------
  public byte isPlugin(int n){
    // Linear scan of Plugin that returns 1 at the first element equal to n, and 0 when nothing
    // matches, including when the array is empty.
    for(int i=0; i<Plugin.Length; i++){
      if(Plugin[i]==n){
        return 1;
      }
    }
    return 0;
  }
//-------
  public int getMaxCompose(){
    // With plugin 4 present the composition limit is 99 cars, otherwise 8; putBuyTrainPrm compares
    // the zero-based m_iBuyTrainCom against this limit minus one.
    return isPlugin(4)!=0?99:8;
  }
//-------
  public void putBuyTrainPrm(){
    J_String sPrice=new J_String();
    J_String sHex=new J_String();
    J_String sCount=new J_String();
    int i;
    int[] rgb=null;
    int color,specIndex;
    int maxCompose=getMaxCompose();
    // Items 12 and 13 are greyed with 0x666666 at the low and high ends of the car count: with a
    // limit of 8, item 12 is grey at index 0 and item 13 at index 7, which is eight cars.
    if(m_iBuyTrainCom>0){
      TUWnd.setTextFC(m_iWndBuyTrainPrm,12,0xffffff);
    }else{
      TUWnd.setTextFC(m_iWndBuyTrainPrm,12,0x666666);
    }
    if(m_iBuyTrainCom<maxCompose-1){
      TUWnd.setTextFC(m_iWndBuyTrainPrm,13,0xffffff);
    }else{
      TUWnd.setTextFC(m_iWndBuyTrainPrm,13,0x666666);
    }
    // m_iBuyTrainCom is zero-based, so the count shown is one more, right-aligned in two
    // characters with space padding.
    IntToJString(ref sCount,m_iBuyTrainCom+1,2,(sbyte)' ');
    TUWnd.setString(m_iWndBuyTrainPrm,7,sCount);
    // The spec under the list cursor supplies the colour. Channel i from getClrR, getClrG and
    // getClrB gets items i*2+14 and i*2+15, greyed when the channel sits at 0 or at 255, and its
    // two-digit hex value goes to item i+8.
    specIndex=m_app.m_lvBuyTrain.m_pos;
    color=TrainSpec.getColor(specIndex);
    rgb=new int[3];
    rgb[0]=getClrR(color);
    rgb[1]=getClrG(color);
    rgb[2]=getClrB(color);
    for(i=0; i<3; i=i+1){
      if(rgb[i]>0){
        TUWnd.setTextFC(m_iWndBuyTrainPrm,i*2+14,0xffffff);
      }else{
        TUWnd.setTextFC(m_iWndBuyTrainPrm,i*2+14,0x666666);
      }
      if(rgb[i]<255){
        TUWnd.setTextFC(m_iWndBuyTrainPrm,i*2+15,0xffffff);
      }else{
        TUWnd.setTextFC(m_iWndBuyTrainPrm,i*2+15,0x666666);
      }
      IntToHex(ref sHex,rgb[i],2,(sbyte)'0');
      TUWnd.setString(m_iWndBuyTrainPrm,i+8,sHex);
    }
    // Items 6 and 11 take the spec colour itself as their foreground, with 0x2000000 ORed in.
    TUWnd.setTextFC(m_iWndBuyTrainPrm,6,color|0x2000000);
    TUWnd.setTextFC(m_iWndBuyTrainPrm,11,color|0x2000000);
    // The unit price is widened to long before it is multiplied by the car count, so up to 99 cars
    // is computed in 64-bit arithmetic; the result is formatted into 13 characters.
    LongToFundJString(ref sPrice,(long)TrainSpec.getPrice(specIndex)* (m_iBuyTrainCom+1),13);
    TUWnd.setString(m_iWndBuyTrainPrm,11,sPrice);
  }
//-------
  public void drawMesh(Graphics g,int y,int x,int s,int c){
    // Callers pass the screen x in the parameter named y and the top screen y in x, which matches
    // the argument order of fillRect and drawRect. In normal mode the square is filled. In sketch
    // mode it is only outlined, and only when m_sba[11] is nonzero.
    s_tug.setColor(c);
    if(m_bPutSketch==0){
      g.fillRect(y,x,s,s);
    }else if(m_sba[11]!=0){
      // Above a block size of 14 the outline is inset by one pixel on each side. Above 10, a
      // second outline one pixel further in thickens it.
      if(m_iBlockSize>14){
        y+=+1;
        x=x+1;
        s=s-2;
      }
      g.drawRect(y,x,s,s);
      if(m_iBlockSize>10){
        g.drawRect(y+1,x+1,s-2,s-2);
      }
    }
  }
//-------
  public unsafe void putMap(Graphics g){
    // Nothing is drawn while m_bNoPutMap is set.
    if(m_bNoPutMap!=0){
    }else{
      // Calls renewRZYX repeatedly, passing each non-negative index to
      // Traveler.setTrainNonPlacement, and stops at the first negative result.
      while(true){
        int trainIndex;
        trainIndex=Train.renewRZYX();
        if(trainIndex<0){
          break;
        }
        Traveler.setTrainNonPlacement(trainIndex);
      }
      if(m_bTrainLock!=0||m_bCarLock!=0){
        setCursorTrain();
      }
      // If a traveler lock is held but setCursorTraveler returns 0, the lock and the traveler view
      // are cleared and m_bCursorM is set to 1.
      if(m_bTravelerLock!=0&&setCursorTraveler()==0){
        m_bTravelerLock=0;
        m_bTravelerView=0;
        m_bCursorM=1;
      }
      // m_sba[5] picks the view: above 1 gives the 3D view, 0 gives putMapS, and any other value
      // gives the block-scale drawing below.
      if(m_sba[5]>1){
        (this).putMap3D();
      }else if(m_sba[5]==0){
        (this).putMapS(g);
      }else{
        if(m_sba[5]==0){
          s_tug.setColor(0x000000);
        }else{
          s_tug.setColor(0x000066);
        }
        g.fillRect(0,0,getWidth(),getHeight());
        int meshGap=0;
        int top;
        // Map y grows upward on screen, so the top edge comes from row m_my and the bottom edge
        // from row 0. All four edges are clamped to the canvas, so the backing fills cover only
        // the visible part of the map.
        if(getPYfromMY(Map.m_my)<0){
          top=0;
        }else{
          top=getPYfromMY(Map.m_my);
        }
        int left;
        if(getSXfromMX(0)<0){
          left=0;
        }else{
          left=getSXfromMX(0);
        }
        int bottom;
        if(getHeight()<getPYfromMY(0)){
          bottom=getHeight();
        }else{
          bottom=getPYfromMY(0);
        }
        int right;
        if(getWidth()<getSXfromMX(Map.m_mx)){
          right=getWidth();
        }else{
          right=getSXfromMX(Map.m_mx);
        }
        // With blocks larger than 6 pixels, m_sba[11] equal to 1 and sketch mode off, each cell is
        // drawn one pixel smaller over a 0xbbaa44 backing, so the gaps show as grid lines.
        if(m_iBlockSize>6 &&m_sba[11]==1 &&m_bPutSketch==0){
          meshGap=1;
          if(m_sba[5]!=0){
            s_tug.setColor(0xbbaa44);
            g.fillRect(left,top,right-left,bottom-top);
          }
        }else if(m_bPutSketch==0 &&m_sba[5]!=0){
          s_tug.setColor(0x66dd33);
          g.fillRect(left,top,right-left,bottom-top);
        }
        // The bitmap is stretched so its pixels line up with map cells. The map cell at the canvas
        // top-left gives the source pixel: a 1000-pixel-wide bitmap over a 500-cell map puts cell
        // 100 at source x 200. That source pixel is then mapped back through real coordinates to
        // find its screen position.
        if(m_bPutSBMP!=0){
          HDC__* hdcMem;
          hdcMem=Module1.CreateCompatibleDC(Activity.s_g.m_hDC);
          Module1.SelectObject(hdcMem,m_hBMP);
          int topMY=getMYfromPY(0);
          int leftMX=getMXfromSX(0);
          int srcY=m_iBMPHeight*(Map.m_my-topMY-1)/Map.m_my;
          int srcX=m_iBMPWidth*leftMX/Map.m_mx;
          double ry=(double)Map.getRYMax()*srcY/m_iBMPHeight;
          double rx=(double)Map.getRXMax()*srcX/m_iBMPWidth;
          ry=Map.getRYMax()-ry;
          int dstY=getPYfromRY((int)ry);
          int dstX=getSXfromRX((int)rx);
          int mapHeight=Map.m_my*m_iBlockSize;
          int mapWidth=Map.m_mx*m_iBlockSize;
          // Three extra rows and columns cover partial cells at both edges. The destination size
          // is then recomputed from the integer source size, so the stretch ratio is exactly
          // mapHeight to m_iBMPHeight, and likewise for width.
          int rows=(this).getHeight()/m_iBlockSize+3;
          int cols=(this).getWidth()/m_iBlockSize+3;
          int dstH=rows*m_iBlockSize;
          int dstW=cols*m_iBlockSize;
          int srcH=m_iBMPHeight*dstH/mapHeight;
          int srcW=m_iBMPWidth*dstW/mapWidth;
          dstH=srcH*mapHeight/m_iBMPHeight;
          dstW=srcW*mapWidth/m_iBMPWidth;
          // 0xCC0020 is the GDI SRCCOPY raster operation; the memory DC is deleted after each
          // copy.
          Module1.StretchBlt(Activity.s_g.m_hDC,dstX,dstY,dstW,dstH,hdcMem,srcX,srcY,srcW,srcH,0xCC0020u);
          Module1.DeleteDC(hdcMem);
        }
        // m_iaSketchW holds segments as groups of four real-coordinate values read from the end as
        // x0, y0, x1, y1, so its length must be a multiple of four. A segment is drawn when either
        // end lies within the canvas widened by 300 pixels on every side.
        if(m_bPutSXMLW!=0){
          int limitX=(this).getWidth()+300;
          int limitY=(this).getHeight()+300;
          s_tug.setColor(0x00ffff);
          int j=m_iaSketchW.Length-1;
          while(j>=0){
            int x0=m_iaSketchW[j];
            j=j-1;
            int y0=m_iaSketchW[j];
            j=j-1;
            int x1=m_iaSketchW[j];
            j=j-1;
            int y1=m_iaSketchW[j];
            j=j-1;
            y0=this.getPYfromRY(y0);
            x0=this.getSXfromRX(x0);
            y1=this.getPYfromRY(y1);
            x1=this.getSXfromRX(x1);
            if((y0> -300 &&y0<limitY &&x0> -300 &&x0<limitX)||(y1> -300 &&y1<limitY &&x1> -300 &&x1<limitX)){
              g.drawLine(x1,y1,x0,y0,5);
            }
          }
        }
        // Same backward walk for m_iaSketchR, drawn in pale yellow.
        if(m_bPutSXMLR!=0){
          int limitX=(this).getWidth()+300;
          int limitY=(this).getHeight()+300;
          s_tug.setColor(0xffff99);
          int j=m_iaSketchR.Length-1;
          while(j>=0){
            int x0=m_iaSketchR[j];
            j=j-1;
            int y0=m_iaSketchR[j];
            j=j-1;
            int x1=m_iaSketchR[j];
            j=j-1;
            int y1=m_iaSketchR[j];
            j=j-1;
            y0=this.getPYfromRY(y0);
            x0=this.getSXfromRX(x0);
            y1=this.getPYfromRY(y1);
            x1=this.getSXfromRX(x1);
            if((y0> -300 &&y0<limitY &&x0> -300 &&x0<limitX)||(y1> -300 &&y1<limitY &&x1> -300 &&x1<limitX)){
              g.drawLine(x1,y1,x0,y0,5);
            }
          }
        }
        if(m_sba[5]==0){
          (this).putMapH(g);
        }else{
          // Rows run bottom-up. A row whose cells end entirely below the canvas is skipped, and
          // the loop stops at the first row whose offset reaches the canvas height, which relies
          // on getSYfromMY growing with my.
          for(int my=0; my<m_swa[0]; my=my+1){
            int sy=(this).getSYfromMY(my);
            if(sy<= -m_iBlockSize){
              continue;
            }
            if(sy>=getHeight()){
              break;
            }
            // py flips sy into canvas coordinates. Each cell is drawn from py-size down to py,
            // shifted one pixel right.
            int py=getHeight()-sy-1;
            for(int mx=0; mx<m_swa[1]; mx=mx+1){
              int sx=(this).getSXfromMX(mx);
              if(sx<= -m_iBlockSize){
                continue;
              }
              if(sx>=getWidth()){
                break;
              }
              int typ=(this).getMapTyp(my,mx);
              int size=m_iBlockSize-meshGap;
              // Road types are tested before the switch, and every road type is drawn grey
              // whatever its number.
              if((this).isRoad(typ)!=0){
                (this).drawMesh(g,sx+1,py-size,size,0xaaaaaa);
                continue;
              }
              switch(typ){
              case 0:
                (this).drawMesh(g,sx+1,py-size,size,0x000099);
                break;
              case 1:
                (this).drawMesh(g,sx+1,py-size,size,0x99ffff);
                break;
              case 2:
                (this).drawMesh(g,sx+1,py-size,size,0xddcc66);
                break;
              case 3:
                (this).drawMesh(g,sx+1,py-size,size,0xaa9933);
                break;
              case 4:
                (this).drawMesh(g,sx+1,py-size,size,0x55bb44);
                break;
              case 5:
                // Type 5 cells are drawn only with the grid or in sketch mode; otherwise the
                // backing fill already has their colour.
                if(meshGap==1 ||m_bPutSketch!=0){
                  (this).drawMesh(g,sx+1,py-size,size,0x66dd33);
                }
                break;
              case 6:
                (this).drawMesh(g,sx+1,py-size,size,0x449955);
                break;
              case 7:
                // In sketch mode type 7 cells are left undrawn.
                if(m_bPutSketch==1){
                  break;
                }
                (this).drawMesh(g,sx+1,py-size,size,0xc0b890);
                break;
              case 8:
                // A station cell's colour comes from the smaller of m_PDH and m_PDO. Zero or above
                // gives light grey. Each negative unit subtracts 513 (0x201) from 0xffff80, so -1
                // gives 0xfffd7f and -64 gives 0xff7f40. A cell with no station found stays blank.
                int stIndex=Station.searchStIndex_myx_0(my,mx);
                if(stIndex<0){
                  break;
                }
                int minPD;
                if(Station.m_PDH[stIndex]<Station.m_PDO[stIndex]){
                  minPD=Station.m_PDH[stIndex];
                }else{
                  minPD=Station.m_PDO[stIndex];
                }
                int stColor;
                if(minPD >= 0){
                  stColor=0xcccccc;
                }else{
                  stColor=minPD*513+0xffff80;
                }
                (this).drawMesh(g,sx+1,py-size,size,stColor);
                break;
              case 9:
                (this).drawMesh(g,sx+1,py-size,size,0xaacccc);
                break;
              case 27:
                (this).drawMesh(g,sx+1,py-size,size,0xffffff);
                break;
              case 28:
              case 29:
              case 30:
              case 31:
              case 32:
              case 33:
              case 34:
              case 35:
              case 36:
              case 37:
              case 38:
              case 39:
                // Types 28 to 39 step down from 0xbbbbff by 0x111100 per type: type 30 is 0x9999ff
                // and type 39 is 0x0000ff.
                int lcColor=0xbbbbff;
                lcColor=lcColor-(getMapTyp(my,mx)-28)*0x111100;
                (this).drawMesh(g,sx+1,py-size,size,lcColor);
                break;
              case 40:
              case 41:
              case 42:
              case 43:
              case 44:
              case 45:
              case 46:
              case 47:
              case 48:
              case 49:
              case 50:
              case 51:
                // Types 40 to 51 step down from 0xffbbbb by 0x001111 per type, reaching 0xff0000
                // at type 51.
                int lceColor=0xffbbbb;
                lceColor=lceColor-(getMapTyp(my,mx)-40)*0x001111;
                (this).drawMesh(g,sx+1,py-size,size,lceColor);
                break;
              }
            }
          }
          // The put list, 12 values per record, is built only when absent, with setPutArea called
          // first.
          if(Rail.m_iaPutList==null){
            this.setPutArea();
            Rail.renewPutList();
          }
          int railPos;
          // Records before the first one whose leading value is 1 are drawn now. railPos keeps
          // that position, so the remaining records are drawn after the ground-level signals,
          // antennas and trains and paint over them.
          for(railPos=0; railPos<Rail.m_iaPutList.Length; railPos=railPos+12){
            if(Rail.m_iaPutList[railPos]==1){
              break;
            }
            (this).putRail2D(railPos);
          }
          // Signals are drawn for both the rail index and that index XORed with Rail.DIR. This
          // pass takes only non-elevated rails; the later pass takes only elevated ones.
          for(int rail=0; rail<Rail.size(); rail=rail+1){
            if(Rail.isValid(rail)==0){
              continue;
            }
            if(Rail.isElevated(rail)!=0){
              continue;
            }
            (this).putSignal2D(rail);
            (this).putSignal2D(rail^Rail.DIR);
          }
          s_tug.setColor(0xffffcc);
          // Antenna markers are an eighth of the block size, kept between 2 and 10 pixels: a
          // 32-pixel block gives 4 and a 100-pixel block gives 10.
          int antennaSize;
          if(2>m_iBlockSize/8){
            antennaSize=2;
          }else{
            antennaSize=m_iBlockSize/8;
          }
          if(10<antennaSize){
            antennaSize=10;
          }
          for(int antenna=0; antenna<Antenna.size(); antenna=antenna+1){
            if(Antenna.isValid(antenna)==0){
              continue;
            }
            if(Antenna.isElevated(antenna)!=0){
              continue;
            }
            int ay=(this).getPYfromRY(Antenna.m_y[antenna]);
            int ax=(this).getSXfromRX(Antenna.m_x[antenna]);
            if(ay>=0 &&ay<getHeight() &&ax>=0 &&ax<getWidth()){
              g.fillRect(ax-antennaSize/2,ay-antennaSize/2,antennaSize,antennaSize);
            }
          }
          // Only arranged, non-elevated trains are drawn here; elevated ones wait until after the
          // remaining rail records.
          for(int train=0; train<Train.size(); train=train+1){
            if(Train.isArrange(train)==0){
              continue;
            }
            if(Train.isElevated(train)!=0){
              continue;
            }
            putTrainRS(train);
          }
          for(; railPos<Rail.m_iaPutList.Length; railPos=railPos+12){
            (this).putRail2D(railPos);
          }
          for(int rail=0; rail<Rail.size(); rail=rail+1){
            if(Rail.isValid(rail)==0){
              continue;
            }
            if(Rail.isElevated(rail)==0){
              continue;
            }
            (this).putSignal2D(rail);
            (this).putSignal2D(rail^Rail.DIR);
          }
          s_tug.setColor(0xffffcc);
          for(int antenna=0; antenna<Antenna.size(); antenna=antenna+1){
            if(Antenna.isValid(antenna)==0){
              continue;
            }
            if(Antenna.isElevated(antenna)==0){
              continue;
            }
            int ay=(this).getPYfromRY(Antenna.m_y[antenna]);
            int ax=(this).getSXfromRX(Antenna.m_x[antenna]);
            if(ay>=0 &&ay<getHeight() &&ax>=0 &&ax<getWidth()){
              g.fillRect(ax-antennaSize/2,ay-antennaSize/2,antennaSize,antennaSize);
            }
          }
          for(int train=0; train<Train.size(); train=train+1){
            if(Train.isArrange(train)==0){
              continue;
            }
            if(Train.isElevated(train)==0){
              continue;
            }
            putTrainRS(train);
          }
          // Travelers that have started and have a non-negative packed position are drawn as
          // 5-by-5 squares centred on it; toInt index 0 gives y and index 1 gives x.
          s_tug.setColor(0xffff66);
          for(int traveler=0; traveler<Traveler.size(); traveler=traveler+1){
            if(Traveler.obj[traveler].isStart()==0){
              continue;
            }
            long ryx=Traveler.obj[traveler].getRYXq();
            if(ryx<0){
              continue;
            }
            int ty=(this).getPYfromRY(TUJLib.toInt(ryx,0));
            int tx=(this).getSXfromRX(TUJLib.toInt(ryx,1));
            if(ty>=0 &&ty<getHeight() &&tx>=0 &&tx<getWidth()){
              g.fillRect(tx-2,ty-2,5,5);
            }
          }
          // Station labels are drawn from the last index down, so lower-numbered stations overlap
          // higher ones.
          if(m_sba[9]==1){
            setFontSmall();
            for(int st=Station.size()-1; st>=0; st=st-1){
              if(Station.isValid(st)==0){
                continue;
              }
              int blk=m_iBlockSize;
              if(m_iBlockSize>6){
                blk=blk-1;
              }
              int stMY=Station.m_y[st];
              int stMX=Station.m_x[st];
              int stSX=(this).getSXfromMX(stMX);
              int stPY=(this).getPYfromMY(stMY);
              // The label anchor sits two and a half steps above the station cell and one step to
              // its left, for example 37 pixels up for a 15-pixel step. A label whose anchor falls
              // off the canvas is skipped, not clipped.
              int nameY=stPY-blk*5/2;
              int nameX=stSX-blk;
              if(nameY <0 ||nameX <0 ||nameY >=getHeight() ||nameX >=getWidth()){
                continue;
              }
              // g_putMap is a 32-character buffer reused for every station. A waiting count in
              // brackets is prefixed when m_sba[13] is set and the station is not a yard, and
              // strcat returns the length after the name is appended.
              if(g_putMap==null){
                g_putMap=new char[32];
              }
              int len=0;
              if(m_sba[13]!=0 &&Station.isYard(st)==0){
                g_putMap[len]='[';
                len=len+1;
                len=IntToJString(g_putMap,len,Station.getWaitingNum(st),1,'0');
                g_putMap[len]=']';
                len=len+1;
              }
              len=TUJLib.strcat(g_putMap,len,Station.getNameCA(st));
              int stMinPD;
              if(Station.m_PDH[st]<Station.m_PDO[st]){
                stMinPD=Station.m_PDH[st];
              }else{
                stMinPD=Station.m_PDO[st];
              }
              int fillColor=0x003355;
              int textColor=0x1ddeeff;
              // Stations with a negative minimum use the same 0x201-per-unit fill as their map
              // cell and switch to the dark text colour.
              if(stMinPD<0){
                fillColor=stMinPD*513+0xffff80;
                textColor=0x1003355;
              }
              s_tug.drawStringEx(g_putMap,0,len,nameX,nameY,0xffff,0xffff,fillColor,textColor);
            }
            setFontStandard();
          }
          // m_iaRailList holds five-value records whose first value is a rail index. Each listed
          // rail is redrawn last with the 0xff colour argument.
          int listPos=0;
          while(m_iaRailList!=null &&listPos<m_iaRailList.Length ){
            int railIndex=m_iaRailList[listPos];
            (this).putRail2D(railIndex,0xff,Rail.isElevated(railIndex),0);
            listPos=listPos+5;
          }
        }
      }
    }
    return;
  }
//-------
  public unsafe void putMapH(Graphics g){
    int buildIndex,railPos,trainIndex,stIndex,listPos;
    int fromY,fromX,toY,toX,width,top;
    float dy,dx,length;
    HPEN__* pen;
    // When m_sba[11] is 1, red one-pixel GDI lines are drawn every m_iBlockSize pixels between the
    // map edges, with right and bottom clamped to the canvas. The previous pen is selected back
    // before the new pen is deleted.
    if(m_sba[11]==1){
      top=getPYfromMY(m_swa[0]);
      int bottom;
      if(getHeight()<getPYfromMY(0)){
        bottom=getHeight();
      }else{
        bottom=getPYfromMY(0);
      }
      int left=getSXfromMX(0);
      int right;
      if(getWidth()<getSXfromMX(m_swa[1])){
        right=getWidth();
      }else{
        right=getSXfromMX(m_swa[1]);
      }
      pen=Module1.CreatePen(0,1,0xff0000u);
      void *oldPen=Module1.SelectObject(Activity.s_g.m_hDC,pen);
      for(int y=top; y<=bottom; y=y+m_iBlockSize){
        Module1.MoveToEx(Activity.s_g.m_hDC,left,y,null);
        Module1.LineTo(Activity.s_g.m_hDC,right,y);
      }
      for(int x=left; x<=right; x=x+m_iBlockSize){
        Module1.MoveToEx(Activity.s_g.m_hDC,x,top,null);
        Module1.LineTo(Activity.s_g.m_hDC,x,bottom);
      }
      Module1.SelectObject(Activity.s_g.m_hDC,oldPen);
      Module1.DeleteObject(pen);
    }
    s_tug.setColor(0xffffff);
    buildIndex=0;
    while(buildIndex<FoBuild.size()){
      if(FoBuild.isValid(buildIndex)==0){
        buildIndex=buildIndex+1;
        continue;
      }
      // Each valid FoBuild record is a segment in real coordinates. It is drawn as a thick line
      // shifted sideways by two fifths of a block along the perpendicular (-dy, dx) of its unit
      // direction.
      fromY=getPYfromRY(FoBuild.m_fy[buildIndex]);
      fromX=getSXfromRX(FoBuild.m_fx[buildIndex]);
      toY=getPYfromRY(FoBuild.m_ty[buildIndex]);
      toX=getSXfromRX(FoBuild.m_tx[buildIndex]);
      dy=toY-fromY;
      dx=toX-fromX;
      length=FastMath.sqrt(dy*dy+dx*dx);
      dy=(float)((double)dy*m_iBlockSize*2/5/length);
      dx=(float)((double)dx*m_iBlockSize*2/5/length);
      // Width starts at half the block, is made even, and gets its low bit set when the block size
      // is even. It is then clamped between 1 and blockSize-5: a 16-pixel block gives 8 and then
      // 9, and a 15-pixel block gives 7 and then 6.
      width=m_iBlockSize/2;
      int odd=(m_iBlockSize+1) & 1;
      width=width & 0xfffe;
      width=width | odd;
      if(width>=m_iBlockSize-5){
        width=m_iBlockSize-5;
      }
      if(width<=1){
        width=1;
      }
      // Yard segments use a third of both the width and the sideways shift.
      if(FoBuild.isYard(buildIndex)!=0){
        width=(width+1)/3;
        dy=dy/3;
        dx=dx/3;
      }
      s_tug.drawLineD(fromX-dy,fromY+dx,toX-dy,toY+dx,width);
      buildIndex=buildIndex+1;
    }
    // Same lazy build and two-pass split of the put list as in putMap, but with no signals or
    // antennas drawn between the passes.
    if(Rail.m_iaPutList==null){
      this.setPutArea();
      Rail.renewPutList();
    }
    for(railPos=0;railPos<Rail.m_iaPutList.Length;railPos=railPos+12){
      if(Rail.m_iaPutList[railPos]==1){
        break;
      }
      (this).putRail2D(railPos);
    }
    for(trainIndex=0; trainIndex<Train.size(); trainIndex=trainIndex+1){
      if(Train.isArrange(trainIndex)==0){
        continue;
      }
      if(Train.isElevated(trainIndex)!=0){
        continue;
      }
      putTrainRS(trainIndex);
    }
    for(; railPos<Rail.m_iaPutList.Length; railPos=railPos+12){
      (this).putRail2D(railPos);
    }
    for(trainIndex=0; trainIndex<Train.size(); trainIndex=trainIndex+1){
      if(Train.isArrange(trainIndex)==0){
        continue;
      }
      if(Train.isElevated(trainIndex)==0){
        continue;
      }
      putTrainRS(trainIndex);
    }
    // Here labels show only the name, with white fill and text colour 0x10000ff, again from the
    // last station down.
    if(m_sba[9]==1){
      setFontSmall();
      stIndex=Station.size() - 1;
      while(stIndex>=0){
        if(Station.isValid(stIndex)==0){
          stIndex=stIndex-1;
          continue;
        }
        int blk=m_iBlockSize;
        if(m_iBlockSize>6){
          blk=blk-1;
        }
        int stMY=Station.m_y[stIndex];
        int stMX=Station.m_x[stIndex];
        int stSX=(this).getSXfromMX(stMX);
        int stPY=getPYfromMY(stMY);
        int nameY=stPY-blk*5/2;
        int nameX=stSX-blk;
        if(nameY<0 ||nameX<0 ||nameY>=getHeight() ||nameX>=getWidth()){
          stIndex=stIndex-1;
          continue;
        }
        s_tug.drawStringEx(Station.getNameCA(stIndex),nameX,nameY,0xffff,0xffff,0xffffff,0x10000ff);
        stIndex=stIndex-1;
      }
      setFontStandard();
    }
    listPos=0;
    // Listed rails are drawn with 0x99ff and a last argument of 1, where putMap passes 0xff and 0.
    while(m_iaRailList!=null &&listPos<m_iaRailList.Length){
      int railIndex=m_iaRailList[listPos];
      (this).putRail2D(railIndex,0x99ff,Rail.isElevated(railIndex),1);
      listPos=listPos+5;
    }
    return;
  }
//-------
  public void putMapS(Graphics g){
    int color,lineColor,my,mx,sizeY,sizeX,minPD;
    int[] stIndex=null;
    // Draws one pixel per map cell, centred on the canvas, over a dark green rectangle the size of
    // the map. Types given no colour here, such as 0 and 5, show that green.
    s_tug.setColor(0x000066);
    g.fillRect(0,0,getWidth(),getHeight());
    int top=getHeight()/2-Map.m_my/2;
    int left=getWidth()/2-Map.m_mx/2;
    s_tug.setColor(0x225511);
    g.fillRect(left,top,Map.m_mx,Map.m_my);
    int bottom=top+Map.m_my-1;
    for(my=0; my<Map.m_my; my=my+1){
      for(mx=0; mx<Map.m_mx; mx=mx+1){
        int typ=getMapTyp(my,mx);
        color=-1;
        switch(typ){
        case 1:
          color=0x99ffff;
          break;
        case 2:
          color=0xddcc66;
          break;
        case 3:
          color=0xaa9933;
          break;
        case 4:
          color=0x449955;
          break;
        case 6:
          color=0x114422;
          break;
        case 7:
          color=0xc0b890;
          break;
        case 8:
          // searchStIndex_myx returns an array, and only its first entry is used; the colour rule
          // matches the station cells in putMap.
          stIndex=Station.searchStIndex_myx(my,mx);
          if(Station.m_PDH[stIndex[0]]<Station.m_PDO[stIndex[0]]){
            minPD=Station.m_PDH[stIndex[0]];
          }else{
            minPD=Station.m_PDO[stIndex[0]];
          }
          if(minPD >= 0){
            color=0xcccccc;
          }else{
            color=minPD*513+0xffff80;
          }
          break;
        case 9:
          color=0xaacccc;
          break;
        case 27:
          color=0xffffff;
          break;
        case 28:
        case 29:
        case 30:
        case 31:
        case 32:
        case 33:
        case 34:
        case 35:
        case 36:
        case 37:
        case 38:
        case 39:
          color=0xbbbbff;
          break;
        case 40:
        case 41:
        case 42:
        case 43:
        case 44:
        case 45:
        case 46:
        case 47:
        case 48:
        case 49:
        case 50:
        case 51:
          color=0xffbbbb;
          break;
        }
        if(color>=0){
          s_tug.setPixel(left+mx,bottom-my,color);
        }
      }
    }
    // Rail ends are in real coordinates. Dividing by m_swa[6] scales them to overview pixels, and
    // y is measured up from the bottom row.
    for(int railIndex=0; railIndex<Rail.size(); railIndex=railIndex+1){
      if(Rail.isValid(railIndex)==0){
        continue;
      }
      // Rail colour priority: with m_sba[12] set and the rail's Heisoku entry holding a train
      // index (m_ti not negative), the rail takes that train's colour. Otherwise m_sba[14] selects
      // getRailColor. Failing both, elevated rails are 0xffeeee and the rest are white.
      if(m_sba[12]!=0 &&Heisoku.m_ti[Rail.m_iHS[railIndex]]>=0){
        lineColor=Train.m_Clr[Heisoku.m_ti[Rail.m_iHS[railIndex]]];
      }else if(m_sba[14]!=0){
        lineColor=getRailColor(railIndex);
      }else if(Rail.isElevated(railIndex)!=0){
        lineColor=0xffeeee;
      }else{
        lineColor=0xffffff;
      }
      s_tug.setColor(lineColor);
      g.drawLine(left+Rail.m_iFX[railIndex]/m_swa[6],bottom-Rail.m_iFY[railIndex]/m_swa[6],left+Rail.m_iTX[railIndex]/m_swa[6],bottom-Rail.m_iTY[railIndex]/m_swa[6]);
    }
    // With m_sba[12] set, every car of each arranged train is plotted as one pixel in its train
    // colour.
    if(m_sba[12]!=0){
      for(int trainIndex=0; trainIndex<Train.size(); trainIndex=trainIndex+1){
        if(Train.isArrange(trainIndex)==0){
          continue;
        }
        s_tug.setColor(Train.m_Clr[trainIndex]);
        for(int rs=0; Train.getRSIndex(trainIndex,rs)>=0; rs=rs+1){
          s_tug.setPixel(left+Train.getRCX(trainIndex,rs)/m_swa[6],bottom-Train.getRCY(trainIndex,rs)/m_swa[6]);
        }
      }
    }
    // The white frame has the size from getPutSizeX and getPutSizeY, centred on m_swa[5] across
    // and m_swa[4] up from the bottom.
    sizeY=getPutSizeY();
    sizeX=getPutSizeX();
    s_tug.setColor(0xffffff);
    g.drawRect(left+m_swa[5]-sizeX/2,bottom-m_swa[4]-sizeY/2,sizeX,sizeY);
    return;
  }
//-------
  public void putTrainRS(int i){
    int j;
    int[] polygon=null;
    // Cars are visited while getRSIndex returns a non-negative index. A car whose anchor falls off
    // the canvas has its stored shape cleared with eraseAS4 instead of being drawn.
    for(j=0; Train.getRSIndex(i,j)>=0; j=j+1){
      int x;
      int y=getPYfromRY(Train.getRCY(i,j))+1;
      x=getSXfromRX(Train.getRCX(i,j))+1;
      if(y<0 || y>=getHeight() || x<0 || x>=getWidth()){
        Train.eraseAS4(i,j);
        continue;
      }
      s_tug.setColor(Train.m_Clr[i]);
      int len;
      // Car length is blockSize times the spec length divided by 200, minus one, with a minimum of
      // 2: a 16-pixel block and spec length 100 give 7. Width is two thirds of the block, and the
      // y velocity is negated because canvas y grows downward.
      if(2>((m_iBlockSize*Train.getSpecLength(i))/200-1)){
        len=2;
      }else{
        len=((m_iBlockSize*Train.getSpecLength(i))/200-1);
      }
      polygon=TUJLib.getPolygon_CenterVectorLenD(y-1,x,-Train.getVY(i,j),Train.getVX(i,j),len,(m_iBlockSize*2)/3);
      s_tug.fillPolygon(polygon);
      // The filled polygon is stored with setAS4. Its first point, the first two values, is then
      // appended so the black outline closes.
      Train.setAS4(i,j,polygon);
      polygon=TUJLib.arrayadd(polygon,polygon[0]);
      polygon=TUJLib.arrayadd(polygon,polygon[1]);
      s_tug.setColor(0x000000);
      s_tug.drawPolyline(polygon);
    }
    int textLen;
    int fillColor,textColor;
    if(g_putTrainRS==null){
      g_putTrainRS=new char[16];
    }
    textLen=0;
    // m_sba[7] labels the train with its one-based number, zero-padded to two digits. m_sba[8]
    // shows a single fixed character for test runs and the take count otherwise. With neither flag
    // set, no label is drawn.
    if(m_sba[7]==1){
      textLen=IntToJString(g_putTrainRS,0,i+1,2,'0');
      fillColor=0;
      textColor=0x1ffffff;
    }else if(m_sba[8]==1){
      if(Train.isTestRun(i)!=0){
        g_putTrainRS[0]='\u8a66';
        textLen=1;
        fillColor=0xffff;
        textColor=0x10000ff;
      }else{
        textLen=IntToJString(g_putTrainRS,0,Train.getTakeP(i),1,'0');
        // Fill follows getTakeRate. Rate 0 gives blue 0x0000ff, rising toward 0xfcfcff at 0x3f.
        // From 0x40 to 0x7f the blue fades down to 0xffff03. From 0x80 the colour runs from
        // 0xfffe00 to red 0xff0000 at 0xff.
        int rate=Train.getTakeRate(i);
        if(rate<0x40){
          fillColor=rate*0x040400+0xff;
        }else if(rate<0x80){
          fillColor=0xffffff-(rate-0x40)*4;
        }else{
          fillColor=(0xff-rate)*0x0200+0xff0000;
        }
        textColor=0x1CCCCCC;
      }
    }else{
      return;
    }
    setFontSmall();
    // The label is placed at the first car, using g_putTrainRS as a reused 16-character buffer.
    s_tug.drawStringEx(g_putTrainRS,0,textLen,getSXfromRX(Train.getRCX(i,0))+1,getPYfromRY(Train.getRCY(i,0))+1,0xffff,0xffff,fillColor,textColor);
    setFontStandard();
  }
//-------
  public float get3DPosY(){
    // Scales the FastMath.sin value of m_swa[3] by 13856.
    float posY=(float)(FastMath.sin(m_swa[3])*13856d);
    return posY;
  }
}
