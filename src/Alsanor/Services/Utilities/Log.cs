using System.Collections.Generic;

namespace Alsanor.Services.Utilities {
	/// <summary>
	/// Error reports of the SDK's own helpers, passed on to error analytics.
	/// </summary>
	public static class Log {

		public static void Error(string message, Dictionary<string, object> attributes = null) {
			ErrorAnalytics.Log.Error(message, null, attributes);
		}
	}
}
