/*
 * Stores text in a char array where each element is either a whole UTF-16 character or one byte of
 * a two-byte pair. A pair's lead byte lies in 0x81–0x9F or 0xE0–0xFC. Public indexes count
 * characters, so methods first map them to array positions with _toIndex, and _isZenB decides
 * whether a pair starts there. length, charAt and some concatenations stop at the first zero
 * element, so a zero acts as a terminator inside a longer array. The char* overloads read
 * zero-terminated 16-bit text sized with Module1.wcslen.
 */
using System;

namespace nsj
{
	public unsafe class String: Object
	{
	public char[] m_ca;
	
	/// <summary>
	/// Copies count elements from offset, clamped to what the array holds and to no less than 0; an
	/// array of length 5 with offset 3 and count 65535 copies 2.
	/// </summary>
	public String(char[] value, int offset, int count)
	{
	int count2;
	int i;
	
	if (count<(value.Length-offset))
	count2=count;
	else
		count2=(value.Length-offset);
	
	count=count2;
	
	if(0>count)
	count=0;
	
	m_ca=new char[count];
	
	i = 0;
	        while(i < count)
	        {
	        m_ca[i] = value[offset+i];
	        i++;
	        }
	}
	public String(string s)
	{
	m_ca=s.ToCharArray();
	}
	public String(String obj)
	{
	m_ca=obj.m_ca;
	}
	public String(char[]a)
	{
	m_ca=a;
	}
	/// <summary>
	/// Sizes the array with wcslen and copies 16-bit units up to the zero terminator, which is not
	/// stored.
	/// </summary>
	public  String(char* s)
	{
	m_ca = new char[Module1. wcslen(s)];
	
	{int i = 0;
	        while(*(s+i) != 0)
	        {
	        m_ca[i] = (char)*(((UInt16 *)s)+i);
	        i++;
	        }
	}}
	public String()
	{
		m_ca=new char[0];
	}
	public void op_Assign(char*  s)
	{
	m_ca = new char[Module1. wcslen(s)];
	
	{int i = 0;
	        while(*(s+i) != 0)
	        {
	        m_ca[i] = (char)*(((UInt16 *)s)+i);
	        i++;
	        }
	}}
	public void op_Assign(String obj)
	{
	m_ca=obj.m_ca;
	}
	public void op_AdditionAssignment(char*  s)
	{
	addString(s);
	}
	public void op_AdditionAssignment(string s)
	{
	addString(s);
	}
	/// <summary>
	/// Copies each side only up to its first zero element. The array is sized for both full
	/// lengths, so anything cut off leaves zeros at the end, which length() ignores: "ab\0" plus
	/// "c" gives a, b, c, 0.
	/// </summary>
	public void op_AdditionAssignment(String s)
	{
	int i,j;
	char[] ca=null;
	ca=new char[m_ca.Length+s.m_ca.Length];
	i = 0;
	        while(i < m_ca.Length)
	        {
	        if(m_ca[i] == 0)
	        break;
	        
	        ca[i] = m_ca[i];
	        i++;
	        }
	j = 0;
	        while(j < s.m_ca.Length)
	        {
	        if(s.m_ca[j] == 0)
	        break;
	        
	        ca[i] = s.m_ca[j];
	        i++;
	        j++;
	        }
	m_ca=ca;
	}
	public void op_AdditionAssignment(Int64 n)
	{
	Int64 m=n;
	op_AdditionAssignment(""+m);
	}
	public void op_AdditionAssignment(Int32 n)
	{
	Int32 m=n;
	op_AdditionAssignment(""+m);
	}
	public void op_AdditionAssignment(UInt16 wc)
	{
	op_AdditionAssignment((char)wc);
	}
	/// <summary>
	/// Copies the whole existing array, zeros included, so a char appended after a terminator lies
	/// beyond what length() counts.
	/// </summary>
	public void op_AdditionAssignment(char c)
	{
	int i;
	char[] ca=null;
	ca=new char[m_ca.Length+1];
	i = 0;
	        while(i < m_ca.Length)
	        {
	        ca[i] = m_ca[i];
	        i++;
	        }
	ca[i] = c;
	m_ca=ca;
	}
	/// <summary>
	/// Goes through a .NET string, which keeps every element of m_ca including zeros.
	/// </summary>
	public void addString(string s)
	{
	string str=null;
	str=new string(m_ca);
	str=str+s;
	m_ca=str.ToCharArray();
	}
	/// <summary>
	/// Like the String overload, it stops copying m_ca at a zero, then appends all wcslen units of
	/// s.
	/// </summary>
	public void addString(char*  s)
	{
	int i,j;
	char[] ca=null;
	ca=new char[m_ca.Length+Module1. wcslen(s)];
	i = 0;
	        while(i < m_ca.Length)
	        {
	        if(m_ca[i] == 0)
	        break;
	        
	        ca[i] = m_ca[i];
	        i++;
	        
	        }
	        j = 0;
	        while(j < Module1. wcslen(s))
	        {
	        ca[i] = (char)*((UInt16 *)s+j);
	        i++;
	        j++;
	        }
	m_ca=ca;
	}
	public ushort charAt(int index)
	{
	ushort c;
	
	// A character index at or beyond length() gives 0.
	if (length ()<=index)
	c=0;
	else
	{
		int m;
		m=_toIndex(index);
		
		if (_isZenB(m)!=0)
		{
		// Returns a pair as one value with the lead byte high: elements 0x82 and 0xA0 give 0x82A0.
		c=(ushort)((m_ca[m]<<8)|(m_ca[m+1]));
		}
		else
		c=m_ca[m];
	}
	
	return(c);
	}
	public sbyte[] getBytes()
	{
	sbyte[] sa=solvevan.TULib.toSByteArray(new string(m_ca));
	
	return(sa);
	}
	public int indexOf(int ch, int fromIndex)
	{
	int n;
	String str=null;
	str=new String("");
	str.op_AdditionAssignment((char)ch);
	n=indexOf(str,fromIndex);
	return(n);
	}
	public int indexOf(string str, int fromIndex)
	{
	int n;
	String sstr=null;
	sstr=new String(str);
	n=indexOf(sstr,fromIndex);
	return(n);
	}
	public int indexOf(char*  str, int fromIndex)
	{
	int n;
	String sstr=null;
	sstr=new String(str);
	n=indexOf(sstr,fromIndex);
	return(n);
	}
	/// <summary>
	/// Tries each start from fromIndex while the pattern still fits. For length 5 and a 2-character
	/// pattern, n is 1 and starts 0..3 are tried. Returns the first matching character index or -1;
	/// an empty pattern matches at fromIndex when fromIndex is at most length().
	/// </summary>
	public int indexOf(String str, int fromIndex)
	{
	int i,ii;
	int n=str.length()-1;
	
	ii = -1;
	i = fromIndex;
	        while(i < (length() - n))
	        {
	        if(startsWith(str, i ) != 0)
	        {
	        ii = i;
	        break;
	        }
	        i++;
	        }
	
	return(ii);
	}
	public int indexOf(string str)
	{
	int n;
	n=indexOf(str.ToCharArray());
	return(n);
	}
	public int indexOf(char[] str)
	{
	int n;
	n=indexOf(new string(str),0);
	return(n);
	}
	public int indexOf(char*  str)
	{
	int n;
	n=indexOf(str,0);
	return(n);
	}
	public int indexOf(String str)
	{
	int n;
	n=indexOf(str,0);
	return(n);
	}
	/// <summary>
	/// Scans back from the last character with charAt; when nothing matches, the loop leaves i at
	/// -1.
	/// </summary>
	public int lastIndexOf(int ch)
	{
	int i;
	i = length()-1;
	        while(i >= 0)
	        {
	        if(charAt(i) == ch)
	        {
	        break;
	        }
	        i--;
	        }
	return(i);
	}
	/// <summary>
	/// Counts characters, stepping over two elements for a lead byte, and stops at the first zero:
	/// elements 0x41, 0x82, 0xA0 give 2.
	/// </summary>
	public int length()
	{
	int i;
	int z;
	z=0;
	i = 0;
	        while(i < m_ca.Length)
	        {
	
	    	if (m_ca[i]==0) break;
	
	       		if (_isZenB(i)!=0)i=i+1;
	       		i=i+1;
	       		z=z+1;
	        }
	return(z);
	}
	/// <summary>
	/// Compares characters through charAt, which gives 0 past the end, so a prefix longer than the
	/// rest of this string does not match.
	/// </summary>
	public byte startsWith(String prefix, int toffset)
	{
	int i;
	
	i = 0;
	        while(i < prefix.length())
	        {
	       		if (charAt(toffset+i)!=prefix.charAt(i))
	       		return((byte)0);
	       		i=i+1;
	        }
	return((byte)1);
	}
	public byte startsWith(String prefix)
	{
	byte b=startsWith(prefix,0);
	return(b);
	}
	/// <summary>
	/// Converts both character indexes to array positions and lets the copying constructor clamp
	/// the count.
	/// </summary>
	public String substring(int beginIndex, int endIndex)
	{
	String s=null;
	beginIndex=_toIndex(beginIndex);
	endIndex=_toIndex(endIndex);
	s=new String(m_ca,beginIndex,(endIndex-beginIndex));
	return(s);
	}
	public String substring(int beginIndex)
	{
	String s=null;
	// 65535 acts as "to the end" because the constructor clamps the count to what follows the
	// start.
	s=new String(m_ca,_toIndex(beginIndex),65535);
	return(s);
	}
	public char[] toCharArray()
	{
	return(m_ca);
	}
	/// <summary>
	/// Leaves this string unchanged and stores a new String, trimmed with .NET String.Trim, in s.
	/// </summary>
	public void trim(ref String s)
	{
	String st=null;
	st=new String();
	st.op_AdditionAssignment(_toString().Trim());
	s=new String(st);
	}
	/// <summary>
	/// Walks n characters from the start, taking two elements for each pair: for 0x82, 0xA0, 0x41,
	/// index 1 maps to 2.
	/// </summary>
	public int _toIndex(int n)
	{
	int i;
	i = 0;
	        while(n-- != 0)
	        {
	        if (_isZenB(i)!=0) i++;
	        	i++;
	        }
	return(i);
	}
	public int _isZenB(int nb)
	{
	// Only an element holding a byte (0..255) can be a lead byte; a UTF-16 char above that, as
	// String(string) stores, is one whole character.
	int b=(m_ca[nb]>0xff)?0:_isZen((sbyte)m_ca[nb]);
	return(b);
	}
	public int _isZenC(int n)
	{
	int b=_isZenB(_toIndex(n));
	return(b);
	}
	/// <summary>
	/// Tests the byte, taken as unsigned, against the two lead-byte ranges; 1 means the next
	/// element is the second half of the pair.
	/// </summary>
	public int _isZen(sbyte c)
	{
	byte sb=(byte)c;
	
	if ((sb>=0x81)&&(sb<=0x9f))
	return(1);
	
	if ((sb>=0xe0)&&(sb<=0xfc))
	return(1);
	
	return(0);
	}
	public string _toString()
	{
	string s=new string(m_ca);
	return(s);
	}
	}

}
