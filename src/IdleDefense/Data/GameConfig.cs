using System;
using System.Globalization;
using System.Text.Json;

namespace IdleDefense
{
/// <summary>
/// Remote configuration: the Christmas window and a few flags, set from the server's key/values.
/// </summary>
public static class GameConfig
{
	/// <summary>
	/// The server's clock (null while unknown); tests may put another clock here.
	/// </summary>
	public static Func<DateTime?> serverTime = RServer.getCurrentTime;

	public static DateTime christmasDateStart = DateTime.MinValue;

	public static DateTime christmasDateEnd = DateTime.MinValue;

	public static string emailTo = string.Empty;

	public static string emailCCTo = string.Empty;

	public static bool enableFabricEvent = true;

	/// <summary>
	/// Debug switch: RServer appends "p" to its URLs, which breaks every request.
	/// </summary>
	public static bool simulateOffline;

	/// <summary>
	/// True while the server time lies inside the Christmas window; false while it is unknown.
	/// </summary>
	public static bool isChristmas()
	{
		DateTime? now = serverTime();
		return now.HasValue && now.Value >= christmasDateStart && now.Value < christmasDateEnd;
	}

	/// <summary>
	/// Server-time seconds until the window ends; 0 or less once over or while the time is unknown.
	/// </summary>
	public static float getRemainChristmasSeconds()
	{
		DateTime? now = serverTime();
		return now.HasValue ? (float)(christmasDateEnd - now.Value).TotalSeconds : 0f;
	}

	/// <summary>
	/// Applies index/getConfigKeyValues: an array of {"key", "value"}. Unknown keys and unreadable
	/// values are ignored.
	/// </summary>
	public static void setKeyValues(string pJson)
	{
		using (JsonDocument doc = JsonDocument.Parse(pJson))
		{
			foreach (JsonElement e in doc.RootElement.EnumerateArray())
			{
				string value = e.GetProperty("value").GetString();
				DateTime date;
				bool isDate = DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
				switch (e.GetProperty("key").GetString())
				{
					case "christmas_date_start":
						if (isDate) christmasDateStart = date;
						break;
					case "christmas_date_end":
						if (isDate) christmasDateEnd = date;
						break;
					case "email_to":
						emailTo = value;
						break;
					case "cc_to":
						emailCCTo = value;
						break;
					case "enable_fabric_event":
						enableFabricEvent = value == "1";
						break;
				}
			}
		}
	}
}
}
