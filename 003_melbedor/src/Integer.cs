/*
 * Parses integers by removing a leading minus, passing the rest to Convert.ToInt32 in the given
 * radix, and restoring the sign; parseInt("-ff", 16) gives -255.
 */
using System;

unsafe partial class Integer : JObject
{

    public static int parseInt(string s, int radix)
    {
        int sign = 1;

        if (s.IndexOf('-') == 0)
        {
            sign = -1;
            s = s.Substring(1);
        }

        int ret = Convert.ToInt32(s, radix) * sign;

        return ret;
    }

    public static int parseInt(J_String s)
    {
        int ret;
        ret = parseInt(s._toString(), 10);

        return ret;
    }
}
