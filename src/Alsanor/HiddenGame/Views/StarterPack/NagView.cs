/*
 * Reminder popup for the starter pack: Setup stores the pack and the body text key and clears the
 * body, and each SetTime call fills the body with the remaining time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Views.StarterPack
{
	public class NagView : AStarterPackView
	{
		[SerializeField]
		protected Text bodyLabel;

		[HideInInspector]
		public PackConfig packConfig;

		string bodyLocaKey;

		public override void Setup(PackConfig packConfig)
		{
			this.packConfig = packConfig;
			bodyLocaKey = "starterpack.popupnag.body";
			// Blank until the first SetTime, so no text from an earlier pack remains.
			bodyLabel.text = string.Empty;
		}

		public void SetTime(TimeSpan timeSpan)
		{
			bodyLabel.text = Localization.GetFormattedText(bodyLocaKey, timeSpan.ToSimpleString());
		}
	}
}
