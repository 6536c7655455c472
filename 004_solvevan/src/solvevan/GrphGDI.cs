/*
 * Forwards GrphInterface drawing calls to libGDI. Float coordinates and sizes are truncated to int
 * and colours passed as uint, with lines and rectangles keeping only the low 24 colour bits. Fonts
 * are created lazily per pixel size and kept in s_hfa for reuse, and width and height come from
 * TUBase.
 */
using System;
using nsj;

namespace solvevan
{
	public unsafe partial class GrphGDI: nsj.Object, GrphInterface
	{
	/// <summary>
	/// One slot per font size 0..255; a size outside that range throws IndexOutOfRangeException in
	/// getHFONT.
	/// </summary>
	public static HFONT__ *[] s_hfa = new HFONT__ *[256];
	
	public static void drawString(string str,int x,int y,uint crColor,void*  hFont)
	{
	libGDI.drawString(TULib.toPointerChar(str),x,y,crColor,hFont);
	}
	
	/// <summary>
	/// The font of the given pixel size, created on first use and kept in s_hfa.
	/// </summary>
	public static void* getHFONT(int size)
	{
	if (s_hfa[size] == null)
	s_hfa[size] = (HFONT__*)libGDI.createHFont(size, 0);
	return s_hfa[size];
	}
	
	public static void setHDC(void*  hDC)
	{
	libGDI.setHDC(hDC);
	}
	public virtual void drawChars(char[] text, int index, int count, float x, float y, float size, int argb)
	{
	libGDI.drawString(TULib.toPointerChar(text,index,count),(int)x,(int)y,(uint)argb, getHFONT((int)size));
	}
	public virtual void drawLine(float x1, float y1, float x2, float y2, float d, int rgb)
	{
	// Masking drops the top byte, so 0xFF102030 becomes 0x102030; drawChars passes its argb
	// unmasked.
	libGDI.drawLine((int)x1, (int)y1, (int)x2, (int)y2, (int)d, (uint)(rgb & 0xFFFFFF));
	}
	public virtual void fillRect(float x,float y,float width,float height,int rgb)
	{
	libGDI.fillRect((int)x,(int)y,(int)width,(int)height,(uint)(rgb&0xFFFFFF));
	}
	public virtual int getWidth()
	{
	int n=TUBase. s_getWidth();
	return (n);
	}
	public virtual int getHeight()
	{
	int n=TUBase. s_getHeight();
	return (n);
	}
	/// <summary>
	/// Returns the smaller side, so 800 by 600 gives 600.
	/// </summary>
	public virtual int getWidthHeightMin()
	{
	int m=getWidth();
	int n=getHeight();
	Int32 min;
	
	if(m<n)
	min=m;
	else
	min=n;
	
	return (min);
	}
	}

}
