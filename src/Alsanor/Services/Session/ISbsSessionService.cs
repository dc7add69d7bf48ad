/*
 * Session checks, either synchronous or as a promise, with a first-check flag, plus calls to stop
 * and abort sessions.
 */
using Promises;

namespace Alsanor.Services.Session
{
	public delegate void SbsSessionNoConnectionEvent();
	public delegate void SbsSessionAbortedEvent();

	public interface ISbsSessionService
	{
		void StopNoConnectionSession();
		void AbortSession();
		bool CheckSession(bool firstCheck);
		Promise<bool> CheckSessionAsync(bool firstCheck);
	}
}
