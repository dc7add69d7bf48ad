/*
 * A clock with a validity flag and the age of the session, refreshed by UpdateAsync with a timeout
 * given in seconds.
 */
using System;
using Promises;

namespace Alsanor.HiddenGame.Service {
    public interface ITimeService
    {
		DateTime CurrentTime { get; }

		bool IsValid { get; }

		float SecondsSinceSessionStart { get; }

		Promise<DateTime> UpdateAsync(int timeoutSeconds);
    }
}
