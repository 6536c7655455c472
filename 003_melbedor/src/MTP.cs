/// <summary>
/// Holds one data array whose elements are 1, 2, 4 or 8 bytes wide, along with a name and m_typ.
/// size() checks sb, sw, sdw and sqw in that order and reports the byte length of the first one
/// that is set, so 10 shorts give 20; it returns -1 when none is set.
/// </summary>
internal class MTP
{
    /// <summary>
    /// バイト型配列
    /// </summary>
    public sbyte[] sb;

    /// <summary>
    /// ショート型配列
    /// </summary>
    public short[] sw;

    /// <summary>
    /// 整数型配列
    /// </summary>
    public int[] sdw;

    public long[] sqw;
    /// <summary>
    /// Nameを表す文字列
    /// </summary>
    public J_String m_sName;
    public int m_typ;
    /// <summary>
    /// 現在設定されている配列のサイズを返します。
    /// </summary>
    /// <returns>配列のサイズ</returns>
    public int size()
    {
        int num;
        if (this.sb != null)
        {
            num = this.sb.Length;
        }
        else if (this.sw != null)
        {
            num = this.sw.Length * 2;
        }
        else if (this.sdw != null)
        {
            num = this.sdw.Length * 4;
        }
        else if (this.sqw != null)
        {
            num = this.sqw.Length * 8;
        }
        else
        {
            num = -1;
        }
        return num;
    }
}
