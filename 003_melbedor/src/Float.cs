using System;
unsafe class Float : JObject
{
    
    /// <summary>
    /// The sign is split off as in parseInt; a dot is the decimal point whatever the culture.
    /// </summary>
    public static float parseFloat(string s)
    {
        int sign = 1;

        if (s.IndexOf('-') == 0)
        {
            sign = -1;
            s = s.Substring(1);
        }

        float ret = (float)(Convert.ToSingle(s, System.Globalization.CultureInfo.InvariantCulture) * sign);

        return ret;
    }
}
