/*
 * Converts between counts of seconds since 1970-01-01 UTC and dates, mostly from the current UTC
 * clock.
 */
using System;
using UnityEngine;

public class LocalTime : MonoBehaviour
{
	private void Start()
	{
	}

	public static int GetDateNum()
	{
		// Whole days since the epoch, e.g. 172800 seconds gives 2.
		return (int)(LocalTime.GetLongTime() / 86400U);
	}

	public static uint GetSecondsNum()
	{
		// Dividing by 60 gives whole minutes, not seconds.
		return LocalTime.GetLongTime() / 60U;
	}

	public static uint GetHoursNum()
	{
		return LocalTime.GetLongTime() / 3600U;
	}

	public static uint GetLongTime()
	{
		return (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
	}

	public static DateTime NormalDT(DateTime DT)
	{
		// Formatting then parsing drops the fractional seconds.
		return Convert.ToDateTime(DT.ToString("yyyy/MM/dd HH:mm:ss"));
	}

	public static uint GetLongTime_org()
	{
		DateTime now = DateTime.Now;
		TimeSpan timeSpan = now - new DateTime(1970, 1, 1);
		TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(now);
		// Subtracting the local UTC offset turns local elapsed time into UTC seconds.
		timeSpan -= utcOffset;
		return (uint)timeSpan.TotalSeconds;
	}

	public static void SetLocalDiffSecondsNum()
	{
		LocalTime.LocalDiff = (uint)UI.inst.player().getDefinedProperty("lastTakeResetTimestamp") - LocalTime.GetLongTime();
	}

	public static DateTime GetDateTime(int timeStamp)
	{
		// Seconds are added to the epoch already shifted to local time, so 3600 gives 01:00 UTC
		// shown as local time.
		DateTime dateTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		long ticks = (long)timeStamp * 10000000L;
		TimeSpan value = new TimeSpan(ticks);
		return dateTime.Add(value);
	}

	public static uint LocalDiff = 0U;
}
