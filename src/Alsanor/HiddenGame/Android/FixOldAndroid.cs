/*
 * Calls the static Fix method of a bundled Java class through the Android bridge.
 */
using UnityEngine;

namespace Alsanor.HiddenGame.Android
{
	public static class FixOldAndroid
	{
		public static void Fix ()
		{
			AndroidJavaClass msgHandler = new AndroidJavaClass("com.alsanor.agentalice.fixoldandroid.FixOldAndroid");
			msgHandler.CallStatic("Fix");
		}
	}
}
