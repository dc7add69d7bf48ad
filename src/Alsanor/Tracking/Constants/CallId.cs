/*
 * Tracking call ids, one constant for each call kind: install, session start and end, round start
 * and end, generic event, and tracking stop and start.
 */
namespace Alsanor.Tracking.Constants
{
	public static class CallId
	{
        public const string APP_INSTALL = "apa";
        public const string SESSION_START = "pgr";
        public const string SESSION_END = "send";
        public const string ROUND_START = "sor";
        public const string ROUND_END = "eor";
        public const string EVENT = "event";
        public const string TRACKING_STOP = "stp";
        public const string TRACKING_START = "str";
	}
}
