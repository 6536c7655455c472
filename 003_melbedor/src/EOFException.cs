/// <summary>
/// Not derived from any exception type, so it cannot be thrown.
/// </summary>
class EOFException
{
    public EOFException()
    {
    }
}
