/*
 * Prices skipping a running timer in cash. Tiers of minutes and starting cash come from JSON and
 * are sorted by minutes. The tier is chosen by the timer's full length, and its cash is scaled by
 * the fraction of time still left, rounded up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.Services.Core;
using Random = UnityEngine.Random;

namespace Alsanor.HiddenGame.Service.Configuration {
	public class TimerPriceConfigManager : IConfigHolder 
	{
		TimerPrices _prices;

		public TimerPriceConfigManager() {
		}
		
		/// <summary>
		/// A finished timer costs 0 and a positive task override takes priority. Otherwise the
		/// remaining minutes are rounded up, so 29.2 becomes 30, and priced by tier.
		/// </summary>
		public int GetSkipPrice(ITimedTask timerTask) {
			//already complete...
			if (timerTask.Progress.TimeSpanTillCompletion.TotalMinutes <= 0)
			{
				return 0;
			}
			
			//has overwrite
			if (timerTask.OverwriteSkipTimerCost > 0)
			{
				return timerTask.OverwriteSkipTimerCost;
			}
			
			//cost calculation
			return GetSkipPrice((int)Math.Ceiling(timerTask.Progress.TimeSpanTillCompletion.TotalMinutes), timerTask.TimerPeriodInMinutes);
		}
		
		public int GetSkipPrice(int timeLeftInMinutes, double initialMinutes) {
			if (initialMinutes <= 0 || timeLeftInMinutes <= 0)
			{
				return 0;
			}
			
			// Picks the last tier whose minutes do not exceed initialMinutes, the first tier when
			// all tiers are longer, and the last tier when none are. For example, tiers of 10, 60
			// and 240 minutes with a 120-minute timer match the 60-minute tier.
			TimerPrice matchedPrice = _prices.timerPrices[0];
			for (int i = 0; i < _prices.timerPrices.Count; i++) {
				if (_prices.timerPrices[i].minutes > initialMinutes) {
					matchedPrice = _prices.timerPrices[Math.Max(i- 1, 0)];
					break;
				}

				if (i == _prices.timerPrices.Count - 1)
				{
					matchedPrice = _prices.timerPrices[i];
				}
			}
			
			if (matchedPrice != null)
			{
				// Capped at 1 so that time left beyond the period never costs more than startCash.
				// For example, 30 of 120 minutes left on a 20-cash tier costs ceil(0.25 x 20) = 5.
				double fractionOfProgress = Math.Min((timeLeftInMinutes / initialMinutes), 1);
				return (int)Math.Ceiling(fractionOfProgress * matchedPrice.startCash);
			}
			return 1;
		}
					
		public void UpdateConfig(string json) {
			_prices = Alsanor.Services.Core.Data.Json.Deserialize<TimerPrices>(json);
			// Sorting here lets the tier search assume ascending minutes.
			_prices.timerPrices = _prices.timerPrices.OrderBy(tp => tp.minutes).ToList();
		}
	}

	public class TimerPrice
	{
		public int minutes;
		public int startCash;
		
		public TimerPrice() { }

		public TimerPrice(int minutes, int startCash) {
			this.minutes = minutes;
			this.startCash = startCash;
		}

		public override string ToString() {
			return string.Format("[TimerPrice] TimeInMinutes:{0} Cash:{1}", minutes, startCash);
		}
	}

	public class TimerPrices
	{
		public int formatVersion = 1;
		public List<TimerPrice> timerPrices = new List<TimerPrice>();
	}
}
