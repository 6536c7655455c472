abstract internal class ListView : CanvasEx
{
    public string[] m_sa;
    public int m_line;
    public int m_start;
    public DJFont m_font;
    public byte m_bLButton;
    public byte m_bRButton;
    public ListView(DJFont font)
    {
        this.m_font = font;
    }
}
