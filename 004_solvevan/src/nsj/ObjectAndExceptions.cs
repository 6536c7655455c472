/*
 * Defines the nsj exception hierarchy: IOException with its end-of-file, connection and file
 * subclasses, plus InterruptedException. Also defines the empty nsj Object base used across the
 * namespace. Each exception chains Dispose(bool) to its base, so disposing runs every class's
 * _dtor from the most derived upward.
 */
using System;

namespace nsj
{
	/// <summary>
	/// Base for the Java-style exception types, a System.Exception so that they can be thrown and
	/// caught. Dispose(true) runs _dtor and then suppresses finalization, following the standard
	/// .NET dispose pattern.
	/// </summary>
	public class Exception: global::System.Exception, IDisposable
	{
	public Exception()
	{
	}
	void _dtor()
	{
		

	}
	protected virtual void Dispose(bool b)
	{
	if (b)
	{
		_dtor();
	}
	}
	public void Dispose()
	{
	Dispose(true);
	GC.SuppressFinalize(this);
	}
	}

	public class IOException: Exception
	{
	public IOException()
	{
	}
	void _dtor()
	{
		

	}
	/// <summary>
	/// The derived _dtor runs in try and the base Dispose in finally, so base cleanup still happens
	/// if it throws; Dispose(false) skips the local _dtor and only forwards.
	/// </summary>
	protected override void Dispose(bool b)
	{
	if (b)
	{
		try
		{
			_dtor();
		}
		finally
		{
			base.Dispose(true);
		}
	}
	else
		base.Dispose(false);
	}
	}

	public class EOFException: IOException
	{
	public EOFException()
	{
	}
	void _dtor()
	{
		

	}
	protected override void Dispose(bool b)
	{
	if (b)
	{
		try
		{
			_dtor();
		}
		finally
		{
			base.Dispose(true);
		}
	}
	else
		base.Dispose(false);
	}
	}

	public class InterruptedException: Exception
	{
	public InterruptedException()
	{
	}
	void _dtor()
	{
		

	}
	protected override void Dispose(bool b)
	{
	if (b)
	{
		try
		{
			_dtor();
		}
		finally
		{
			base.Dispose(true);
		}
	}
	else
		base.Dispose(false);
	}
	}

	public class ConnectionNotFoundException: IOException
	{
	public ConnectionNotFoundException()
	{
	}
	void _dtor()
	{
		

	}
	protected override void Dispose(bool b)
	{
	if (b)
	{
		try
		{
			_dtor();
		}
		finally
		{
			base.Dispose(true);
		}
	}
	else
		base.Dispose(false);
	}
	}

	public class FileNotFoundException: IOException
	{
	public FileNotFoundException()
	{
	}
	void _dtor()
	{
		

	}
	protected override void Dispose(bool b)
	{
	if (b)
	{
		try
		{
			_dtor();
		}
		finally
		{
			base.Dispose(true);
		}
	}
	else
		base.Dispose(false);
	}
	}

	/// <summary>
	/// Inside namespace nsj the name Object resolves to this class rather than System.Object, which
	/// is why nsj types that say ": Object" derive from it.
	/// </summary>
	public class Object
	{
	public Object()
	{
	}
	}


}
