// Stand-in for Unity's Debug and Time (not Unity's code). Log lines go to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Debug
	{
		public static bool isDebugBuild
		{
			// Always true in this stub, while Unity reports true only in the editor and in
			// development builds.
			get { return true; }
		}

		public static bool Quiet;

		static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			if (!Quiet)
			{
				Console.Error.WriteLine("[" + type + "] " + text);
			}
			Application.RaiseLog(text, type == LogType.Exception ? (message is Exception e ? e.StackTrace : "") : "", type);
		}

		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception, null); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception, context); }

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Write(LogType.Assert, "Assertion failed", null);
			}
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
			{
				Write(LogType.Assert, message, null);
			}
		}

		/// <summary>
		/// These do nothing here, while Unity draws the lines in the Scene view and Break pauses
		/// the editor.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int captureFramerate { get; set; }

		public static float fixedTime
		{
			// Returns time here, while Unity gives the time at which the latest fixed step began.
			get { return time; }
		}

		public static float smoothDeltaTime
		{
			get { return deltaTime; }
		}

		internal static void ResetClock()
		{
			time = 0f;
			deltaTime = 0f;
			unscaledTime = 0f;
			unscaledDeltaTime = 0f;
			realtimeSinceStartup = 0f;
			timeSinceLevelLoad = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
