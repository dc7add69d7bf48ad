/*
 * Writes a countdown into four slots as zero-padded days, hours, minutes and seconds.
 */
using UnityEngine;
using Alsanor.HiddenGame.Model.Player;
using System;

namespace Alsanor.HiddenGame.Views.EpisodeGate
{
	public class EpisodeGateTimerView : MonoBehaviour {
		[SerializeField]
		private EpisodeGateTimerSlot[] timerSlots;

		public void SetTime(TimeSpan time)
		{
			//NOTE: We only update ticker if remaining time is not negative
			if ( time.Ticks >= 0 )
			{
				// For example, 1 day, 2 h, 3 min and 4 s shows "01", "02", "03", "04"; 100 or more
				// days show three digits, because "00" only sets a minimum width.
				timerSlots[0].SetValue(time.Days.ToString("00"));
				timerSlots[1].SetValue(time.Hours.ToString("00"));
				timerSlots[2].SetValue(time.Minutes.ToString("00"));
				timerSlots[3].SetValue(time.Seconds.ToString("00"));
			}
		}
	}
}
