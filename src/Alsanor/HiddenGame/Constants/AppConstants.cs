using System;
using System.Globalization;
using System.IO;

namespace Alsanor.HiddenGame.Constants
{
	/// <summary>
	/// App-wide paths and the session start/end marks. Each mark is a small file holding the tick
	/// count of the given date, so it can be written from any thread, also while the app closes.
	/// </summary>
	public static class AppConstants
	{
		/// <summary>
		/// Read once, on the first use, so later calls from other threads do not touch Unity.
		/// </summary>
		public static readonly string PERSISTENT_DATA_DIR = UnityEngine.Application.persistentDataPath;

		/// <summary>
		/// Ends in a separator: crash marker file names (tick counts) are appended directly.
		/// </summary>
		public static readonly string CRASH_MARKER_DIR = CreateDirectory(Path.Combine(PERSISTENT_DATA_DIR, "crashmarkers")) + Path.DirectorySeparatorChar;

		private static readonly string SESSION_START_FILE = Path.Combine(PERSISTENT_DATA_DIR, "session_start");
		private static readonly string SESSION_END_FILE = Path.Combine(PERSISTENT_DATA_DIR, "session_end");

		private static readonly object _lock = new object();

		public static DateTime GetSessionStart()
		{
			return ReadDate(SESSION_START_FILE);
		}

		public static void SetSessionStart(DateTime start)
		{
			WriteDate(SESSION_START_FILE, start);
		}

		/// <summary>
		/// DateTime.MinValue when no session end was ever recorded.
		/// </summary>
		public static DateTime GetSessionEnd()
		{
			return ReadDate(SESSION_END_FILE);
		}

		public static void SetSessionEnd(DateTime end)
		{
			WriteDate(SESSION_END_FILE, end);
		}

		private static string CreateDirectory(string dir)
		{
			Directory.CreateDirectory(dir);
			return dir;
		}

		private static DateTime ReadDate(string file)
		{
			lock (_lock)
			{
				long ticks;
				if (File.Exists(file) && long.TryParse(File.ReadAllText(file).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
				{
					return new DateTime(ticks);
				}
				return DateTime.MinValue;
			}
		}

		private static void WriteDate(string file, DateTime date)
		{
			lock (_lock)
			{
				File.WriteAllText(file, date.Ticks.ToString(CultureInfo.InvariantCulture));
			}
		}
	}
}
