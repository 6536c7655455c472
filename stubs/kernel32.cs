// Stand-in for Windows kernel32: the file calls (CreateFileA, ReadFile, WriteFile, GetFileSize,
// CloseHandle) over FileStream, and Sleep. A file handle is an id in the handle table; failure to
// open gives INVALID_HANDLE_VALUE (-1).
using System.IO;

internal static unsafe partial class Module1
{
	// dwDesiredAccess: GENERIC_READ 0x80000000, GENERIC_WRITE 0x40000000; dwCreationDisposition:
	// CREATE_NEW 1, CREATE_ALWAYS 2, OPEN_EXISTING 3, OPEN_ALWAYS 4, TRUNCATE_EXISTING 5.
	public static void* CreateFileA(sbyte* lpFileName, uint dwDesiredAccess, uint dwShareMode, void* lpSecurityAttributes,
		uint dwCreationDisposition, uint dwFlagsAndAttributes, void* hTemplateFile)
	{
		string fn = ansi(lpFileName, -1).Replace('\\', '/');
		FileAccess access = (dwDesiredAccess & 0xC0000000) == 0xC0000000 ? FileAccess.ReadWrite
			: (dwDesiredAccess & 0x40000000) != 0 ? FileAccess.Write : FileAccess.Read;
		// Any other disposition opens an existing file in this stub, whereas Windows rejects it as
		// an invalid parameter.
		FileMode mode = dwCreationDisposition == 1 ? FileMode.CreateNew : dwCreationDisposition == 2 ? FileMode.Create
			: dwCreationDisposition == 4 ? FileMode.OpenOrCreate : dwCreationDisposition == 5 ? FileMode.Truncate : FileMode.Open;
		try
		{
			// Any nonzero share mode lets others both read and write in this stub, whereas Windows
			// grants only the FILE_SHARE_READ and FILE_SHARE_WRITE bits that are set.
			return newHandle(new FileStream(fn, mode, access, dwShareMode == 0 ? FileShare.None : FileShare.ReadWrite));
		}
		catch (System.IO.IOException) { return (void*)-1; }
		catch (System.UnauthorizedAccessException) { return (void*)-1; }
		catch (System.ArgumentException) { return (void*)-1; }
	}

	public static int ReadFile(void* hFile, void* lpBuffer, uint nNumberOfBytesToRead, uint* lpNumberOfBytesRead, void* lpOverlapped)
	{
		FileStream f = handleObject<FileStream>(hFile);
		if (f == null) return 0;
		byte[] b = new byte[nNumberOfBytesToRead];
		int n = f.Read(b, 0, b.Length);
		if (n > 0) System.Runtime.InteropServices.Marshal.Copy(b, 0, (System.IntPtr)lpBuffer, n);
		if (lpNumberOfBytesRead != null) *lpNumberOfBytesRead = (uint)n;
		return 1;
	}

	public static int WriteFile(void* hFile, void* lpBuffer, uint nNumberOfBytesToWrite, uint* lpNumberOfBytesWritten, void* lpOverlapped)
	{
		FileStream f = handleObject<FileStream>(hFile);
		if (f == null) return 0;
		byte[] b = new byte[nNumberOfBytesToWrite];
		System.Runtime.InteropServices.Marshal.Copy((System.IntPtr)lpBuffer, b, 0, b.Length);
		f.Write(b, 0, b.Length);
		if (lpNumberOfBytesWritten != null) *lpNumberOfBytesWritten = (uint)b.Length;
		return 1;
	}

	// INVALID_FILE_SIZE (0xFFFFFFFF) for a handle that is not an open file.
	public static uint GetFileSize(void* hFile, uint* lpFileSizeHigh)
	{
		FileStream f = handleObject<FileStream>(hFile);
		if (f == null) return 0xFFFFFFFF;
		if (lpFileSizeHigh != null) *lpFileSizeHigh = (uint)(f.Length >> 32);
		return (uint)f.Length;
	}

	public static int CloseHandle(void* hObject)
	{
		FileStream f = freeHandle(hObject) as FileStream;
		if (f == null) return 0;
		f.Dispose();
		return 1;
	}

	public static void Sleep(uint dwMilliseconds)
	{
		System.Threading.Thread.Sleep((int)dwMilliseconds);
	}
}
