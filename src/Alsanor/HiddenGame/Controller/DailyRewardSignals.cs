/*
 * Declares the daily-reward signals; three have no payload, and the two setup signals pass an int,
 * a DailyReward list, one DailyReward and another int.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller
{
	public class TriggerDailyRewardSignal : Signal
	{
	}

	public class SetupDailyRewardSignal : Signal<int, 
												List<DailyReward>,
												DailyReward,
												int>
	{
	}

	/// <summary>
	/// This has the same payload shape as SetupDailyRewardSignal, but it is a separate type, so
	/// each can be bound to different listeners.
	/// </summary>
	public class SetupDailyRewardForNextDaySignal : Signal<int, 
														List<DailyReward>,
														DailyReward,
														int>
	{
	}

	public class ClaimDailyRewardSignal : Signal
	{
	}

	public class CloseDailyRewardPopupSignal : Signal
	{
	}
}
