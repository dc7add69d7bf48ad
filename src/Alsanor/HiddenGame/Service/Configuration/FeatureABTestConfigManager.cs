/*
 * Holds feature on/off flags read from JSON through LitJson's JsonMapper; FeatureABConfig stays
 * null until UpdateConfig runs and is replaced whole on every call.
 */
using LitJson;
namespace Alsanor.HiddenGame.Service.Configuration
{
	public class FeatureABTestConfigManager : IConfigHolder
	{

		public FeatureABConfig FeatureABConfig{ get; private set; }

		public FeatureABTestConfigManager()
		{
		}

		public void UpdateConfig (string json)
        {
            FeatureABConfig = JsonMapper.ToObject<FeatureABConfig> (json);

        }
	}

	public class FeatureABConfig
	{
		public bool dailyRewardsEnabled;
		public bool bonusMissionsEnabled;
		public bool starterPackEnabled;
		public FeatureABConfig ()
		{
		}
	}
}
