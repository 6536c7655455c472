/// <summary>
/// Keeps traveler indices in m_swT, where a negative entry marks a free slot. Adding reuses the
/// first free slot before appending, deleting marks a slot free, and getNum sums m_swNP over the
/// occupied entries through Traveler.obj.
/// </summary>
class WaitingRide
{
    public short[] m_swT;//搭乗をキャンセルしたKTKの配列
    public void addTraveler(int tr) {
        if (m_swT != null)
        {
            int i;
            for (i = 0; i < m_swT.Length; i++)
            {
                if (m_swT[i] < 0)
                {
                    m_swT[i] = (short)tr;
                    return;
                }
            }
        }
        m_swT = TUJLib.arrayadd(m_swT, (short)tr);
    }
    public void clearTraveler()
    {
        m_swT = null;
    }
    /// <summary>
    /// Clears the last matching slot only; does nothing while m_swT is null.
    /// </summary>
    public void delTraveler(int tr)
    {
        if (m_swT == null)
        {
            return;
        }
        int i;
        for (i = size() - 1; i >= 0; i--)
        {
            if (m_swT[i] == tr)
            {
                m_swT[i] = -1;
                break;
            }
        }
    }
    public int getNum()
    {
        int ret = 0;
        if (m_swT != null)
        {
            int i;
            for (i = m_swT.Length - 1; i >= 0; i--)
            {
                if (m_swT[i] >= 0)
                {
                    ret += Traveler.obj[m_swT[i]].m_swNP;
                }
            }
        }
        return ret;
    }
    public int size()
    {
        // Reads m_swT.Length directly, so calling size while m_swT is null throws; delTraveler
        // checks for null first.
        int ret = m_swT.Length;
        return ret;
    }
}
