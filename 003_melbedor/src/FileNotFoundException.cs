/// <summary>
/// An IOException subtype with no members of its own, so it is caught as an IOException.
/// </summary>
class FileNotFoundException : IOException
{

    public FileNotFoundException()
    {
    }
}
