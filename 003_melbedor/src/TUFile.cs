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

    /// <summary>
    /// The head of a POST body: login id, password, application, command and parameter as
    /// form fields (name=value joined by &amp;).
    /// </summary>
    public static void getPostHed(ref J_String a, J_String id, J_String pass, J_String apl, J_String cmd, J_String prm)
    {
        string[] n = { "id=", "&pass=", "&apl=", "&cmd=", "&prm=" };
        J_String[] v = { id, pass, apl, cmd, prm };

        a = new J_String();
        for (int i = 0; i < n.Length; i++)
        {
            a.op_AdditionAssignment(n[i]);
            a.op_AdditionAssignment(v[i]);
        }
    }
}
