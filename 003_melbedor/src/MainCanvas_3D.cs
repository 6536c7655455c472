using jp.ne.paypal.obdenix.mbp.S3;
using melbedor;

/// <summary>
/// The 3D views (quarter view m_sba[5] 2 and 3, 3D 4): the ground, the buildings and roads of
/// Put3D and the trains drawn with OpenGL, then copied under the 2D drawing of the frame.
/// </summary>
partial class MainCanvas : CanvasEx
{
	// Ground colour of a map type, as the 2D map shows it; roads and buildings stand on grass.
	public static int[] s_iaGroundClr = new int[]{0x000099, 0x99ffff, 0xddcc66, 0xaa9933, 0x55bb44, 0x66dd33, 0x449955, 0xc0b890, 0xcccccc, 0xaacccc};

	//---------------------------------------------------------------------
	public unsafe void putMap3D()
	{
		Graphics_GL gl = Activity.s_gl;
		Graphics3D g3 = Activity.s_g3;
		int w = getWidth();
		int h = getHeight();
		float cy = (float)(m_la[15] / 1000L);
		float cx = (float)(m_la[16] / 1000L);
		float cz = Map.getZ_RYX(cy, cx);
		Vector3D eye;
		Vector3D at = null;
		float[] seat = null;

		if (cz < 0f)
		{
			cz = 0f;
		}
		gl.@lock();
		setPutArea();
		if ((m_sba[5] & 7) == 4)
		{
			seat = getSeat(cy, cx, cz);
		}
		if (seat != null)
		{
			// The riding cameras sit m_iVV above the seat and m_iVH to the right of it, and look
			// level along its heading turned by m_iVR (180 looks back), as far as m_iVA.
			float a = seat[3] + m_iVR;
			eye = new Vector3D(seat[1] + FastMath.sin(a) * m_iVH, seat[0] - FastMath.cos(a) * m_iVH, seat[2] + m_iVV);
			at = new Vector3D(eye.m_x + FastMath.cos(a) * 100f, eye.m_y + FastMath.sin(a) * 100f, eye.m_z);
			g3.setView(w, h, 0f, (float)m_iVA, 0x99ccff);
		}
		else if ((m_sba[5] & 7) == 4)
		{
			// The 3D camera stands m_iVA away (scaled by the zoom), m_iVV degrees above the
			// ground (30 when unset), turned by the view angle plus m_iVR.
			float a = m_swa[3] + m_iVR;
			float v = (m_iVV != 0) ? m_iVV : 30;
			float d = (float)m_iVA * m_swa[2] / 24f;
			eye = new Vector3D(cx + FastMath.cos(a) * FastMath.cos(v) * d, cy + FastMath.sin(a) * FastMath.cos(v) * d, cz + FastMath.sin(v) * d);
			g3.setView(w, h, 0f, d * 4f, 0x99ccff);
		}
		else
		{
			// The quarter view looks down 30 degrees from the direction of m_swa[3], at the 2D
			// map's scale of m_iBlockSize pixels per mesh.
			eye = new Vector3D(cx + get3DPosX(), cy + get3DPosY(), cz + 8000f);
			g3.setView(w, h, (float)m_swa[6] / m_iBlockSize, 40000f, 0x99ccff);
		}
		g3.lookAt(eye, (at != null) ? at : new Vector3D(cx, cy, cz));

		putGround3D(g3);
		Put3D.start(g3, m_texMain[0], null, m_bBuNorNow);
		// The blocks not built yet are queued; wm_timer builds them while this count is above 0.
		m_iPut3DCreate = Put3D.putAll((byte)0);
		putTrain3D(g3);
		putRail3D(g3);
		// In the 3D views selectRegion lists the selected meshes instead of drawing them; each
		// is outlined on the ground.
		for (int i = 0; m_iaUseMesh != null && i + 1 < m_iaUseMesh.Length; i += 2)
		{
			Transform ts = new Transform();
			ts.translate((float)(m_iaUseMesh[i + 1] * m_swa[6]), (float)(m_iaUseMesh[i] * m_swa[6]), (float)getGroundZ(m_iaUseMesh[i], m_iaUseMesh[i + 1]));
			g3.renderObject3D(m_prSelectRegion, ts);
		}
		// The cursor pillars are translucent, so they come last.
		Transform tr = new Transform();
		tr.translate((float)m_sdwa[14], (float)m_sdwa[13], (float)m_sdwa[12]);
		if (m_bCursorR != 0)
		{
			g3.renderObject3D(m_grCursorR, tr);
		}
		else if (m_bCursorM != 0)
		{
			g3.renderObject3D(m_grCursorM, tr);
		}

		gl.unlock(1);
		// 13369376 is SRCCOPY: the GL frame goes under the windows drawn after it.
		Module1.BitBlt(s_tug.m_g.m_hDC, 0, 0, w, h, gl.m_hDC, 0, 0, 13369376u);
	}

	//---------------------------------------------------------------------
	// The seat of the riding cameras as (y, x, z, heading in degrees): Train.getSeat's front seat
	// of train m_iTrainIdx for the train view, its rear seat facing back for the car view; the
	// traveller view at the traveller (cy, cx, cz) facing along its route, or at the front seat of
	// the train it rides. Null for the orbit camera.
	public float[] getSeat(float cy, float cx, float cz)
	{
		int ti = -1;
		int ed = 0;

		if (m_iTrainView > 0 || m_bCarView != 0)
		{
			ti = m_iTrainIdx;
		}
		else if (m_bTravelerView != 0 && Traveler.isValid(m_iIdx) != 0)
		{
			Traveler tr = Traveler.obj[m_iIdx];
			// A rider's negative count names its train, as Traveler.getRYX reads it.
			if (tr.m_sdwC >= 0 || tr.m_sdwC == int.MinValue || tr.isTrain() == 0)
			{
				return new float[]{cy, cx, cz, tr.getAngle()};
			}
			ti = -tr.m_sdwC - 1;
		}
		if (ti < 0 || Train.isArrange(ti) == 0)
		{
			return null;
		}
		if (m_iTrainView <= 0 && m_bCarView != 0)
		{
			ed = 1;
		}
		float[] s = Train.obj[ti].getSeat((byte)ed);
		return new float[]{s[1], s[2], s[0], Train.obj[ti].getAngleYX360f(-ed) + ed * 180f};
	}

	//---------------------------------------------------------------------
	// Draws the 8x8-mesh ground pieces of the put area (m_iPFY..m_iPTX), each over a piece of
	// sea (m_t3dSea, the same size, below the ground); a piece is refilled with heights and
	// colours when its slot (index mod 2401) held another piece.
	public void putGround3D(Graphics3D g3)
	{
		// m_praGroundN carries normals for the lit views, m_praGroundP is plain.
		Primitive[] pa = (m_bBuNorNow != 0) ? m_praGroundN : m_praGroundP;
		for (int py = System.Math.Max(m_iPFY, 0); py <= m_iPTY && py < Map.m_puy; py++)
		{
			for (int px = System.Math.Max(m_iPFX, 0); px <= m_iPTX && px < Map.m_pux; px++)
			{
				int id = py * Map.m_pux + px;
				int ig = id % 2401;
				if (m_iaGroundID[ig] != id)
				{
					setGround(pa[ig], py * 8, px * 8);
					m_iaGroundID[ig] = id;
				}
				Transform tr = new Transform();
				tr.translate((float)(px * 8 * m_swa[6]), (float)(py * 8 * m_swa[6]), 0f);
				g3.renderObject3D(pa[ig], tr);
				m_t3dSea.render(g3, tr, m_bBuNorNow);
			}
		}
	}

	//---------------------------------------------------------------------
	// Quad (h, g) of the piece is mesh (fy + h, fx + g); its corners run (y, x), (y, x+1),
	// (y+1, x+1), (y+1, x) as setMeshSize lays them. Meshes past the map edge are sea.
	public void setGround(Primitive pr, int fy, int fx)
	{
		int[] a = pr.getVertexArray();
		int[] c = pr.getColorArray();
		for (int h = 0; h < 8; h++)
		{
			for (int g = 0; g < 8; g++)
			{
				int my = fy + h;
				int mx = fx + g;
				int d = (h * 8 + g) * 12;
				a[d + 2] = getGroundZ(my, mx);
				a[d + 5] = getGroundZ(my, mx + 1);
				a[d + 8] = getGroundZ(my + 1, mx + 1);
				a[d + 11] = getGroundZ(my + 1, mx);
				int t = (my < Map.m_my && mx < Map.m_mx) ? Map.getTyp(my, mx) : 0;
				c[h * 8 + g] = (t >= 0 && t < s_iaGroundClr.Length) ? s_iaGroundClr[t] : s_iaGroundClr[5];
			}
		}
		createNormalArray(pr);
	}

	public int getGroundZ(int gy, int gx)
	{
		return Map.getZ(System.Math.Min(gy, Map.m_my), System.Math.Min(gx, Map.m_mx));
	}

	//---------------------------------------------------------------------
	// Each car is its type's model 0 at the ends (the last one turned round) and model 1 in the
	// middle when the type has one, in the train's colour. A train bought but not placed has no
	// rail to stand on.
	public void putTrain3D(Graphics3D g3)
	{
		byte nor = m_bBuNorNow;
		for (int ti = Train.size() - 1; ti >= 0; ti--)
		{
			if (Train.isArrange(ti) == 0)
			{
				continue;
			}
			int typ = Train.m_Typ[ti];
			int rc = Train.obj[ti].m_rc;
			setPrimitiveTrainClr(typ, Train.m_Clr[ti]);
			for (int n = 0; n < rc; n++)
			{
				int k = (n == 0 || n == rc - 1 || TrainSpec.getMiddle(typ) < 2) ? 0 : 1;
				float an = Train.obj[ti].getAngleYX360f(n);
				if (n == rc - 1 && n > 0)
				{
					an = an + 180f;
				}
				Transform tr = new Transform();
				tr.translate(Train.getRCXf(ti, n), Train.getRCYf(ti, n), Train.getRCZf(ti, n));
				tr.rotate(0f, 0f, 1f, an);
				TrainSpec.getTU3D(typ, k).render(g3, tr, nor);
			}
		}
	}

	//---------------------------------------------------------------------
	// The rails of the put list: a track (m_prRailH) along every piece but a tunnel's (type 3),
	// an elevated one on a deck (m_grRailH) over piers (m_prPier) down to the ground, a mouth
	// (m_prRailT) where a tunnel (types 2 and 3) ends, the signals at the pieces' ends in the
	// colour of their state, and the rail putRail previews while a tool lays one.
	public void putRail3D(Graphics3D g3)
	{
		if (m_prRailH == null)
		{
			setPrimitiveRail();
		}
		if (Rail.m_iaPutList == null)
		{
			Rail.renewPutList();
		}
		int[] a = Rail.m_iaPutList;
		for (int i = 0; i + 11 < a.Length; i += 12)
		{
			if (a[i] != 0)
			{
				putRailPiece3D(g3, m_grRailH, a[i + 3], a[i + 4], a[i + 5], a[i + 6], a[i + 7], a[i + 8]);
				putPier3D(g3, a[i + 3], a[i + 4], a[i + 5], a[i + 6], a[i + 7], a[i + 8]);
			}
			else if (a[i + 9] != 3)
			{
				putRailPiece3D(g3, m_prRailH, a[i + 3], a[i + 4], a[i + 5], a[i + 6], a[i + 7], a[i + 8]);
			}
			// Both ends: the rail value, then it turned round (bit 30).
			for (int d = 0; d < 2; d++)
			{
				if (a[i + 9] >= 2)
				{
					putTunnelMouth3D(g3, a[i + 10] | (d << 30));
				}
				putSignal3D(g3, a[i + 10] | (d << 30));
			}
		}
		if (m_bPutRail3D != 0 && m_iCmdNow != 0 && m_iFY != -1)
		{
			Primitive pr = new Primitive(Primitive.PRIMITIVE_QUADS, Primitive.COLOR_PER_FACE, 1);
			setQuad(pr, 0, m_iPutRailCol, 0, -18, 6, 1, 18, 6);
			putRailPiece3D(g3, pr, m_iPutRailFZ, m_iPutRailFY, m_iPutRailFX, m_iPutRailTZ, m_iPutRailTY, m_iPutRailTX);
		}
	}

	//---------------------------------------------------------------------
	// Shape o, one unit long along x, stretched from the from end to the to end.
	public void putRailPiece3D(Graphics3D g3, DrawableObject3D o, int fz, int fy, int fx, int tz, int ty, int tx)
	{
		double l = System.Math.Sqrt((double)(ty - fy) * (ty - fy) + (double)(tx - fx) * (tx - fx));
		Transform tr = new Transform();
		tr.translate((float)fx, (float)fy, (float)fz);
		tr.rotate(0f, 0f, 1f, TUJLib.getAngleYX360f((float)(ty - fy), (float)(tx - fx)));
		tr.rotate(0f, 1f, 0f, (float)(-System.Math.Atan2((double)(tz - fz), l) * 180.0 / System.Math.PI));
		tr.scale((float)System.Math.Sqrt(l * l + (double)(tz - fz) * (tz - fz)), 1f, 1f);
		g3.renderObject3D(o, tr);
	}

	//---------------------------------------------------------------------
	// Piers about a mesh apart along an elevated piece, both ends included, from the ground up
	// to the deck's underside where the deck stands above it.
	public void putPier3D(Graphics3D g3, int fz, int fy, int fx, int tz, int ty, int tx)
	{
		int n = System.Math.Max(1, TUJLib.getLength(fy, fx, ty, tx) / m_swa[6]);
		for (int k = 0; k <= n; k++)
		{
			int y = fy + (ty - fy) * k / n;
			int x = fx + (tx - fx) * k / n;
			float gz = Map.getZ_RYX(y, x);
			float h = (float)(fz + (tz - fz) * k / n - 10) - gz;
			if (h > 0f)
			{
				Transform tr = new Transform();
				tr.translate((float)x, (float)y, gz);
				tr.rotate(0f, 0f, 1f, TUJLib.getAngleYX360f((float)(ty - fy), (float)(tx - fx)));
				tr.scale(1f, 1f, h);
				g3.renderObject3D(m_prPier, tr);
			}
		}
	}

	//---------------------------------------------------------------------
	// The mouth at the start of tunnel rail value rb, facing out, unless another tunnel piece
	// goes on from there.
	public void putTunnelMouth3D(Graphics3D g3, int rb)
	{
		long v = Rail.getStartRYXq(rb);
		int y = TUJLib.toInt(v, 0);
		int x = TUJLib.toInt(v, 1);
		int z = Rail.getZ(rb & Rail.MASK, y, x);
		int[] o = Rail.getAll_StartEnd(z, y, x);
		for (int i = 0; o != null && i < o.Length; i++)
		{
			if ((o[i] & Rail.MASK) != (rb & Rail.MASK) && Rail.m_typ[o[i] & Rail.MASK] >= 2)
			{
				return;
			}
		}
		Transform tr = new Transform();
		tr.translate((float)x, (float)y, (float)z);
		tr.rotate(0f, 0f, 1f, Rail.getAngleYX360f(rb));
		g3.renderObject3D(m_prRailT, tr);
	}

	//---------------------------------------------------------------------
	// The signal at the start of rail value rb, on the left of the way it faces: red (state 0),
	// green (5) or yellow.
	public void putSignal3D(Graphics3D g3, int rb)
	{
		int sn = Rail.getSignal(rb);
		if (sn == -1)
		{
			return;
		}
		long v = Rail.getStartRYXq(rb);
		int y = TUJLib.toInt(v, 0);
		int x = TUJLib.toInt(v, 1);
		float a = Rail.getAngleYX360f(rb);
		Transform tr = new Transform();
		tr.translate((float)x - FastMath.sin(a) * 24f, (float)y + FastMath.cos(a) * 24f, (float)Rail.getZ(rb & Rail.MASK, y, x));
		g3.renderObject3D(m_praSignalW[0], tr);
		int st = Signal.m_st[sn];
		g3.renderObject3D((st == 0 ? m_praSignalR[0] : (st == 5 ? m_praSignalG[0] : m_praSignalY[0])), tr);
	}

	//---------------------------------------------------------------------
	// The rail shapes in tenths of a metre, one unit long along x: the track 3 above the piece
	// (the bed, then the two rails), the elevated deck under it with its sides, a pier one unit
	// high, the tunnel mouth (its wall and, in front, the opening), and the signal's post and
	// its lamp in each colour.
	public void setPrimitiveRail()
	{
		m_prRailH = new Primitive(Primitive.PRIMITIVE_QUADS, Primitive.COLOR_PER_FACE, 3);
		setQuad(m_prRailH, 0, 0x8a7f70, 0, -15, 3, 1, 15, 3);
		setQuad(m_prRailH, 1, 0x555555, 0, -6, 4, 1, -4, 4);
		setQuad(m_prRailH, 2, 0x555555, 0, 4, 4, 1, 6, 4);
		Primitive deck = new Primitive(Primitive.PRIMITIVE_QUADS, Primitive.COLOR_PER_FACE, 3);
		setQuad(deck, 0, 0xbbbbbb, 0, -22, 2, 1, 22, 2);
		setQuad(deck, 1, 0x999999, 0, -22, -10, 1, -22, 2);
		setQuad(deck, 2, 0x999999, 0, 22, -10, 1, 22, 2);
		m_grRailH = new Group();
		m_grRailH.addElement(deck);
		m_grRailH.addElement(m_prRailH);
		m_prPier = new Primitive(Primitive.PRIMITIVE_QUADS, Primitive.COLOR_PER_FACE, 4);
		setQuad(m_prPier, 0, 0xaaaaaa, -6, -14, 0, -6, 14, 1);
		setQuad(m_prPier, 1, 0xaaaaaa, 6, -14, 0, 6, 14, 1);
		setQuad(m_prPier, 2, 0x999999, -6, -14, 0, 6, -14, 1);
		setQuad(m_prPier, 3, 0x999999, -6, 14, 0, 6, 14, 1);
		m_prRailT = new Primitive(Primitive.PRIMITIVE_QUADS, Primitive.COLOR_PER_FACE, 2);
		setQuad(m_prRailT, 0, 0x888888, 0, -30, -5, 0, 30, 45);
		setQuad(m_prRailT, 1, 0x111111, -1, -18, 0, -1, 18, 35);
		m_praSignalW = new PrimitiveEx[1];
		m_praSignalW[0] = new PrimitiveEx(Primitive.PRIMITIVE_QUADS, Primitive.COLOR_PER_FACE, 2);
		setQuad(m_praSignalW[0], 0, 0xdddddd, -2, 0, 0, 2, 0, 40);
		setQuad(m_praSignalW[0], 1, 0xdddddd, 0, -2, 0, 0, 2, 40);
		m_praSignalR = new Primitive[1];
		m_praSignalY = new Primitive[1];
		m_praSignalG = new Primitive[1];
		m_praSignalR[0] = new Primitive(Primitive.PRIMITIVE_QUADS, Primitive.COLOR_PER_FACE, 2);
		m_praSignalY[0] = new Primitive(Primitive.PRIMITIVE_QUADS, Primitive.COLOR_PER_FACE, 2);
		m_praSignalG[0] = new Primitive(Primitive.PRIMITIVE_QUADS, Primitive.COLOR_PER_FACE, 2);
		for (int i = 0; i < 2; i++)
		{
			setQuad(m_praSignalR[0], i, 0xff0000, -6 * (1 - i), -6 * i, 40, 6 * (1 - i), 6 * i, 54);
			setQuad(m_praSignalY[0], i, 0xffff00, -6 * (1 - i), -6 * i, 40, 6 * (1 - i), 6 * i, 54);
			setQuad(m_praSignalG[0], i, 0x00ff00, -6 * (1 - i), -6 * i, 40, 6 * (1 - i), 6 * i, 54);
		}
	}

	//---------------------------------------------------------------------
	// Quad n of pr in colour c, from corner x0,y0,z0 to the opposite corner x1,y1,z1 in a plane
	// of constant x, y or z.
	public void setQuad(Primitive pr, int n, int c, int x0, int y0, int z0, int x1, int y1, int z1)
	{
		int[] v = pr.getVertexArray();
		int d = n * 12;
		v[d] = x0;
		v[d + 1] = y0;
		v[d + 2] = z0;
		v[d + 3] = x1;
		v[d + 4] = (x0 == x1) ? y1 : y0;
		v[d + 5] = z0;
		v[d + 6] = x1;
		v[d + 7] = y1;
		v[d + 8] = z1;
		v[d + 9] = x0;
		v[d + 10] = (x0 == x1) ? y0 : y1;
		v[d + 11] = z1;
		pr.getColorArray()[n] = c;
	}

	//---------------------------------------------------------------------
	// Switches the buildings between lit (nor 1, with normals) and unlit models; Put3D drops
	// the blocks built the other way.
	public void setPrimitiveBuilding(byte nor)
	{
		m_bBuNorNow = nor;
		Put3D.clear(nor);
	}
}
