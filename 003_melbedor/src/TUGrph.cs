/*
 * Wraps a 2D Graphics with helpers that take 0xRRGGBB colors, point arrays packed as (y, x) pairs,
 * and text that can wrap within a width v and a height w. m_g must be assigned before any drawing,
 * and setFont must be called before text drawing because the text helpers read m_f for their
 * metrics. Widths are estimated from the font height: half-width chars count as half of it and
 * others as all of it.
 */
using System.Runtime;

internal class TUGrph
{
    /// <summary>
    /// Point buffers shared by every fillPolygon call across all instances; they are reallocated
    /// only when the point count changes.
    /// </summary>
    public static int[] m_fillPolygon_ay;
    public static int[] m_fillPolygon_ax;
    public Graphics m_g;
    public Graphics3D m_g3;
    public DJFont m_f;
    public int m_iAscent;
    public TUGrph(TUGrph obj)
    {
        // Shares the Graphics and Graphics3D of obj; m_f and m_iAscent are not copied.
        this.m_g = obj.m_g;
        this.m_g3 = obj.m_g3;
    }

    public TUGrph()
    {
        this.m_g3 = new Graphics3D();
    }

    public void drawLineColor(int x1, int y1, int x2, int y2, int c)
    {
        this.setColor(c);
        this.m_g.drawLine(x1, y1, x2, y2);
    }
    public void drawLineD(float x1, float y1, float x2, float y2, float d)
    {
        int[] ia;

        ia = null;
        // The argument order is y before x, matching the (y, x) packing that fillPolygon reads.
        ia = TUJLib.getPolygon_LineD(y1, x1, y2, x2, d);
        this.fillPolygon(ia);
    }
    public void drawPolyline(int[] a)
    {
        int i;
        int k;// 横方向のサイズ
        int[] j;// ベクトル（横）
        int[] h;// ベクトル（縦）

        h = null;
        j = null;
        if (a == null)
        {
            return;
        }
        // Even entries go to h and odd entries to j, and j is passed first, so {10, 20, 30, 40}
        // draws from (20, 10) to (40, 30); an odd trailing entry is ignored.
        k = a.Length / 2;
        h = new int[k];
        j = new int[k];
        for (i = 0; i < k; i++)
        {
            h[i] = a[i * 2];
            j[i] = a[i * 2 + 1];
        }
        this.m_g.drawPolyline(j, h, k);
    }
    public void fillPolygon(int[] a)
    {
        int i;
        int k;// 横方向のサイズ
        int[] j;// ベクトル（横）
        int[] h;// ベクトル（縦）

        h = null;
        j = null;
        if (a == null)
        {
            return;
        }
        k = a.Length / 2;
        if ((TUGrph.m_fillPolygon_ay == null) || TUGrph.m_fillPolygon_ay.Length != k)
        {
            TUGrph.m_fillPolygon_ay = new int[k];
        }
        if ((TUGrph.m_fillPolygon_ax == null) || TUGrph.m_fillPolygon_ax.Length != k)
        {
            TUGrph.m_fillPolygon_ax = new int[k];
        }
        h = TUGrph.m_fillPolygon_ay;
        j = TUGrph.m_fillPolygon_ax;
        for (i = 0; i < k; i++)
        {
            h[i] = a[i * 2];
            j[i] = a[i * 2 + 1];
        }
        this.m_g.fillPolygon(j, h, k);
    }
    public void fillRect(int x, int y, int width, int height, int c)
    {
        this.setColor(c);
        this.m_g.fillRect(x, y, width, height);
    }
    public void drawChars(char[] data, int x, int y, int off, int len)
    {
        this.m_g.drawChars(data, x, y, off, len);
    }
    public void drawString(string str, int x, int y, int c)
    {
        this.setColor(c);
        this.m_g.drawString(str, x, y + this.m_iAscent);
    }
    public void drawStringEx(J_String str, int x, int y, int v, int w, int iFC, int iBC)
    {
        this.afn(str, x, y, v, w, iFC, iBC);
    }

    public void drawStringEx(char[] str, int off, int len, int x, int y, int v, int w, int iFC, int iBC)
    {
        int a;
        int b;

        a = this.m_f.getHeight();
        // A background of 0x1000000 or more draws a shadow: the text in the low 24-bit color
        // offset by max(1, font height / 16), which is 1 for height 24 and 3 for 48. Otherwise any
        // value other than -1 fills a box one font height per char of the whole array.
        if (iBC >= 16777216)
        {
            b = 1 > a / 16 ? 1 : a / 16;
            this.setColor(iBC & 16777215);
            this.drawStringML(str, off, len, x + b, y + this.m_iAscent + b, v, w);
        }
        else if (iBC != -1)
        {
            this.setColor(iBC);
            this.m_g.fillRect(x, y, a * str.Length, a);
        }
        this.setColor(iFC);
        this.drawStringML(str, off, len, x, y + this.m_iAscent, v, w);
    }
    public void drawStringEx(char[] str, int x, int y, int v, int w, int iFC, int iBC)
    {
        this.drawStringEx(str, 0, str.Length, x, y, v, w, iFC, iBC);
    }
    public void afn(J_String str, int x, int y, int v, int w, int iFC, int iBC)
    {
        int a;
        int b;

        a = this.m_f.getHeight();
        if (iBC >= 16777216)
        {
            b = 1 > a / 16 ? 1 : a / 16;
            this.setColor(iBC & 16777215);
            this.drawStringML(str, x + b, y + this.m_iAscent + b, v, w);
        }
        else if (iBC != -1)
        {
            this.setColor(iBC);
            // The box width counts each byte as half a font height, so 6 bytes at height 20 give
            // 60 pixels.
            this.m_g.fillRect(x, y, a * str.getBytes().Length / 2, a);
        }
        this.setColor(iFC);
        this.drawStringML(str, x, y + this.m_iAscent, v, w);
    }
    public void drawStringML(char[] str, int off, int len, int x, int y, int v, int w)
    {
        int i;
        int j;
        int distX;
        int dV;

        j = this.m_f.getHeight();
        // v 0 means no wrapping; the fast path counts every char as one full font height wide.
        if (v == 0 || len * j <= v)
        {
            this.m_g.drawChars(str, x, y, off, len);
        }
        else
        {
            distX = x;
            dV = v;
            // The wrap test runs after each char is drawn, so the last char on a line can pass v:
            // with height 20 and v 50, three full-width chars end at 60 before wrapping. Drawing
            // stops once the remaining height w is under one line.
            for (i = 0; i < len; i++)
            {
                this.m_g.drawChars(str, x, y, off + i, 1);
                if (TUGrph.isHankaku(str[off + i]) != 0)
                {
                    x = x + j / 2;
                    v = v - j / 2;
                }
                else
                {
                    x = x + j;
                    v = v - j;
                }
                if (v < j / 2)
                {
                    v = dV;
                    x = distX;
                    y = y + j;
                    w = w - j;
                    if (w < j)
                    {
                        break;
                    }
                }
            }
        }
    }
    public void drawStringML(char[] str, int x, int y, int v, int w)
    {
        this.drawStringML(str, 0, str.Length, x, y, v, w);
    }

    public void drawStringML(J_String str, int x, int y, int v, int w)
    {
        int varI;
        int varJ;
        sbyte[] sArray;
        J_String strSub = default(J_String);
        int n;

        sArray = str.getBytes();
        n = sArray.Length;
        if (v == 0 || n * this.m_f.getHeight() / 2 <= v)
        {
            this.m_g.drawString(str, x, y);
        }
        else
        {
            // n is the byte budget per line, and getCountOfByte turns it into a char count for
            // each substring.
            n = v * 2 / this.m_f.getHeight();
            varI = 0;
            while (varI < str.length())
            {
                varJ = this.getCountOfByte(str, varI, n);
                str.substring(ref strSub, varI, varI + varJ);
                this.m_g.drawString(strSub, x, y);
                varI = varI + varJ;
                y = y + this.m_f.getHeight();
                w = w - this.m_f.getHeight();
                if (w < this.m_f.getHeight())
                {
                    break;
                }
            }
        }
    }
    public int getCountOfByte(J_String str, int sc, int nb)
    {
        int i;
        int j;

        // Chars at 256 or above cost two cells, and a wide char that would only fill the last cell
        // is left out: nb 3 over "a", "b" and a wide char gives 2, while nb 4 gives 3.
        j = 0;
        i = 0;
        while ((sc < str.length()) && (i < nb))
        {
            if (str.charAt(sc) >= 256)
            {
                i++;
                // 次に書く文字列が行の列数を越えていたら
                if (i == nb)
                {
                    j = j - 1;
                }
            }
            sc++;
            j++;
            i++;
        }
        return j;
    }
    public static byte isHankaku(char wc)
    {
        byte b;

        // Values below 256 or above 65376 count as half-width (1); values in between count as
        // full-width (0).
        if (wc >= 256 && wc <= 65376)
        {
            b = 0;
        }
        else
        {
            b = 1;
        }
        return b;
    }
    public void setColor(int c)
    {
        // Bits above the low 24 are dropped; e.g. 0x336699 gives 51, 102, 153.
        this.m_g.setColor(Graphics.getColorOfRGB(c >> 16 & 255, c >> 8 & 255, c & 255));
    }
    public void setFont(DJFont f)
    {
        this.m_f = f;
        this.m_g.setFont(f);
        // With ascent at 0, drawString and the text helpers use y unchanged.
        this.m_iAscent = 0;
    }
    public void setPixel(int x, int y, int color)
    {
        this.setColor(color);
        this.setPixel(x, y);
    }
    public void setPixel(int x, int y)
    {
        this.m_g.setPixel(x, y);
    }
}
