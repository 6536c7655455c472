/*
 * A byte string in Shift-JIS (code page 932) in which a double-byte character counts as one
 * character. _isZen marks lead bytes; length and _toIndex walk the bytes to turn character
 * positions into byte offsets; and charAt, indexOf and substring are built on them. A zero byte
 * ends the text even when m_ca is longer, so appending can leave zero padding at the end. Several
 * constructors and op_Assign share the caller's array instead of copying it, while the append
 * methods always build a new array.
 */
using System.Runtime.InteropServices;
using System;

unsafe partial class J_String : JObject
{
    public sbyte[] m_ca;

    public J_String(sbyte[] bytes, int offset, int length)
    {
        int i;
        // length is cut to the bytes left after offset, and a negative result gives an empty
        // string; substring passes 65535 to mean "to the end".
        if (length > bytes.Length - offset) length = bytes.Length - offset;

        m_ca = new sbyte[(0 > length ? 0 : length)];

        for (i = 0; i < length; i++) m_ca[i] = bytes[offset + i];
    }

    /// <summary>
    /// Shares obj's array. The append methods put a new array in m_ca, so appending to one string
    /// does not change the other.
    /// </summary>
    public J_String(J_String obj)
    {
        m_ca = obj.m_ca;
    }

    public J_String(sbyte[] a)
    {
        m_ca = a;
    }

    public J_String(sbyte* s)
    {
        int i;
        // lstrlenA counts the bytes before the terminating zero, which is not copied.
        m_ca = new sbyte[Module1.lstrlenA(s)];

        for (i = 0; s[i] != 0; i++) m_ca[i] = s[i];
    }

    public J_String()
    {
        m_ca = new sbyte[0];
    }

    public void op_Assign(sbyte* s)
    {
        int i;
        m_ca = new sbyte[Module1.lstrlenA(s)];

        for (i = 0; s[i] != 0; i++) m_ca[i] = s[i];
    }

    public void op_Assign(J_String obj)
    {
        m_ca = obj.m_ca;
    }

    public void op_AdditionAssignment(sbyte* s)
    {
        addString(s);
    }

    public void op_Assign(string s)
    {
        m_ca = new sbyte[0];
        op_AdditionAssignment(s);
    }

    public void op_AdditionAssignment(string s)
    {
        // Converts the text to Shift-JIS bytes (code page 932) on any host.
        op_AdditionAssignment(new J_String(solvevan.TULib.toSByteArray(s)));
    }

    /// <summary>
    /// Appends the number in decimal, as a station name's block number.
    /// </summary>
    public void op_AdditionAssignment(int n)
    {
        op_AdditionAssignment(n.ToString());
    }

    public void op_AdditionAssignment(J_String s)
    {
        int i;
        int j;
        sbyte[] a = null;
        a = new sbyte[m_ca.Length + s.m_ca.Length];

        // Copies this text up to its first zero, then the other text up to its first zero. The
        // array keeps both full lengths, so "ab\0\0" plus "c" gives "abc\0\0".
        for (i = 0; i < m_ca.Length && m_ca[i] != 0; i++) a[i] = m_ca[i];
        for (j = 0; j < s.m_ca.Length && s.m_ca[j] != 0; j++) { a[i] = s.m_ca[j]; i++; }

        m_ca = a;
    }

    public void op_AdditionAssignment(sbyte c)
    {
        int i;
        sbyte[] a = null;

        a = new sbyte[m_ca.Length + 1];

        for (i = 0; i < m_ca.Length && m_ca[i] != 0; i++) a[i] = m_ca[i];
        // c goes right after the text, at the first zero, which may come before the end of the
        // array.
        a[i] = c;

        m_ca = a;
    }



    public void addString(sbyte* s)
    {
        int i;
        int j;
        sbyte[] a = null;
        a = new sbyte[m_ca.Length + Module1.lstrlenA(s)];

        for (i = 0; i < m_ca.Length && m_ca[i] != 0; i++) a[i] = m_ca[i];
        for (j = 0; j < Module1.lstrlenA(s); j++) { a[i] = s[j]; i++; }

        m_ca = a;
    }

    public ushort charAt(int index)
    {
        int n;
        ushort ret;

        // An index at or past the end gives 0. A double-byte character comes back as lead byte <<
        // 8 | trail byte, so 0x82 0xA0 gives 0x82A0.
        if (length() <= index)
        {
            ret = 0;
        }
        else
        {
            n = _toIndex(index);
            if (_isZenB(n) != 0) ret = (ushort)(((byte)m_ca[n] << 8) | ((byte)m_ca[n + 1]));
            else ret = (ushort)(byte)m_ca[n];
        }

        return ret;
    }

    public sbyte[] getBytes()
    {
        sbyte[] ca = m_ca;
        return ca;
    }

    public int indexOf(sbyte* str, int fromIndex)
    {
        int r;

        J_String str2 = null;
        str2 = new J_String(str);

        J_String st = new J_String(str2);
        r = indexOf(st, fromIndex);

        return r;
    }

    public int indexOf(J_String str, int fromIndex)
    {
        int i;
        int r;

        J_String st = null;
        // The last start tried is length() - str.length(), so a match must fit. An empty str makes
        // len -1 and is found at fromIndex whenever fromIndex is at most length().
        int len = str.length() - 1;

        r = (-1);
        for (i = fromIndex; i < length() - len; i++)
        {
            st = new J_String(str);
            if (startsWith(st, i) != 0)
            {
                r = i;
                break;
            }
        }

        return r;
    }

    /// <summary>
    /// Returns the character index of the first character equal to ch (as charAt gives it) at or
    /// after fromIndex, or -1.
    /// </summary>
    public int indexOf(int ch, int fromIndex)
    {
        int n;
        int i;

        // Advances the byte offset n and the character index i together, stepping two bytes past a
        // lead byte, and stops at the end of the array or at a zero.
        for (n = _toIndex(fromIndex), i = fromIndex; n < m_ca.Length && m_ca[n] != 0; n += 1 + _isZenB(n), i++)
        {
            if ((_isZenB(n) != 0 ? (((byte)m_ca[n] << 8) | (byte)m_ca[n + 1]) : (byte)m_ca[n]) == ch) return i;
        }

        return (-1);
    }

    public int indexOf(sbyte* str)
    {
        int n = indexOf(str, 0);
        return n;
    }

    public int indexOf(J_String str)
    {
        int n;
        J_String str2 = null;
        str2 = new J_String(str);
        n = indexOf(str2, 0);

        return n;
    }

    /// <summary>
    /// Returns the character index of the last ch, as charAt and substring take it, or -1 if there
    /// is no match.
    /// </summary>
    public int lastIndexOf(int ch)
    {
        int ret;
        int i = length() - 1;

        for (; i >= 0; i--)
        {
            if (charAt(i) == ch) break;
        }
        ret = i;

        return ret;
    }

    public int length()
    {
        int ret;
        int cnt = 0;
        int i;

        // Counts characters up to the first zero or the end of the array, a lead byte and the byte
        // after it counting once; bytes 0x41 0x82 0xA0 0x00 give 2.
        for (i = 0; i < m_ca.Length; i++, cnt++)
        {
            if (m_ca[i] == 0) break;

            if (_isZenB(i) != 0)
                i++;
        }
        ret = cnt;

        return ret;
    }

    public byte startsWith(J_String prefix, int toffset)
    {
        int i;
        int len = prefix.length();

        byte ret = 1;
        // Characters past the end read as 0 through charAt, while prefix characters are never 0,
        // so a prefix running past the end never matches. Returns 1 for a match and 0 otherwise.
        for (i = 0; i < len; i++)
        {
            if (charAt(toffset + i) != prefix.charAt(i))
            {
                ret = 0;
                break;
            }
        }

        return ret;
    }

    public byte startsWith(J_String prefix)
    {
        byte ret;
        J_String prefix2 = null;
        prefix2 = new J_String(prefix);
        ret = startsWith(prefix2, 0);

        return ret;
    }

    public void substring(ref J_String a, int beginIndex, int endIndex)
    {
        J_String ret = null;
        // Character indices become byte offsets first. The constructor copies the bytes, so the
        // result does not share this string's array.
        beginIndex = _toIndex(beginIndex);
        endIndex = _toIndex(endIndex);

        ret = new J_String(m_ca, beginIndex, endIndex - beginIndex);

        a = new J_String(ret);
    }

    public void substring(ref J_String a, int beginIndex)
    {
        J_String ret = null;
        // The constructor cuts 65535 down to the bytes left, so the copy runs to the end.
        ret = new J_String(m_ca, _toIndex(beginIndex), 65535);
        a = new J_String(ret);
    }

    public char[] toCharArray()
    {
        char[] ret;
        string a = null;
        a = _toString();

        if (a == null)
            ret = null;
        else
            ret = a.ToCharArray();

        return ret;
    }

    public void trim(ref J_String a)
    {
        J_String ret = null;
        ret = new J_String();
        // .NET Trim removes Unicode white space after the Shift-JIS decoding, and the result is
        // encoded back to bytes.
        ret.op_AdditionAssignment(_toString().Trim());

        a = new J_String(ret);
    }


    public int _toIndex(int n)
    {
        int m = 0;

        int ret;

        // Steps one or two bytes per character; for bytes 0x41 0x82 0xA0 0x42, index 2 gives
        // offset 3. n should be at most length(), because each step reads m_ca at the current
        // offset.
        while (n-- != 0)
        {
            int u = m;
            int nb = _isZenB(u);
            m++;
            if (nb != 0)
                m++;
        }

        ret = m;

        return ret;
    }

    public int _isZenB(int nb)
    {
        int r;
        r = _isZen(m_ca[nb]);

        return r;
    }

    public int _isZenC(int n)
    {
        int r;
        r = _isZen(m_ca[_toIndex(n)]);

        return r;
    }

    public int _isZen(sbyte c)
    {
        byte b = (byte)c;
        int r;

        // These are the Shift-JIS lead-byte ranges. A trail byte can fall in them too, which is
        // harmless because every walk skips the trail byte.
        if ((b >= 0x81 && b <= 0x9F) || (b >= 0xE0 && b <= 0xFC)) r = 1;
        else r = 0;

        return r;
    }

    /// <summary>
    /// Unmanaged copy of the bytes up to the first zero, zero-terminated; it stays valid until the
    /// next call on this object.
    /// </summary>
    public sbyte* _toCP()
    {
        int n = _lengthB();

        // The previous copy is freed first, so one allocation per object stays live, and pointers
        // from earlier calls are no longer valid.
        if (m_cp != IntPtr.Zero) Marshal.FreeHGlobal(m_cp);
        m_cp = Marshal.AllocHGlobal(n + 1);
        // The (byte[])(Array) cast reuses the sbyte[] without copying, which the CLR allows for
        // integer arrays of the same size.
        Marshal.Copy((byte[])(Array)m_ca, 0, m_cp, n);
        Marshal.WriteByte(m_cp, n, 0);

        return (sbyte*)m_cp;
    }

    /// <summary>
    /// IntPtr.Zero until the first _toCP call, then the latest unmanaged copy.
    /// </summary>
    IntPtr m_cp;

    /// <summary>
    /// The byte count up to the first zero.
    /// </summary>
    int _lengthB()
    {
        int n = 0;

        while (n < m_ca.Length && m_ca[n] != 0) n++;

        return n;
    }

    public string _toString()
    {
        string ret;

        // Decodes Shift-JIS (code page 932) from the bytes themselves, so no unmanaged copy is
        // left behind; new string(sbyte*) would decode UTF-8 off Windows.
        ret = System.Text.Encoding.GetEncoding(932).GetString((byte[])(Array)m_ca, 0, _lengthB());

        return ret;
    }
}
