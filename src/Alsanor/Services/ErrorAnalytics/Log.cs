using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Services.ErrorAnalytics
{
	/// <summary>
	/// Reports to error analytics, also printed to the console. title is a text or an Exception (its class, message
	/// and stack trace are reported; message then replaces the exception's message). The extra values come under any
	/// of the names callers use: extras, extraData or metadata.
	/// </summary>
	public static class Log
	{
		public static void Info(object title, string message = null, Dictionary<string, object> extras = null,
			Dictionary<string, object> extraData = null, Dictionary<string, object> metadata = null)
		{
			Report("info", LogType.Log, title, message, extras ?? extraData ?? metadata);
		}

		public static void Warning(object title, string message = null, Dictionary<string, object> extras = null,
			Dictionary<string, object> extraData = null, Dictionary<string, object> metadata = null)
		{
			Report("warning", LogType.Warning, title, message, extras ?? extraData ?? metadata);
		}

		public static void Error(object title, string message = null, Dictionary<string, object> extras = null,
			Dictionary<string, object> extraData = null, Dictionary<string, object> metadata = null)
		{
			Report("error", LogType.Error, title, message, extras ?? extraData ?? metadata);
		}

		public static void Fatal(object title, string message = null, Dictionary<string, object> extras = null,
			Dictionary<string, object> extraData = null, Dictionary<string, object> metadata = null)
		{
			Report("fatal", LogType.Error, title, message, extras ?? extraData ?? metadata);
		}

		/// <summary>
		/// A text, or an exception never thrown, gets the stack trace of the caller of Info/Warning/Error/Fatal.
		/// </summary>
		private static void Report(string severity, LogType logType, object title, string message, Dictionary<string, object> extras)
		{
			Exception exception = title as Exception;
			string errorClass = exception != null ? exception.GetType().Name : Convert.ToString(title);
			if (exception != null && message == null)
			{
				message = exception.Message;
			}
			string stackTrace = exception != null && exception.StackTrace != null ? exception.StackTrace : new System.Diagnostics.StackTrace(2, true).ToString();

			switch (logType)
			{
				case LogType.Log:
					Debug.Log("[" + severity + "] " + errorClass + ": " + message);
					break;
				case LogType.Warning:
					Debug.LogWarning("[" + severity + "] " + errorClass + ": " + message);
					break;
				default:
					Debug.LogError("[" + severity + "] " + errorClass + ": " + message);
					break;
			}

			ErrorAnalytics.Report(severity, errorClass, message, stackTrace, extras, "log");
		}
	}
}
