/// <summary>
/// Holds one button's position, size, title and label, and draws it through TUGrph. It fills the
/// outer rectangle, draws four single-pixel edge lines in separate colors that stop one pixel short
/// of each corner, and fills the inside. It then draws the title at the top-left in font ft and the
/// label in font fl at about two fifths of the height.
/// </summary>
internal class TUBtn : JObject
{
    public int m_height;
    public int m_width;
    public int m_x;
    public int m_y;
    public string m_title;
    public string m_label;
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public TUBtn()
    {
    }
    public void draw(TUGrph tg, DJFont fl, DJFont ft)
    {
        tg.fillRect(this.m_x, this.m_y, this.m_width, this.m_height, 6710835);
        int b;
        int a;

        b = this.m_x + this.m_width - 1;
        a = this.m_y + this.m_height - 1;
        tg.drawLineColor(this.m_x + 1, this.m_y, b - 1, this.m_y, 13421738);
        tg.drawLineColor(this.m_x, this.m_y + 1, this.m_x, a - 1, 12303257);
        tg.drawLineColor(b, this.m_y + 1, b, a - 1, 8947814);
        tg.drawLineColor(this.m_x + 1, a, b - 1, a, 7829333);
        tg.fillRect(this.m_x + 1, this.m_y + 1, this.m_width - 2, this.m_height - 2, 16777198);
        tg.setFont(ft);
        tg.drawString(this.m_title, this.m_x + 1, this.m_y + 1, 255);
        tg.setFont(fl);
        tg.drawString(this.m_label, this.m_x + 3, this.m_y + this.m_height * 2 / 5 - 1, 0);
    }
}
