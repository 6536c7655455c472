/// <summary>
/// Thrown by DataInputStream reads past the end; caught as an IOException.
/// </summary>
class EOFException : IOException
{
    public EOFException()
    {
    }
}
