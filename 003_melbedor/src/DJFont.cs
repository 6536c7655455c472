/*
 * Holds a GDI font handle sized from the screen dimensions in TUBase and a size class read from
 * bits 8 to 15 of the type code. The sized constructors pick a base dimension, DJFont_main turns
 * it into a pixel size, and DJFont_main2 clamps it and creates the font. Each object owns its own
 * handle: the copy constructor makes a new one, op_Assign moves one across, and destroy clears the
 * field after DeleteObject, so a handle is deleted once.
 */
using System.Runtime.CompilerServices;
using System;

unsafe class DJFont : System.IDisposable
{

    public static int SIZE_TINY;
    public static int SIZE_SMALL;
    public static int SIZE_MEDIUM;
    public static int STYLE_BOLD;
    public static int STYLE_PLAIN;
    public static int FACE_SYSTEM;

    private int m_iSize;

    /// <summary>
    /// The owned font handle, or null after destroy or after op_Assign has taken it.
    /// </summary>
    public HFONT__* m_hf;

    static DJFont()
    {
        SIZE_TINY = 1879049216;
        SIZE_SMALL = 1879048448;
        SIZE_MEDIUM = 1879048704;
        STYLE_BOLD = 1880162304;
        STYLE_PLAIN = 1880096768;
        FACE_SYSTEM = 0;
    }

    /// <summary>
    /// Makes its own font handle of the same size, so each font deletes only its own.
    /// </summary>
    public DJFont(DJFont obj)
    {
        m_iSize = obj.m_iSize;
        if (obj.m_hf != null)
        {
            DJFont_main2(m_iSize);
        }
    }
    public DJFont(int type, int wi, int he)
    {
        int size;

        // Takes the smaller of the screen width and the height scaled by wi/he; with height 480,
        // width 320, wi 1 and he 2, 480*1/2 = 240 is below 320, so size is 240.
        if ((TUBase.s_iHeight * wi / he) < (TUBase.s_iWidth))
        {
            size = (TUBase.s_iHeight * wi / he);
        }
        else
        {
            size = (TUBase.s_iWidth);
        }

        DJFont_main(type, size);
    }

    public DJFont(int type)
    {
        int size;


        if ((TUBase.s_iHeight) < (TUBase.s_iWidth))
        {
            size = (TUBase.s_iHeight);
        }
        else
        {
            size = TUBase.s_iWidth;
        }

        DJFont_main(type, size);

    }

    /// <summary>
    /// Leaves no font handle and a height of 0, so op_Assign can fill it later.
    /// </summary>
    public DJFont() { }
    public void DJFont_main(int type, int ss)
    {
        int P;
        int size;

        // Class 1 divides by 30, class 2 by 20, anything else by 40. The division comes before the
        // doubling, so the size is always even; ss 240 in class 1 gives 240/30*2 = 16.
        P = ((type) >> 8) & 0xff;
        switch (P)
        {
            case 1:
                size = ss / 30 * 2;
                break;
            case 2:
                size = ss / 20 * 2;
                break;
            default:
                size = ss / 40 * 2;
                break;
        }

        DJFont_main2(size);
    }

    public void DJFont_main2(int size)
    {
        // Sizes below 8 are raised to 8 before being stored, so getHeight never returns less than
        // 8.
        if (8 > size)
        {
            size = 8;
        }

        m_iSize = (size);


        int s;
        int b;
        s = m_iSize;
        b = 0;
        {
            // Sizes 14 to 23 are drawn two pixels smaller at weight 700 (bold), while m_iSize
            // keeps the unreduced value; 16 creates a 14-pixel bold font.
            if (((m_iSize >= 14)) && ((m_iSize < 24)))
            {
                s = s - 2;
                b = 700;
            }
        }


        // Charset 128 is the Win32 SHIFTJIS_CHARSET, matching the code page 932 text that J_String
        // produces.
        m_hf = Module1.CreateFontA(s, 0, 0, 0, b, 0, 0, 0, 128, 0, 0, 0, 1, null);



    }

    private void destroy()
    {
        if (m_hf != null)
        {
            Module1.DeleteObject(m_hf);
            m_hf = null;
        }
    }

    private void finalizeNative()
    {
        if (m_hf != null)
        {
            Module1.DeleteObject(m_hf);
            m_hf = null;
        }
    }

    /// <summary>
    /// Frees its own font handle, takes over f's, clears it in f, and then disposes f.
    /// </summary>
    public void op_Assign(DJFont f)
    {
        try
        {
            m_iSize = f.m_iSize;
            // The old handle is deleted before f's is taken; in the other order the newly taken
            // handle would be deleted.
            destroy();
            m_hf = f.m_hf;
            // Clearing f's field stops f.Dispose in the finally block from deleting the handle now
            // owned here.
            f.m_hf = null;
        }
        finally { if (f != null) { f.Dispose(); } }
    }

    /// <summary>
    /// Always returns 0; no font metrics are queried.
    /// </summary>
    public static int getAscent()
    {

        int r;


        r = 0;

        return r;
    }

    public static DJFont getFont(int type, int wi, int he)
    {

        DJFont r;



        r = new DJFont(type, wi, he);

        return r;
    }

    public static DJFont getFont(int type)
    {

        DJFont r;



        r = new DJFont(type);

        return r;
    }


    public int getHeight()
    {
        int r;



        r = m_iSize;

        return r;
    }

    /// <summary>
    /// Both branches delete the handle once and null it, so calling Dispose again does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            destroy();
        }
        else
        {
            finalizeNative();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
