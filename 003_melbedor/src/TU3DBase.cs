/// <summary>
/// Base mesh of TU3D: a list of faces, each m_ve[i] holding 2, 3 or 4 vertices (x, y, z) for a
/// line, triangle or quad. A face is either coloured (m_cl, one colour per face) or textured
/// (m_tc, one (u, v) pair per vertex, shifted by the texture offset). m_no holds each face's
/// lighting set: 0 unlit, -1 flat normals, -2 smooth normals.
/// Quads are stored in strip order (v0 v1 v2 v3 = top-left, bottom-left, top-right,
/// bottom-right); the arrays handed to the renderer are in outline order (v0 v1 v3 v2).
/// </summary>
class TU3DBase : JObject
{
	public float[][]	m_ve;
	public int[][]		m_tc;
	public int[]		m_cl;
	public int[]		m_no;

	//---------------------------------------------------------------------
	public TU3DBase(TU3DBase t3)
	{
		m_ve = t3.m_ve;
		m_tc = t3.m_tc;
		m_cl = t3.m_cl;
		m_no = t3.m_no;
	}
	//---------------------------------------------------------------------
	public TU3DBase(float[][] ve, int[][] tc, int[] no)
		: this(ve, tc, no, 0, 0)
	{
	}
	//---------------------------------------------------------------------
	// y, x: where the model's part sits in the shared texture; u gets x, v gets y.
	public TU3DBase(float[][] ve, int[][] tc, int[] no, int y, int x)
	{
		int i, j;

		m_ve = ve;
		m_no = no;
		m_tc = new int[tc.Length][];
		for(i = tc.Length - 1; i >= 0; i--)
		{
			m_tc[i] = new int[tc[i].Length];
			for(j = tc[i].Length - 2; j >= 0; j -= 2)
			{
				m_tc[i][j] = tc[i][j] + x;
				m_tc[i][j+1] = tc[i][j+1] + y;
			}
		}
	}
	//---------------------------------------------------------------------
	public TU3DBase(float[][] ve, int[] cl, int no)
	{
		m_ve = ve;
		m_cl = cl;
		m_no = new int[ve.Length];
		TUJLib.fillArray(m_no, no);
	}

	//---------------------------------------------------------------------
	// Appends the faces of t3 moved by (x, y, z); z is the height.
	public void addTU3DBase(TU3DBase t3, float z, float y, float x)
	{
		int i, j;
		float[][] ve = new float[m_ve.Length + t3.m_ve.Length][];

		System.Array.Copy(m_ve, 0, ve, 0, m_ve.Length);
		for(i = t3.m_ve.Length - 1; i >= 0; i--)
		{
			float[] v = new float[t3.m_ve[i].Length];
			for(j = v.Length - 3; j >= 0; j -= 3)
			{
				v[j+0] = t3.m_ve[i][j+0] + x;
				v[j+1] = t3.m_ve[i][j+1] + y;
				v[j+2] = t3.m_ve[i][j+2] + z;
			}
			ve[m_ve.Length + i] = v;
		}
		m_ve = ve;
		m_no = TUJLib.arrayadd(m_no, t3.m_no);
		if(m_cl != null)
		{
			m_cl = TUJLib.arrayadd(m_cl, t3.m_cl);
		}
		if(m_tc != null)
		{
			int[][] tc = new int[m_tc.Length + t3.m_tc.Length][];
			System.Array.Copy(m_tc, 0, tc, 0, m_tc.Length);
			System.Array.Copy(t3.m_tc, 0, tc, m_tc.Length, t3.m_tc.Length);
			m_tc = tc;
		}
	}

	//---------------------------------------------------------------------
	public byte isTexture()
	{
		return (byte)((m_tc != null) ? 1 : 0);
	}

	//---------------------------------------------------------------------
	// lig 0 takes the unlit faces, -1 and -2 the faces of that set, any other value (-3, or a
	// non-zero lighting flag) every lit face.
	public byte isFace(int i, int type, int lig)
	{
		if(m_ve[i].Length != type * 3)
		{
			return 0;
		}
		if(lig == 0)
		{
			return (byte)((m_no[i] >= 0) ? 1 : 0);
		}
		if(lig == -1 || lig == -2)
		{
			return (byte)((m_no[i] == lig) ? 1 : 0);
		}
		return (byte)((m_no[i] < 0) ? 1 : 0);
	}

	//---------------------------------------------------------------------
	public int countFace(int type, int lig)
	{
		int i, n = 0;
		for(i = m_ve.Length - 1; i >= 0; i--)
		{
			n += isFace(i, type, lig);
		}
		return n;
	}

	//---------------------------------------------------------------------
	// Index of the source vertex for output vertex k of a face: quads swap their last two.
	public static int getVertexOrder(int type, int k)
	{
		if(type == Primitive.PRIMITIVE_QUADS && k >= 2)
		{
			return 5 - k;
		}
		return k;
	}

	//---------------------------------------------------------------------
	// Null when no face of this kind exists.
	public float[] getVertexArrayf(int type, int lig)
	{
		int i, k, n = 0;
		int c = countFace(type, lig);
		if(c == 0)
		{
			return null;
		}
		float[] a = new float[c * type * 3];
		for(i = 0; i < m_ve.Length; i++)
		{
			if(isFace(i, type, lig) == 0)
			{
				continue;
			}
			for(k = 0; k < type; k++)
			{
				JSystem.arraycopy(m_ve[i], getVertexOrder(type, k) * 3, a, n, 3);
				n += 3;
			}
		}
		return a;
	}

	//---------------------------------------------------------------------
	public int[] getVertexArrayi(int type, int lig)
	{
		float[] f = getVertexArrayf(type, lig);
		if(f == null)
		{
			return null;
		}
		int[] a = new int[f.Length];
		for(int i = f.Length - 1; i >= 0; i--)
		{
			a[i] = (int)f[i];
		}
		return a;
	}

	//---------------------------------------------------------------------
	// One colour per face; null for a textured model or when no face of this kind exists.
	public int[] getColorArray(int type, int lig)
	{
		int i, n = 0;
		int c = countFace(type, lig);
		if(m_cl == null || c == 0)
		{
			return null;
		}
		int[] a = new int[c];
		for(i = 0; i < m_ve.Length; i++)
		{
			if(isFace(i, type, lig) != 0)
			{
				a[n++] = m_cl[i];
			}
		}
		return a;
	}

	//---------------------------------------------------------------------
	// One (u, v) pair per vertex, in the vertex order of getVertexArrayf.
	public int[] getTexCoordArray(int type, int lig)
	{
		int i, k, n = 0;
		int c = countFace(type, lig);
		if(m_tc == null || c == 0)
		{
			return null;
		}
		int[] a = new int[c * type * 2];
		for(i = 0; i < m_ve.Length; i++)
		{
			if(isFace(i, type, lig) == 0)
			{
				continue;
			}
			for(k = 0; k < type; k++)
			{
				JSystem.arraycopy(m_tc[i], getVertexOrder(type, k) * 2, a, n, 2);
				n += 2;
			}
		}
		return a;
	}
}
