using System;

namespace Alsanor.Threadsafe {

	/// <summary>
	/// Clock that may be read from any thread, unlike Unity's Time.
	/// </summary>
	public static class Time {

		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static DateTime UtcNow() {
			return DateTime.UtcNow;
		}

		public static DateTime Now() {
			return DateTime.Now;
		}

		/// <summary>
		/// Whole seconds since 1970-01-01 UTC, now.
		/// </summary>
		public static int EpochTime() {
			return EpochTime(UtcNow());
		}

		/// <summary>
		/// Whole seconds since 1970-01-01 UTC; a local time is converted to UTC first.
		/// </summary>
		public static int EpochTime(this DateTime dateTime) {
			return (int) (dateTime.ToUniversalTime() - Epoch).TotalSeconds;
		}
	}
}
