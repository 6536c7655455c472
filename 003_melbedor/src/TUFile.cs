internal class TUFile
{
    /// <summary>
    /// Writes the whole buffer to the connection's output stream and closes it on the same call.
    /// </summary>
    public static void write(HttpConnection hc, sbyte[] b)
    {
        OutputStream os;

        os = null;
        os = hc.openOutputStream();
        os.write(b);
        os.close();
    }
}
