using Xunit;

// The shipped resource/ data read through the game's own loaders (resource:/// is resource/ of
// the current directory, which the build fills beside the tests).
public class ResourceTests
{
	static ResourceTests()
	{
		System.Environment.CurrentDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
	}

	[Fact]
	public void TrainSpecsLoad()
	{
		TrainSpec.load();
		Assert.Equal(2, TrainSpec.size());
		Assert.Equal("Express EMU", TrainSpec.getName(1));
		// Speed 16 (160 km/h) is price step 16/5 = 3: 256*83/64 = 332, 332*10000/256000 = 12, *2500.
		Assert.Equal(30000, TrainSpec.getPrice(1));
		// Palette entry 1 is -2 (buyer's colour), so the default colour is that entry of the bitmap.
		Assert.Equal(0xcc3333, TrainSpec.getColor(1));
		// The end car: 5 quads, lit (normal -1), vertices scaled by 10 and handed on in outline order.
		Primitive pr = (Primitive)TrainSpec.getTU3D(0, 0).getGroup((byte)1).getElement(0);
		Assert.Equal(Primitive.PRIMITIVE_QUADS, pr.getPrimitiveType());
		Assert.Equal(5 * 4 * 3, pr.getVertexArray().Length);
		Assert.Equal(new int[]{-100, -15, 40, -100, -15, 5, 100, -15, 5, 100, -15, 40}, TUJLib.arrayresize(pr.getVertexArray(), 12));
		Assert.Equal(5 * 3, pr.getNormalArray().Length);
	}

	[Fact]
	public void TexturesLoad()
	{
		TUTexture map = new TUTexture("resource:///map.bmp");
		Assert.Equal(256, map.m_djt.m_iTexW);
		Assert.Equal(256, map.m_djt.m_jotex.m_data.m_height);
		Assert.Equal(64, new TUTexture("resource:///platform.bmp").m_djt.m_iTexH);

		// A train's bitmap is paletted: entry 1 takes the chosen colour, entry 0 (magenta, the
		// colour of alpha.txt) is transparent.
		TrainSpec.load();
		TextureData td = TrainSpec.getTexture(0, 0x0000ff).m_djt.m_jotex.m_data;
		Assert.Equal(64, td.m_width);
		Assert.Equal(1.0f, td.m_faMapB[1]);
		Assert.Equal(0.0f, td.m_faMapR[1]);
		Assert.Equal(0.0f, td.m_faMapA[0]);
		Assert.Equal(1.0f, td.m_faMapA[1]);

		// A 24-bit bitmap, 3x2, rows padded to 12 bytes: the alpha colour (magenta) is clear, the
		// rest opaque, and the second row starts after the padding.
		sbyte[] f = new sbyte[54 + 24];
		f[0] = (sbyte)'B'; f[1] = (sbyte)'M'; f[10] = 54; f[14] = 40; f[18] = 3; f[22] = 2; f[26] = 1; f[28] = 24;
		int[] px = { 255, 0, 255, 1, 2, 3, 4, 5, 6, 0, 0, 0, 7, 8, 9, 255, 0, 255, 10, 11, 12, 0, 0, 0 };
		for (int i = 0; i < px.Length; i++) f[54 + i] = (sbyte)px[i];
		sbyte[] t = new TUTexture(new BMP(f), new[] { 255, 0, 255 }, null).m_djt.m_jotex.m_data.m_buffer.m_a;
		Assert.Equal(new sbyte[] { 0, -1, 7, 8, 9, -1, 0 }, new[] { t[3], t[7], t[12], t[13], t[14], t[15], t[19] });
	}

	[Fact]
	public void MissingFilesAreChecked()
	{
		TrainSpec.load();
		// Type 1 ships no alpha.txt or replace.txt: black is the transparent colour.
		Assert.Equal(new int[3], TrainSpec.s_o[1].getAlphaColor());
		Assert.Null(TrainSpec.s_o[1].getReplaceColor());
		Assert.Equal(0.0f, TrainSpec.getTexture(1, 0).m_djt.m_jotex.m_data.m_faMapA[0]);
		// A type whose folder is missing has no texture.
		J_String line = new J_String();
		line.op_AdditionAssignment("x\t10\t1\t1\t1\t200\t-1");
		TrainSpec t = new TrainSpec("resource:///train/9/", line, 9);
		Assert.Null(t.getTexture(0));
	}
}
