/// <summary>
/// Builds renderable GroupEx objects from the vertex, color and texture-coordinate arrays that
/// TU3DBase supplies, and computes fixed-point normals for them. getGroup caches one group per nor
/// flag, and createGroup fills it through addPrimitive with up to seven primitives. When nor is
/// set, only the primitives taken from sources -1 and -2 get normals. A face normal is the cross
/// product of the face's first three vertices; a vertex normal is the sum of the face normals of
/// every face in the float source arrays that has a vertex at exactly that position. The static
/// transform overloads also give TU3DGroup moved, rotated and scaled copies of these arrays.
/// </summary>
class TU3D : TU3DBase
{
	/// <summary>
	/// Groups built with nor == 0 and with nor != 0; getGroup creates each one once, and nothing
	/// here clears them.
	/// </summary>
	public GroupEx m_grn;
	public GroupEx m_grp;

	//---------------------------------------------------------------------
	public TU3D(TU3D t3)
		: base(t3)
	{
	}
	//---------------------------------------------------------------------
	public TU3D(float[][] ve, int[][] tc, int[]	no)
		: base(ve, tc, no)
	{
	}
	public TU3D(float[][] ve, int[][] tc, int[] no, int y, int x)
		: base(ve, tc, no, y, x)
	{
	}
	public TU3D(float[][] ve, int[] cl, int no)
		: base(ve, cl, no)
	{
	}

	//---------------------------------------------------------------------
	public static int getPrimitiveType(Primitive pr)
	{
		// Vertices per face: 3 for triangles, 4 for any other type, lines included.
		return (pr.getPrimitiveType() == Primitive.PRIMITIVE_TRIANGLES) ? 3 : 4;
	}

	//---------------------------------------------------------------------
	public void createNormalArray(Primitive pr)
	{
		// 768 is the 512 and 256 bits together; createGroup gives 768 to source -2, which gets a
		// normal per vertex, and 512 to source -1, which gets one normal per face.
		if((pr.getPrimitiveParam() & 768) == 768)
		{
			createNormalArrayVertex(pr);
		}
		else
		{
			createNormalArrayFace(pr);
		}
	}

	//---------------------------------------------------------------------
	public static Vector3D createNormalArray(int[] ia, int idx)
	{
		Vector3D v1 = null;
		Vector3D v2 = null;

		// Edges p1 - p0 and p2 - p0 of the face starting at idx; the value returned is v1 after
		// v1.cross(v2), not scaled to unit length, e.g. p0 (0,0,0), p1 (1,0,0), p2 (0,1,0) give
		// (0,0,1).
		v1 = new Vector3D(
				(float)(ia[idx+(3*1)+0] -
						ia[idx+(3*0)+0]),
				(float)(ia[idx+(3*1)+1] -
						ia[idx+(3*0)+1]),
				(float)(ia[idx+(3*1)+2] -
						ia[idx+(3*0)+2]));

		v2 = new Vector3D(
				(float)(ia[idx+(3*2)+0] -
						ia[idx+(3*0)+0]),
				(float)(ia[idx+(3*2)+1] -
						ia[idx+(3*0)+1]),
				(float)(ia[idx+(3*2)+2] -
						ia[idx+(3*0)+2]));

		v1.cross(v2);
		return v1;
	}
	//---------------------------------------------------------------------
	public static Vector3D createNormalArray(float[] ia, int idx)
	{
		Vector3D v1 = null;
		Vector3D v2 = null;

		// Same edge and cross-product steps as the int version, run on float positions;
		// addPointVector3D uses this one on the source arrays.
		v1 = new Vector3D(
				(float)(ia[idx+(3*1)+0] -
						ia[idx+(3*0)+0]),
				(float)(ia[idx+(3*1)+1] -
						ia[idx+(3*0)+1]),
				(float)(ia[idx+(3*1)+2] -
						ia[idx+(3*0)+2]));

		v2 = new Vector3D(
				(float)(ia[idx+(3*2)+0] -
						ia[idx+(3*0)+0]),
				(float)(ia[idx+(3*2)+1] -
						ia[idx+(3*0)+1]),
				(float)(ia[idx+(3*2)+2] -
						ia[idx+(3*0)+2]));

		v1.cross(v2);
		return v1;
	}
	//---------------------------------------------------------------------
	public static Vector3D createNormalArray(Primitive pr, int idx)
	{
		// Face idx begins idx * t * 3 values into the vertex array, e.g. quad face 2 starts at 2 *
		// 4 * 3 = 24; only its first three vertices shape the normal.
		Vector3D v = createNormalArray(pr.getVertexArray(),
				(idx * (getPrimitiveType(pr)) * 3));
		return v;
	}
	//---------------------------------------------------------------------
	public static void createNormalArrayFace(Primitive pr)
	{
		int[] na = pr.getNormalArray();
		int i = pr.size() - 1;
		while(i >= 0)
		{
			Vector3D v = createNormalArray(pr, i);
			int n = (i * 3);
			// One normal per face, three ints at i * 3, scaled by 4096 into fixed point and
			// truncated by the cast before Primitive.normalize works on that slot.
			na[n+0] = (int)(v.getX() * 4096.0);
			na[n+1] = (int)(v.getY() * 4096.0);
			na[n+2] = (int)(v.getZ() * 4096.0);
			Primitive.normalize(na, n);
			i--;
		}
	}
	//---------------------------------------------------------------------
	public static int getVAA(Primitive pr, int i, int j)
	{
		// Offset of vertex j of face i, e.g. triangle face 2, vertex 1: (2 * 3 + 1) * 3 = 21.
		return ((i * getPrimitiveType(pr)) + j) * 3;
	}
	//---------------------------------------------------------------------
	public Vector3D getPointVector3D(int x, int y, int z)
	{
		Vector3D v = null;

		v = new Vector3D();

		// Starts from a new Vector3D and adds the normal of every triangle and quad from sources
		// 0, -1 and -2 that has a vertex exactly at (x, y, z); the sum is never divided, so faces
		// with longer edges weigh more.
		addPointVector3D(v, x, y, z, getVertexArrayf(Primitive.PRIMITIVE_TRIANGLES, 0), Primitive.PRIMITIVE_TRIANGLES);
		addPointVector3D(v, x, y, z, getVertexArrayf(Primitive.PRIMITIVE_TRIANGLES, -1), Primitive.PRIMITIVE_TRIANGLES);
		addPointVector3D(v, x, y, z, getVertexArrayf(Primitive.PRIMITIVE_TRIANGLES, -2), Primitive.PRIMITIVE_TRIANGLES);

		addPointVector3D(v, x, y, z, getVertexArrayf(Primitive.PRIMITIVE_QUADS, 0), Primitive.PRIMITIVE_QUADS);
		addPointVector3D(v, x, y, z, getVertexArrayf(Primitive.PRIMITIVE_QUADS, -1), Primitive.PRIMITIVE_QUADS);
		addPointVector3D(v, x, y, z, getVertexArrayf(Primitive.PRIMITIVE_QUADS, -2), Primitive.PRIMITIVE_QUADS);

		return v;
	}
	//---------------------------------------------------------------------
	public Vector3D getPointVector3D(Primitive pr, int i, int j)
	{
		int[] va = null;

		// Reads the position as ints from pr's own vertex array, then matches it against the float
		// source arrays.
		va = pr.getVertexArray();

		int a = getVAA(pr, i, j);
		return getPointVector3D(va[a], va[a+1], va[a+2]);
	}
	//---------------------------------------------------------------------
	public static byte isPoint(float[] va, int i, float x, float y, float z)
	{
		// Exact float comparison, so only positions with identical coordinates count as shared.
		return (byte)
				((va[i+0] == x) && (va[i+1] == y) && (va[i+2] == z) ? 1 : 0);
	}
	//---------------------------------------------------------------------
	public static byte isPoint(float[] va, int t, int i, float x, float y, float z)
	{
		// Returns 1 if any of the t vertices of the face starting at i equals the point.
		int ii = (t - 1);
		while(ii >= 0)
		{
			if(isPoint(va, (i + (ii * 3)), x, y, z) != 0)
			{
				return 1;
			}
			ii--;
		}
		return 0;
	}
	//---------------------------------------------------------------------
	public void addPointVector3D(Vector3D ve, int x, int y, int z, float[] va, int t)
	{
		// A missing source array adds nothing.
		if(va == null)
		{
			return;
		}
		// t arrives as the primitive type constant and sets a stride of t * 3 values per face; the
		// walk runs from the last face back to index 0, e.g. 18 values with t = 3 visit 9, then 0.
		int i = (va.Length - (t * 3));
		while(i >= 0)
		{
			if(isPoint(va, t, i, (float)x, (float)y, (float)z) != 0)
			{
				ve.add(createNormalArray(va, i));
			}
			i -= (t * 3);
		}
	}
	//---------------------------------------------------------------------
	public void createNormalArrayVertex(Primitive pr)
	{
		int[] na = pr.getNormalArray();
		int t = getPrimitiveType(pr);
		int s = pr.size();
		int j = s - 1;
		while(j >= 0)
		{
			int i = t - 1;
			while(i >= 0)
			{
				Vector3D v = getPointVector3D(pr, j, i);
				// Every vertex of every face gets its own slot at ((j * t) + i) * 3, filled from
				// all faces that share its position, in the same 4096 fixed point as face normals.
				int n = ((j * t) + i) * 3;
				na[n+0] = (int)(v.getX() * 4096.0);
				na[n+1] = (int)(v.getY() * 4096.0);
				na[n+2] = (int)(v.getZ() * 4096.0);
				Primitive.normalize(na, n);
				i--;
			}
			j--;
		}
	}
	//---------------------------------------------------------------------
	public GroupEx getGroup(byte nor)
	{
		// The first call for each nor value builds the group and later calls reuse it, even if the
		// source arrays have changed since.
		if(nor != 0)
		{
			if(m_grp == null)
			{
				m_grp = createGroup(nor);
			}
			return m_grp;
		}
		else
		{
			if(m_grn == null)
			{
				m_grn = createGroup(nor);
			}
			return m_grn;
		}
	}

	//---------------------------------------------------------------------
	public GroupEx createGroup(byte nor)
	{
		GroupEx gr = null;

		gr = new GroupEx();
		// Lines and the source-0 triangles and quads always pass param 0 and nor 0, so they never
		// get normals; sources -1 and -2 pass 512 or 768 together with the caller's nor.
		addPrimitive(gr, Primitive.PRIMITIVE_LINES, 0, (byte)0, getVertexArrayi(Primitive.PRIMITIVE_LINES, 0), getColorArray(Primitive.PRIMITIVE_LINES, 0), getTexCoordArray(Primitive.PRIMITIVE_LINES, 0));
		addPrimitive(gr, Primitive.PRIMITIVE_TRIANGLES, 0, (byte)0, getVertexArrayi(Primitive.PRIMITIVE_TRIANGLES, 0), getColorArray(Primitive.PRIMITIVE_TRIANGLES, 0), getTexCoordArray(Primitive.PRIMITIVE_TRIANGLES, 0));
		addPrimitive(gr, Primitive.PRIMITIVE_TRIANGLES, 512, nor, getVertexArrayi(Primitive.PRIMITIVE_TRIANGLES, -1), getColorArray(Primitive.PRIMITIVE_TRIANGLES, -1), getTexCoordArray(Primitive.PRIMITIVE_TRIANGLES, -1));
		addPrimitive(gr, Primitive.PRIMITIVE_TRIANGLES, 768, nor, getVertexArrayi(Primitive.PRIMITIVE_TRIANGLES, -2), getColorArray(Primitive.PRIMITIVE_TRIANGLES, -2), getTexCoordArray(Primitive.PRIMITIVE_TRIANGLES, -2));
		addPrimitive(gr, Primitive.PRIMITIVE_QUADS, 0, (byte)0, getVertexArrayi(Primitive.PRIMITIVE_QUADS, 0), getColorArray(Primitive.PRIMITIVE_QUADS, 0), getTexCoordArray(Primitive.PRIMITIVE_QUADS, 0));
		addPrimitive(gr, Primitive.PRIMITIVE_QUADS, 512, nor, getVertexArrayi(Primitive.PRIMITIVE_QUADS, -1), getColorArray(Primitive.PRIMITIVE_QUADS, -1), getTexCoordArray(Primitive.PRIMITIVE_QUADS, -1));
		addPrimitive(gr, Primitive.PRIMITIVE_QUADS, 768, nor, getVertexArrayi(Primitive.PRIMITIVE_QUADS, -2), getColorArray(Primitive.PRIMITIVE_QUADS, -2), getTexCoordArray(Primitive.PRIMITIVE_QUADS, -2));

		return gr;
	}

	//---------------------------------------------------------------------
	public void addPrimitive(GroupEx gr, int type, int param, byte nor, int[] va, int[] ca, int[] tc)
	{
		PrimitiveEx pr = null;

		if(va == null)
		{
			return;
		}

		// With nor == 0 the normal bits are dropped from param, so the primitive gets no normals.
		if(nor == 0)
		{
			param = 0;
		}
		int t = 2;
		if(type == Primitive.PRIMITIVE_TRIANGLES)
		{
			t = 3;
		}
		if(type == Primitive.PRIMITIVE_QUADS)
		{
			t = 4;
		}

		// Colors take precedence over texture coordinates: 2048 marks a colored primitive and
		// 12304 a textured one, and a primitive that has neither is not added at all.
		if(ca != null)
		{
			param |= 2048;
		}
		else if(tc != null)
		{
			param |= 12304;
		}
		else
		{
			return;
		}

		// Face count is values / t / 3, e.g. 24 quad values give 24 / 4 / 3 = 2 faces.
		pr = new PrimitiveEx(type, param, ((va.Length / t) / 3));
		JSystem.arraycopy(va, 0, pr.getVertexArray(), 0, va.Length);

		if(ca != null)
		{
			JSystem.arraycopy(ca, 0, pr.getColorArray(), 0, ca.Length);
		}
		else
		{
			JSystem.arraycopy(tc, 0, pr.getTextureCoordArray(), 0, tc.Length);
		}

		if(nor != 0)
		{
			// Normals must come after the vertex copy, because they read pr's vertex array.
			createNormalArray(pr);
		}
		gr.addElement(pr);
	}

	//---------------------------------------------------------------------
	public int[] getTextureCoordArray(int type, byte nor)
	{
		// nor selects source -3, otherwise source 0 is used; any type other than quads falls back
		// to triangles.
		if(nor != 0)
		{
			if(type == Primitive.PRIMITIVE_QUADS)
			{
				return getTexCoordArray(Primitive.PRIMITIVE_QUADS, -3);
			}
			return getTexCoordArray(Primitive.PRIMITIVE_TRIANGLES, -3);
		}
		if(type == Primitive.PRIMITIVE_QUADS)
		{
			return getTexCoordArray(Primitive.PRIMITIVE_QUADS, 0);
		}
		return getTexCoordArray(Primitive.PRIMITIVE_TRIANGLES, 0);
	}
	//---------------------------------------------------------------------
	public static float[] getVertexArrayf(float[] v,
			double z, double y, double x, double ha, double za, double sx, double sz)
	{
		if(v == null)
		{
			return null;
		}

		int s = v.Length;
		float[] a = new float[s];
		double ch = Math.cos(ha);
		double sh = Math.sin(ha);
		double cz = Math.cos(za);
		double sz0 = Math.sin(za);

		int i = s - 3;
		while(i >= 0)
		{
			// v[i+0] is scaled by sx and v[i+2] by sz; ha turns the v[i+0]/v[i+1] pair and za
			// mixes in v[i+2], then x, y and z are added to slots 0, 1 and 2. E.g. ha = za = 0, sx
			// = sz = 1, v = (10, 20, 30), x = 1, y = 2, z = 3 gives (11, 22, 33); v itself is left
			// unchanged.
			double x0 = v[i+2] * sz;
			double y0 = v[i+1];
			double z0 = v[i+0] * sx;

			// Adding 0.5 before the int cast rounds positive results to the nearest integer; the
			// cast truncates toward zero, so -2.7 + 0.5 gives -2.
			a[i+0] = (int)(((z0 * ch) * cz) - (y0 * sh) - (x0 * sz0) + 0.5 + x);
			a[i+1] = (int)((y0 * ch) + (z0 * sh) + 0.5 + y);
			a[i+2] = (int)(x0 + (z0 * sz0) + 0.5 + z);

			i -= 3;
		}
		return a;
	}
	//---------------------------------------------------------------------
	public float[] getVertexArrayf(int type, byte nor, double z, double y, double x, double ha, double za, double sx, double sz)
	{
		// Lines always use source 0, whatever nor is; otherwise nor picks source -3 over source 0,
		// and every type other than quads is treated as triangles.
		if(type == Primitive.PRIMITIVE_LINES)
		{
			return getVertexArrayf(getVertexArrayf(Primitive.PRIMITIVE_LINES, 0), z, y, x, ha, za, sx, sz);
		}
		if(nor != 0)
		{
			if(type == Primitive.PRIMITIVE_QUADS)
			{
				return getVertexArrayf(getVertexArrayf(Primitive.PRIMITIVE_QUADS, -3), z, y, x, ha, za, sx, sz);
			}
			return getVertexArrayf(getVertexArrayf(Primitive.PRIMITIVE_TRIANGLES, -3), z, y, x, ha, za, sx, sz);
		}
		if(type == Primitive.PRIMITIVE_QUADS)
		{
			return getVertexArrayf(getVertexArrayf(Primitive.PRIMITIVE_QUADS, 0), z, y, x, ha, za, sx, sz);
		}
		return getVertexArrayf(getVertexArrayf(Primitive.PRIMITIVE_TRIANGLES, 0), z, y, x, ha, za, sx, sz);
	}

	//---------------------------------------------------------------------
	public static int[] getVertexArrayi(int[] v,
			double z, double y, double x, double ha, double za, double sx, double sz)
	{
		// Same transform and rounding as the float overload, applied to int positions.
		if(v == null)
		{
			return null;
		}

		int s = v.Length;
		int[] a = new int[s];
		double ch = Math.cos(ha);
		double sh = Math.sin(ha);
		double cz = Math.cos(za);
		double sz0 = Math.sin(za);

		int i = s - 3;
		while(i >= 0)
		{
			double x0 = v[i+2] * sz;
			double y0 = v[i+1];
			double z0 = v[i+0] * sx;

			a[i+0] = (int)(((z0 * ch) * cz) - (y0 * sh) - (x0 * sz0) + 0.5 + x);
			a[i+1] = (int)((y0 * ch) + (z0 * sh) + 0.5 + y);
			a[i+2] = (int)(x0 + (z0 * sz0) + 0.5 + z);

			i -= 3;
		}
		return a;
	}

	//---------------------------------------------------------------------
	public int[] getVertexArrayi(int type, byte nor, double z, double y, double x, double ha, double za, double sx, double sz)
	{
		if(type == Primitive.PRIMITIVE_LINES)
		{
			return getVertexArrayi(getVertexArrayi(Primitive.PRIMITIVE_LINES, 0), z, y, x, ha, za, sx, sz);
		}
		if(nor != 0)
		{
			if(type == Primitive.PRIMITIVE_QUADS)
			{
				return getVertexArrayi(getVertexArrayi(Primitive.PRIMITIVE_QUADS, -3), z, y, x, ha, za, sx, sz);
			}
			return getVertexArrayi(getVertexArrayi(Primitive.PRIMITIVE_TRIANGLES, -3), z, y, x, ha, za, sx, sz);
		}
		if(type == Primitive.PRIMITIVE_QUADS)
		{
			return getVertexArrayi(getVertexArrayi(Primitive.PRIMITIVE_QUADS, 0), z, y, x, ha, za, sx, sz);
		}
		return getVertexArrayi(getVertexArrayi(Primitive.PRIMITIVE_TRIANGLES, 0), z, y, x, ha, za, sx, sz);
	}

	//---------------------------------------------------------------------
	public void setTexture(TUTexture tex, byte nor)
	{
		GroupEx gr = null;
		PrimitiveEx pr = null;

		// Builds the group for nor if it does not exist yet, then sets tex on every element,
		// casting each one to PrimitiveEx.
		gr = getGroup(nor);
		int i = (gr.getNumElements() - 1);
		while(i >= 0)
		{
			pr = (PrimitiveEx)gr.getElement(i);
			pr.setTexture(tex);
			i--;
		}
	}
	//---------------------------------------------------------------------
	public void render(Graphics3D g3, Transform tr, byte nor)
	{
		// Draws the cached group for nor with the caller's transform, building it on first use.
		g3.renderObject3D(getGroup(nor), tr);
	}
}
