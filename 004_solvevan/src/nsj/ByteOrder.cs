/*
 * nativeOrder returns one shared ByteOrder instance that carries no state.
 */
using System;

namespace nsj
{
	public class ByteOrder: Object
	{
	private static ByteOrder s_o=new ByteOrder();
	public ByteOrder()
	{
	}
	public static ByteOrder nativeOrder()
	{
	ByteOrder o=s_o;
	return(o);
	}
	}
}
