using UnityEngine;

namespace ralderix
{
/// <summary>
/// Formatting helpers for times, colours and strings.
/// </summary>
public static class Utils
{
	/// <summary>
	/// "MM:ss", or "HH:MM:ss" once there are hours. pFixedHours always shows the hours, which gives
	/// the fixed width of "--:--:--". Negative times show as zero.
	/// </summary>
	public static string FormatTimeHHMMss(float pSeconds, bool pFixedHours = false)
	{
		int total = System.Math.Max(0, (int)System.Math.Floor(pSeconds));
		int hours = total / TimeUtils.SECONDS_PER_HOUR;
		int minutes = total / TimeUtils.SECONDS_PER_MINUTE % TimeUtils.MINUTES_PER_HOUR;
		int seconds = total % TimeUtils.SECONDS_PER_MINUTE;

		if (hours > 0 || pFixedHours)
		{
			return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
		}

		return string.Format("{0:00}:{1:00}", minutes, seconds);
	}

	/// <summary>
	/// "2d 04:05:06" while a day or more remains, otherwise FormatTimeHHMMss.
	/// </summary>
	public static string FormatTimeDayHHMMss(float pSeconds, bool pFixedHours = false)
	{
		int days = System.Math.Max(0, (int)System.Math.Floor(pSeconds)) / TimeUtils.SECONDS_PER_DAY;

		if (days > 0)
		{
			return string.Format("{0}d {1}", days, FormatTimeHHMMss(pSeconds - days * TimeUtils.SECONDS_PER_DAY, true));
		}

		return FormatTimeHHMMss(pSeconds, pFixedHours);
	}

	/// <summary>
	/// "RRGGBBAA" to a Color.
	/// </summary>
	public static Color hexToColor(string pHex)
	{
		float r = System.Convert.ToInt32(pHex.Substring(0, 2), 16) / 255f;
		float g = System.Convert.ToInt32(pHex.Substring(2, 2), 16) / 255f;
		float b = System.Convert.ToInt32(pHex.Substring(4, 2), 16) / 255f;
		float a = System.Convert.ToInt32(pHex.Substring(6, 2), 16) / 255f;
		return new Color(r, g, b, a);
	}

	public static string formatString(string pFormat, params object[] pArgs)
	{
		return string.Format(pFormat, pArgs);
	}
}
}
