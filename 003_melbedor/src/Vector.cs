/*
 * A growable list of JObject that grows its array by one on each addElement, so size is always the
 * array length and elementAt throws for any index outside 0 to size-1.
 */
using System;
unsafe class Vector
{
    public JObject[] m_obj;


    public Vector()
    {
        m_obj = new JObject[0];
    }



    public void addElement(JObject obj)
    {
        int l = m_obj.Length;

        Array.Resize(ref m_obj, l + 1);

        m_obj[l] = obj;
    }

    public JObject elementAt(int index)
    {
        JObject obj = m_obj[index];

        return obj;
    }

    public int size()
    {
        int l = m_obj.Length;

        return l;
    }
}
