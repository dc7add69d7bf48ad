using System;
using System.Collections.Generic;
using Alsanor.Tracking.Constants;

namespace Alsanor.Tracking
{
	/// <summary>
	/// A session starts once the round tracker's lifecycle has started and onSessionStart accepts, and ends on pause
	/// or quit; resuming starts the next one. Switching tracking off sends a stop call, drops the running session
	/// without an end call and queues nothing more until tracking is switched on again.
	/// </summary>
	public class SessionTracker : ILifeCycleReceiver
	{
		public enum TrackingStateId
		{
			TrackingOn,
			TrackingOff
		}

		private TrackingStateId _trackingState = TrackingStateId.TrackingOn;
		private bool _lifecycleStarted;
		private bool _isRunning;
		private bool _isPaused;
		private string _sessionId;
		private int _sessionNumber;

		/// <summary>
		/// UTC time the running session started.
		/// </summary>
		public DateTime SessionStart { get; private set; }

		public bool isRunning
		{
			get { return _isRunning; }
		}

		public TrackingStateId trackingState
		{
			get { return _trackingState; }
			set
			{
				if (value == _trackingState)
				{
					return;
				}

				if (value == TrackingStateId.TrackingOff)
				{
					Tracking.Send(CallId.TRACKING_STOP, null, null);
					_trackingState = value;
					_isRunning = false;
					_sessionId = null;
				}
				else
				{
					_trackingState = value;
					Tracking.Send(CallId.TRACKING_START, null, null);
					TryStartSession();
				}
			}
		}

		/// <summary>
		/// Session id, number and age in seconds; nothing while no session runs.
		/// </summary>
		public void AddParameters(Dictionary<string, object> data)
		{
			string sessionId = _sessionId;
			if (sessionId != null)
			{
				data["sid"] = sessionId;
				data["snr"] = _sessionNumber;
				data["sdur"] = (int) (Alsanor.Threadsafe.Time.UtcNow() - SessionStart).TotalSeconds;
			}
		}

		internal void StartLifecycle()
		{
			_lifecycleStarted = true;
			TryStartSession();
		}

		public void Awake()
		{}

		public void Start()
		{}

		public void Update(float deltaTime)
		{
			TryStartSession();
		}

		public void OnApplicationPause(bool paused)
		{
			_isPaused = paused;
			if (paused)
			{
				EndSession();
			}
			else
			{
				TryStartSession();
			}
		}

		private void TryStartSession()
		{
			if (!_lifecycleStarted || _isRunning || _isPaused || _trackingState == TrackingStateId.TrackingOff)
			{
				return;
			}

			Dictionary<string, object> data = new Dictionary<string, object>();
			if (Tracking.onSessionStart != null && !Tracking.onSessionStart(data))
			{
				return;
			}

			SessionStart = Alsanor.Threadsafe.Time.UtcNow();
			_sessionNumber = Tracking.NextSessionNumber();
			_sessionId = Guid.NewGuid().ToString("N");
			_isRunning = true;
			Tracking.Send(CallId.SESSION_START, null, data);
		}

		private void EndSession()
		{
			if (!_isRunning)
			{
				return;
			}

			Dictionary<string, object> data = new Dictionary<string, object>();
			if (Tracking.onSessionEnd != null)
			{
				Tracking.onSessionEnd(data);
			}
			Tracking.Send(CallId.SESSION_END, null, data);
			_isRunning = false;
			_sessionId = null;
		}
	}
}
