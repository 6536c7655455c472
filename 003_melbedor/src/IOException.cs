/*
 * Exception type for stream errors, derived from System.Exception, with a dispose pattern that
 * releases nothing. EOFException and FileNotFoundException derive from it.
 */
using System.Runtime.CompilerServices;
using System;

unsafe class IOException : System.Exception, System.IDisposable
{

    public IOException()
    {
    }

    private void destroy()
    {
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            destroy();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
