/*
 * Keeps the Android app immersive and awake: Awake applies immersive mode and the old-Android fix,
 * Update reasserts NeverSleep every ten unscaled seconds, and resuming re-applies immersion.
 */
using UnityEngine;

namespace Alsanor.HiddenGame.Android
{
	public class AndroidLifecycle : MonoBehaviour
	{
		private float screenTimer;

		public void Awake()
		{
			AndroidImmersive.EnableImmersiveMode();
			FixOldAndroid.Fix();
		}

		void Update()
		{
			if ( screenTimer <= 0 )
			{
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				screenTimer = 10.0f;
			}

			screenTimer -= Time.unscaledDeltaTime;
		}

		public void OnApplicationPause( bool isPaused )
		{
			if ( isPaused == true )
			{
				return;
			}

			AndroidImmersive.EnableImmersiveMode();
		}
	}
}
