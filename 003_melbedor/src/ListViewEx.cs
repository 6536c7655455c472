/*
 * Shows a scrollable single-choice list of strings on a canvas. setAdapter supplies the entries
 * and works out how many rows fit. m_pos is the highlighted entry and m_start the first visible
 * one, and keys, mouse moves, clicks and the wheel move these two indices and repaint. On each
 * timer tick, wm_timer calls checkKey, which turns a select into state 2 or a cancel into state 3
 * and raises the close flag on TUScreen. Mouse button handlers only set flags, and the state
 * change waits for the next tick.
 */
using System.Runtime;

internal class ListViewEx : ListView
{
    /// <summary>
    /// Index of the highlighted entry in m_sa; the movement methods keep it between 0 and
    /// getLength() - 1.
    /// </summary>
    public int m_pos;
    /// <summary>
    /// Set to 1 by setAdapter, 2 when checkKey sees a selection and 3 on cancel; other values come
    /// only through setState.
    /// </summary>
    public int m_state;
    public ListViewEx(DJFont font) : base(font)
    {
    }
    /// <summary>
    /// Clearing both click flags stops a click recorded before the state change from acting at the
    /// next checkKey.
    /// </summary>
    public void setState(int v)
    {
        this.m_state = v;
        this.m_bLButton = 0;
        this.m_bRButton = 0;
    }
    /// <summary>
    /// Cancel is tested after select, so when both happen in one tick the state ends as 3.
    /// </summary>
    public int checkKey()
    {
        this.scanKey(32);
        if (this.isKeyDown() != 0)
        {
            this.downPos();
        }
        if (this.isKeyUp() != 0)
        {
            this.upPos();
        }

        if (this.isKeyLeft() != 0)
        {
            this.downPage();
        }
        if (this.isKeyRight() != 0)
        {
            this.upPage();
        }

        if (this.isKeySelect() != 0 || this.m_bLButton != 0)
        {
            this.m_state = 2;
            TUScreen.s_bClose = 1;
            TUBase.m_iMouseL = -2;
        }
        if (this.isKeyCancel() != 0 || this.m_bRButton != 0)
        {
            this.m_state = 3;
            TUScreen.s_bClose = 1;
            TUBase.m_iMouseR = -2;
        }
        return 96;
    }
    /// <summary>
    /// Moves the highlight and the first visible row back by m_line rows, each clamped at 0; e.g.
    /// m_line 4, m_pos 7, m_start 5 gives 3 and 1, and m_pos 2, m_start 0 gives 0 and 0.
    /// </summary>
    public void downPage()
    {
        if (0 > this.m_pos - this.m_line)
        {
            this.m_pos = 0;
        }
        else
        {
            this.m_pos = this.m_pos - this.m_line;
        }
        if (0 > this.m_start - this.m_line)
        {
            this.m_start = 0;
        }
        else
        {
            this.m_start = this.m_start - this.m_line;
        }
        this.repaint();
    }
    /// <summary>
    /// Stops at the last entry; once the highlight is m_line rows below m_start the view scrolls
    /// one row, e.g. m_line 4, m_start 0, m_pos 3 becomes m_pos 4, m_start 1.
    /// </summary>
    public void downPos()
    {
        if (this.m_pos + 1 >= this.getLength())
        {
            return;
        }
        this.m_pos = this.m_pos + 1;
        if (this.m_pos - this.m_start >= this.m_line)
        {
            this.m_start = this.m_start + 1;
        }
        this.repaint();
    }
    /// <summary>
    /// m_pos is clamped to the last entry and m_start to getLength() - m_line, the last full page;
    /// e.g. 10 entries, m_line 4, m_start 4 gives m_start 6.
    /// </summary>
    public void upPage()
    {
        if (this.getLength() - 1 < this.m_pos + this.m_line)
        {
            this.m_pos = this.getLength() - 1;
        }
        else
        {
            this.m_pos = this.m_pos + this.m_line;
        }
        if (this.getLength() - this.m_line < this.m_start + this.m_line)
        {
            this.m_start = this.getLength() - this.m_line;
        }
        else
        {
            this.m_start = this.m_start + this.m_line;
        }
        this.repaint();
    }
    /// <summary>
    /// Does nothing at the first entry, and scrolls the view back one row when the highlight goes
    /// above m_start.
    /// </summary>
    public void upPos()
    {
        if (this.m_pos == 0)
        {
            return;
        }
        this.m_pos = this.m_pos - 1;
        if (this.m_pos < this.m_start)
        {
            this.m_start = this.m_start - 1;
        }
        this.repaint();
    }
    /// <summary>
    /// Row pitch; paint fills k - 3 of it for the highlight bar and draws each separator 3 pixels
    /// above the next row.
    /// </summary>
    public int getLineHeight()
    {
        int num;

        num = this.m_font.getHeight() + 5;
        return num;
    }
    public int getTotalHeight()
    {
        int num;

        // E.g. 12 entries at pitch 20 give 237 pixels.
        num = this.getLineHeight() * this.getLength() - 3;
        return num;
    }
    public int getBarHeight()
    {
        int num;

        // Thumb length in the ratio view to content: height 200 and total 400 give 100.
        num = this.getHeight() * this.getHeight() / this.getTotalHeight();
        return num;
    }
    public int getBarY()
    {
        int num;

        // The pixel offset of m_start scaled by height / total; e.g. height 200, pitch 20, m_start
        // 5, total 397 gives 20000 / 397 = 50 after integer division.
        num = this.getHeight() * this.getLineHeight() * this.m_start / this.getTotalHeight();
        return num;
    }
    override public void paint(Graphics g)
    {
        int i;
        int j;
        int height;
        int k;
        int n;
        int m;
        int y;

        g.@lock();
        g.setColor(Graphics.getColorOfRGB(0, 0, 0));
        g.fillRect(0, 0, this.getWidth(), this.getHeight());
        i = this.getWidth() - 2;
        height = this.getHeight();
        k = this.getLineHeight();
        j = DJFont.getAscent();
        n = this.getTotalHeight();

        // The scrollbar is drawn only when the rows are taller than the view; it takes 12 pixels
        // from the row width i, with a divider at i + 2 and a 9-pixel thumb at i + 4.
        if (height < n)
        {
            i = i - 12;
            g.setColor(Graphics.getColorOfRGB(153, 153, 153));
            g.drawLine(i + 2, 0, i + 2, height);
            g.fillRect(i + 4, this.getBarY(), 9, this.getBarHeight());
        }
        g.setFont(this.m_font);
        m = this.m_start;
        
        y = 2;
        // Rows start at y = 2 from m_start and stop at the bottom edge or the last entry; the
        // m_pos row is drawn as black text on a white bar.
        while (y < height && m < this.getLength())
        {
            g.setColor(Graphics.getColorOfRGB(255, 255, 255));
            if (m == this.m_pos)
            {
                g.fillRect(1, y - 1, i, k - 3);
                g.setColor(Graphics.getColorOfRGB(0, 0, 0));
            }
            g.drawString(this.m_sa[m], 2, y + j);
            y = y + k;
            g.setColor(Graphics.getColorOfRGB(153, 153, 153));
            g.drawLine(1, y - 3, i, y - 3);
            m++;
        }
        g.unlock(1);
    }
    public void setAdapter(string[] sa)
    {
        this.m_sa = sa;
        // m_line is the number of rows that fit, capped at the entry count; e.g. height 200 and
        // pitch 20 give 10, or 6 for a 6-entry list. m_pos and m_start are left as they were.
        if (this.getLength() < this.getHeight() / this.getLineHeight())
        {
            this.m_line = this.getLength();
        }
        else
        {
            this.m_line = this.getHeight() / this.getLineHeight();
        }
        this.m_state = 1;
    }
    public int getLength()
    {
        int num;

        // m_sa must be set through setAdapter before any method that calls this.
        num = this.m_sa.Length;
        return num;
    }
    override public int wm_timer()
    {
        int num;

        num = this.checkKey();
        return num;
    }
    override public void wm_LButtonDown()
    {
        // Clicks left of the 12-pixel strip at the right edge only set a flag for checkKey. Clicks
        // in the strip page toward the start above the thumb and toward the end below it, whether
        // or not paint drew a scrollbar.
        if (TUBase.m_iMouseX < this.getWidth() - 12)
        {
            this.m_bLButton = 1;
            return;
        }
        if (TUBase.m_iMouseY < this.getBarY())
        {
            this.downPage();
        }
        if (TUBase.m_iMouseY > this.getBarY() + this.getBarHeight())
        {
            this.upPage();
        }
        this.repaint();
    }
    override public void wm_MouseMove()
    {
        int num;

        if (TUBase.m_iMouseX > this.getWidth() - 12)
        {
            return;
        }
        // The row under the pointer, counted from m_start and clamped to the last entry; e.g.
        // pitch 20, mouseY 45, m_start 3 gives m_pos 5. Staying inside the highlighted row causes
        // no repaint.
        num = TUBase.m_iMouseY / this.getLineHeight();
        if (num == this.m_pos - this.m_start)
        {
            return;
        }

        if (num + this.m_start < this.getLength() - 1)
        {
            this.m_pos = num + this.m_start;
        }
        else
        {
            this.m_pos = this.getLength() - 1;
        }
        this.repaint();
    }
    override public void wm_MouseWheelDown()
    {
        // The highlight and the view move one row each, independently; the view stops once its
        // last row is the last entry.
        if (this.m_pos + 1 < this.getLength())
        {
            this.m_pos = this.m_pos + 1;
        }
        if (this.m_start + this.m_line < this.getLength())
        {
            this.m_start = this.m_start + 1;
        }
        this.repaint();
    }
    override public void wm_MouseWheelUp()
    {
        if (this.m_pos > 0)
        {
            this.m_pos = this.m_pos - 1;
        }
        if (this.m_start > 0)
        {
            this.m_start = this.m_start - 1;
        }
        this.repaint();
    }
    override public void wm_RButtonDown()
    {
        // Only a flag; checkKey turns it into state 3 on the next tick.
        this.m_bRButton = 1;
    }
}
