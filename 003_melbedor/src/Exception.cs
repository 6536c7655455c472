/*
 * A disposable class named Exception. It cannot be created from outside because its only
 * constructor is private, and disposing it releases nothing.
 */
using System.Runtime.CompilerServices;
using System;

unsafe class Exception : System.IDisposable
{

    private Exception()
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
