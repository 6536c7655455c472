// Stand-in for Windows (windef.h, winuser.h): the native handle types that the code uses as
// pointers, the few structures and callback types of the calls it makes, and the handle table.
// These machines have no Windows; a handle here is an id into the stand-in's table of managed
// objects, cast to a pointer of one of these empty structs.
using System.Collections.Generic;

public struct HWND__ { }
public struct HINSTANCE__ { }
public struct HDC__ { }
public struct HBITMAP__ { }
public struct HFONT__ { }
public struct HPEN__ { }
public struct HGLRC__ { }

public struct tagPOINT { public int x; public int y; }
public struct tagRECT { public int left; public int top; public int right; public int bottom; }

internal static unsafe partial class Module1
{
	// Handle id -> GDI/user32/wgl object (Bitmap, DC, pen, font, window, context).
	static readonly Dictionary<long, object> s_handles = new Dictionary<long, object>();
	static long s_nextHandle = 0x100;

	internal static void* newHandle(object o)
	{
		long id = s_nextHandle;
		s_nextHandle += 4;
		s_handles[id] = o;
		return (void*)id;
	}

	internal static T handleObject<T>(void* h) where T : class
	{
		object o;
		s_handles.TryGetValue((long)h, out o);
		return o as T;
	}

	internal static object freeHandle(void* h)
	{
		object o;
		if (s_handles.TryGetValue((long)h, out o))
		{
			s_handles.Remove((long)h);
		}
		return o;
	}
}
