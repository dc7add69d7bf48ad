using System;
using UnityEngine;

namespace Alsanor.HiddenGame.Util {

	public static class MusicDetection {
		public static Action<string> OnMusicStateChanged;

		static MusicDetection() {}

#if UNITY_IOS && !UNITY_EDITOR
		// This is a dllimport for a native script which checks to see if the ipod is playing music
		[System.Runtime.InteropServices.DllImport("__Internal")]
		private static extern bool UnityGetIPodMusicPlaying();
#endif

		public static bool IsMusicPlaying() {
#if UNITY_IOS && !UNITY_EDITOR
			try {
				// checked natively, not with the AudioSource created in Unity
				return UnityGetIPodMusicPlaying();
			} catch (Exception e) {
				Debug.LogException(e);
				return false;
			}
#else
			return false;
#endif
		}

		public static void MusicStateChangedNotification(string message) {
			if (OnMusicStateChanged != null)
				OnMusicStateChanged(message);
		}
	}
}
