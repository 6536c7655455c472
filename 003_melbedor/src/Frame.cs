/// <summary>
/// Abstract screen whose width and height come from static fields, so every instance reports one
/// shared size; soft keys are numbered 0 and 1.
/// </summary>
internal abstract class Frame : SurfaceViewEx
{
    public static int SOFT_KEY_1;

    public static int SOFT_KEY_2;

    public static int m_iSizeY;

    public static int m_iSizeX;

    public override abstract void paint(Graphics g);

	public int getWidth()
	{
		int result = m_iSizeX;
		return result;
	}

	public int getHeight()
	{
		int result = m_iSizeY;
		return result;
	}

	public unsafe static void setSoftLabel(int key, sbyte* label)
	{
	}

	public Frame()
	{
	}

    static Frame()
    {
        SOFT_KEY_2 = 1;
        SOFT_KEY_1 = 0;
    }
}
