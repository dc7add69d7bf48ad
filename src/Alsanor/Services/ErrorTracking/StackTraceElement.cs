/*
 * Holds one stack frame's file, method and position; line and column start at -1.
 */
namespace Alsanor.Services.ErrorTracking
{
	public class StackTraceElement
	{
		public string file;
		public string method;
		public bool inProject;
		public int lineNumber = -1;
		public int columnNumber = -1;
	}
}
