// The platform library (001_dratanix, 002_solvevan, 004_solvevan): one test per job through its
// public calls, then the rules those jobs rest on.
namespace LibraryTests {
using System.Text;
using dratanix;
using solvevan;
using Xunit;
using TUBase = solvevan.TUBase;
using TUJLib = solvevan.TUJLib;
using TUOGL = solvevan.TUOGL;

public unsafe class LibraryTests
{
	static readonly Encoding SJIS = Encoding.GetEncoding(932);

	// A canvas that records what the library hands it.
	class Probe : DJCanvasEx, DJCanvasEx.IMEListener
	{
		/// <summary>
		/// Both start at -1 so a test can tell "no event yet" from a real event; the keypad test
		/// sets m_param back to -1 to see that a repeat delivers nothing.
		/// </summary>
		public int m_type = -1, m_param = -1;
		public string m_ime;
		/// <summary>
		/// Registering itself as the IME listener is what lets _processIMEEvent receive the
		/// converted text.
		/// </summary>
		public Probe() : base(1) { setIMEListener(this); }
		public override void processEvent(int type, int param) { m_type = type; m_param = param; }
		public void _processIMEEvent(int type, string text) { m_ime = text; }
	}

	// An image to draw on, as the back buffer of a Graphics.
	static Graphics newGraphics(out Image im)
	{
		TUBase.start(null, 240, 240);
		im = Image.createImage(240, 240);
		// The Graphics draws straight into the image's device context, which is the one pixel
		// reads back with GetPixel.
		return new Graphics(im._getHDC());
	}

	/// <summary>
	/// GetPixel gives a COLORREF with red in the low byte; the mask keeps the 24 colour bits, so a
	/// blue fill reads 0xff0000.
	/// </summary>
	static uint pixel(Image im, int x, int y) { return Module1.GetPixel((HDC__*)im._getHDC(), x, y) & 0xffffff; }

	// ---- jobs ----

	[Fact]
	public void Drawing2D_FillsAndWritesWithAFont()
	{
		Image im;
		Graphics g = newGraphics(out im);
		g.fillRect(0, 0, 240, 240, Graphics.getColorOfRGB(0, 0, 255));
		g.setFont(new Font(0, 24));
		g.setColor(Graphics.getColorOfRGB(255, 255, 255));
		g.drawString("漢字", 10, 10);
		// Point (200, 200) lies outside the text, so it keeps the blue fill.
		Assert.Equal(0xff0000u, pixel(im, 200, 200));
		int lit = 0;
		// Counts changed pixels in the 48 by 24 box where two 24-point characters would fall; more
		// than 20 shows glyphs were drawn without fixing their shape.
		for (int y = 10; y < 34; y++) for (int x = 10; x < 58; x++) if (pixel(im, x, y) != 0xff0000u) lit++;
		Assert.True(lit > 20);
		Assert.True(new Font(0, 24).getBBoxWidth("漢字") > new Font(0, 24).getBBoxWidth("漢"));
	}

	[Fact]
	public void Image_LoadedBmpHasItsSizeAndDraws()
	{
		Image im;
		Graphics g = newGraphics(out im);
		using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(5, 3))
		{
			using (System.Drawing.Graphics bg = System.Drawing.Graphics.FromImage(b)) bg.Clear(System.Drawing.Color.Red);
			b.Save("lib_image.bmp", System.Drawing.Imaging.ImageFormat.Bmp);
		}
		// The BMP was saved to the working directory, and the file is loaded from that same
		// relative path.
		PalettedImage p = PalettedImage.createPalettedImage("lib_image.bmp");
		Assert.Equal(5, p.getWidth());
		Assert.Equal(3, p.getHeight());
		g.drawImage(p, 10, 20);
		// Drawn at (10, 20), the 5 by 3 image covers x 10 to 14 and y 20 to 22, so (14, 22) is its
		// last pixel and (15, 22) is just outside it.
		Assert.Equal(0x0000ffu, pixel(im, 14, 22));    // COLORREF: red in the low byte
		Assert.Equal(0u, pixel(im, 15, 22));
	}

	[Fact]
	public void Dialog_ButtonsAndSoftKeys()
	{
		Image im;
		Graphics g = newGraphics(out im);
		Probe c = new Probe();
		DJLib.drawDialog(g, "題", "本文", new string[] { "はい", "いいえ", null }, 0);
		// A point one pixel inside button 1's corner both hits index 1 and reads white, so the
		// face is drawn where getDialogWhich finds it.
		Assert.Equal(1, DJLib.getDialogWhich(DJLib.getDialogBX(1) + 1, DJLib.getDialogBY() + 1));
		Assert.Equal(0xffffffu, pixel(im, DJLib.getDialogBX(1) + 1, DJLib.getDialogBY() + 1));
		c.setSoftLabel(Frame.SOFT_KEY_1, "戻る");
		// Pressing inside the first label gives 0 and also sends KEY_SOFT1 to the probe.
		Assert.Equal(0, DJBase.checkPressSoft(DJBase._getLabelX(1) + 1, DJBase._getLabelY() + 1));
		Assert.Equal(Canvas.KEY_SOFT1, c.m_param);
	}

	[Fact]
	public void Keypad_ScanCodesReachTheCanvas()
	{
		Probe c = new Probe();
		Display._wm_keydown(72);    // numeric pad 8
		Assert.Equal(Canvas.KEY_8, c.m_param);
		// Pad 8 sets bit 8 of the keypad state, 1 << 8 = 256.
		Assert.Equal(1 << 8, c.getKeypadState());
		c.m_param = -1;
		// A second keydown with no keyup between counts as auto-repeat and sends no press.
		Display._wm_keydown(72);    // auto-repeat: no second press
		Assert.Equal(-1, c.m_param);
		Display._wm_keyup(72);
		Assert.Equal(Display.KEY_RELEASED_EVENT, c.m_type);
		Assert.Equal(0, c.getKeypadState());
	}

	[Fact]
	public void IME_ShiftJisTextReachesTheListener()
	{
		Probe c = new Probe();
		c._imeOn(c, (string)null);
		// callbackIME is static, so Canvas.m_this is pointed at the probe before the callback
		// runs.
		Canvas.m_this = c;
		// fixed pins the byte array for the pointer, and the trailing NUL marks where the string
		// ends.
		fixed (byte* p = SJIS.GetBytes("駅名\0")) Canvas.callbackIME((sbyte*)p);
		Assert.Equal("駅名", c.m_ime);
	}

	[Fact]
	public void Storage_FileWrittenAndReadBack()
	{
		System.IO.Directory.CreateDirectory("Storage");    // the host makes the folder
		Folder f = StorageDevice.getInstance("").getFolder(DoJaStorageService.getAccessToken(0, 0));
		FileEntity fe = f.createFile("lib.bin").open(File.MODE_WRITE_ONLY);
		FileDataOutput o = fe.openDataOutput();
		// One, two, four and eight bytes make the 15 the file length check expects: no header or
		// padding is written.
		o.writeByte(-2); o.writeShort(-300); o.writeInt(0x12345678); o.writeLong(-5L);
		o.close(); fe.close();
		fe = f.getFile("lib.bin").open(File.MODE_READ_ONLY);
		FileDataInput i = fe.openDataInput();
		Assert.Equal(-2, i.readByte());
		Assert.Equal(-300, i.readShort());
		Assert.Equal(0x12345678, i.readInt());
		Assert.Equal(-5L, i.readLong());
		// Reading past the fifteenth byte throws the library's EOFException rather than returning
		// a value.
		Assert.Throws<nsj.EOFException>(() => i.readByte());
		fe.close();
		Assert.Equal(15L, new System.IO.FileInfo("Storage/lib.bin").Length);
	}

	[Fact]
	public void Scratchpad_SlotWrittenIsReadBack()
	{
		DataOutputStream o = TUJLib.openDataOutputStreamScratchPad(7);
		o.writeInt(0x1234567);
		o.close();
		DataInputStream i = TUJLib.openScratchpadDataInputStream(7);
		Assert.Equal(0x1234567, i.readInt());
		i.close();
	}

	[Fact]
	public void TSV_ResourceReadAsRowsOfFields()
	{
		System.IO.Directory.CreateDirectory("resource");
		// One row ends in CRLF and one in LF, and the empty line between them is dropped, so
		// exactly two rows come back.
		System.IO.File.WriteAllBytes("resource/lib.tsv", SJIS.GetBytes("1\t東京\r\n\r\n2\t大阪\n"));
		string[][] t = new TUTSV("lib.tsv").m_sja;
		Assert.Equal(new[] { "2", "大阪" }, t[1]);
		Assert.Equal(2, t.Length);
	}

	[Fact]
	public void Http_PostSendsTheFormAndReadsTheAnswer()
	{
		System.Net.Sockets.TcpListener t = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		t.Start();
		int port = ((System.Net.IPEndPoint)t.LocalEndpoint).Port;
		// Port 0 lets the system pick a free loopback port; the listener is stopped so
		// HttpListener can take that port.
		t.Stop();
		System.Net.HttpListener l = new System.Net.HttpListener();
		l.Prefixes.Add("http://127.0.0.1:" + port + "/");
		l.Start();
		// The server answers two requests: the first echoes its content type and body joined by
		// "|", the second gets an empty body.
		System.Threading.Tasks.Task.Run(() =>
		{
			for (int i = 0; i < 2; i++)
			{
				System.Net.HttpListenerContext c = l.GetContext();
				string body = new System.IO.StreamReader(c.Request.InputStream).ReadToEnd();
				byte[] a = Encoding.ASCII.GetBytes(i == 0 ? c.Request.ContentType + "|" + body : "");
				c.Response.OutputStream.Write(a, 0, a.Length);
				c.Response.Close();
			}
		});
		string url = "http://127.0.0.1:" + port + "/post";
		Assert.Equal("application/x-www-form-urlencoded|a=1", TUJLib.toString(DJLibNet.httpPost(url, new nsj.String("a=1"))));
		// An empty answer gives an empty array, not null, which is what sets it apart from the
		// malformed URL case.
		Assert.Empty(DJLibNet.httpPost(url, new nsj.String("b=2")));    // an empty answer
		l.Stop();
	}

	// A URL with no host (here a misspelt scheme) is not sent: the post gives null.
	[Fact]
	public void Http_PostToAMalformedUrlGivesNull()
	{
		Assert.Null(DJLibNet.httpPost("htp:/x", new nsj.String("a=1")));
	}

	// A timer started with no listener fires and nothing happens.
	[Fact]
	public void Timer_WithoutAListenerRunsOut()
	{
		Timer t = new Timer();
		t.setTime(1);
		t.start();
		// The 10 ms sleep lets a 1 ms timer come due, and runTimers then calls every due callback
		// on this thread; the test passes if nothing throws.
		System.Threading.Thread.Sleep(10);
		Module1.runTimers();
	}

	[Fact]
	public void Primitive3D_DrawnThroughGraphics()
	{
		Image im;
		Graphics g = newGraphics(out im);
		void* rc = libOpenGL.createContext(im._getHDC());
		// The GL context is made current on the image's DC before any GL call, and it is released
		// once the pixels are in.
		Module1.wglMakeCurrent((HDC__*)im._getHDC(), (HGLRC__*)rc);
		TUOGL.m_gl = new RalteNex.j.awt.GL();
		// 0x4100 is GL_COLOR_BUFFER_BIT with GL_DEPTH_BUFFER_BIT, clearing colour and depth.
		Module1.glClear(0x4100);
		g.setParallelView(240, 240);
		Primitive pr = new Primitive(Primitive.PRIMITIVE_TRIANGLES, Primitive.COLOR_PER_PRIMITIVE, 1);
		int[] v = pr.getVertexArray();
		// A triangle at depth -1000 spanning the view's centre, so pixel (120, 120) lies inside
		// it.
		int[] t = { -100, -100, -1000, 100, -100, -1000, 0, 100, -1000 };
		System.Array.Copy(t, v, 9);
		pr.getColorArray()[0] = 0xff0000;
		g.renderObject3D(pr, null);
		Primitive w = new Primitive(Primitive.PRIMITIVE_TRIANGLES, 0, 1);   // no colour: white, blended or not
		System.Array.Copy(new[] { -118, -110, -1000, -105, -110, -1000, -118, 110, -1000 }, w.getVertexArray(), 9);
		w.setBlendMode(32);
		g.renderObject3D(w, null);
		g.flushBuffer();
		// The frame is swapped to the image before any pixel is read.
		Module1.SwapBuffers((HDC__*)im._getHDC());
		Module1.wglMakeCurrent(null, null);
		Assert.Equal(0x0000ffu, pixel(im, 120, 120));    // COLORREF: red in the low byte
		Assert.Equal(0xffffffu, pixel(im, 4, 120));
		Assert.Equal(0u, pixel(im, 10, 10));
	}

	// ---- rules ----

	[Fact]
	public void KeyTable_ClearHasNoBitAndReverseKeepsUnmapped()
	{
		Probe c = new Probe();
		Display._wm_keydown(88);    // F12 is KEY_CLEAR (32)
		Assert.Equal(Canvas.KEY_CLEAR, c.m_param);
		// KEY_CLEAR reaches the canvas but sets no keypad bit.
		Assert.Equal(0, c.getKeypadState());
		Display._wm_keyup(88);
		// Called again in finally so the key table is back as before for the other tests.
		DJBase.reverseTenkey();
		try
		{
			Assert.Equal(1, DJBase.s_sbaDisplay[71]);
			Assert.Equal(-1, DJBase.s_sbaDisplay[0]);
		}
		finally { DJBase.reverseTenkey(); }
	}

	[Fact]
	public void BMP_RowsArePaddedToFourBytes()
	{
		// 3x2 pixels, 8 bits, two palette entries; rows (bottom first) are 1 0 0 pad, 1 1 1 pad.
		sbyte[] f = new sbyte[62 + 8];
		// BMP header fields: pixel data at offset 62, a 40-byte info header, width 3, height 2,
		// one plane, 8 bits a pixel.
		f[0] = (sbyte)'B'; f[1] = (sbyte)'M'; f[10] = 62; f[14] = 40; f[18] = 3; f[22] = 2; f[26] = 1; f[28] = 8;
		f[58] = 0x11; f[59] = 0x22; f[60] = 0x33;
		// Each 9 is a row's padding byte; if it were read as a pixel, pixel 3 would take entry 9
		// instead of entry 1.
		sbyte[] px = { 1, 0, 0, 9, 1, 1, 1, 9 };
		System.Array.Copy(px, 0, f, 62, 8);
		nsj.ByteBuffer bb = new TUBMP(new ByteArrayInputStream(f)).getBB32();
		// The buffer keeps the file's bottom-first rows at four bytes a pixel, in the palette's
		// byte order: pixel 0 is entry 1, pixel 1 entry 0.
		Assert.Equal(0x11, bb.get(0));
		Assert.Equal(0, bb.get(4));
		Assert.Equal(0x33, bb.get(3 * 4 + 2));    // row 2, column 0: after the padding byte
	}

	[Fact]
	public void String_LengthsCountJapaneseCharacters()
	{
		nsj.String s = new nsj.String("日本語の駅");
		// Lengths and indexes count characters, not Shift-JIS bytes.
		Assert.Equal(5, s.length());
		Assert.Equal("本語", s.substring(1, 3)._toString());
		Assert.Equal(2, s.indexOf("語の"));
		// startsWith returns an int, 0 for false.
		Assert.Equal(0, s.startsWith(new nsj.String("日本人")));
		nsj.String b = new nsj.String(new char[] { (char)0x89, (char)0x77, 'a', 'b' });   // 駅ab in Shift-JIS
		Assert.Equal((ushort)'b', b.charAt(b.lastIndexOf('b')));
		// Digits are grouped by threes with commas, and the sign stays in front.
		Assert.Equal("-1,234,567", nsj.NumberFormat.getNumberInstance().format(-1234567));
		Assert.Equal("-123", nsj.NumberFormat.getNumberInstance().format(-123));
	}

	[Fact]
	public void FloatBuffer_PutCopiesTheElements()
	{
		nsj.FloatBuffer b = nsj.FloatBuffer.allocate(4);
		b.put(nsj.FloatBuffer.wrap(new float[] { 1, 2, 3 }));
		Assert.Equal(2f, b.get(1));
		// put copies the three elements and advances the position to 3, leaving 1 of 4.
		Assert.Equal(1, b.remaining());
	}
}
}
