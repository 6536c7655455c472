/*
 * Holds a static GrphInterface slot, s_gi, shared by whatever code sets and reads it.
 */
using System;
using nsj;

namespace solvevan
{
	public class GrphBase: nsj.Object
	{
	public static GrphInterface s_gi;
	public GrphBase()
	{
	}
	}

}
