/*
 * Unit conversion constants for time, in which a month is taken as 30 days and a year as 12 such
 * months.
 */
namespace ralderix {
	public class TimeUtils {
		public const int MONTHS_PER_YEAR = 12;
		public const int DAYS_PER_WEEK = 7;
		public const int DAYS_PER_MONTH = 30;
		public const int HOURS_PER_DAY = 24;
		public const int MINUTES_PER_HOUR = 60;
		public const int MILLISECONDS_PER_SECOND = 1000;
		public const int MICROSECONDS_PER_SECOND = 1000000;
		public const long NANOSECONDS_PER_SECOND = 1000000000;
		public const long MICROSECONDS_PER_MILLISECOND = 1000;
		public const long NANOSECONDS_PER_MICROSECOND = 1000;
		public const long NANOSECONDS_PER_MILLISECOND = 1000000;
		/// <summary>
		/// Float reciprocals of the integer ratios above, rounded to single precision.
		/// </summary>
		public const float SECONDS_PER_NANOSECOND = 0.000000001f;
		public const float MICROSECONDS_PER_NANOSECOND = 0.001f;
		public const float MILLISECONDS_PER_NANOSECOND = 0.000001f;
		public const float SECONDS_PER_MICROSECOND = 0.000001f;
		public const float MILLISECONDS_PER_MICROSECOND = 0.001f;
		public const float SECONDS_PER_MILLISECOND = 0.001f;
		public const int SECONDS_PER_MINUTE = 60;
		public const int SECONDS_PER_HOUR = 3600;
		public const int SECONDS_PER_DAY = 86400;
		public const int SECONDS_PER_WEEK = 604800;
		/// <summary>
		/// 30 × 86400 = 2592000; the year constant is 360 × 86400 = 31104000, not a calendar year.
		/// </summary>
		public const int SECONDS_PER_MONTH = 2592000;
		public const int SECONDS_PER_YEAR = 31104000;
	}
}
