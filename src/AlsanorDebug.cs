using System;
using System.Collections;
using System.Linq;
using System.Text;

/// <summary>
/// Game-wide logging. Every call takes any number of values, joined by " | ". Trace and Log only
/// reach the console in debug builds at Info level or lower; warnings and errors always do.
/// Safe to call from other threads.
/// </summary>
public static class AlsanorDebug
{
	public enum LogLevels
	{
		Trace,
		Info,
		Warning,
		Error,
		None
	}

	public static bool IsDebugBuild { get; set; }

	public static bool IsPlaying { get; set; }

	public static LogLevels LogLevelInDebugBuild { get; set; }

	private static LogLevels LogLevel
	{
		get { return IsDebugBuild ? LogLevelInDebugBuild : LogLevels.Warning; }
	}

	public static void Trace(params object[] values)
	{
		Write(LogLevels.Trace, values);
	}

	public static void Log(params object[] values)
	{
		Write(LogLevels.Info, values);
	}

	public static void LogWarning(params object[] values)
	{
		Write(LogLevels.Warning, values);
	}

	public static void LogError(params object[] values)
	{
		Write(LogLevels.Error, values);
	}

	public static void LogFormatted(string format, params object[] args)
	{
		Write(LogLevels.Info, string.Format(format, args));
	}

	public static void LogWarningFormatted(string format, params object[] args)
	{
		Write(LogLevels.Warning, string.Format(format, args));
	}

	public static void LogErrorFormatted(string format, params object[] args)
	{
		Write(LogLevels.Error, string.Format(format, args));
	}

	/// <summary>
	/// "[a, b, c]"; null gives "null" and nested collections are expanded.
	/// </summary>
	public static string EnumerableToString(IEnumerable enumerable)
	{
		if (enumerable == null)
		{
			return "null";
		}
		return "[" + string.Join(", ", enumerable.Cast<object>().Select(ValueToString)) + "]";
	}

	private static string ValueToString(object value)
	{
		if (value == null)
		{
			return "null";
		}
		if (value is IEnumerable && !(value is string))
		{
			return EnumerableToString((IEnumerable)value);
		}
		return value.ToString();
	}

	private static void Write(LogLevels level, params object[] values)
	{
		if (level < LogLevel)
		{
			return;
		}
		var message = new StringBuilder();
		if (values != null)
		{
			for (int i = 0; i < values.Length; i++)
			{
				if (i > 0)
				{
					message.Append(" | ");
				}
				message.Append(ValueToString(values[i]));
			}
		}
		switch (level)
		{
			case LogLevels.Error:
				UnityEngine.Debug.LogError(message.ToString());
				break;
			case LogLevels.Warning:
				UnityEngine.Debug.LogWarning(message.ToString());
				break;
			default:
				UnityEngine.Debug.Log(message.ToString());
				break;
		}
	}
}
