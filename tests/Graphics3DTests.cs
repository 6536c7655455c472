using Xunit;

// The arrays the 3D renderer gets from the game's models.
public class Graphics3DTests
{
	static float[][] Quad()
	{
		float[][] ve = new float[2][];
		// strip order: top-left, bottom-left, top-right, bottom-right
		ve[0] = new float[]{0f, 0f, 10f, 0f, 0f, 0f, 20f, 0f, 10f, 20f, 0f, 0f};
		ve[1] = new float[]{0f, 0f, 10f, 5f, 5f, 10f, 0f, 5f, 10f};
		return ve;
	}

	[Fact]
	public void TU3DQuadsAndTextureAsRendered()
	{
		int[][] tc = new int[][]{ new int[]{0, 0, 0, 31, 63, 0, 63, 31}, new int[]{0, 0, 1, 1, 2, 2} };
		// face 0 lit (flat), face 1 unlit; texture part at y 64, x 128
		TU3D t3 = new TU3D(Quad(), tc, new int[]{-1, 0}, 64, 128);
		GroupEx lit = t3.getGroup((byte)1);
		Assert.Equal(2, lit.getNumElements());
		Primitive tri = (Primitive)lit.getElement(0);
		Primitive quad = (Primitive)lit.getElement(1);
		Assert.Equal(Primitive.PRIMITIVE_TRIANGLES, tri.getPrimitiveType());
		Assert.Null(tri.getNormalArray());
		// The quad goes round its outline: v0 v1 v3 v2, texture likewise and shifted by (x, y).
		Assert.Equal(new int[]{0, 0, 10, 0, 0, 0, 20, 0, 0, 20, 0, 10}, quad.getVertexArray());
		Assert.Equal(new int[]{128, 64, 128, 95, 191, 95, 191, 64}, quad.getTextureCoordArray());
		Assert.Equal(Primitive.NORMAL_PER_FACE, quad.getPrimitiveParam() & Primitive.NORMAL_PER_VERTEX);
		Assert.Equal(new int[]{0, -4096, 0}, quad.getNormalArray());
	}

	[Fact]
	public void TU3DGroupPlacesAndStacks()
	{
		// A coloured model copied and raised by a storey, as Put3D builds the taller houses.
		TU3D t3 = new TU3D(Quad(), new int[]{0x112233, 0x445566}, -1);
		TU3D t4 = new TU3D(t3);
		t4.addTU3DBase(t3, 100, 0, 0);
		Assert.Equal(2, t3.m_ve.Length);
		Assert.Equal(110f, t4.m_ve[2][2]);

		TU3DGroup g = new TU3DGroup(0f, 0f, 0f);
		g.addElement(t4, (byte)1, 1000, 200, 300, 0);
		Primitive quads = (Primitive)g.getGroup().getElement(1);
		Assert.Equal(Primitive.PRIMITIVE_QUADS, quads.getPrimitiveType());
		Assert.Equal(new int[]{0x112233, 0x112233}, quads.getColorArray());
		// x + 300, y + 200, z + 1000; the second quad is the raised copy
		Assert.Equal(new int[]{300, 200, 1010}, TUJLib.arrayresize(quads.getVertexArray(), 3));
		Assert.Equal(1110, quads.getVertexArray()[14]);
	}

	[Fact]
	public void ModelSplitsLitFromUnlit()
	{
		// two triangles: lighting 0 goes to the plain primitive, -1 to the one with normals
		int[] pol = new int[]{3, 0, 0, 0, 1, 0, 0, 0, 1, 0,  3, 0, 0, 5, 1, 0, 5, 0, 1, 5};
		Model m = new Model(pol, new int[]{0, -1}, (byte)1, new int[]{0x111111, 0x222222});
		Assert.Equal(new int[]{0, 0, 0, 1, 0, 0, 0, 1, 0}, m.m_prTN.getVertexArray());
		Assert.Equal(new int[]{0x111111}, m.m_prTN.getColorArray());
		Assert.Equal(5, m.m_prTP.getVertexArray()[2]);
		Assert.Equal(new int[]{0x222222}, m.m_prTP.getColorArray());
	}
}
