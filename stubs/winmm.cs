// Stand-in for Windows winmm (multimedia timer): timeGetTime, timeBeginPeriod and timeSetEvent.
// The timer callbacks run on the UI thread, from the message loop's GetMessageA (user32.cs).
using System.Collections.Generic;
using System.Diagnostics;

public delegate void LPTIMECALLBACK(uint uTimerID, uint uMsg, uint dwUser, uint dw1, uint dw2);

internal static partial class Module1
{
	class TimeEvent { public uint m_id, m_delay, m_user; public long m_due; public bool m_periodic; public LPTIMECALLBACK m_proc; }

	static readonly Stopwatch s_clock = Stopwatch.StartNew();
	static readonly List<TimeEvent> s_timers = new List<TimeEvent>();
	static uint s_uiTimerId;
	static uint s_uiPeriod = 1;

	// Milliseconds since the program started.
	public static uint timeGetTime()
	{
		return (uint)s_clock.ElapsedMilliseconds;
	}

	// The resolution is how long the message loop sleeps between looks at the timers.
	public static uint timeBeginPeriod(uint uPeriod)
	{
		s_uiPeriod = uPeriod > 0 ? uPeriod : 1;
		return 0;
	}

	// fuEvent bit 0 is TIME_PERIODIC; otherwise the event fires once. Returns the timer id.
	public static uint timeSetEvent(uint uDelay, uint uResolution, LPTIMECALLBACK lpTimeProc, uint dwUser, uint fuEvent)
	{
		TimeEvent t = new TimeEvent { m_id = ++s_uiTimerId, m_delay = uDelay, m_user = dwUser, m_due = s_clock.ElapsedMilliseconds + uDelay, m_periodic = (fuEvent & 1) != 0, m_proc = lpTimeProc };
		s_timers.Add(t);
		return t.m_id;
	}

	internal static void runTimers()
	{
		long now = s_clock.ElapsedMilliseconds;
		foreach (TimeEvent t in s_timers.ToArray())
		{
			if (t.m_due > now) continue;
			if (t.m_periodic) t.m_due = now + t.m_delay; else s_timers.Remove(t);
			t.m_proc(t.m_id, 0, t.m_user, 0, 0);
		}
	}
}
