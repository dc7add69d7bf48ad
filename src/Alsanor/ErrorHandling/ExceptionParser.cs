using System.Collections.Generic;
using System.Text.RegularExpressions;
using Alsanor.Services.ErrorAnalytics;
using Alsanor.Services.ErrorTracking;

namespace Alsanor.ErrorHandling
{
	/// <summary>
	/// Splits the engine's exception log lines ("Namespace.SomeException: message") and reads stack traces in the
	/// engine's form ("Type:Method (args) (at file:line)") and in .NET's ("at Type.Method(args) in file:line N").
	/// </summary>
	public static class ExceptionParser
	{
		private static readonly Regex EngineFrame = new Regex(@"^\s*(?<method>[^\s(]+)\s*\(.*?\)\s*(\(at (?<file>.+):(?<line>\d+)\))?\s*$");
		private static readonly Regex DotNetFrame = new Regex(@"^\s*at (?<method>[^(]+)\(.*?\)( in (?<file>.+):line (?<line>\d+))?\s*$");

		/// <summary>
		/// The class name is looked for in the first Constants.MaxParseableExceptionLogSize characters only; without
		/// one the whole line is the message. A .NET stack trace appended to the line is cut off the message.
		/// </summary>
		public static ParsedException Parse(string logString, string stackTrace)
		{
			string text = (logString ?? string.Empty).Trim();
			int stackStart = text.IndexOf("\n   at ");
			if (stackStart >= 0)
			{
				if (string.IsNullOrEmpty(stackTrace))
				{
					stackTrace = text.Substring(stackStart + 1);
				}
				text = text.Substring(0, stackStart).Trim();
			}

			int separator = text.IndexOf(": ");
			string errorClass = "Exception";
			if (separator > 0 && separator < Constants.MaxParseableExceptionLogSize && text.IndexOf(' ', 0, separator) < 0)
			{
				errorClass = text.Substring(0, separator);
				text = text.Substring(separator + 2);
			}

			return new ParsedException(errorClass, text, stackTrace ?? string.Empty);
		}

		public static List<StackTraceElement> ParseStackTrace(string stackTrace)
		{
			List<StackTraceElement> frames = new List<StackTraceElement>();
			foreach (string line in (stackTrace ?? string.Empty).Split('\n'))
			{
				Match match = DotNetFrame.Match(line);
				if (!match.Success)
				{
					match = EngineFrame.Match(line);
				}
				if (!match.Success)
				{
					continue;
				}

				StackTraceElement frame = new StackTraceElement();
				frame.method = match.Groups["method"].Value.Trim();
				frame.file = match.Groups["file"].Success ? match.Groups["file"].Value.Trim() : null;
				if (match.Groups["line"].Success)
				{
					frame.lineNumber = int.Parse(match.Groups["line"].Value);
				}
				frame.inProject = !(frame.method.StartsWith("System.") || frame.method.StartsWith("UnityEngine.") || frame.method.StartsWith("Microsoft."));
				frames.Add(frame);
			}
			return frames;
		}
	}
}
