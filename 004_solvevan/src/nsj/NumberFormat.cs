using System;

namespace nsj
{
	public class NumberFormat: Object
	{
	public static NumberFormat s_nf=new NumberFormat();
	public static NumberFormat getNumberInstance()
	{
	NumberFormat m=s_nf;
	return (m);
	}
	/// <summary>
	/// Inserts a comma after every third digit counted from the right. For example, 1234567 becomes
	/// "1,234,567" and 999 stays "999".
	/// </summary>
	public string format(Int64 number)
	{
	int i;
	string s;
	string u=null;
	s="";
	u=""+number;
	i=u.Length;
	
	while(i>0)
	{
	s=s+u[u.Length-i];
	
	// Here i is the count of characters not yet emitted, including this one. A comma goes in when
	// the remaining i-1 characters are a positive multiple of 3, never after the minus sign.
	if((i!=1)&&(((i-1)%3)==0)&&(u[u.Length-i]!='-'))
	s=s+",";
	i--;
	}
	
	string str=s;
	return (str);
	}
	public NumberFormat()
	{
	}
	}

}
