unsafe partial class OutputStream
{
    public void* m_h;
    public sbyte[] m_ca;

    public OutputStream(OutputStream obj)
    {
    }
    public OutputStream()
    {
    }

    /// <summary>
    /// Both overloads write the whole array through the ranged write.
    /// </summary>
    public void write(short[] dt)
    {
        write(dt, 0, dt.Length);
    }

    public void write(sbyte[] dt)
    {
        write(dt, 0, dt.Length);
    }

    public void close()
    {
    }
}
