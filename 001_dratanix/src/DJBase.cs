/*
 * Translates raw key codes into a small set of key constants, tracks which keys are held, and
 * draws and hit-tests two on-screen soft-key labels. Input arrives through wm_keydown and
 * wm_keyup, which look the raw code up in s_sbaDisplay and then update the per-key counters in
 * s_sbaKey and the held-key bitmask s_iKS that getKeypadState returns. The captions live in
 * s_saLabel, slot 0 at the left and slot 1 at the right. Drawing and tap-testing share the same
 * size and position helpers, so a box responds exactly where it is drawn. A tap on a non-null
 * caption is passed to the listener given to setSoftListener, and all state is static and filled
 * in by the static constructor.
 */
namespace dratanix {
public class DJBase : nsj.Object
{
	public static int KEY_0;
	public static int KEY_1;
	public static int KEY_2;
	public static int KEY_3;
	public static int KEY_4;
	public static int KEY_5;
	public static int KEY_6;
	public static int KEY_7;
	public static int KEY_8;
	public static int KEY_9;
	public static int KEY_ASTERISK;
	public static int KEY_POUND;
	public static int KEY_SOFT3;
	public static int KEY_SOFT4;
	public static int KEY_LEFT;
	public static int KEY_UP;
	public static int KEY_RIGHT;
	public static int KEY_DOWN;
	public static int KEY_SELECT;
	public static int KEY_SOFT1;
	public static int KEY_SOFT2;
	public static int MIN_OPTION_KEY;
	public static int KEY_CLEAR;
	public static int MAX_OPTION_KEY;
	public static int KEY_PRESSED_EVENT;
	public static int KEY_RELEASED_EVENT;
	/// <summary>
	/// Per mapped key code, counts key-down messages since the last key-up, stopping at 127;
	/// indexed by the KEY_ value, not the raw code.
	/// </summary>
	public static sbyte[] s_sbaKey;
	/// <summary>
	/// Bitmask of held keys: bit n is set while key code n (below 32) is down.
	/// </summary>
	public static int s_iKS;
	/// <summary>
	/// Pixels by which both labels are lifted above their default row at the bottom edge;
	/// _getLabelY subtracts it.
	/// </summary>
	public static int s_iLabelY;
	/// <summary>
	/// Two captions, index 0 drawn at the left and 1 at the right; a null entry is neither drawn
	/// nor tappable.
	/// </summary>
	public static string[] s_saLabel;
	/// <summary>
	/// Called with the slot index when checkPressSoft finds a hit; it is used without a null check,
	/// so it must be set before any hit can occur.
	/// </summary>
	public static SoftListener s_SoftListener;
	/// <summary>
	/// Maps a raw key code, used as the index, to a KEY_ value, or to -1 for codes that produce no
	/// key.
	/// </summary>
	public static sbyte[] s_sbaDisplay;

	/// <summary>
	/// Returns 0 or 1 for the slot hit, after notifying the listener, or -1. Example with font size
	/// 12, a screen 240 high and s_iLabelY 0: the row spans y 221 to 238 and the left box x 1 to
	/// 40, so (10, 225) returns 0 when slot 0 has a caption.
	/// </summary>
	public static int checkPressSoft(float x, float y){
		int lb, rb;
		int t = _getLabelY();
		int h = _getLabelH();
		// Both boxes sit on the same row, so the vertical test is done once for both.
		if(t <= y && y < t+h){
			int w = _getLabelW();
			// _getLabelX(1) returns 1, the left box, which holds slot 0.
			rb = _getLabelX(1);
			if(s_saLabel[0] != null && rb <= x && x < rb+w){
				s_SoftListener._pressSoft(0);
				return 0;
			}else{
				// The right box starts at screen width minus three font sizes; slot 1 is tested
				// only when slot 0 missed.
				lb = _getLabelX(-1);
				if(s_saLabel[1] != null && lb <= x && x < lb+w){
					s_SoftListener._pressSoft(1);
					return 1;
				}
			}
		}
		return -1;
	}
	public static void setSoftListener(SoftListener listener){
		s_SoftListener = listener;
	}
	/// <summary>
	/// Paints one box at (x, y): a fill of the full box, a one-pixel line along its top inside
	/// edge, then an inner fill inset by one pixel at the sides, two at the top and one at the
	/// bottom, and last the text.
	/// </summary>
	public static unsafe void _drawLabel(string str, int x, int y){
		int w;
		Font f=null;
		w=_getLabelW();
		int h=_getLabelH();
		solvevan.GrphBase.s_gi.fillRect(x,y,w,h,-16777216);
		solvevan.GrphBase.s_gi.drawLine(x+1,y+1,w-2+x,y+1,1,-10066330);
		solvevan.GrphBase.s_gi.fillRect(x+1,y+2,w-2,h-3,-15658735);
		f=Font._getFont(1879048448);
		// Centres the text in the box less two pixels of margin each side: with w 40 and text 20
		// wide it starts at x + 2 + 8 = x + 10. Text wider than w - 4 starts left of x + 2.
		solvevan.GrphGDI.drawString(str,x+2+(w-4-f.getBBoxWidth(str))/2,y+3,0xffffffu,(void*)f.m_hf);
	}
	/// <summary>
	/// Here x picks the side, not a pixel: zero or more is used as the left coordinate, any
	/// negative value means the right box; a null caption draws nothing.
	/// </summary>
	public static void _drawLabel(string str, int x){
		if(str != null)
			_drawLabel(str,_getLabelX(x),_getLabelY());
	}
	/// <summary>
	/// Draws slot 0 at x 1 and slot 1 at the right, the same boxes checkPressSoft tests.
	/// </summary>
	public static void _drawLabel(){
		_drawLabel(s_saLabel[0],1);
		_drawLabel(s_saLabel[1],-1);
	}
	/// <summary>
	/// Box height is the font size plus 6, e.g. 18 for size 12.
	/// </summary>
	public static int _getLabelH(){
		int lh=_getLabelSize()+6;
		return lh;
	}
	/// <summary>
	/// Box width is three font sizes plus 4, e.g. 40 for size 12.
	/// </summary>
	public static int _getLabelW(){
		int lw=_getLabelSize()*3+4;
		return lw;
	}
	/// <summary>
	/// A negative x gives the right box at screen width minus three font sizes, e.g. 240 - 36 =
	/// 204.
	/// </summary>
	public static int _getLabelX(int x){
		int lx;
		if(x >= 0){
			lx=x;
		}else{
			lx=solvevan.GrphBase.s_gi.getWidth()-_getLabelSize()*3;
		}
		return lx;
	}
	/// <summary>
	/// Top of the label row: screen height less font size, 7 pixels and s_iLabelY, e.g. 240 - 12 -
	/// 7 - 0 = 221.
	/// </summary>
	public static int _getLabelY(){
		int ly=solvevan.GrphBase.s_gi.getHeight()-_getLabelSize()-7-s_iLabelY;
		return ly;
	}
	/// <summary>
	/// Every label measurement comes from this one font size, so a different font resizes and moves
	/// both boxes together.
	/// </summary>
	public static int _getLabelSize(){
		int ls=Font._getSize(1879048448);
		return ls;
	}
	/// <summary>
	/// Returns the mask kept by wm_keydown and wm_keyup, e.g. 6 while keys 1 and 2 are both down.
	/// </summary>
	public static int getKeypadState(){
		int cs=s_iKS;
		return cs;
	}
	/// <summary>
	/// Rewrites s_sbaDisplay in three passes. Entries 1 to 3 are first parked as -11 to -13, then 7
	/// to 9 become 1 to 3, then the parked values become 7 to 9. Parking keeps the two groups from
	/// overwriting each other, and stays clear of -1, which in the table means "no key".
	/// </summary>
	public static void reverseTenkey(){
		// Entries holding 4 to 6, other codes or -1 are left alone, and since only 1-3 and 7-9
		// trade places, a second call restores the table.
		int i;
		for(i=s_sbaDisplay.Length-1;i>=0;i--)
		{
			if(s_sbaDisplay[i] == (sbyte)1)
			{
				s_sbaDisplay[i]=(sbyte)-11;
			}else if(s_sbaDisplay[i] == (sbyte)2)
				{
				s_sbaDisplay[i]=(sbyte)-12;
			}else if(s_sbaDisplay[i] == (sbyte)3)
				{
				s_sbaDisplay[i]=(sbyte)-13;
			}
		}
		for(i=s_sbaDisplay.Length-1;i>=0;i--)
		{
			if(s_sbaDisplay[i] == (sbyte)7)
			{
				s_sbaDisplay[i]=(sbyte)1;
			}else if(s_sbaDisplay[i] == (sbyte)8)
				{
				s_sbaDisplay[i]=(sbyte)2;
			}else if(s_sbaDisplay[i] == (sbyte)9)
				{
				s_sbaDisplay[i]=(sbyte)3;
			}
		}
		// This pass must come last: restoring the parked entries before the second pass would make
		// them 7 to 9, which that pass would turn straight back into 1 to 3.
		for(i=s_sbaDisplay.Length-1;i>=0;i--)
		{
			if(s_sbaDisplay[i] == (sbyte)-11)
			{
				s_sbaDisplay[i]=(sbyte)7;
			}else if(s_sbaDisplay[i] == (sbyte)-12)
				{
				s_sbaDisplay[i]=(sbyte)8;
			}else if(s_sbaDisplay[i] == (sbyte)-13)
				{
				s_sbaDisplay[i]=(sbyte)9;
			}
		}
	}
	/// <summary>
	/// key is the slot, 0 for left and 1 for right; any other value falls outside the two-entry
	/// array and throws. Passing null hides that label and switches off its hit area.
	/// </summary>
	public static void setSoftLabel(int key,string label){
		s_saLabel[key]=label;
	}
	/// <summary>
	/// Returns the KEY_ value only for the first press since the last release; unmapped codes,
	/// codes from 512 up and repeats return -1. Example: raw 82 maps to 0, so the first call
	/// returns 0 and a second call before any key-up returns -1.
	/// </summary>
	public static int wm_keydown(int lp){
		if(lp >= s_sbaDisplay.Length)
			return -1;
		// The table value indexes s_sbaKey; the largest value stored is 32, inside its 63 entries.
		int re=s_sbaDisplay[lp];
		if(re < 0)
			return -1;
		// The held bit is set on every press, including repeats, so the mask stays right even when
		// a release is missed. Keys from 32 (KEY_CLEAR) have no bit: 1 << 32 would be bit 0.
		s_iKS |= re < 32 ? 1 << re : 0;
		// Stopping at 127, the sbyte maximum, keeps long auto-repeat from wrapping the counter
		// round to negative values and on to 1, which would report a fresh press.
		if(s_sbaKey[re] < 127)
			s_sbaKey[re]++;
		if(s_sbaKey[re] == 1){
			return re;
		}else{
			return -1;
		}
	}
	/// <summary>
	/// Clears the held bit, resets the counter so the next key-down reports again, and returns the
	/// KEY_ value even if no press was seen; unmapped codes and codes from 512 up return -1.
	/// </summary>
	public static int wm_keyup(int lp){
		if(lp >= s_sbaDisplay.Length)
			return -1;
		int re=s_sbaDisplay[lp];
		if(re < 0)
			return -1;
		// For codes below 32 this clears bit re; for KEY_CLEAR the mask is 0, its complement is
		// all ones, and s_iKS is unchanged.
		s_iKS &= s_iKS & ~(re < 32 ? 1 << re : 0);
		s_sbaKey[re]=0;
		return re;
	}
	public DJBase(){
	}
	/// <summary>
	/// Runs once before any static member is used, so the constants, both arrays and the lookup
	/// table are ready for the first key or draw call.
	/// </summary>
	static DJBase(){
		KEY_RELEASED_EVENT=1;
		KEY_PRESSED_EVENT=0;
		MAX_OPTION_KEY=63;
		KEY_CLEAR=32;
		MIN_OPTION_KEY=26;
		KEY_SOFT2=22;
		KEY_SOFT1=21;
		KEY_SELECT=20;
		KEY_DOWN=19;
		KEY_RIGHT=18;
		KEY_UP=17;
		KEY_LEFT=16;
		KEY_SOFT4=13;
		KEY_SOFT3=12;
		KEY_POUND=11;
		KEY_ASTERISK=10;
		KEY_9=9;
		KEY_8=8;
		KEY_7=7;
		KEY_6=6;
		KEY_5=5;
		KEY_4=4;
		KEY_3=3;
		KEY_2=2;
		KEY_1=1;
		KEY_0=0;
		// One counter per key code 0 to 62; s_saLabel starts with both captions null, so nothing
		// is drawn or tappable until setSoftLabel is called.
		s_sbaKey=new sbyte[63];
		s_saLabel=new string[2];
		// All 512 entries are assigned below; -1 marks raw codes with no key, and several raw
		// codes can share a key, e.g. 28, 44 and 284 all give KEY_SELECT (20).
		s_sbaDisplay=new sbyte[512];
		s_sbaDisplay[0]=-1;
		s_sbaDisplay[1]=0;
		s_sbaDisplay[2]=-1;
		s_sbaDisplay[3]=-1;
		s_sbaDisplay[4]=11;
		s_sbaDisplay[5]=-1;
		s_sbaDisplay[6]=-1;
		s_sbaDisplay[7]=-1;
		s_sbaDisplay[8]=-1;
		s_sbaDisplay[9]=-1;
		s_sbaDisplay[10]=-1;
		s_sbaDisplay[11]=-1;
		s_sbaDisplay[12]=-1;
		s_sbaDisplay[13]=-1;
		s_sbaDisplay[14]=-1;
		s_sbaDisplay[15]=-1;
		s_sbaDisplay[16]=-1;
		s_sbaDisplay[17]=-1;
		s_sbaDisplay[18]=-1;
		s_sbaDisplay[19]=-1;
		s_sbaDisplay[20]=-1;
		s_sbaDisplay[21]=-1;
		s_sbaDisplay[22]=-1;
		s_sbaDisplay[23]=-1;
		s_sbaDisplay[24]=-1;
		s_sbaDisplay[25]=-1;
		s_sbaDisplay[26]=-1;
		s_sbaDisplay[27]=-1;
		s_sbaDisplay[28]=20;
		s_sbaDisplay[29]=-1;
		s_sbaDisplay[30]=-1;
		s_sbaDisplay[31]=-1;
		s_sbaDisplay[32]=-1;
		s_sbaDisplay[33]=-1;
		s_sbaDisplay[34]=-1;
		s_sbaDisplay[35]=-1;
		s_sbaDisplay[36]=-1;
		s_sbaDisplay[37]=-1;
		s_sbaDisplay[38]=-1;
		s_sbaDisplay[39]=-1;
		s_sbaDisplay[40]=10;
		s_sbaDisplay[41]=-1;
		s_sbaDisplay[42]=-1;
		s_sbaDisplay[43]=-1;
		s_sbaDisplay[44]=20;
		s_sbaDisplay[45]=21;
		s_sbaDisplay[46]=-1;
		s_sbaDisplay[47]=-1;
		s_sbaDisplay[48]=-1;
		s_sbaDisplay[49]=-1;
		s_sbaDisplay[50]=-1;
		s_sbaDisplay[51]=-1;
		s_sbaDisplay[52]=-1;
		s_sbaDisplay[53]=-1;
		s_sbaDisplay[54]=-1;
		s_sbaDisplay[55]=10;
		s_sbaDisplay[56]=-1;
		s_sbaDisplay[57]=-1;
		s_sbaDisplay[58]=-1;
		s_sbaDisplay[59]=1;
		s_sbaDisplay[60]=2;
		s_sbaDisplay[61]=3;
		s_sbaDisplay[62]=4;
		s_sbaDisplay[63]=5;
		s_sbaDisplay[64]=6;
		s_sbaDisplay[65]=7;
		s_sbaDisplay[66]=8;
		s_sbaDisplay[67]=9;
		s_sbaDisplay[68]=10;
		s_sbaDisplay[69]=-1;
		s_sbaDisplay[70]=-1;
		// Raw codes 71 to 73, 75 to 77 and 79 to 81 give 7-9, 4-6 and 1-3; after reverseTenkey the
		// first and last runs trade values, as do 59 to 61 and 65 to 67.
		s_sbaDisplay[71]=7;
		s_sbaDisplay[72]=8;
		s_sbaDisplay[73]=9;
		s_sbaDisplay[74]=11;
		s_sbaDisplay[75]=4;
		s_sbaDisplay[76]=5;
		s_sbaDisplay[77]=6;
		s_sbaDisplay[78]=22;
		s_sbaDisplay[79]=1;
		s_sbaDisplay[80]=2;
		s_sbaDisplay[81]=3;
		s_sbaDisplay[82]=0;
		s_sbaDisplay[83]=-1;
		s_sbaDisplay[84]=-1;
		s_sbaDisplay[85]=-1;
		s_sbaDisplay[86]=-1;
		s_sbaDisplay[87]=11;
		s_sbaDisplay[88]=32;
		s_sbaDisplay[89]=-1;
		s_sbaDisplay[90]=-1;
		s_sbaDisplay[91]=-1;
		s_sbaDisplay[92]=-1;
		s_sbaDisplay[93]=-1;
		s_sbaDisplay[94]=-1;
		s_sbaDisplay[95]=-1;
		s_sbaDisplay[96]=-1;
		s_sbaDisplay[97]=-1;
		s_sbaDisplay[98]=-1;
		s_sbaDisplay[99]=-1;
		s_sbaDisplay[100]=-1;
		s_sbaDisplay[101]=-1;
		s_sbaDisplay[102]=-1;
		s_sbaDisplay[103]=-1;
		s_sbaDisplay[104]=-1;
		s_sbaDisplay[105]=-1;
		s_sbaDisplay[106]=-1;
		s_sbaDisplay[107]=-1;
		s_sbaDisplay[108]=-1;
		s_sbaDisplay[109]=-1;
		s_sbaDisplay[110]=-1;
		s_sbaDisplay[111]=-1;
		s_sbaDisplay[112]=-1;
		s_sbaDisplay[113]=-1;
		s_sbaDisplay[114]=-1;
		s_sbaDisplay[115]=-1;
		s_sbaDisplay[116]=-1;
		s_sbaDisplay[117]=-1;
		s_sbaDisplay[118]=-1;
		s_sbaDisplay[119]=-1;
		s_sbaDisplay[120]=-1;
		s_sbaDisplay[121]=-1;
		s_sbaDisplay[122]=-1;
		s_sbaDisplay[123]=-1;
		s_sbaDisplay[124]=-1;
		s_sbaDisplay[125]=-1;
		s_sbaDisplay[126]=-1;
		s_sbaDisplay[127]=-1;
		s_sbaDisplay[128]=-1;
		s_sbaDisplay[129]=-1;
		s_sbaDisplay[130]=-1;
		s_sbaDisplay[131]=-1;
		s_sbaDisplay[132]=-1;
		s_sbaDisplay[133]=-1;
		s_sbaDisplay[134]=-1;
		s_sbaDisplay[135]=-1;
		s_sbaDisplay[136]=-1;
		s_sbaDisplay[137]=-1;
		s_sbaDisplay[138]=-1;
		s_sbaDisplay[139]=-1;
		s_sbaDisplay[140]=-1;
		s_sbaDisplay[141]=-1;
		s_sbaDisplay[142]=-1;
		s_sbaDisplay[143]=-1;
		s_sbaDisplay[144]=-1;
		s_sbaDisplay[145]=-1;
		s_sbaDisplay[146]=-1;
		s_sbaDisplay[147]=-1;
		s_sbaDisplay[148]=-1;
		s_sbaDisplay[149]=-1;
		s_sbaDisplay[150]=-1;
		s_sbaDisplay[151]=-1;
		s_sbaDisplay[152]=-1;
		s_sbaDisplay[153]=-1;
		s_sbaDisplay[154]=-1;
		s_sbaDisplay[155]=-1;
		s_sbaDisplay[156]=-1;
		s_sbaDisplay[157]=-1;
		s_sbaDisplay[158]=-1;
		s_sbaDisplay[159]=-1;
		s_sbaDisplay[160]=-1;
		s_sbaDisplay[161]=-1;
		s_sbaDisplay[162]=-1;
		s_sbaDisplay[163]=-1;
		s_sbaDisplay[164]=-1;
		s_sbaDisplay[165]=-1;
		s_sbaDisplay[166]=-1;
		s_sbaDisplay[167]=-1;
		s_sbaDisplay[168]=-1;
		s_sbaDisplay[169]=-1;
		s_sbaDisplay[170]=-1;
		s_sbaDisplay[171]=-1;
		s_sbaDisplay[172]=-1;
		s_sbaDisplay[173]=-1;
		s_sbaDisplay[174]=-1;
		s_sbaDisplay[175]=-1;
		s_sbaDisplay[176]=-1;
		s_sbaDisplay[177]=-1;
		s_sbaDisplay[178]=-1;
		s_sbaDisplay[179]=-1;
		s_sbaDisplay[180]=-1;
		s_sbaDisplay[181]=-1;
		s_sbaDisplay[182]=-1;
		s_sbaDisplay[183]=-1;
		s_sbaDisplay[184]=-1;
		s_sbaDisplay[185]=-1;
		s_sbaDisplay[186]=-1;
		s_sbaDisplay[187]=-1;
		s_sbaDisplay[188]=-1;
		s_sbaDisplay[189]=-1;
		s_sbaDisplay[190]=-1;
		s_sbaDisplay[191]=-1;
		s_sbaDisplay[192]=-1;
		s_sbaDisplay[193]=-1;
		s_sbaDisplay[194]=-1;
		s_sbaDisplay[195]=-1;
		s_sbaDisplay[196]=-1;
		s_sbaDisplay[197]=-1;
		s_sbaDisplay[198]=-1;
		s_sbaDisplay[199]=-1;
		s_sbaDisplay[200]=-1;
		s_sbaDisplay[201]=-1;
		s_sbaDisplay[202]=-1;
		s_sbaDisplay[203]=-1;
		s_sbaDisplay[204]=-1;
		s_sbaDisplay[205]=-1;
		s_sbaDisplay[206]=-1;
		s_sbaDisplay[207]=-1;
		s_sbaDisplay[208]=-1;
		s_sbaDisplay[209]=-1;
		s_sbaDisplay[210]=-1;
		s_sbaDisplay[211]=-1;
		s_sbaDisplay[212]=-1;
		s_sbaDisplay[213]=-1;
		s_sbaDisplay[214]=-1;
		s_sbaDisplay[215]=-1;
		s_sbaDisplay[216]=-1;
		s_sbaDisplay[217]=-1;
		s_sbaDisplay[218]=-1;
		s_sbaDisplay[219]=-1;
		s_sbaDisplay[220]=-1;
		s_sbaDisplay[221]=-1;
		s_sbaDisplay[222]=-1;
		s_sbaDisplay[223]=-1;
		s_sbaDisplay[224]=-1;
		s_sbaDisplay[225]=-1;
		s_sbaDisplay[226]=-1;
		s_sbaDisplay[227]=-1;
		s_sbaDisplay[228]=-1;
		s_sbaDisplay[229]=-1;
		s_sbaDisplay[230]=-1;
		s_sbaDisplay[231]=-1;
		s_sbaDisplay[232]=-1;
		s_sbaDisplay[233]=-1;
		s_sbaDisplay[234]=-1;
		s_sbaDisplay[235]=-1;
		s_sbaDisplay[236]=-1;
		s_sbaDisplay[237]=-1;
		s_sbaDisplay[238]=-1;
		s_sbaDisplay[239]=-1;
		s_sbaDisplay[240]=-1;
		s_sbaDisplay[241]=-1;
		s_sbaDisplay[242]=-1;
		s_sbaDisplay[243]=-1;
		s_sbaDisplay[244]=-1;
		s_sbaDisplay[245]=-1;
		s_sbaDisplay[246]=-1;
		s_sbaDisplay[247]=-1;
		s_sbaDisplay[248]=-1;
		s_sbaDisplay[249]=-1;
		s_sbaDisplay[250]=-1;
		s_sbaDisplay[251]=-1;
		s_sbaDisplay[252]=-1;
		s_sbaDisplay[253]=-1;
		s_sbaDisplay[254]=-1;
		s_sbaDisplay[255]=-1;
		s_sbaDisplay[256]=-1;
		s_sbaDisplay[257]=-1;
		s_sbaDisplay[258]=-1;
		s_sbaDisplay[259]=-1;
		s_sbaDisplay[260]=-1;
		s_sbaDisplay[261]=-1;
		s_sbaDisplay[262]=-1;
		s_sbaDisplay[263]=-1;
		s_sbaDisplay[264]=-1;
		s_sbaDisplay[265]=-1;
		s_sbaDisplay[266]=-1;
		s_sbaDisplay[267]=-1;
		s_sbaDisplay[268]=-1;
		s_sbaDisplay[269]=-1;
		s_sbaDisplay[270]=-1;
		s_sbaDisplay[271]=-1;
		s_sbaDisplay[272]=-1;
		s_sbaDisplay[273]=-1;
		s_sbaDisplay[274]=-1;
		s_sbaDisplay[275]=-1;
		s_sbaDisplay[276]=-1;
		s_sbaDisplay[277]=-1;
		s_sbaDisplay[278]=-1;
		s_sbaDisplay[279]=-1;
		s_sbaDisplay[280]=-1;
		s_sbaDisplay[281]=-1;
		s_sbaDisplay[282]=-1;
		s_sbaDisplay[283]=-1;
		s_sbaDisplay[284]=20;
		s_sbaDisplay[285]=-1;
		s_sbaDisplay[286]=-1;
		s_sbaDisplay[287]=-1;
		s_sbaDisplay[288]=-1;
		s_sbaDisplay[289]=-1;
		s_sbaDisplay[290]=-1;
		s_sbaDisplay[291]=-1;
		s_sbaDisplay[292]=-1;
		s_sbaDisplay[293]=-1;
		s_sbaDisplay[294]=-1;
		s_sbaDisplay[295]=-1;
		s_sbaDisplay[296]=-1;
		s_sbaDisplay[297]=-1;
		s_sbaDisplay[298]=-1;
		s_sbaDisplay[299]=-1;
		s_sbaDisplay[300]=-1;
		s_sbaDisplay[301]=-1;
		s_sbaDisplay[302]=-1;
		s_sbaDisplay[303]=-1;
		s_sbaDisplay[304]=-1;
		s_sbaDisplay[305]=-1;
		s_sbaDisplay[306]=-1;
		s_sbaDisplay[307]=-1;
		s_sbaDisplay[308]=-1;
		// 45 and 309 both give KEY_SOFT1 (21), while 78 is the only raw code giving KEY_SOFT2 and
		// 88 the only one giving KEY_CLEAR.
		s_sbaDisplay[309]=21;
		s_sbaDisplay[310]=-1;
		s_sbaDisplay[311]=-1;
		s_sbaDisplay[312]=-1;
		s_sbaDisplay[313]=-1;
		s_sbaDisplay[314]=-1;
		s_sbaDisplay[315]=-1;
		s_sbaDisplay[316]=-1;
		s_sbaDisplay[317]=-1;
		s_sbaDisplay[318]=-1;
		s_sbaDisplay[319]=-1;
		s_sbaDisplay[320]=-1;
		s_sbaDisplay[321]=-1;
		s_sbaDisplay[322]=-1;
		s_sbaDisplay[323]=-1;
		s_sbaDisplay[324]=-1;
		s_sbaDisplay[325]=-1;
		s_sbaDisplay[326]=-1;
		s_sbaDisplay[327]=-1;
		// Raw codes 328, 331, 333 and 336 give KEY_UP, KEY_LEFT, KEY_RIGHT and KEY_DOWN.
		s_sbaDisplay[328]=17;
		s_sbaDisplay[329]=-1;
		s_sbaDisplay[330]=-1;
		s_sbaDisplay[331]=16;
		s_sbaDisplay[332]=-1;
		s_sbaDisplay[333]=18;
		s_sbaDisplay[334]=-1;
		s_sbaDisplay[335]=-1;
		s_sbaDisplay[336]=19;
		s_sbaDisplay[337]=-1;
		s_sbaDisplay[338]=-1;
		s_sbaDisplay[339]=-1;
		s_sbaDisplay[340]=-1;
		s_sbaDisplay[341]=-1;
		s_sbaDisplay[342]=-1;
		s_sbaDisplay[343]=-1;
		s_sbaDisplay[344]=-1;
		s_sbaDisplay[345]=-1;
		s_sbaDisplay[346]=-1;
		s_sbaDisplay[347]=-1;
		s_sbaDisplay[348]=-1;
		s_sbaDisplay[349]=-1;
		s_sbaDisplay[350]=-1;
		s_sbaDisplay[351]=-1;
		s_sbaDisplay[352]=-1;
		s_sbaDisplay[353]=-1;
		s_sbaDisplay[354]=-1;
		s_sbaDisplay[355]=-1;
		s_sbaDisplay[356]=-1;
		s_sbaDisplay[357]=-1;
		s_sbaDisplay[358]=-1;
		s_sbaDisplay[359]=-1;
		s_sbaDisplay[360]=-1;
		s_sbaDisplay[361]=-1;
		s_sbaDisplay[362]=-1;
		s_sbaDisplay[363]=-1;
		s_sbaDisplay[364]=-1;
		s_sbaDisplay[365]=-1;
		s_sbaDisplay[366]=-1;
		s_sbaDisplay[367]=-1;
		s_sbaDisplay[368]=-1;
		s_sbaDisplay[369]=-1;
		s_sbaDisplay[370]=-1;
		s_sbaDisplay[371]=-1;
		s_sbaDisplay[372]=-1;
		s_sbaDisplay[373]=-1;
		s_sbaDisplay[374]=-1;
		s_sbaDisplay[375]=-1;
		s_sbaDisplay[376]=-1;
		s_sbaDisplay[377]=-1;
		s_sbaDisplay[378]=-1;
		s_sbaDisplay[379]=-1;
		s_sbaDisplay[380]=-1;
		s_sbaDisplay[381]=-1;
		s_sbaDisplay[382]=-1;
		s_sbaDisplay[383]=-1;
		s_sbaDisplay[384]=-1;
		s_sbaDisplay[385]=-1;
		s_sbaDisplay[386]=-1;
		s_sbaDisplay[387]=-1;
		s_sbaDisplay[388]=-1;
		s_sbaDisplay[389]=-1;
		s_sbaDisplay[390]=-1;
		s_sbaDisplay[391]=-1;
		s_sbaDisplay[392]=-1;
		s_sbaDisplay[393]=-1;
		s_sbaDisplay[394]=-1;
		s_sbaDisplay[395]=-1;
		s_sbaDisplay[396]=-1;
		s_sbaDisplay[397]=-1;
		s_sbaDisplay[398]=-1;
		s_sbaDisplay[399]=-1;
		s_sbaDisplay[400]=-1;
		s_sbaDisplay[401]=-1;
		s_sbaDisplay[402]=-1;
		s_sbaDisplay[403]=-1;
		s_sbaDisplay[404]=-1;
		s_sbaDisplay[405]=-1;
		s_sbaDisplay[406]=-1;
		s_sbaDisplay[407]=-1;
		s_sbaDisplay[408]=-1;
		s_sbaDisplay[409]=-1;
		s_sbaDisplay[410]=-1;
		s_sbaDisplay[411]=-1;
		s_sbaDisplay[412]=-1;
		s_sbaDisplay[413]=-1;
		s_sbaDisplay[414]=-1;
		s_sbaDisplay[415]=-1;
		s_sbaDisplay[416]=-1;
		s_sbaDisplay[417]=-1;
		s_sbaDisplay[418]=-1;
		s_sbaDisplay[419]=-1;
		s_sbaDisplay[420]=-1;
		s_sbaDisplay[421]=-1;
		s_sbaDisplay[422]=-1;
		s_sbaDisplay[423]=-1;
		s_sbaDisplay[424]=-1;
		s_sbaDisplay[425]=-1;
		s_sbaDisplay[426]=-1;
		s_sbaDisplay[427]=-1;
		s_sbaDisplay[428]=-1;
		s_sbaDisplay[429]=-1;
		s_sbaDisplay[430]=-1;
		s_sbaDisplay[431]=-1;
		s_sbaDisplay[432]=-1;
		s_sbaDisplay[433]=-1;
		s_sbaDisplay[434]=-1;
		s_sbaDisplay[435]=-1;
		s_sbaDisplay[436]=-1;
		s_sbaDisplay[437]=-1;
		s_sbaDisplay[438]=-1;
		s_sbaDisplay[439]=-1;
		s_sbaDisplay[440]=-1;
		s_sbaDisplay[441]=-1;
		s_sbaDisplay[442]=-1;
		s_sbaDisplay[443]=-1;
		s_sbaDisplay[444]=-1;
		s_sbaDisplay[445]=-1;
		s_sbaDisplay[446]=-1;
		s_sbaDisplay[447]=-1;
		s_sbaDisplay[448]=-1;
		s_sbaDisplay[449]=-1;
		s_sbaDisplay[450]=-1;
		s_sbaDisplay[451]=-1;
		s_sbaDisplay[452]=-1;
		s_sbaDisplay[453]=-1;
		s_sbaDisplay[454]=-1;
		s_sbaDisplay[455]=-1;
		s_sbaDisplay[456]=-1;
		s_sbaDisplay[457]=-1;
		s_sbaDisplay[458]=-1;
		s_sbaDisplay[459]=-1;
		s_sbaDisplay[460]=-1;
		s_sbaDisplay[461]=-1;
		s_sbaDisplay[462]=-1;
		s_sbaDisplay[463]=-1;
		s_sbaDisplay[464]=-1;
		s_sbaDisplay[465]=-1;
		s_sbaDisplay[466]=-1;
		s_sbaDisplay[467]=-1;
		s_sbaDisplay[468]=-1;
		s_sbaDisplay[469]=-1;
		s_sbaDisplay[470]=-1;
		s_sbaDisplay[471]=-1;
		s_sbaDisplay[472]=-1;
		s_sbaDisplay[473]=-1;
		s_sbaDisplay[474]=-1;
		s_sbaDisplay[475]=-1;
		s_sbaDisplay[476]=-1;
		s_sbaDisplay[477]=-1;
		s_sbaDisplay[478]=-1;
		s_sbaDisplay[479]=-1;
		s_sbaDisplay[480]=-1;
		s_sbaDisplay[481]=-1;
		s_sbaDisplay[482]=-1;
		s_sbaDisplay[483]=-1;
		s_sbaDisplay[484]=-1;
		s_sbaDisplay[485]=-1;
		s_sbaDisplay[486]=-1;
		s_sbaDisplay[487]=-1;
		s_sbaDisplay[488]=-1;
		s_sbaDisplay[489]=-1;
		s_sbaDisplay[490]=-1;
		s_sbaDisplay[491]=-1;
		s_sbaDisplay[492]=-1;
		s_sbaDisplay[493]=-1;
		s_sbaDisplay[494]=-1;
		s_sbaDisplay[495]=-1;
		s_sbaDisplay[496]=-1;
		s_sbaDisplay[497]=-1;
		s_sbaDisplay[498]=-1;
		s_sbaDisplay[499]=-1;
		s_sbaDisplay[500]=-1;
		s_sbaDisplay[501]=-1;
		s_sbaDisplay[502]=-1;
		s_sbaDisplay[503]=-1;
		s_sbaDisplay[504]=-1;
		s_sbaDisplay[505]=-1;
		s_sbaDisplay[506]=-1;
		s_sbaDisplay[507]=-1;
		s_sbaDisplay[508]=-1;
		s_sbaDisplay[509]=-1;
		s_sbaDisplay[510]=-1;
		s_sbaDisplay[511]=-1;
	}
}
}
