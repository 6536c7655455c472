using System;
unsafe class Float : JObject
{
    
    /// <summary>
    /// The sign is split off as in parseInt; parsing uses the current culture's number format.
    /// </summary>
    public static float parseFloat(string s)
    {
        int sign = 1;

        if (s.IndexOf('-') == 0)
        {
            sign = -1;
            s = s.Substring(1);
        }

        float ret = (float)(Convert.ToSingle(s) * sign);

        return ret;
    }
}
