/*
 * Factory methods that turn names into streams and connections. Resource URLs become
 * FileInputStream reads, save-data names become file handles from solvevan.TULib wrapped in data
 * streams, and URLs become HttpConnection objects.
 */
using System;


unsafe partial class Connector
{

    static public int READ_WRITE = 0;

    public static HttpConnection open(sbyte* url, int mode, byte timeouts)
    {
        HttpConnection o = new HttpConnection(url);

        return o;
    }


    public static DataInputStream openDataInputStream(J_String s)
    {
        DataInputStream o = openDataInputStream(s._toString());

        return o;
    }

    public static InputStream openInputStream(System.String s)
    {
        s = s.Replace("resource:///", "resource/");
        InputStream o = new FileInputStream(s);

        return o;
    }

    public static DataInputStream openDataInputStream(System.String s)
    {
        DataInputStream o = new DataInputStream(openInputStream(s));

        return o;
    }

    public static DataInputStream openDataInputStream_savedata(sbyte* s)
    {
        InputStream i = null;
        i = new InputStream();
        i.m_h = solvevan.TULib.CreateFile_read(s + 20);
        // A handle equal to -1 is treated as failure and gives null rather than a stream.
        if (i.m_h == (void*)-1) return null;
        // The wrapper shares the handle and its m_ca is still null, so the first read loads the
        // whole file through _ReadFile.
        DataInputStream o = new DataInputStream(i);


        return o;
    }

    public static DataOutputStream openDataOutputStream(sbyte* s)
    {
        DataOutputStream o = null;
        o = new DataOutputStream();

        // With m_h set, write goes to the file instead of collecting bytes in m_ca.
        o.m_h = solvevan.TULib.CreateFile_write(s + 20);

        DataOutputStream o2 = o;
        return o2;
    }
}
