/*
 * Holds hidden-object bonus settings parsed from a JSON config; Settings stays null until the
 * first UpdateConfig call, and each call replaces it entirely.
 */
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.Services.Core.Data;

namespace Alsanor.HiddenGame.Model.HOGame
{
	public class HOBonusSettingsManager : IConfigHolder
	{
		public class HOBonusSettings
		{
			public int baseTimebonus;
			public int baseAccuracy;
			public int maxTimebonus;
			public int minAccuracy;
		}

		public HOBonusSettings Settings{ get; private set; }

		public void UpdateConfig(string json)
		{
            Settings = Json.Deserialize<HOBonusSettings>(json);
		}
	}
}
