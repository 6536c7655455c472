/*
 * Keeps a static array of buttons: init allocates it, each setter fills one field for a run of
 * consecutive buttons from an index, and draw renders them all.
 */
using System.Runtime;

internal class TUBtnMgr : JObject
{
    public static TUBtn[] s_o;
    public static void init(int num)
    {
        // Must run before any other member; counting down fills every slot with a new TUBtn.
        TUBtnMgr.s_o = new TUBtn[num];
        while (--num >= 0)
        {
            TUBtnMgr.s_o[num] = new TUBtn();
        }
    }
    public static void draw(TUGrph tg, DJFont fl, DJFont ft)
    {
        int i;

        // Drawn from the last index to the first, so where buttons overlap, lower indexes end up
        // on top.
        for (i = TUBtnMgr.s_o.Length - 1; i >= 0; i--)
        {
            TUBtnMgr.s_o[i].draw(tg, fl, ft);
        }
    }
    public static void setHeight(int idx, int value, int num)
    {
        while (--num >= 0)
        {
            TUBtnMgr.s_o[idx].m_height = value;
            idx++;
        }
    }
    public static void setString(int idx, string title, string label)
    {
        TUBtnMgr.s_o[idx].m_title = title;
        TUBtnMgr.s_o[idx].m_label = label;
    }
    public static void setWidth(int idx, int value, int num)
    {
        while (--num >= 0)
        {
            TUBtnMgr.s_o[idx].m_width = value;
            idx++;
        }
    }
    public static void setX(int idx, int value, int num, int dx)
    {
        // x steps by dx per button; e.g. idx 2, value 10, num 3, dx 40 give buttons 2, 3, 4 the x
        // values 10, 50, 90. num 0 changes nothing.
        while (--num >= 0)
        {
            TUBtnMgr.s_o[idx].m_x = value;
            idx++;
            value = value + dx;
        }
    }
    public static void setY(int idx, int value, int num)
    {
        while (--num >= 0)
        {
            TUBtnMgr.s_o[idx].m_y = value;
            idx++;
        }
    }
}
