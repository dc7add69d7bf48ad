using System;
using System.Collections;
using UnityEngine;

namespace Alsanor.HiddenGame.Util {
	/// <summary>
	/// Countdown in game time, run as a coroutine on its owner or, without one, on a shared object
	/// that lives across scenes. Starting again or stopping ends the previous run without calling
	/// its callbacks.
	/// </summary>
	public class Timer {
		private static MonoBehaviour _sharedRunner;

		private readonly MonoBehaviour _owner;
		private int _run;
		private float _duration;
		private float _elapsed;
		private bool _running;

		public Timer() {
		}

		public Timer(MonoBehaviour owner) {
			_owner = owner;
		}

		/// <summary>
		/// Can be moved forward while running; the timer is up on the next frame once it reaches the
		/// duration.
		/// </summary>
		public float ElapsedTimeInSeconds {
			get { return _elapsed; }
			set { _elapsed = Mathf.Max(0f, value); }
		}

		/// <summary>
		/// Zero when the timer is not running.
		/// </summary>
		public TimeSpan RemainingTime {
			get { return _running ? TimeSpan.FromSeconds(Mathf.Max(0f, _duration - _elapsed)) : TimeSpan.Zero; }
		}

		/// <summary>
		/// Share of the duration that has passed, 0 to 1.
		/// </summary>
		public float Progress {
			get { return _duration > 0 ? Mathf.Clamp01(_elapsed / _duration) : 1f; }
		}

		/// <summary>
		/// onUpdate is called every frame when updateAsFraction is set, otherwise once per whole
		/// second.
		/// </summary>
		public void StartTimer(int seconds, Action<Timer> onUpdate, Action onTimedUp, bool updateAsFraction) {
			Begin(seconds, onUpdate, onTimedUp, updateAsFraction ? 0f : 1f);
		}

		public void StartTimer(int seconds, Action onTimedUp, bool updateAsFraction = false) {
			Begin(seconds, null, onTimedUp, updateAsFraction ? 0f : 1f);
		}

		public void StartTimer(int seconds, Action onTimedUp, int updateIntervalInSeconds) {
			Begin(seconds, null, onTimedUp, updateIntervalInSeconds);
		}

		public void StopTimer() {
			_run++;
			_running = false;
		}

		private void Begin(int seconds, Action<Timer> onUpdate, Action onTimedUp, float updateInterval) {
			StopTimer();
			_duration = seconds;
			_elapsed = 0f;
			_running = true;
			Runner.StartCoroutine(Run(_run, onUpdate, onTimedUp, updateInterval));
		}

		private MonoBehaviour Runner {
			get {
				if (!ReferenceEquals(_owner, null)) {
					return _owner;
				}

				if (_sharedRunner == null) {
					var go = new GameObject(typeof(Timer).Name);
					UnityEngine.Object.DontDestroyOnLoad(go);
					_sharedRunner = go.AddComponent<TimerRunner>();
				}
				return _sharedRunner;
			}
		}

		private IEnumerator Run(int run, Action<Timer> onUpdate, Action onTimedUp, float updateInterval) {
			var sinceUpdate = 0f;

			while (true) {
				yield return null;

				if (run != _run) {
					yield break;
				}

				_elapsed += Time.deltaTime;
				sinceUpdate += Time.deltaTime;

				var timedUp = _elapsed >= _duration;
				if (timedUp) {
					_running = false;
					_run++;
				}

				if (onUpdate != null && (timedUp || sinceUpdate >= updateInterval)) {
					sinceUpdate = updateInterval > 0 ? sinceUpdate % updateInterval : 0f;
					onUpdate(this);
				}

				if (timedUp) {
					if (onTimedUp != null) {
						onTimedUp();
					}
					yield break;
				}
			}
		}

		private sealed class TimerRunner : MonoBehaviour {
		}
	}
}
