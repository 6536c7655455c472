/// <summary>
/// A file created (or truncated) for writing.
/// </summary>
unsafe class FileOutputStream : OutputStream
{
    public FileOutputStream(string name)
    {
        m_h = solvevan.TULib.CreateFile_write(name);
        _check();
    }

    public FileOutputStream(sbyte* name)
    {
        m_h = solvevan.TULib.CreateFile_write(name);
        _check();
    }

    /// <summary>
    /// -1 is INVALID_HANDLE_VALUE: the file cannot be created.
    /// </summary>
    void _check()
    {
        if (m_h == (void*)-1)
        {
            m_h = null;
            throw new FileNotFoundException();
        }
    }
}
