/*
 * Runs functions on the thread that called Initialize. A call made on that thread runs at once;
 * calls from other threads are queued in a shared, locked list that the hidden, persistent
 * component drains in Update each frame. Each call returns its deferred as a promise of the
 * result, and Dispatch wraps a plain action as a Unit result.
 */
using System.Threading;
using UnityEngine;
using System;
using System.Collections.Generic;
using Alsanor.Lambda;
using Assert = UnityEngine.Assertions.Assert;
using Alsanor.Lambda.Data;

namespace Promises {

	public class MainThreadDispatcher : MonoBehaviour {
		static bool _initialized;
		private static MainThreadDispatcher _instance;

		private static int _mainThreadId;
		private static List<IDeferred> _deferreds = new List<IDeferred> ();

		public static bool OnMainThread {
			get {
				return Thread.CurrentThread.ManagedThreadId == _mainThreadId;
			}
		}

		public static Promise<Unit> Dispatch (Action action) {
			return FetchOnMainThread (() => Unit.Return (action));
		}

		public static Promise<T> FetchOnMainThread<T> (Func<T> action) {
			var def = new Deferred<T> ();
			def.action = action;

			if (OnMainThread) {
				def.RunOnSameThread ();
			} else {
				lock (_deferreds) {
					_deferreds.Add (def);
				}

				if (!_initialized) {
					Debug.LogError ("MainThreadDispatcher not running, action will not be triggered " +
						"until MainThreadDispatcher.Initialize is called from the MainThread.");
				}
			}
			return def;
		}

		public static void Initialize () {
			if (!_initialized) {
				var go = new GameObject (typeof(MainThreadDispatcher).Name);
				go.hideFlags = HideFlags.HideAndDontSave;
				GameObject.DontDestroyOnLoad (go);
				_instance = go.AddComponent<MainThreadDispatcher> ();
				DontDestroyOnLoad (_instance);
				_mainThreadId = Thread.CurrentThread.ManagedThreadId;
				_initialized = true;
			}
		}

		void Awake () {
			if (_initialized) {
				// A component added outside Initialize is destroyed here; Initialize's own
				// AddComponent runs Awake before _initialized is set, so that instance survives.
				Destroy (this);
				return;
			}
		}

		private void Update () {

			lock (_deferreds) {
				if (_deferreds.IsNullOrEmptyCollection ())
					return;
			}

			List<IDeferred> copyAndClear;
			lock (_deferreds) {
				// Copying and clearing under the lock lets deferreds run outside it, so deferreds
				// queued meanwhile wait for the next frame.
				copyAndClear = new List<IDeferred> (_deferreds);
				_deferreds.Clear ();
			}

			foreach (var def in copyAndClear) {
				def.RunOnSameThread ();
			}
		}
	}
}
