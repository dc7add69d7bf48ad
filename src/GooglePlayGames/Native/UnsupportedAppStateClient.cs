/*
 * An AppStateClient whose load and update methods both throw NotImplementedException, so any state
 * call fails at once and never reaches its listener.
 */
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames.Native {
	internal class UnsupportedAppStateClient : AppStateClient {
		public UnsupportedAppStateClient() {
		}
	
		public void LoadState(int slot, OnStateLoadedListener listener) {
			throw new NotImplementedException("App State is not supported on this platform.");
		}
	
		public void UpdateState(int slot, byte[] data, OnStateLoadedListener listener) {
			throw new NotImplementedException("App State is not supported on this platform.");
		}
	}
}
