/*
 * Adapts a keypad-style application API to a Windows window. Display holds the current Frame and
 * turns key and paint messages into Canvas calls. IApplication and IApplicationEx keep the running
 * application in static fields and pass mouse and wheel messages on to it. Timer drives the
 * multimedia timer, and DJLib draws and hit-tests a centred three-button dialog. Order matters:
 * setCurrent must run before the Display handlers, which use _s_frame without a null check.
 * getDJFont builds the font cache on first use and wm_size discards it. The dialog geometry
 * helpers read s_fontT, which drawDialog assigns.
 */
using System;
using System.Runtime.CompilerServices;

namespace dratanix {
	public class Display : nsj.Object {
		/// <summary>
		/// The KEY_* codes have no initializers; the static constructor below assigns them: digits
		/// 0-9, then 10-13 and 16-22 for the other keys.
		/// </summary>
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
		/// <summary>
		/// MIN_OPTION_KEY (26) and MAX_OPTION_KEY (63) bound a range that KEY_CLEAR (32) lies
		/// inside.
		/// </summary>
		public static int MIN_OPTION_KEY;
		public static int KEY_CLEAR;
		public static int MAX_OPTION_KEY;
		/// <summary>
		/// These match the literals 0 and 1 that _wm_keydown and _wm_keyup pass as the first
		/// argument of processEvent.
		/// </summary>
		public static int KEY_PRESSED_EVENT;
		public static int KEY_RELEASED_EVENT;
		/// <summary>
		/// Every handler below casts this to Canvas, so whatever setCurrent installs must be a
		/// Canvas or the cast throws.
		/// </summary>
		public static Frame _s_frame;
		public static int getHeight() {
			int height = solvevan.TUBase.s_getHeight();
			return height;
		}
		public static int getWidth() {
			int width = solvevan.TUBase.s_getWidth();
			return width;
		}
		/// <summary>
		/// Besides storing the frame, this registers it with DJBase as the soft-key listener, so
		/// soft-key presses reach the new frame too.
		/// </summary>
		public static void setCurrent(Frame frame) {
			_s_frame = frame;
			DJBase.setSoftListener((Canvas)(object)_s_frame);
		}
		/// <summary>
		/// DJBase.wm_keydown maps the message parameter to a key code; a negative result means an
		/// unmapped key, and the message is dropped.
		/// </summary>
		public static void _wm_keydown(int lp) {
			int key = DJBase.wm_keydown(lp);
			if (key >= 0) {
				((Canvas)(object)_s_frame).processEvent(0, key);
			}
		}
		public static void _wm_keyup(int lp) {
			int key = DJBase.wm_keyup(lp);
			if (key >= 0) {
				((Canvas)(object)_s_frame).processEvent(1, key);
			}
		}
		/// <summary>
		/// The device context is handed to TUBase before the canvas paints, so drawing done through
		/// TUBase targets this DC.
		/// </summary>
		public static unsafe void _wm_paint(void* hDC) {
			solvevan.TUBase.setHDC(hDC);
			((Canvas)(object)_s_frame)._wm_paint(hDC);
		}
		static Display() {
			Display.KEY_RELEASED_EVENT = 1;
			Display.KEY_PRESSED_EVENT = 0;
			Display.MAX_OPTION_KEY = 63;
			Display.KEY_CLEAR = 32;
			Display.MIN_OPTION_KEY = 26;
			Display.KEY_SOFT2 = 22;
			Display.KEY_SOFT1 = 21;
			Display.KEY_SELECT = 20;
			Display.KEY_DOWN = 19;
			Display.KEY_RIGHT = 18;
			Display.KEY_UP = 17;
			Display.KEY_LEFT = 16;
			Display.KEY_SOFT4 = 13;
			Display.KEY_SOFT3 = 12;
			Display.KEY_POUND = 11;
			Display.KEY_ASTERISK = 10;
			Display.KEY_9 = 9;
			Display.KEY_8 = 8;
			Display.KEY_7 = 7;
			Display.KEY_6 = 6;
			Display.KEY_5 = 5;
			Display.KEY_4 = 4;
			Display.KEY_3 = 3;
			Display.KEY_2 = 2;
			Display.KEY_1 = 1;
			Display.KEY_0 = 0;
			return;
		}
		public Display() {}
	}
	public abstract class IApplication : nsj.Object {
		/// <summary>
		/// DJLibNet.launch passes this value; launch itself ignores the target argument.
		/// </summary>
		public static int LAUNCH_BROWSER = 1;
		public static IApplication s_ia;
		public abstract void start();
		public static IApplication getCurrentApp() {
			IApplication app = IApplication.s_ia;
			return app;
		}
		/// <summary>
		/// Only args[0] is used, so args must hold at least one element.
		/// </summary>
		public void launch( int target,  string[] args) {
			solvevan.TUBase.launch(args[0]);
		}
		public unsafe void terminate() {
			// Sends message 2 (WM_DESTROY in Win32) to the host window, which closes the
			// application.
			Module1.SendMessage((HWND__*)solvevan.TUBase.getHWND(), 2U, 0U, 0);
		}
		public static unsafe void _wm_paint(void* hDC) {
			Display._wm_paint(hDC);
		}
		public IApplication() {}
	}
	public partial class Timer {
		/// <summary>
		/// start reads these three fields each time it runs, so the setters must be called before
		/// start.
		/// </summary>
		public TimerListener m_listener;
		public byte m_repeat;
		public int m_time;
		public void setListener(TimerListener listener) {
			m_listener = listener;
		}
		public void setRepeat(byte b) {
			m_repeat = b;
		}
		public void setTime(int time) {
			m_time = time;
		}
		public unsafe void start() {
			Module1.timeBeginPeriod(1);
			// 2 is the resolution argument of timeSetEvent (ms), and m_repeat the event type:
			// 1 (TIME_PERIODIC) repeats, 0 fires once. timeBeginPeriod(1) asks for 1 ms timer
			// resolution so short intervals are kept more closely.
			Module1.timeSetEvent((uint)m_time, 2, s_lpTimeProc, user(), (uint)m_repeat);
		}
        public Timer() {
	    }
    }
	public class DJCanvasEx : Canvas {
		public interface IMEListener {
			void _processIMEEvent(int type, string text);
		}
		public DJCanvasEx.IMEListener m_imel;
		/// <summary>
		/// Holds the most recently constructed instance; each constructor call overwrites it.
		/// </summary>
		private static DJCanvasEx s_o;
		/// <summary>
		/// A nonzero set makes this canvas the current display target at once, which also routes
		/// key, paint and soft-key input to it.
		/// </summary>
		public DJCanvasEx(byte set) : base() {
			DJCanvasEx.s_o = this;
			if (set != 0) {
				Display.setCurrent((Frame)(this));
			}
		}
		/// <summary>
		/// Splits a packed 0xRRGGBB value; for example 0x336699 gives 51, 102 and 153. Bits above
		/// 23 are dropped by the masks.
		/// </summary>
		public static int getColorOfRGB(int rgb) {
			int color = Graphics.getColorOfRGB(rgb >> 16 & 255, rgb >> 8 & 255, rgb & 255);
			return color;
		}
		public override void paint(Graphics g) {
		}
		/// <summary>
		/// IME results go to the listener installed by setIMEListener or _imeOn; with none
		/// installed they are dropped.
		/// </summary>
		public override void processIMEEvent(int type,  string text) {
			if (m_imel != null) {
				m_imel._processIMEEvent(type, text);
			}
		}
		public void setBackgroundOfRGB(int rgb) {
			setBackground(DJCanvasEx.getColorOfRGB(rgb));
		}
		public void setIMEListener(DJCanvasEx.IMEListener imel) {
			m_imel = imel;
		}
		/// <summary>
		/// The listener is stored before imeOn runs so the resulting processIMEEvent reaches it.
		/// </summary>
		public void _imeOn(DJCanvasEx.IMEListener imel, string text) {
			m_imel = imel;
			imeOn(text, 0, 1);
		}
		/// <summary>
		/// A null array is passed on as a null string rather than converted.
		/// </summary>
		public void _imeOn(DJCanvasEx.IMEListener imel, char[] text) {
			m_imel = imel;
			if (text == null) {
				imeOn(null, 0, 1);
			} else {
				imeOn(new String(text), 0, 1);
			}
		}
	}
	public abstract class IApplicationEx : IApplication, TimerListener {
		/// <summary>
		/// One shared timer that timerExpired re-arms on every expiry.
		/// </summary>
		public static Timer s_tm = new Timer();
		/// <summary>
		/// A 60x60 logical grid; getDJFont divides the screen size by it to get the scale factor.
		/// </summary>
		public static int s_textareaW = 60;
		public static int s_textareaH = 60;
		public static IApplicationEx s_iae;
		/// <summary>
		/// Six cached fonts, slot 0 for the smallest cap and slot 5 for the largest. It stays null
		/// until getDJFont first runs, and again after wm_size.
		/// </summary>
		public static Font[] s_djf;
		public abstract int wm_timer();
		public static int getBBoxWidth(char[] str,  int index,  int count,  int size) {
			int width = IApplicationEx.getDJFont(size).getBBoxWidth(solvevan.TUJLib.toString(str, index, count));
			return width;
		}
		public static int getBBoxWidth(string str,  int size) {
			int width;
			if (str == null) {
				width = 0;
			} else {
				width = IApplicationEx.getDJFont(size).getBBoxWidth(str);
			}
			return width;
		}
		/// <summary>
		/// scale is min(width/60, height/60); a 240x320 screen gives 4, so the caps run from 24 for
		/// slot 5 down to 4 for slot 0. With the sizes ordered smallest first, i moves only
		/// downward. Each slot k gets the largest size not above scale*(k+1), but i never goes
		/// below k. If nothing fits, slot k gets fs[k], and each slot is at most the size above it.
		/// If the sizes query throws nsj.Exception, fixed style constants fill the slots instead.
		/// </summary>
		public static Font getDJFont(int size) {
			int i;
			int[] fs = null;
			Font font;
			if (IApplicationEx.s_djf == null) {
				IApplicationEx.s_djf = new Font[6];
				try {
					fs = Font.getSupportedFontSizes();
					int scale;
					if (Display.getWidth() / IApplicationEx.s_textareaW < Display.getHeight() / IApplicationEx.s_textareaH) {
						scale = Display.getWidth() / IApplicationEx.s_textareaW;
					} else {
						scale = Display.getHeight() / IApplicationEx.s_textareaH;
					}
					i = fs.Length - 1;
					while (i > 5 && fs[i] > scale * 6) {
						i--;
					}
					IApplicationEx.s_djf[5] = Font.getFont(1880096768, fs[i]);
					while (i > 4 && fs[i] > scale * 5) {
						i--;
					}
					IApplicationEx.s_djf[4] = Font.getFont(1880096768, fs[i]);
					while (i > 3 && fs[i] > scale * 4) {
						i--;
					}
					IApplicationEx.s_djf[3] = Font.getFont(1880096768, fs[i]);
					while (i > 2 && fs[i] > scale * 3) {
						i--;
					}
					IApplicationEx.s_djf[2] = Font.getFont(1880096768, fs[i]);
					while (i > 1 && fs[i] > scale * 2) {
						i--;
					}
					IApplicationEx.s_djf[1] = Font.getFont(1880096768, fs[i]);
					while (i > 0 && fs[i] > scale) {
						i--;
					}
					IApplicationEx.s_djf[0] = Font.getFont(1880096768, fs[i]);
				} catch (nsj.Exception) {
					IApplicationEx.s_djf[5] = Font.getFont(1880097280);
					IApplicationEx.s_djf[4] = Font.getFont(1880097024);
					IApplicationEx.s_djf[3] = Font.getFont(1880097024);
					IApplicationEx.s_djf[2] = Font.getFont(1880097792);
					IApplicationEx.s_djf[1] = Font.getFont(1880097792);
					IApplicationEx.s_djf[0] = Font.getFont(1880097792);
				}
			}
			// Returns the largest cached font whose height is at most size. For example, size 20
			// with slot heights 24 and 20 picks slot 4. If even slot 1 is taller, slot 0 is
			// returned anyway.
			if (IApplicationEx.s_djf[5].getHeight() <= size) {
				font = IApplicationEx.s_djf[5];
			} else if (IApplicationEx.s_djf[4].getHeight() <= size) {
				font = IApplicationEx.s_djf[4];
			} else if (IApplicationEx.s_djf[3].getHeight() <= size) {
				font = IApplicationEx.s_djf[3];
			} else if (IApplicationEx.s_djf[2].getHeight() <= size) {
				font = IApplicationEx.s_djf[2];
			} else if (IApplicationEx.s_djf[1].getHeight() <= size) {
				font = IApplicationEx.s_djf[1];
			} else {
				font = IApplicationEx.s_djf[0];
			}
			return font;
		}
		/// <summary>
		/// Note the height-then-width order. Clearing s_djf makes the next getDJFont rebuild the
		/// fonts for the new screen size.
		/// </summary>
		public unsafe static void wm_size( int height,  int width) {
			solvevan.TUBase._wm_size(height, width);
			Canvas.s_g._wm_size(height, width);
			Font._wm_size();
			IApplicationEx.s_djf = null;
		}
		/// <summary>
		/// Both statics are set before start runs, so getCurrentApp and the s_* forwarders already
		/// see the application during its own start.
		/// </summary>
		public static void start(IApplicationEx iae) {
			IApplication.s_ia = iae;
			IApplicationEx.s_iae = iae;
			IApplicationEx.s_iae.start();
		}
		public virtual void processEvent( int type,  int param) {
		}
		/// <summary>
		/// All static forwarders do nothing until start has set s_iae.
		/// </summary>
		public static void s_processEvent(int type, int param) {
			if (IApplicationEx.s_iae != null) {
				IApplicationEx.s_iae.processEvent(type, param);
			}
		}
		/// <summary>
		/// Mouse handlers take y before x throughout.
		/// </summary>
		public virtual void _wm_lbuttondown( float y,  float x) {
		}
		public static void s_wm_lbuttondown(float y, float x) {
			// The soft-key check runs even when no application is set, and it takes x before y,
			// unlike the handlers.
			DJBase.checkPressSoft(x, y);
			if (IApplicationEx.s_iae != null) {
				IApplicationEx.s_iae._wm_lbuttondown(y, x);
			}
		}
		public virtual void _wm_lbuttonup(float y, float x) {
		}
		public static void s_wm_lbuttonup(float y, float x) {
			if (IApplicationEx.s_iae != null) {
				IApplicationEx.s_iae._wm_lbuttonup(y, x);
			}
		}
		public virtual void _wm_mbuttondown(float y, float x) {
		}
		public static void s_wm_mbuttondown(float y, float x) {
			if (IApplicationEx.s_iae != null) {
				IApplicationEx.s_iae._wm_mbuttondown(y, x);
			}
		}
		public virtual void _wm_mbuttonup(float y, float x) {
		}
		public static void s_wm_mbuttonup(float y, float x) {
			if (IApplicationEx.s_iae != null) {
				IApplicationEx.s_iae._wm_mbuttonup(y, x);
			}
		}
		public virtual void _wm_rbuttondown(float y, float x) {
		}
		public static void s_wm_rbuttondown(float y, float x) {
			if (IApplicationEx.s_iae != null) {
				IApplicationEx.s_iae._wm_rbuttondown(y, x);
			}
		}
		public virtual void _wm_rbuttonup(float y, float x) {
		}
		public static void s_wm_rbuttonup(float y, float x) {
			if (IApplicationEx.s_iae != null) {
				IApplicationEx.s_iae._wm_rbuttonup(y, x);
			}
		}
		public virtual void _wm_mousemove(float y, float x) {
		}
		public static void s_wm_mousemove(float y, float x) {
			if (IApplicationEx.s_iae != null) {
				IApplicationEx.s_iae._wm_mousemove(y, x);
			}
		}
		public virtual void _wm_mousewheel(byte up) {
		}
		public static void s_wm_mousewheel(byte up) {
			if (IApplicationEx.s_iae != null) {
				IApplicationEx.s_iae._wm_mousewheel(up);
			}
		}
		/// <summary>
		/// Re-arms s_tm as a one-shot timer with this as listener, so each expiry schedules exactly
		/// one more. The delay is wm_timer() divided by 3, rounded up: 50 gives 52 / 3 = 17.
		/// </summary>
		public virtual void timerExpired(Timer source) {
			IApplicationEx.s_tm.setTime((wm_timer() + 2) / 3);
			IApplicationEx.s_tm.setRepeat(0);
			IApplicationEx.s_tm.setListener(this);
			IApplicationEx.s_tm.start();
		}
		public IApplicationEx() {}
	}
	public class DJLib : nsj.Object {
		public static Font s_fontM;
		public static Font s_fontS;
		public static Font s_fontT;
		/// <summary>
		/// unit is the shorter screen side over 60; a 240x320 screen gives 4, so fonts are
		/// requested for 24, 16 and 12. All layout then scales with h, the small font's height. The
		/// dialog is 18h by 10h and centred. The title baseline sits at h plus the ascent, the rule
		/// at 4h, the message at 5h and the buttons at 7h.
		/// </summary>
		public static void drawDialog(Graphics g,  string title,  string message,  string[] button,  int which) {
			int shortSide;
			if (Display.getWidth() < Display.getHeight()) {
				shortSide = Display.getWidth();
			} else {
				shortSide = Display.getHeight();
			}
			int unit = shortSide / 60;
			DJLib.s_fontM = IApplicationEx.getDJFont(unit * 6);
			DJLib.s_fontS = IApplicationEx.getDJFont(unit * 4);
			DJLib.s_fontT = IApplicationEx.getDJFont(unit * 3);
			int height = DJLib.s_fontT.getHeight();
			int dialogW = DJLib.getDialogW();
			int dialogH = DJLib.getDialogH();
			int dialogX = DJLib.getDialogX();
			int dialogY = DJLib.getDialogY();
			g.setColor(Graphics.getColorOfRGB(0, 0, 0));
			g.fillRect(dialogX, dialogY, dialogW, dialogH);
			// For which in 0..2, a cyan rectangle 3 px larger on every side is drawn first,
			// leaving a frame around the chosen button; other values draw no highlight.
			if (which >= 0 && which < 3) {
				g.setColor(Graphics.getColorOfRGB(0, 255, 255));
				g.fillRect(DJLib.getDialogBX(which) - 3, DJLib.getDialogBY() - 3, DJLib.getDialogBW() + 6,
				DJLib.getDialogBH() + 6);
			}
			// White stays current through the button loop, so the 2 px border inset by 1 px and
			// the button fills share it.
			g.setColor(Graphics.getColorOfRGB(255, 255, 255));
			g.fillRect(dialogX + 2, dialogY + 1, dialogW - 4, 2);
			g.fillRect(dialogX + 2, dialogY + dialogH - 3, dialogW - 4, 2);
			g.fillRect(dialogX + 1, dialogY + 2, 2, dialogH - 4);
			g.fillRect(dialogX + dialogW - 3, dialogY + 2, 2, dialogH - 4);
			g.setFont(DJLib.s_fontM);
			int ascent = DJLib.s_fontM.getAscent();
			g.drawString("▼ " + title, dialogX + height, dialogY + height + ascent);
			g.drawLine(dialogX + height, dialogY + height *4, dialogX + dialogW - height, dialogY + height * 4);
			g.setFont(DJLib.s_fontS);
			ascent = DJLib.s_fontS.getAscent();
			g.drawString(message, dialogX + height, dialogY + height *5 + ascent);
			// button needs at least three entries; a null entry leaves that slot without a button.
			for (int i = 0; i < 3; i++) {
				if (button[i] != null) {
					g.fillRect(DJLib.getDialogBX(i), DJLib.getDialogBY(), DJLib.getDialogBW(), DJLib.getDialogBH());
				}
			}
			g.setColor(Graphics.getColorOfRGB(0, 0, 0));
			g.setFont(DJLib.s_fontT);
			ascent = DJLib.s_fontT.getAscent();
			for (int j = 0; j < 3; j++) {
				if (button[j] != null) {
					// The label x is 23hj/4 + 3h/4 from the dialog edge, just inside the button.
					// With h = 12 and j = 1 the label sits at 78 and the button at 75. The
					// baseline starts 7.5h down, half an h into the button.
					g.drawString(button[j], dialogX + height * j * 23 / 4 + height * 3 / 4, dialogY + height * 30 / 4 + ascent);
				}
			}
		}
		/// <summary>
		/// When y is 0, positive x gives 0 and any other x, including the origin, gives 180. When y
		/// is negative, the vector is negated before atan2 and 180 is added. Note that x is passed
		/// as atan2's first argument.
		/// </summary>
		public static float getAngle(float x, float y) {
			float angle;
			if (y == 0f) {
				if (x > 0f) {
					angle = 0f;
				} else {
					angle = 180f;
				}
			} else if (y < 0f) {
				angle = (float)(FastMath.atan2(-x, -y) + 180.0);
			} else {
				angle = FastMath.atan2(x, y);
			}
			return angle;
		}
		/// <summary>
		/// Same unpacking as DJCanvasEx.getColorOfRGB.
		/// </summary>
		public static int getColorOfRGB(int rgb) {
			int color = Graphics.getColorOfRGB(rgb >> 16 & 255, rgb >> 8 & 255, rgb & 255);
			return color;
		}
		public static int getDialogH() {
			int h = DJLib.s_fontT.getHeight() * 10;
			return h;
		}
		public static int getDialogW() {
			int w = DJLib.s_fontT.getHeight() * 18;
			return w;
		}
		/// <summary>
		/// Returns the first button index, 0 to 2, whose rectangle holds the point, or -1. All
		/// three slots are tested whether or not drawDialog gave them a label, and s_fontT must
		/// already be set.
		/// </summary>
		public static int getDialogWhich( float x,  float y) {
			for (int i = 0; i < 3; i++) {
				if (DJLib.isDialogButton(i, x, y) != 0) {
					return i;
				}
			}
			return -1;
		}
		public static int getDialogX() {
			int x = (Display.getWidth() - DJLib.getDialogW()) / 2;
			return x;
		}
		public static int getDialogY() {
			int y = (Display.getHeight() - DJLib.getDialogH()) / 2;
			return y;
		}
		public static int getDialogBH() {
			int h = DJLib.s_fontT.getHeight() * 2;
			return h;
		}
		public static int getDialogBW() {
			int w = DJLib.s_fontT.getHeight() * 11 / 2;
			return w;
		}
		public static int getDialogBX( int i) {
			int x = DJLib.getDialogX() + DJLib.s_fontT.getHeight() * (i * 23 + 2) / 4;
			return x;
		}
		public static int getDialogBY() {
			int y = DJLib.getDialogY() + DJLib.s_fontT.getHeight() * 7;
			return y;
		}
		/// <summary>
		/// The test is half-open, so the left and top edges count as inside and the right and
		/// bottom edges do not.
		/// </summary>
		public static byte isDialogButton( int i,  float x,  float y) {
			byte hit;
			int dialogBX = DJLib.getDialogBX(i);
			int dialogBY = DJLib.getDialogBY();
			if ((float)dialogBX <= x && x < (float)(dialogBX + DJLib.getDialogBW()) && (float)dialogBY <= y && y < (float)(dialogBY + DJLib.getDialogBH())) {
				hit = 1;
			} else {
				hit = 0;
			}
			return hit;
		}
		public DJLib() {}
	}
	public class DJLibNet : nsj.Object {
		/// <summary>
		/// The body is written and closed before connect; any nsj.IOException makes the method
		/// return null. At most 4096 reply bytes come back.
		/// </summary>
		public static sbyte[] httpPost( string url, sbyte[] prm) {
			HttpConnection httpConnection = null;
			sbyte[] buffer = null;
			nsj.InputStream inputStream = null;
			nsj.OutputStream outputStream = null;
			buffer = new sbyte[4096];
			try {
				httpConnection = (HttpConnection)(object)nsj.Connector.open(url, nsj.Connector.READ_WRITE, (byte)1);
				httpConnection.setRequestMethod("POST");
				httpConnection.setRequestProperty("Content-Type", "application/x-www-form-urlencoded");
				outputStream = httpConnection.openOutputStream();
				outputStream.write(prm);
				outputStream.close();
				httpConnection.connect();
				inputStream = httpConnection.openInputStream();
				// A single read is done into a 4096-byte buffer, so any longer reply is cut short.
				// The buffer is then resized to the count returned by that read (-1, an empty
				// reply, gives an empty array).
				int length = inputStream.read(buffer);
				if (length < 0) length = 0;
				inputStream.close();
				httpConnection.close();
				buffer = solvevan.TUJLib.arrayresize(buffer, length);
			} catch (nsj.IOException) {
				return null;
			}
			return buffer;
		}
		/// <summary>
		/// The body bytes come from nsj.String.getBytes, so its encoding decides what is sent.
		/// </summary>
		public static sbyte[] httpPost(string url,  nsj.String prm) {
			sbyte[] result = DJLibNet.httpPost(url, prm.getBytes());
			return result;
		}
		/// <summary>
		/// Opens the browser on url and then closes this application through terminate.
		/// </summary>
		public static void launch(string url) {
			string[] args = new string[1];
			args[0] = url;
			IApplication.getCurrentApp().launch(IApplication.LAUNCH_BROWSER, args);
			IApplication.getCurrentApp().terminate();
		}
		public DJLibNet() {}
	}
	internal interface Graphics3D {
		void flushBuffer();
		void renderObject3D(DrawableObject3D obj, Transform transform);
		void setParallelView(int width, int height);
		void setTransform(Transform t);
	}
	internal interface GraphicsOGL {
		void glTexSubImage2D(int target, int level, int xoffset, int yoffset, int width, int height, int format, int type, DirectBuffer pixels);
	}
    public interface SoftListener {
		void _pressSoft(int key);
	}
    /// <summary>
    /// IApplicationEx implements this; its timerExpired re-arms the shared timer.
    /// </summary>
    public interface TimerListener {
		void timerExpired(Timer source);
	}
}
