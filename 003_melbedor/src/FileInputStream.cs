/// <summary>
/// A file opened for reading; its content is read on first use (InputStream._getPtr).
/// </summary>
unsafe class FileInputStream : InputStream
{
    public FileInputStream(string name)
    {
        m_h = solvevan.TULib.CreateFile_read(name);
        // -1 is INVALID_HANDLE_VALUE: the file cannot be opened.
        if (m_h == (void*)-1)
        {
            m_h = null;
            throw new FileNotFoundException();
        }
    }
}
