using System;

namespace Extensions.System
{
	/// <summary>
	/// Conversions between dates and Unix time (from 1970-01-01 UTC). A date that is not UTC is
	/// read as local time.
	/// </summary>
	public static class DateTimeExtensions
	{
		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static long ToUnixMillisecs(this DateTime dateTime)
		{
			return (long)(dateTime.ToUniversalTime() - UnixEpoch).TotalMilliseconds;
		}

		public static long ToUnixSeconds(this DateTime dateTime)
		{
			return (long)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
		}

		/// <summary>
		/// The UTC date of a Unix time in milliseconds.
		/// </summary>
		public static DateTime ToDateTimeFromUnixMillisecs(this long unixMillisecs)
		{
			return UnixEpoch.AddMilliseconds(unixMillisecs);
		}
	}
}
