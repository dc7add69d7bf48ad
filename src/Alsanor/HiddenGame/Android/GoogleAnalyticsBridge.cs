/*
 * Configures the attached GoogleAnalyticsV3 component from the AndroidVersion resource at Start
 * and logs the first screen.
 */
using UnityEngine;

namespace Alsanor.HiddenGame.Android
{
	public class GoogleAnalyticsBridge : MonoBehaviour
	{
		public GoogleAnalyticsV3 googleAnalytics;

		private void Start()
		{
			AndroidVersion androidVersion = AndroidVersion.LoadFromResources();
			string googleAnalyticsId = androidVersion.environment.googleAnalyticsId;
			// Without an ID, the analytics component is left unconfigured and no screen is logged.
			if (googleAnalyticsId != null)
			{
				googleAnalytics.bundleIdentifier = androidVersion.bundleIdentifier;
				googleAnalytics.bundleVersion = androidVersion.bundleVersion;
				googleAnalytics.androidTrackingCode = googleAnalyticsId;
				googleAnalytics.LogScreen( "Default StartScene" );
			}
		}
	}
}
