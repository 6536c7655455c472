/// <summary>
/// Empty common base class; Vector stores its elements as this type.
/// </summary>
unsafe class JObject
{
    public JObject()
    {
    }
}
