/// <summary>
/// Keeps up to 1024 text entries in static parallel arrays indexed by slot: offset, wrap width v,
/// height limit w, foreground and background colors, and the chars. init must run first and marks
/// each slot free with a foreground of -1; add takes the first free slot and returns its index, or
/// -1 when all are used. put draws a slot at the given origin through m_tug, which must have a font
/// set. Bit 0x2000000 in a color adds an underline. A background other than -1 fills the text box,
/// or with bit 0x1000000 draws three offset copies as a shadow, before the foreground text.
/// </summary>
internal class TUW_Text
{
    public static int[] m_iaY;
    public static int[] m_iaX;
    public static int[] m_iaW;
    public static int[] m_iaV;
    public static int[] m_iaFC;
    public static int[] m_iaBC;
    public static char[][] m_ca;
    public static TUGrph m_tug;
    public static void init()
    {
        TUW_Text.m_iaY = new int[1024];
        TUW_Text.m_iaX = new int[1024];
        TUW_Text.m_iaW = new int[1024];
        TUW_Text.m_iaV = new int[1024];
        TUW_Text.m_iaFC = new int[1024];
        TUW_Text.m_iaBC = new int[1024];
        TUW_Text.m_ca = new char[1024][];
        int i;

        for (i = 0; i < 1024; i++)
        {
            TUW_Text.m_iaFC[i] = -1;
        }
    }
    public static int add(int y, int x, int w, int v, int fc, int bc, J_String s)
    {
        int num;
        int i;

        num = 0;
        i = 1;
        while (TUW_Text.m_iaFC[num] != -1)
        {
            num++;
            if (num >= 1024)
            {
                break;
            }
        }
        if (num == 1024)
        {
            i = -1;
        }
        else
        {
            TUW_Text.m_iaY[num] = y;
            TUW_Text.m_iaX[num] = x;
            TUW_Text.m_iaW[num] = w;
            TUW_Text.m_iaV[num] = v;
            TUW_Text.m_iaFC[num] = fc;
            TUW_Text.m_iaBC[num] = bc;
            TUW_Text.setString(num, s);
            i = num;
        }
        return i;
    }
    public static void put(int n, int y, int x)
    {
        int height;
        int width;
        int offset;
        int textY;

        if ((n < 0) || (TUW_Text.m_ca[n] == null))
        {
            return;
        }
        y = y + TUW_Text.m_iaY[n];
        x = x + TUW_Text.m_iaX[n];
        textY = y + TUW_Text.m_tug.m_iAscent;
        height = TUW_Text.m_tug.m_f.getHeight();
        width = TUJLib.getWidth(TUW_Text.m_ca[n], TUW_Text.m_tug.m_f);

        if (TUW_Text.m_iaBC[n] != -1 && (TUW_Text.m_iaBC[n] & 0x2000000) != 0)
        {
            TUW_Text.m_tug.setColor(TUW_Text.m_iaBC[n] & 0x00FFFFFF);
            TUW_Text.m_tug.m_g.drawLine(x + 1, y + height - 1, x + width, y + height - 1);
        }
        if ((TUW_Text.m_iaFC[n] & 0x2000000) != 0)
        {
            TUW_Text.m_tug.setColor(TUW_Text.m_iaFC[n] & 0x00FFFFFF);
            TUW_Text.m_tug.m_g.drawLine(x, y + height - 2, x + width - 1, y + height - 2);
        }
        if (TUW_Text.m_iaBC[n] != -1)
        {
            TUW_Text.m_tug.setColor(TUW_Text.m_iaBC[n] & 0x00FFFFFF);

            if ((TUW_Text.m_iaBC[n] & 0x01000000) != 0)
            {
                offset = 1 > height / 24 ? 1 : height / 24;

                TUW_Text.m_tug.drawStringML(TUW_Text.m_ca[n], x + offset, textY + offset, TUW_Text.m_iaV[n], TUW_Text.m_iaW[n]);
                TUW_Text.m_tug.drawStringML(TUW_Text.m_ca[n], x, textY + offset, TUW_Text.m_iaV[n], TUW_Text.m_iaW[n]);
                TUW_Text.m_tug.drawStringML(TUW_Text.m_ca[n], x + offset, textY, TUW_Text.m_iaV[n], TUW_Text.m_iaW[n]);
            }
            else
            {
                TUW_Text.m_tug.m_g.fillRect(x, y, width, height);
            }
        }
        TUW_Text.m_tug.setColor(TUW_Text.m_iaFC[n] & 0x00FFFFFF);
        TUW_Text.m_tug.drawStringML(TUW_Text.m_ca[n], x, textY, TUW_Text.m_iaV[n], TUW_Text.m_iaW[n]);
    }
    public static void setBC(int n, int c)
    {
        TUW_Text.m_iaBC[n] = c;
    }
    public static void setFC(int n, int c)
    {
        TUW_Text.m_iaFC[n] = c;
    }

    public static void setString(int i, char[] str, int off, int len)
    {
        int num;

        if ((TUW_Text.m_ca[i] == null) || TUW_Text.m_ca[i].Length != len)
        {
            TUW_Text.m_ca[i] = new char[len];
        }
        for (num = 0; num < len; num++)
        {
            TUW_Text.m_ca[i][num] = str[off + num];
        }
    }
    public static void setString(int i, char[] str)
    {
        int num;
        int length;

        length = str.Length;
        if ((TUW_Text.m_ca[i] == null) || TUW_Text.m_ca[i].Length != length)
        {
            TUW_Text.m_ca[i] = new char[length];
        }
        for (num = 0; num < length; num++)
        {
            TUW_Text.m_ca[i][num] = str[num];
        }
    }
    public static void setString(int i, J_String str)
    {
        TUW_Text.m_ca[i] = str.toCharArray();
    }
    public static void setX(int n, int x)
    {
        TUW_Text.m_iaX[n] = x;
    }
    public static void swapColor(int n)
    {
        int num;

        num = TUW_Text.m_iaFC[n];
        TUW_Text.m_iaFC[n] = TUW_Text.m_iaBC[n];
        TUW_Text.m_iaBC[n] = num;
    }
}
