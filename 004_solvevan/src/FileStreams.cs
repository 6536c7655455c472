using solvevan;

/// <summary>
/// A file opened for reading; DataInputStream(InputStream) takes over its handle.
/// </summary>
unsafe class FileInputStream : InputStream
{
	public FileInputStream(string fn)
	{
		m_h = TULib.CreateFile_read(fn);
	}
}

/// <summary>
/// A file created (or truncated) for writing. It is a DataOutputStream so that
/// new DataOutputStream(FileOutputStream) can take over its handle.
/// </summary>
unsafe class FileOutputStream : DataOutputStream
{
	public FileOutputStream(string fn)
	{
		m_h = TULib.CreateFile_write(fn);
	}

	public FileOutputStream(sbyte* fn)
	{
		m_h = TULib.CreateFile_write(fn);
	}
}
