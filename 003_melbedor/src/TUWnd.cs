/// <summary>
/// The text slots of the windows. Window wnd sits at (m_iaY[wnd], m_iaX[wnd]) on the screen and
/// keeps its texts in m_ia2Text[wnd], one TUW_Text slot per item, -1 where an item is not set.
/// Item i is made on row i: font/6 from the top and left, rows 13/12 of a font height apart.
/// TUWnd2 keeps the list of windows and the command cursor.
/// </summary>
internal class TUWnd
{
    public static int[] m_iaY;
    public static int[] m_iaX;
    public static int[][] m_ia2Text;
    public static TUGrph m_tug;
    public static readonly J_String s_sEmpty = new J_String();

    /// <summary>
    /// Slot of item i of window wnd, made empty on its row in the window's colours when first
    /// asked for.
    /// </summary>
    public static int getText(int wnd, int item)
    {
        int[] ia;

        ia = TUWnd.m_ia2Text[wnd];
        if (item >= ia.Length)
        {
            ia = TUJLib.arrayresize(ia, item + 1, -1);
            TUWnd.m_ia2Text[wnd] = ia;
        }
        if (ia[item] == -1)
        {
            ia[item] = TUW_Text.add(TUWnd2.getRowY(item, TUWnd2.s_iFont), TUWnd2.s_iFont / 6, 0, 0, 0xffffff, TUWnd2.m_iaBC[wnd], TUWnd.s_sEmpty);
        }
        return ia[item];
    }
    public static void setString(int wnd, int item, J_String s)
    {
        TUW_Text.setString(TUWnd.getText(wnd, item), s);
    }
    public static void setString(int wnd, int item, char[] s)
    {
        TUW_Text.setString(TUWnd.getText(wnd, item), s);
    }
    public static void setString(int wnd, int item, char[] s, int off, int len)
    {
        TUW_Text.setString(TUWnd.getText(wnd, item), s, off, len);
    }
    public static void setString(int wnd, int item, string s)
    {
        TUW_Text.setString(TUWnd.getText(wnd, item), s.ToCharArray());
    }
    public static void setTextFC(int wnd, int item, int c)
    {
        TUW_Text.setFC(TUWnd.getText(wnd, item), c);
    }
    /// <summary>
    /// Swaps the item's colours: a white text on the window's background turns into a
    /// highlighted row, and swapping again turns it back.
    /// </summary>
    public static void swapTextColor(int wnd, int item)
    {
        TUW_Text.swapColor(TUWnd.getText(wnd, item));
    }
}
