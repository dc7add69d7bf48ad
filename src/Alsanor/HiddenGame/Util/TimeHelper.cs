using System;
using System.Diagnostics;

namespace Alsanor.HiddenGame.Util {
	/// <summary>
	/// Time measures that may be read from any thread.
	/// </summary>
	public static class TimeHelper {

		private static readonly Stopwatch _sinceStartup = Stopwatch.StartNew();

		/// <summary>
		/// Real time since the first use of this class, which is early in the app's start; it keeps
		/// running while the game is paused and does not follow changes of the device clock.
		/// </summary>
		public static TimeSpan TimeSpanSinceStartup {
			get { return _sinceStartup.Elapsed; }
		}
	}
}
