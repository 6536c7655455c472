/// <summary>
/// The list of windows, their drawing and the command cursor. Ids run from 1, so 0 is no window.
/// A height or width with bit 8192 set counts rows or full-width characters in its low 13 bits
/// (8204 is 12) and is measured in pixels again on each _wm_size; any other value is pixels.
/// The selected item m_ia2Pos[id] of a command window is shown with its colours swapped.
/// </summary>
internal class TUWnd2
{
    public static int s_iHeight;
    public static int s_iWidth;
    public static int s_iFont;
    public static int[] m_iaH;
    public static int[] m_iaW;
    public static int[] m_iaHU;
    public static int[] m_iaWU;
    public static int[] m_iaBC;
    public static int[] m_iaF;
    public static int[] m_ia2Pos;
    public static TUVector s_vCmd;
    public static void init()
    {
        int n;

        n = 128;
        TUW_Text.init();
        TUWnd.m_iaY = new int[n];
        TUWnd.m_iaX = new int[n];
        TUWnd.m_ia2Text = new int[n][];
        TUWnd2.m_iaH = new int[n];
        TUWnd2.m_iaW = new int[n];
        TUWnd2.m_iaHU = new int[n];
        TUWnd2.m_iaWU = new int[n];
        TUWnd2.m_iaBC = new int[n];
        TUWnd2.m_iaF = new int[n];
        TUWnd2.m_ia2Pos = new int[n];
        TUWnd2.s_vCmd = new TUVector();
    }
    public static int getRowY(int item, int font)
    {
        return font / 6 + item * (font * 13 / 12);
    }
    public static int getSize(int v, int unit)
    {
        return (v & 8192) != 0 ? (v & 8191) * unit + TUWnd2.s_iFont / 3 : v;
    }
    public static void resize(int id)
    {
        TUWnd2.m_iaH[id] = TUWnd2.getSize(TUWnd2.m_iaHU[id], TUWnd2.s_iFont * 13 / 12);
        TUWnd2.m_iaW[id] = TUWnd2.getSize(TUWnd2.m_iaWU[id], TUWnd2.s_iFont);
    }
    /// <summary>
    /// Moves v back so that size fits in screen; 0 is a screen of unknown size.
    /// </summary>
    public static int fit(int v, int size, int screen)
    {
        return screen == 0 || v + size <= screen ? v : (screen > size ? screen - size : 0);
    }
    /// <summary>
    /// Sizes every window for the font and moves each text by the change of font: a text on its
    /// row stays on it, and one placed elsewhere keeps its distance from that row, scaled.
    /// </summary>
    public static void _wm_size(int height, int width, int font)
    {
        int id;
        int i;
        int n;
        int old;

        old = TUWnd2.s_iFont;
        TUWnd2.s_iHeight = height;
        TUWnd2.s_iWidth = width;
        TUWnd2.s_iFont = font;
        for (id = TUWnd.m_ia2Text.Length - 1; id > 0; id--)
        {
            if (TUWnd.m_ia2Text[id] == null)
            {
                continue;
            }
            TUWnd2.resize(id);
            for (i = TUWnd.m_ia2Text[id].Length - 1; i >= 0; i--)
            {
                n = TUWnd.m_ia2Text[id][i];
                if (n == -1)
                {
                    continue;
                }
                TUW_Text.m_iaY[n] = TUWnd2.getRowY(i, font) + (old == 0 ? 0 : (TUW_Text.m_iaY[n] - TUWnd2.getRowY(i, old)) * font / old);
                TUW_Text.m_iaX[n] = font / 6 + (old == 0 ? 0 : (TUW_Text.m_iaX[n] - old / 6) * font / old);
            }
        }
    }
    /// <summary>
    /// Makes an empty window at (y, x), moved up and left as far as it needs to fit on the
    /// screen of the last _wm_size. bc is its background, also the background of its texts; -1 draws none. The frame
    /// m_iaF starts as -1, none.
    /// </summary>
    public static int add(int y, int x, int h, int w, int bc)
    {
        int id;

        for (id = 1; id < TUWnd.m_ia2Text.Length; id++)
        {
            if (TUWnd.m_ia2Text[id] == null)
            {
                TUWnd.m_ia2Text[id] = new int[0];
                TUWnd2.m_iaHU[id] = h;
                TUWnd2.m_iaWU[id] = w;
                TUWnd2.resize(id);
                TUWnd.m_iaY[id] = TUWnd2.fit(y, TUWnd2.m_iaH[id], TUWnd2.s_iHeight);
                TUWnd.m_iaX[id] = TUWnd2.fit(x, TUWnd2.m_iaW[id], TUWnd2.s_iWidth);
                TUWnd2.m_iaBC[id] = bc;
                TUWnd2.m_iaF[id] = -1;
                TUWnd2.m_ia2Pos[id] = 0;
                return id;
            }
        }
        return -1;
    }
    /// <summary>
    /// Frees the window and its text slots for add.
    /// </summary>
    public static void erase(int id)
    {
        int i;
        int n;

        for (i = TUWnd.m_ia2Text[id].Length - 1; i >= 0; i--)
        {
            n = TUWnd.m_ia2Text[id][i];
            if (n != -1)
            {
                TUW_Text.m_iaFC[n] = -1;
                TUW_Text.m_ca[n] = null;
            }
        }
        TUWnd.m_ia2Text[id] = null;
    }
    public static void put(int id)
    {
        int y;
        int x;
        int i;

        y = TUWnd.m_iaY[id];
        x = TUWnd.m_iaX[id];
        // Colours of 2^24 and more are the texts' shadow flags, not a background.
        if (TUWnd2.m_iaBC[id] >= 0 && TUWnd2.m_iaBC[id] < 16777216)
        {
            TUWnd.m_tug.fillRect(x, y, TUWnd2.m_iaW[id], TUWnd2.m_iaH[id], TUWnd2.m_iaBC[id]);
        }
        if (TUWnd2.m_iaF[id] != -1)
        {
            TUWnd.m_tug.setColor(TUWnd2.m_iaF[id]);
            TUWnd.m_tug.m_g.drawRect(x, y, TUWnd2.m_iaW[id] - 1, TUWnd2.m_iaH[id] - 1);
        }
        for (i = 0; i < TUWnd.m_ia2Text[id].Length; i++)
        {
            TUW_Text.put(TUWnd.m_ia2Text[id][i], y, x);
        }
    }
    /// <summary>
    /// Item of the window under the screen point, a row high and its text wide; -1 for none.
    /// </summary>
    public static int searchTextIndex(int id, int y, int x)
    {
        int i;
        int n;
        int ty;
        int tx;
        int h;

        h = TUWnd.m_tug.m_f.getHeight();
        for (i = 0; i < TUWnd.m_ia2Text[id].Length; i++)
        {
            n = TUWnd.m_ia2Text[id][i];
            if (n == -1)
            {
                continue;
            }
            ty = TUWnd.m_iaY[id] + TUW_Text.m_iaY[n];
            tx = TUWnd.m_iaX[id] + TUW_Text.m_iaX[n];
            if (ty <= y && y < ty + h * 13 / 12 && tx <= x && x < tx + TUJLib.getWidth(TUW_Text.m_ca[n], TUWnd.m_tug.m_f))
            {
                return i;
            }
        }
        return -1;
    }
    public static void cmdMove(int id, int pos)
    {
        TUWnd.swapTextColor(id, TUWnd2.m_ia2Pos[id]);
        TUWnd2.m_ia2Pos[id] = pos;
        TUWnd.swapTextColor(id, pos);
    }
    /// <summary>
    /// The cursor stops at the first and the last item.
    /// </summary>
    public static void cmdUp(int id)
    {
        if (TUWnd2.m_ia2Pos[id] > 0)
        {
            TUWnd2.cmdMove(id, TUWnd2.m_ia2Pos[id] - 1);
        }
    }
    public static void cmdDown(int id)
    {
        if (TUWnd2.m_ia2Pos[id] < TUWnd.m_ia2Text[id].Length - 1)
        {
            TUWnd2.cmdMove(id, TUWnd2.m_ia2Pos[id] + 1);
        }
    }
    /// <summary>
    /// Moves the cursor to the item under the screen point. Returns 1 when it moved, 0 when the
    /// point is on the selected item or on none.
    /// </summary>
    public static int cmdSet(int id, int y, int x)
    {
        int i;

        i = TUWnd2.searchTextIndex(id, y, x);
        if (i < 0 || i == TUWnd2.m_ia2Pos[id])
        {
            return 0;
        }
        TUWnd2.cmdMove(id, i);
        return 1;
    }
    /// <summary>
    /// Opens a command window on top of the others, its cursor on m_ia2Pos[id]: the first item
    /// of a new window, else where it was left or set (setWndFormDia).
    /// </summary>
    public static void startCmd(int id)
    {
        TUWnd.swapTextColor(id, TUWnd2.m_ia2Pos[id]);
        TUWnd2.s_vCmd.push(id);
    }
    /// <summary>
    /// Closes the command window and every one opened after it. The selection stays in m_ia2Pos,
    /// where the callers read it after closing.
    /// </summary>
    public static void endCmd(int id)
    {
        int i;
        int w;

        for (i = TUWnd2.s_vCmd.size() - 1; i >= 0 && TUWnd2.s_vCmd.element(i) != id; i--)
        {
        }
        while (i >= 0 && TUWnd2.s_vCmd.size() > i)
        {
            w = TUWnd2.s_vCmd.last();
            TUWnd.swapTextColor(w, TUWnd2.m_ia2Pos[w]);
            TUWnd2.s_vCmd.pop();
        }
    }
}
