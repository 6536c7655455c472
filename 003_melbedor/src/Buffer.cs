/*
 * Empty base class for ByteBuffer; it adds nothing to JObject.
 */
using System.Runtime.CompilerServices;
using System;

unsafe class Buffer : JObject
{
    public Buffer()
    {
    }
}
