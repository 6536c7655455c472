/// <summary>
/// Global screen size and mouse state kept as static fields; DJFont reads s_iWidth and s_iHeight to
/// size its fonts.
/// </summary>
unsafe class TUBase
{
    public static int m_iMouseR;
    public static int m_iMouseM;
    public static int m_iMouseL;
    public static int m_iMouseX;
    public static int m_iMouseY;
    public static int s_iWidth;
    public static int s_iHeight;
}
