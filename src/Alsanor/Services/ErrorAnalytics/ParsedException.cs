namespace Alsanor.Services.ErrorAnalytics
{
	/// <summary>
	/// An exception as the engine's log reported it: the class name and message split from the log line, and the
	/// stack trace as text.
	/// </summary>
	public class ParsedException
	{
		public string errorClass;
		public string errorMessage;
		public string stackTrace;

		public ParsedException(string errorClass, string errorMessage, string stackTrace)
		{
			this.errorClass = errorClass;
			this.errorMessage = errorMessage;
			this.stackTrace = stackTrace;
		}

		public override string ToString()
		{
			return errorClass + ": " + errorMessage;
		}
	}
}
