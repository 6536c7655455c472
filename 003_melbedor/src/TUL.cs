/// <summary>
/// Integer helpers. pow_2 doubles 1 n times. toPow2 of a float with a fraction returns the value
/// plus one, truncated, so 5.5 gives 6. RND_get is a deterministic pseudo-random step whose state
/// sits in the static fields RND_type and RND_count, so each result depends on every earlier call,
/// and an n of 1 or less gives 0. RND_getAry fills 0 to n-1 and swaps each slot with one chosen by
/// RND_get. swapHighLow reverses the byte order at every width, so 0x1234 gives 0x3412. isZen tests
/// the same lead-byte ranges as J_String._isZen.
/// </summary>
class TUL
{
    public static int pow_2(int n)
    {
        int v = 1;
        for(; n > 0; n--) v *= 2;
        return v;
    }

    public static int toPow2(float v)
    {
        int s;
        if ((float)((int)v) == v) s = toPow2((int)v);
        else s = (int)(v + 1);
        return s;
    }

    /// <summary>
    /// Powers of two, and 0, are returned unchanged; any other value gives the next power of two
    /// above it, so 5 gives 8. Negative input never ends the shift loop, because the arithmetic
    /// shift stops at -1.
    /// </summary>
    public static int toPow2(int v)
    {
        int n;
        if ((v & (v - 1)) == 0) n = v;
        else
        {
            int i = 0;
            int c;
            do
            {
                c = v >> i;
                i += 1;
            } while (c > 0);
            n = 1 << (i - 1);
        }
        return n;
    }

    public static int RND_type;
    public static int RND_count;
    public static int RND_get(int n)
    {
        int r;
        if (n <= 1) return 0;

        if (RND_count < 1 || RND_count > 2047)
        {
            RND_count %= 2047;
            RND_type += n;
        }
        if (RND_type < 0 || RND_type > 65535) RND_type %= 65535;

        RND_count++;

        r = (1561650090 - RND_type) / RND_count;
        RND_count += n;

        return (r % n);
    }

    public static int[] RND_getAry(int n)
    {
        int[] ary = null;

        ary = new int[n];

        for (int i = 0; i < n; i++)
            ary[i] = i;

        for (int i = 0; i < n; i++)
        {
            int r = RND_get(n);
            int tmp = ary[r];
            ary[r] = ary[i];
            ary[i] = tmp;
        }

        return ary;
    }

    public static ulong swapHighLow(ulong v)
    {
        return swapHighLow((int)(v >> 32)) | ((ulong)swapHighLow((int)(v & 0xFFFFFFFF)) << 32);
    }

    public static ulong swapHighLow(long v)
    {
        ulong u = (ulong)v;
        return swapHighLow((int)(u >> 32)) | ((ulong)swapHighLow((int)(u & 0xFFFFFFFF)) << 32);
    }
    
    public static uint swapHighLow(int v)
    {
        uint u = (uint)v;
        return swapHighLow((short)(u >> 16)) | (uint)(swapHighLow((short)(u & 0xFFFF)) << 16);
    }

    public static ushort swapHighLow(short v)
    {
        ushort u = (ushort)v;
        return (ushort)((u >> 8) | (((u) & 0xFF) << 8));
    }

    public static int isZen(sbyte c)
    {
        byte b = (byte)c;
        int f;

        if ((b >= 0x81 && b<=0x9F) || (b>=0xE0 && b<=0xFC)) f = 1;
        else f = 0;

        return f;
    }

}
