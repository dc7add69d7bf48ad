/*
 * Lazily creates a single store: AppleStore on iOS, GooglePlayStore on Android and StubStore
 * elsewhere. It also creates a persistent GameObject whose behaviour receives native callbacks.
 */
using UnityEngine;
using Alsanor.InAppPurchase;

namespace Alsanor.InAppPurchase {
public static class Store {
	
	private const string GameObjectName = "PaymentGameObject";

	private static GameObject _callbackGameObject;
	private static IStore store;

	public static IStore GetStore () {
		// Only the first call creates anything; later calls return the same instance.
		if (store == null) {
			_callbackGameObject = new GameObject(GameObjectName);
			GameObject.DontDestroyOnLoad(_callbackGameObject);

				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					var behaviour = _callbackGameObject.AddComponent<AppleStoreBehaviour>();
					store = new AppleStore(GameObjectName);
					behaviour.store = (AppleStore)store;
				} else if (Application.platform == RuntimePlatform.Android) {
					var behaviour = _callbackGameObject.AddComponent<GooglePlayStoreBehaviour>();
					store = new GooglePlayStore(GameObjectName);
					behaviour.store = (GooglePlayStore)store;
				} else {
					// The stub gets an empty name because no behaviour is attached for it.
					store = new StubStore(string.Empty);
				}
			
		}

		return store;
	}
}
}
