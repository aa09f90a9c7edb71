using UnityEngine;

/// <summary>
/// Keeps the screen awake while any piece of work (a table, a loader, a worker) says it is
/// working, and gives the screen back to the system setting once the last one stops.
/// </summary>
public static class SystemSleepTimeout
{
	private static int m_Working;

	/// <summary>
	/// Forgets every piece of work and lets the system decide again.
	/// </summary>
	public static void Reset()
	{
		m_Working = 0;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static void SetWorking(bool _Working)
	{
		m_Working = Mathf.Max(0, m_Working + (_Working ? 1 : -1));
		Screen.sleepTimeout = m_Working > 0 ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
	}
}
