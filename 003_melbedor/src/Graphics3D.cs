/// <summary>
/// Draws the game's 3D objects (Primitive, Group) with OpenGL, and sets the camera of the 3D
/// views. World coordinates are x east, y south and z up.
/// </summary>
class Graphics3D
{
	//---------------------------------------------------------------------
	public void renderObject3D(DrawableObject3D obj, Transform tr)
	{
		if(obj == null)
		{
			return;
		}
		// The material cache is reset, so the first lit primitive always sets its material.
		solvevan.TUOGL.s_iMaterial = -1;
		if(obj.m_iType == Object3D.TYPE_PRIMITIVE)
		{
			renderPrimitive((Primitive)obj, tr);
		}
		else if(obj.m_iType == Object3D.TYPE_GROUP)
		{
			Group gr = (Group)obj;
			for(int i = 0; i < gr.getNumElements(); i++)
			{
				renderObject3D((DrawableObject3D)gr.getElement(i), tr);
			}
		}
	}

	//---------------------------------------------------------------------
	public void renderPrimitive(Primitive pr, Transform tr)
	{
		float[] va = null;
		float[] na = null;
		float[] ta = null;
		float[] ca = null;
		PrimitiveEx px = pr as PrimitiveEx;

		if(px != null)
		{
			va = px.getVertexArrayf();
		}
		else
		{
			int[] ia = pr.getVertexArray();
			va = new float[ia.Length];
			for(int i = ia.Length - 1; i >= 0; i--)
			{
				va[i] = (float)ia[i];
			}
		}
		if(tr != null)
		{
			GL.glPushMatrix();
			GL.glTranslatef(tr.m_fTranslateX, tr.m_fTranslateY, tr.m_fTranslateZ);
			// m_fRotate holds (angle, x, y, z) per rotation.
			for(int i = 0; i + 3 < tr.m_fRotate.Length; i += 4)
			{
				GL.glRotatef(tr.m_fRotate[i], tr.m_fRotate[i+1], tr.m_fRotate[i+2], tr.m_fRotate[i+3]);
			}
			GL.glScalef(tr.m_fScaleX, tr.m_fScaleY, tr.m_fScaleZ);
		}
		if(pr.m_normal != null)
		{
			na = pr.getNormalArray_f();
			TUOGL.setLighting(1);
		}
		if(pr.m_jotex != null && pr.m_texOrg != null)
		{
			pr._BindTexture();
			GL.glEnable(GL.GL_TEXTURE_2D);
			// The colour key leaves the texels of alpha 0 out.
			if((pr.getPrimitiveParam() & Primitive.TEXTURE_COLORKEY) != 0)
			{
				GL.glAlphaFunc(GL.GL_GREATER, 0.5f);
				GL.glEnable(GL.GL_ALPHA_TEST);
			}
			ta = pr.getTexCoordArray_f();
		}
		if(pr.m_iBlendMode != 0 && pr.m_color != null)
		{
			// A blended primitive is drawn in its first colour; m_fTransparency is its opacity in
			// percent.
			int c = pr.m_color[0];
			TUOGL.setBlend(1);
			GL.glColor4f((float)(c >> 16 & 255) / 255, (float)(c >> 8 & 255) / 255, (float)(c & 255) / 255, pr.m_fTransparency / 100);
		}
		else if(pr.m_color != null && (pr.getPrimitiveParam() & Primitive.COLOR_PER_FACE) != 0)
		{
			ca = pr.getColorArray_f();
		}
		else if(pr.m_color != null)
		{
			TUOGL._glColor3f(TUOGL.toGLColor(pr.m_color[0]));
		}
		else
		{
			TUOGL._glColor3f(16777215);
		}

		TUOGL.drawArrays(pr._getMode(), va, na, ta, ca);

		if(pr.m_iBlendMode != 0 && pr.m_color != null)
		{
			TUOGL.setBlend(0);
		}
		if(ta != null)
		{
			GL.glDisable(GL.GL_ALPHA_TEST);
			GL.glDisable(GL.GL_TEXTURE_2D);
		}
		if(na != null)
		{
			TUOGL.setLighting(0);
		}
		if(tr != null)
		{
			GL.glPopMatrix();
		}
	}

	//---------------------------------------------------------------------
	// Clears the frame to colour c (0xRRGGBB) and sets the projection: a parallel view s world
	// units per pixel when s > 0, else a perspective view of 45 degrees upright; far is the depth
	// range. Lighting comes from the sun, high over the south-east, and colours act as materials.
	public void setView(int width, int height, float s, float far, int c)
	{
		GL.glViewport(0, 0, width, height);
		GL.glClearColor((float)(c >> 16 & 255) / 255, (float)(c >> 8 & 255) / 255, (float)(c & 255) / 255, 1.0f);
		GL.glClear(GL.GL_COLOR_BUFFER_BIT | GL.GL_DEPTH_BUFFER_BIT);
		GL.glMatrixMode(GL.GL_PROJECTION);
		GL.glLoadIdentity();
		if(s > 0)
		{
			GL.glOrtho(-width * s / 2, width * s / 2, -height * s / 2, height * s / 2, 1.0, far);
		}
		else
		{
			double h = 0.4142 * 10.0;
			GL.glFrustum(-h * width / height, h * width / height, -h, h, 10.0, far);
		}
		GL.glMatrixMode(GL.GL_MODELVIEW);
		GL.glLoadIdentity();
		GL.glEnable(GL.GL_DEPTH_TEST);
		GL.glEnable(GL.GL_COLOR_MATERIAL);
		GL.glEnable(GL.GL_LIGHT0);
		float[] ambient = new float[]{0.45f, 0.45f, 0.45f, 1.0f};
		float[] diffuse = new float[]{0.7f, 0.7f, 0.7f, 1.0f};
		GL.glLightfv(GL.GL_LIGHT0, GL.GL_AMBIENT, ambient);
		GL.glLightfv(GL.GL_LIGHT0, GL.GL_DIFFUSE, diffuse);
	}

	//---------------------------------------------------------------------
	// Puts the eye at e looking at l with z up; the sun is set after the view, so its direction
	// is in world coordinates.
	public void lookAt(Vector3D e, Vector3D l)
	{
		Transform tr = new Transform();
		tr.lookAt(e, l, new Vector3D(0, 0, 1));
		float[] sun = new float[]{0.5f, 0.5f, 1.0f, 0.0f};
		GL.glLightfv(GL.GL_LIGHT0, GL.GL_POSITION, sun);
	}
}
