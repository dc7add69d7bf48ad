using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Alsanor.HiddenGame.Constants;
using Alsanor.Tracking.Constants;
using Alsanor.Tracking.Parameters;
using Alsanor.Tracking.Tools;
using UnityEngine;

namespace Alsanor.Tracking
{
	/// <summary>
	/// Persisted across starts: whether the install was tracked and how many sessions were started.
	/// </summary>
	public class TrackingState
	{
		public bool installTracked;
		public int sessionCount;
	}

	/// <summary>
	/// Entry point of the tracking library. Every call becomes one GET url "base/callId?params": the base, session and
	/// provider parameters first, then the call's own values, which win on equal keys. The url goes into the persisted
	/// request queue that the Sender's worker sends in order.
	/// </summary>
	public static class Tracking
	{
		public const string DIRECTORY_NAME = "AlsanorTracking";
		public const string QUEUE_FILENAME = "requestQueue";
		public const string STATE_FILENAME = "trackingState";

		/// <summary>
		/// Fill the session's start and end calls. Returning false from onSessionStart holds the session back; it is
		/// asked again every frame. The result of onSessionEnd is ignored: the end is sent anyway.
		/// </summary>
		public static Func<Dictionary<string, object>, bool> onSessionStart;
		public static Func<Dictionary<string, object>, bool> onSessionEnd;

		public static string sbsUserId;

		private static readonly object _lock = new object();
		private static readonly List<IParameterProvider> _parameterProviders = new List<IParameterProvider>();
		private static readonly List<ILifeCycleReceiver> _lifeCycleReceivers = new List<ILifeCycleReceiver>();
		private static string _baseUrl;
		private static Sender _sender;
		private static PersistentData<TrackingState> _state;

		public static string persistentDataPath { get; private set; }

		public static BaseParameters baseParameters { get; private set; }

		public static SessionTracker sessionTracker { get; private set; }

		public static RoundTracker roundTracker { get; private set; }

		public static bool isInitialized
		{
			get { return _baseUrl != null; }
		}

		public static SessionTracker.TrackingStateId sessionTrackerState
		{
			get { return sessionTracker.trackingState; }
			set { sessionTracker.trackingState = value; }
		}

		/// <summary>
		/// What TrackingLifeCycleDispatcher drives: the session tracker first, so a session end is queued before the
		/// sender writes the queue on pause.
		/// </summary>
		public static IList<ILifeCycleReceiver> lifeCycleReceivers
		{
			get { return _lifeCycleReceivers; }
		}

		/// <summary>
		/// host is host plus path without scheme, e.g. "tracking.example/w". With SbsConstants.HIDDEN_SERVER set, the
		/// path is kept and the host replaced by that server.
		/// </summary>
		public static void Init(string host)
		{
			if (isInitialized)
			{
				return;
			}

			persistentDataPath = Path.Combine(Application.persistentDataPath, DIRECTORY_NAME);
			Directory.CreateDirectory(persistentDataPath);

			int pathStart = host.IndexOf('/');
			_baseUrl = SbsConstants.HIDDEN_SERVER != null
				? SbsConstants.HIDDEN_SERVER.TrimEnd('/') + (pathStart < 0 ? string.Empty : host.Substring(pathStart).TrimEnd('/'))
				: "https://" + host.TrimEnd('/');

			_state = new PersistentData<TrackingState>(Path.Combine(persistentDataPath, STATE_FILENAME));
			_state.Load();

			baseParameters = new BaseParameters();
			sessionTracker = new SessionTracker();
			roundTracker = new RoundTracker(persistentDataPath);

			RequestQueue queue = new RequestQueue();
			queue.Init(Path.Combine(persistentDataPath, QUEUE_FILENAME));
			_sender = new BackgroundSender();
			_sender.Init(queue);

			_lifeCycleReceivers.Add(sessionTracker);
			_lifeCycleReceivers.Add(_sender);
		}

		public static void AddParameterProvider(IParameterProvider provider)
		{
			lock (_lock)
			{
				if (!_parameterProviders.Contains(provider))
				{
					_parameterProviders.Add(provider);
				}
			}
		}

		public static void Track(string name, Dictionary<string, object> data = null)
		{
			Send(CallId.EVENT, new Dictionary<string, object> { { "name", name } }, data);
		}

		/// <summary>
		/// Sends the install call once per installation (there is no iAd attribution on Android).
		/// </summary>
		public static void TrackIadInstall()
		{
			if (!isInitialized || _state.data.installTracked)
			{
				return;
			}

			Send(CallId.APP_INSTALL, null, null);
			_state.data.installTracked = true;
			_state.Write();
		}

		internal static int NextSessionNumber()
		{
			lock (_lock)
			{
				int number = ++_state.data.sessionCount;
				_state.Write();
				return number;
			}
		}

		/// <summary>
		/// Nothing is queued while tracking is switched off.
		/// </summary>
		internal static void Send(string callId, Dictionary<string, object> callParameters, Dictionary<string, object> data)
		{
			if (!isInitialized)
			{
				Log.Warning("TRACKING : NOT INITIALIZED, DROPPING " + callId);
				return;
			}

			if (sessionTracker.trackingState == SessionTracker.TrackingStateId.TrackingOff)
			{
				return;
			}

			Dictionary<string, object> parameters = new Dictionary<string, object>();
			lock (_lock)
			{
				baseParameters.AddParameters(parameters);
				sessionTracker.AddParameters(parameters);
				foreach (IParameterProvider provider in _parameterProviders)
				{
					try
					{
						provider.AddParameters(parameters);
					}
					catch (Exception ex)
					{
						Log.Error("TRACKING : PARAMETER PROVIDER " + provider.GetType().Name + " FAILED " + ex.Message);
					}
				}
			}

			AddAll(parameters, callParameters);
			AddAll(parameters, data);

			_sender.Queue(BuildUrl(callId, parameters));
		}

		private static void AddAll(Dictionary<string, object> target, Dictionary<string, object> source)
		{
			if (source != null)
			{
				foreach (KeyValuePair<string, object> pair in source)
				{
					target[pair.Key] = pair.Value;
				}
			}
		}

		private static string BuildUrl(string callId, Dictionary<string, object> parameters)
		{
			StringBuilder url = new StringBuilder(_baseUrl).Append('/').Append(callId);
			char separator = '?';
			foreach (KeyValuePair<string, object> pair in parameters)
			{
				url.Append(separator).Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(FormatValue(pair.Value)));
				separator = '&';
			}
			return url.ToString();
		}

		/// <summary>
		/// Its worker thread does not keep the process alive, as on the device, where quitting ends it; the queue is
		/// written on pause and quit anyway.
		/// </summary>
		private class BackgroundSender : Sender
		{
			protected override void StartNewWorker()
			{
				base.StartNewWorker();
				_workerThread.IsBackground = true;
			}
		}

		/// <summary>
		/// null becomes empty, bool 1/0, numbers use the invariant culture, enums their name.
		/// </summary>
		private static string FormatValue(object value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			if (value is bool)
			{
				return (bool) value ? "1" : "0";
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
