/*
 * Fake shop item that shows a remaining time as two-digit minutes and seconds in two timer slots.
 */
using System;
using Alsanor.HiddenGame.Views.EpisodeGate;

public class ShopItemCountdownView : BaseShopItemView
{
		public EpisodeGateTimerSlot minutesTimerSlot;
		public EpisodeGateTimerSlot secondsTimerSlot;

		public void UpdateCountdown(TimeSpan remainingTime)
		{
				// TimeSpan.Minutes excludes whole hours, so 1:05:09 shows 05 and 09.
				minutesTimerSlot.SetValue(remainingTime.Minutes.ToString("00"));
				secondsTimerSlot.SetValue(remainingTime.Seconds.ToString("00"));
		}
}
