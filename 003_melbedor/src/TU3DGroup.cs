/// <summary>
/// Merges many placed TU3D models into one set of arrays and draws them as a single GroupEx.
/// addElement and add append transformed copies to the field arrays, sorted by primitive type, by
/// color versus texture, and by whether face normals are wanted. getGroup turns each non-null pair
/// of arrays into primitives once and caches the result in m_gr. start clears that cache, so the
/// next getGroup rebuilds it, and sets the translation that render applies. deleteDList frees any
/// GL display list held in m_uiDList, and start and both Dispose paths call it.
/// </summary>
class TU3DGroup : JObject, System.IDisposable
{
	/// <summary>
	/// Stays null until getGroup builds it and is reset only by start, so data appended after the
	/// build is not drawn until start runs.
	/// </summary>
	public GroupEx	m_gr;

	public float	m_tx;
	public float	m_ty;
	public float	m_tz;

	public TUTexture	m_tex;

	/// <summary>
	/// Each v array holds x/y/z triples and pairs with the color or texture-coordinate array of the
	/// same prefix; m_tcpv, m_ttpv, m_qcpv and m_qtpv with their partners are built with param 512,
	/// the matching n sets with param 0.
	/// </summary>
	public float[]		m_lv;
	public int[]		m_lc;
	public float[]		m_tcpv, m_tcnv;
	public int[]		m_tcpc, m_tcnc;
	public float[]		m_ttpv, m_ttnv;
	public int[]		m_ttpt, m_ttnt;
	public float[]		m_qcpv, m_qcnv;
	public int[]		m_qcpc, m_qcnc;
	public float[]		m_qtpv, m_qtnv;
	public int[]		m_qtpt, m_qtnt;
	/// <summary>
	/// Nonzero only while a GL display list is held; deleteDList frees it and sets it back to 0.
	/// </summary>
	public uint	m_uiDList;

	//---------------------------------------------------------------------
	public TU3DGroup(TU3DGroup o)
	{
		// Copies only the texture and translation; the arrays stay null, and with m_uiDList still
		// 0 the deleteDList call inside start does nothing.
		m_tex = o.m_tex;
		start(o.m_tx, o.m_ty, o.m_tz);
	}
	public TU3DGroup(float x, float y, float z, TUTexture tex)
	{
		m_tex = tex;
		start(x, y, z);
	}

	public TU3DGroup(float x, float y, float z)
	{
		start(x, y, z);
	}

	//---------------------------------------------------------------------
	void release() {
		deleteDList();
	}
	void finalizeGroup() {
		deleteDList();
	}
	public void deleteDList()
	{
		if(m_uiDList != 0)
		{
			TUOGL._glDeleteLists((int)m_uiDList);
			m_uiDList = 0;
		}
	}
	public void start(float x, float y, float z)
	{
		// Clearing m_gr forces the next getGroup to rebuild from the arrays, which start keeps.
		m_gr = null;
		m_tx = x;
		m_ty = y;
		m_tz = z;
		deleteDList();
	}
	//---------------------------------------------------------------------
	public void add(TU3DGroup o)
	{
		// Appends every array of o after this group's own, in the same pairs, so vertex order and
		// color or texture order stay aligned; m_gr is not reset here.
		m_lv = TUJLib.arrayadd(m_lv, o.m_lv);
		m_lc = TUJLib.arrayadd(m_lc, o.m_lc);
		
		m_tcpv = TUJLib.arrayadd(m_tcpv, o.m_tcpv);
		m_tcnv = TUJLib.arrayadd(m_tcnv, o.m_tcnv);
		m_tcpc = TUJLib.arrayadd(m_tcpc, o.m_tcpc);
		m_tcnc = TUJLib.arrayadd(m_tcnc, o.m_tcnc);

		m_ttpv = TUJLib.arrayadd(m_ttpv, o.m_ttpv);
		m_ttnv = TUJLib.arrayadd(m_ttnv, o.m_ttnv);
		m_ttpt = TUJLib.arrayadd(m_ttpt, o.m_ttpt);
		m_ttnt = TUJLib.arrayadd(m_ttnt, o.m_ttnt);

		m_qcpv = TUJLib.arrayadd(m_qcpv, o.m_qcpv);
		m_qcnv = TUJLib.arrayadd(m_qcnv, o.m_qcnv);
		m_qcpc = TUJLib.arrayadd(m_qcpc, o.m_qcpc);
		m_qcnc = TUJLib.arrayadd(m_qcnc, o.m_qcnc);

		m_qtpv = TUJLib.arrayadd(m_qtpv, o.m_qtpv);
		m_qtnv = TUJLib.arrayadd(m_qtnv, o.m_qtnv);
		m_qtpt = TUJLib.arrayadd(m_qtpt, o.m_qtpt);
		m_qtnt = TUJLib.arrayadd(m_qtnt, o.m_qtnt);
	}

	//---------------------------------------------------------------------
	public void addElement(TU3D t3, byte nor, double z, double y, double x, double ha, double za, double sx, double sz)
	{
		// t3.isTexture chooses between the texture-coordinate set and the color set of arrays.
		if(t3.isTexture() != 0)
		{
			addElementT(t3, nor, z, y, x, ha, za, sx, sz);
		}
		else
		{
			addElementC(t3, nor, z, y, x, ha, za, sx, sz);
		}
	}
	//---------------------------------------------------------------------
	public void addElement(TU3D t3, byte nor, double z, double y, double x, double ha, double za, double sx)
	{
		// Defaults sz to 1.
		addElement(t3, nor, z, y, x, ha, za, sx, 1);
	}
	//---------------------------------------------------------------------
	public void addElement(TU3D t3, byte nor, double z, double y, double x, double ha)
	{
		// Defaults za to 0 and sx and sz to 1.
		addElement(t3, nor, z, y, x, ha, 0, 1, 1);
	}

	//---------------------------------------------------------------------
	public void addElementC(TU3D t3, byte nor, double z, double y, double x, double ha, double za, double sx, double sz)
	{
		// Lines always come from t3's source 0 and never get normals.
		m_lv = addVertexArrayf(Primitive.PRIMITIVE_LINES, m_lv, t3, (byte)0, z, y, x, ha, za, sx, sz);
		m_lc = addColorArray(Primitive.PRIMITIVE_LINES, m_lc, t3, (byte)0);

		// Source -3 data (nor 1) goes to the arrays built with face normals when nor is set, and
		// to the plain arrays otherwise; source-0 data always goes to the plain arrays.
		if(nor != 0)
		{
			m_tcpv = addVertexArrayf(Primitive.PRIMITIVE_TRIANGLES, m_tcpv, t3, (byte)1, z, y, x, ha, za, sx, sz);
			m_tcpc = addColorArray(Primitive.PRIMITIVE_TRIANGLES, m_tcpc, t3, (byte)1);

			m_qcpv = addVertexArrayf(Primitive.PRIMITIVE_QUADS, m_qcpv, t3, (byte)1, z, y, x, ha, za, sx, sz);
			m_qcpc = addColorArray(Primitive.PRIMITIVE_QUADS, m_qcpc, t3, (byte)1);
		}
		else
		{
			m_tcnv = addVertexArrayf(Primitive.PRIMITIVE_TRIANGLES, m_tcnv, t3, (byte)1, z, y, x, ha, za, sx, sz);
			m_tcnc = addColorArray(Primitive.PRIMITIVE_TRIANGLES, m_tcnc, t3, (byte)1);

			m_qcnv = addVertexArrayf(Primitive.PRIMITIVE_QUADS, m_qcnv, t3, (byte)1, z, y, x, ha, za, sx, sz);
			m_qcnc = addColorArray(Primitive.PRIMITIVE_QUADS, m_qcnc, t3, (byte)1);
		}

		m_tcnv = addVertexArrayf(Primitive.PRIMITIVE_TRIANGLES, m_tcnv, t3, (byte)0, z, y, x, ha, za, sx, sz);
		m_tcnc = addColorArray(Primitive.PRIMITIVE_TRIANGLES, m_tcnc, t3, (byte)0);

		m_qcnv = addVertexArrayf(Primitive.PRIMITIVE_QUADS, m_qcnv, t3, (byte)0, z, y, x, ha, za, sx, sz);
		m_qcnc = addColorArray(Primitive.PRIMITIVE_QUADS, m_qcnc, t3, (byte)0);
	}
	//---------------------------------------------------------------------
	public void addElementT(TU3D t3, byte nor, double z, double y, double x, double ha, double za, double sx, double sz)
	{
		// Same routing as addElementC, with texture coordinates in place of colors and no lines.
		if(nor != 0)
		{
			m_ttpv = addVertexArrayf(Primitive.PRIMITIVE_TRIANGLES, m_ttpv, t3, (byte)1, z, y, x, ha, za, sx, sz);
			m_ttpt = addTextureCoordArray(Primitive.PRIMITIVE_TRIANGLES, m_ttpt, t3, (byte)1);

			m_qtpv = addVertexArrayf(Primitive.PRIMITIVE_QUADS, m_qtpv, t3, (byte)1, z, y, x, ha, za, sx, sz);
			m_qtpt = addTextureCoordArray(Primitive.PRIMITIVE_QUADS, m_qtpt, t3, (byte)1);
		}
		else
		{
			m_ttnv = addVertexArrayf(Primitive.PRIMITIVE_TRIANGLES, m_ttnv, t3, (byte)1, z, y, x, ha, za, sx, sz);
			m_ttnt = addTextureCoordArray(Primitive.PRIMITIVE_TRIANGLES, m_ttnt, t3, (byte)1);

			m_qtnv = addVertexArrayf(Primitive.PRIMITIVE_QUADS, m_qtnv, t3, (byte)1, z, y, x, ha, za, sx, sz);
			m_qtnt = addTextureCoordArray(Primitive.PRIMITIVE_QUADS, m_qtnt, t3, (byte)1);
		}

		m_ttnv = addVertexArrayf(Primitive.PRIMITIVE_TRIANGLES, m_ttnv, t3, (byte)0, z, y, x, ha, za, sx, sz);
		m_ttnt = addTextureCoordArray(Primitive.PRIMITIVE_TRIANGLES, m_ttnt, t3, (byte)0);

		m_qtnv = addVertexArrayf(Primitive.PRIMITIVE_QUADS, m_qtnv, t3, (byte)0, z, y, x, ha, za, sx, sz);
		m_qtnt = addTextureCoordArray(Primitive.PRIMITIVE_QUADS, m_qtnt, t3, (byte)0);
	}

	//---------------------------------------------------------------------
	public float[] addVertexArrayf(int type, float[] v, TU3D t3, byte nor,
			double z, double y, double x, double ha, double za, double sx, double sz)
	{
		// Transforms t3's chosen source with z, y, x, ha, za, sx, sz and appends it; the caller
		// must keep the returned array.
		float[] a = TUJLib.arrayadd(v, t3.getVertexArrayf(type, nor, z, y, x, ha, za, sx, sz));
		return a;
	}

	//---------------------------------------------------------------------
	public int[] addVertexArrayi(int type, int[] v, TU3D t3, byte nor,
			double z, double y, double x, double ha, double za, double sx, double sz)
	{
		int[] a = TUJLib.arrayadd(v, t3.getVertexArrayi(type, nor, z, y, x, ha, za, sx, sz));
		return a;
	}

	//---------------------------------------------------------------------
	public int[] addColorArray(int type, int[] a, TU3D t3, byte nor)
	{
		// Colors are appended without any transform.
		int[] b = TUJLib.arrayadd(a, t3.getColorArray(type, nor));
		return b;
	}

	//---------------------------------------------------------------------
	public int[] addTextureCoordArray(int type, int[] a, TU3D t3, byte nor)
	{
		int[] b = TUJLib.arrayadd(a, t3.getTextureCoordArray(type, nor));
		return b;
	}

	//---------------------------------------------------------------------
	public void addGroupPrimitive(int type, int param, int n, float[] ve, int[] tc, int[] co)
	{
		PrimitiveEx	px = null;

		int t = 2;
		if(type == Primitive.PRIMITIVE_TRIANGLES)
		{
			t = 3;
		}
		if(type == Primitive.PRIMITIVE_QUADS)
		{
			t = 4;
		}

		// Splits n faces into primitives of at most 32767 faces, e.g. n = 70000 gives mx = 2 and
		// chunks of 32767, 32767 and 70000 % 32767 = 4466; when n is an exact multiple, the last
		// pass gets 0 faces.
		int mx = n / 32767;
		for(int m = 0; m <= mx; m++)
		{
			int px_n;
			if(m == mx)
			{
				px_n = n % 32767;
			}
			else
			{
				px_n = 32767;
			}
			int i0 = px_n;
			// k is the first face of this chunk: its vertices start at k * t * 3, its texture
			// coordinates at k * t * 2 (two per vertex) and its colors at k (one per face).
			int k = (m * 32767);

			px = new PrimitiveEx(type, param, i0);
			px.setVertexArray(ve, (k * t * 3), (i0 * t * 3));

			if(tc != null)
			{
				JSystem.arraycopy(tc, (k * t * 2), px.getTextureCoordArray(), 0, (i0 * t * 2));
				px.setTexture(m_tex);
			}
			else
			{
				JSystem.arraycopy(co, k, px.getColorArray(), 0, i0);
			}

			// Only the 512 bit asks for normals, and these are one per face.
			if((param & 512) == 512)
			{
				TU3D.createNormalArrayFace(px);
			}
			m_gr.addElement(px);
		}
	}
	//---------------------------------------------------------------------
	public void addPrimitiveC(int type, int param, float[] ve, int[] co)
	{
		if((ve == null) || (co == null))
		{
			return;
		}
		// There is one color per face, so the color count serves as the face count.
		addGroupPrimitive(type, param | 2048, co.Length, ve, null, co);
	}
	//---------------------------------------------------------------------
	public void addPrimitiveT(int type, int param, float[] ve, int[] tc)
	{
		if((ve == null) || (tc == null))
		{
			return;
		}
		// Values per face: 9 for triangles, 12 for quads.
		int t = 9;
		if(type == Primitive.PRIMITIVE_QUADS)
		{
			t = 12;
		}
		addGroupPrimitive(type, param | 12304, ve.Length / t, ve, tc, null);
	}
	//---------------------------------------------------------------------
	public GroupEx getGroup()
	{
		if(m_gr != null)
		{
			return m_gr;
		}

		// Build order is lines, colored triangles, textured triangles, colored quads and textured
		// quads, each normal set before its plain set; null arrays are skipped.
		m_gr = new GroupEx();
		
		addPrimitiveC(Primitive.PRIMITIVE_LINES,         0,  m_lv,   m_lc);

		addPrimitiveC(Primitive.PRIMITIVE_TRIANGLES,     512, m_tcpv, m_tcpc);
		addPrimitiveC(Primitive.PRIMITIVE_TRIANGLES,     0,  m_tcnv, m_tcnc);

		addPrimitiveT(Primitive.PRIMITIVE_TRIANGLES,     512, m_ttpv, m_ttpt);
		addPrimitiveT(Primitive.PRIMITIVE_TRIANGLES,     0,  m_ttnv, m_ttnt);

		addPrimitiveC(Primitive.PRIMITIVE_QUADS,   512,  m_qcpv, m_qcpc);
		addPrimitiveC(Primitive.PRIMITIVE_QUADS,   0,  m_qcnv, m_qcnc);

		addPrimitiveT(Primitive.PRIMITIVE_QUADS,   512, m_qtpv, m_qtpt);
		addPrimitiveT(Primitive.PRIMITIVE_QUADS,   0,  m_qtnv, m_qtnt);
		
		return m_gr;
	}
	//---------------------------------------------------------------------
	public byte render(Graphics3D g3)
	{
		Transform tr = null;

		tr = new Transform();
		// Only the translation by m_tx, m_ty, m_tz is applied, and the method always returns 0.
		tr.translate(m_tx, m_ty, m_tz);

		g3.renderObject3D(getGroup(), tr);
		return (byte)0;
	}
	protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
	{
		// Both paths free the display list; Dispose() takes the disposing path and then suppresses
		// finalization.
		if (disposing)
		{
			release();
		}
		else
		{
			finalizeGroup();
		}
	}
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
