/*
 * Tracking host constants for the test and prototype environments.
 */
namespace Alsanor.Tracking.Constants
{
	public static class HostId
	{
		public const string TEST = "test.t.tracking.example/w";
		public const string PROTOTYPE = "prot.t.tracking.example/w";
	}
}
