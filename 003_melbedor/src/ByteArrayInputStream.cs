/// <summary>
/// An InputStream over its own copy of the given bytes, so later changes to the caller's array do
/// not show through, and reading starts at position zero.
/// </summary>
unsafe class ByteArrayInputStream : InputStream
{

    public ByteArrayInputStream(sbyte[] buf, int offset, int length)
    {
        m_ca = new sbyte[length];

        System.Array.Copy(buf, offset, m_ca, 0, length);
    }
    public ByteArrayInputStream(sbyte[] buf)
    {
        m_ca = new sbyte[buf.Length];

        System.Array.Copy(buf, 0, m_ca, 0, buf.Length);
    }
}
