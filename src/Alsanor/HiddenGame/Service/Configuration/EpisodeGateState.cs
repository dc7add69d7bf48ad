/*
 * Holds one episode's gate data: a release stage, a price, an early-access date and whether bonus
 * tasks are available.
 */
using System;
namespace Alsanor.HiddenGame.Service.Configuration
{
	public struct EpisodeGateState
	{
		public enum State
		{
			EpisodeNotReleased,
			EarlyAccessAvailable,
			EpisodeGateTimerRunning,
			EpisodePlayable,
			Null
		}

		public State state;
		public int price;
		public DateTime earlyAccessDate;
		public bool bonusTasksAvailable;

		public override string ToString ()
		{
			// The text covers state, price and the bonus flag only; earlyAccessDate is left out.
			return string.Format ("state: {0}, price: {1}, bonusMissionsAvailable: {2}", state, price, bonusTasksAvailable);
		}
	}
}
