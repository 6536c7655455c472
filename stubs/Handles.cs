// Stand-in for Windows (windef.h): the native handle types that the code uses as pointers.
// These machines have no Windows; a handle here is an id into the stand-in's table of managed
// objects (see Module1 in this folder), cast to a pointer of one of these empty structs.

public struct HWND__ { }
public struct HINSTANCE__ { }
public struct HDC__ { }
public struct HBITMAP__ { }
public struct HFONT__ { }
public struct HPEN__ { }
public struct HGLRC__ { }
