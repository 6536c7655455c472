namespace NSJ_UTIL
{
	/// <summary>
	/// The machine's time zone, as java.util.TimeZone gives it.
	/// </summary>
	public class TimeZone: nsj.Object
	{
	private static TimeZone s_o=new TimeZone();
	public static TimeZone getDefault()
	{
	return(s_o);
	}
	/// <summary>
	/// Milliseconds to add to UTC for standard (not daylight) local time.
	/// </summary>
	public int getRawOffset()
	{
	return((int)global::System.TimeZoneInfo.Local.BaseUtcOffset.TotalMilliseconds);
	}
	}
}
