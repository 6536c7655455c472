// Stand-in for the Windows C runtime (msvcrt) and kernel32's lstrlenA: the maths and string
// functions the code calls.
internal static unsafe partial class Module1
{
	public static double sqrt(double x) { return System.Math.Sqrt(x); }
	public static float sqrt(float x) { return (float)System.Math.Sqrt(x); }
	public static double sin(double x) { return System.Math.Sin(x); }
	public static double cos(double x) { return System.Math.Cos(x); }
	public static double atan2(double y, double x) { return System.Math.Atan2(y, x); }
	public static float atan2f(float y, float x) { return (float)System.Math.Atan2(y, x); }
	public static float acosf(float x) { return (float)System.Math.Acos(x); }
	public static float asinf(float x) { return (float)System.Math.Asin(x); }

	// Leading spaces, an optional sign, then decimal digits up to the first other character.
	public static int atoi(sbyte* s)
	{
		while (*s == ' ' || *s == '\t' || *s == '\n' || *s == '\r') s++;
		int sign = 1;
		if (*s == '-' || *s == '+') { if (*s == '-') sign = -1; s++; }
		int n = 0;
		for (; *s >= '0' && *s <= '9'; s++) n = n * 10 + (*s - '0');
		return sign * n;
	}

	public static sbyte* strchr(sbyte* s, int c)
	{
		for (; ; s++)
		{
			if (*s == (sbyte)c) return s;
			if (*s == 0) return null;
		}
	}

	public static int lstrlenA(sbyte* s)
	{
		if (s == null) return 0;
		int n = 0;
		while (s[n] != 0) n++;
		return n;
	}

	public static uint wcslen(char* s)
	{
		uint n = 0;
		while (s[n] != 0) n++;
		return n;
	}
}
