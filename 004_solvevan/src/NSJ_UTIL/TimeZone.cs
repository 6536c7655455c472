namespace NSJ_UTIL
{
	/// <summary>
	/// The time zone that Calendar.getInstance() works in, as java.util.TimeZone gives it. The
	/// program's Calendar reads its fields in UTC, so that is the default zone here.
	/// </summary>
	public class TimeZone: nsj.Object
	{
	private static TimeZone s_o=new TimeZone(global::System.TimeZoneInfo.Utc);
	private global::System.TimeZoneInfo m_tzi;
	public TimeZone(global::System.TimeZoneInfo tzi)
	{
	m_tzi=tzi;
	}
	public static TimeZone getDefault()
	{
	return(s_o);
	}
	/// <summary>
	/// Milliseconds to add to UTC for the zone's standard (not daylight) time.
	/// </summary>
	public int getRawOffset()
	{
	return((int)m_tzi.BaseUtcOffset.TotalMilliseconds);
	}
	}
}
