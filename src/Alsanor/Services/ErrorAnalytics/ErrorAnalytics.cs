using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Alsanor.ErrorHandling;
using Alsanor.HiddenGame.Constants;
using LitJson;
using UnityEngine;

namespace Alsanor.Services.ErrorAnalytics
{
	/// <summary>
	/// Sends error reports to the error-analytics server: the exceptions the engine logs (Application.logMessageReceived)
	/// and the reports made through Log. Each report carries the last breadcrumbs, its metadata, the registered objects
	/// serialized, and the device and SBS user. Sending runs on a worker thread, once, without retries.
	/// </summary>
	public static class ErrorAnalytics
	{
		public const string HOST = "error-analytics.example";
		private const int REQUEST_TIMEOUT_SECONDS = 20;
		/// <summary>
		/// The same exception logged again within this time (e.g. every frame) is neither reported nor passed on.
		/// </summary>
		private const double REPEATED_EXCEPTION_SECONDS = 5;

		private static readonly object _lock = new object();
		private static readonly Queue<Dictionary<string, object>> _breadcrumbs = new Queue<Dictionary<string, object>>();
		private static readonly Dictionary<string, object> _objectsToSerialize = new Dictionary<string, object>();
		private static volatile bool _isInitialized;
		private static int _maxBreadcrumbs;
		private static string _environmentId;
		private static string _url;
		private static string _appVersion;
		private static string _operatingSystem;
		private static string _deviceModel;
		private static string _sbsDeviceId;
		private static string _sbsUserId;
		private static Action<ParsedException> _exceptionCallback;
		private static string _lastException;
		private static DateTime _lastExceptionTime;

		[ThreadStatic]
		private static bool _isHandlingException;

		public static bool isInitialized
		{
			get { return _isInitialized; }
		}

		/// <summary>
		/// maxBreadcrumbs is how many of the latest breadcrumbs a report carries.
		/// </summary>
		public static void Init(string environmentId, int maxBreadcrumbs)
		{
			lock (_lock)
			{
				if (_isInitialized)
				{
					return;
				}

				_environmentId = environmentId;
				_maxBreadcrumbs = Math.Max(1, maxBreadcrumbs);
				_url = (SbsConstants.HIDDEN_SERVER != null ? SbsConstants.HIDDEN_SERVER.TrimEnd('/') : "https://" + HOST)
					+ "/ea/" + Uri.EscapeDataString(environmentId) + "/reports";
				_appVersion = Application.version;
				_operatingSystem = SystemInfo.operatingSystem;
				_deviceModel = SystemInfo.deviceModel;
				Application.logMessageReceived += HandleLog;
				_isInitialized = true;
			}
		}

		public static void UpdateSbsInfo(string deviceId, string userId)
		{
			lock (_lock)
			{
				_sbsDeviceId = deviceId;
				_sbsUserId = userId;
			}
		}

		public static void AddBreadcrumb(string breadcrumb)
		{
			lock (_lock)
			{
				_breadcrumbs.Enqueue(new Dictionary<string, object> {
					{ "time", Alsanor.Threadsafe.Time.EpochTime() },
					{ "message", breadcrumb }
				});
				while (_breadcrumbs.Count > Math.Max(1, _maxBreadcrumbs))
				{
					_breadcrumbs.Dequeue();
				}
			}
		}

		/// <summary>
		/// The object is serialized anew into every report, so the report shows its state at that time.
		/// </summary>
		public static void RegisterObjectToSerialize(string name, object obj)
		{
			lock (_lock)
			{
				_objectsToSerialize[name] = obj;
			}
		}

		/// <summary>
		/// Called on the main thread for each exception the engine logs, after it was reported.
		/// </summary>
		public static void SetExceptionCallback(Action<ParsedException> callback)
		{
			_exceptionCallback = callback;
		}

		private static void HandleLog(string condition, string stackTrace, LogType type)
		{
			if (type != LogType.Exception || _isHandlingException)
			{
				return;
			}

			ParsedException exception = ExceptionParser.Parse(condition, stackTrace);
			lock (_lock)
			{
				string signature = exception.errorClass + exception.errorMessage + exception.stackTrace;
				DateTime now = Alsanor.Threadsafe.Time.UtcNow();
				if (signature == _lastException && (now - _lastExceptionTime).TotalSeconds < REPEATED_EXCEPTION_SECONDS)
				{
					return;
				}
				_lastException = signature;
				_lastExceptionTime = now;
			}

			Report("error", exception.errorClass, exception.errorMessage, exception.stackTrace, null, "log_callback");

			Action<ParsedException> callback = _exceptionCallback;
			if (callback != null)
			{
				if (Promises.MainThreadDispatcher.OnMainThread)
				{
					CallExceptionCallback(callback, exception);
				}
				else
				{
					Promises.MainThreadDispatcher.Dispatch(() => CallExceptionCallback(callback, exception));
				}
			}
		}

		/// <summary>
		/// An exception thrown by the callback is only printed, so it cannot loop back into HandleLog.
		/// </summary>
		private static void CallExceptionCallback(Action<ParsedException> callback, ParsedException exception)
		{
			_isHandlingException = true;
			try
			{
				callback(exception);
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
			finally
			{
				_isHandlingException = false;
			}
		}

		/// <summary>
		/// Builds the report on the calling thread and sends it from a worker thread. Nothing is sent before Init.
		/// </summary>
		internal static void Report(string severity, string errorClass, string message, string stackTrace, Dictionary<string, object> metadata, string source)
		{
			if (!_isInitialized)
			{
				return;
			}

			Dictionary<string, object> meta = LimitMetaData(metadata);
			meta[Constants.MetaKeySource] = source;

			Dictionary<string, object> report = new Dictionary<string, object>();
			report["severity"] = severity;
			report["errorClass"] = errorClass ?? string.Empty;
			report["message"] = message ?? string.Empty;
			report["stackTrace"] = stackTrace ?? string.Empty;
			report["frames"] = ExceptionParser.ParseStackTrace(stackTrace);
			report["time"] = Alsanor.Threadsafe.Time.EpochTime();
			report["metaData"] = meta;

			lock (_lock)
			{
				report["environmentId"] = _environmentId;
				report["deviceId"] = _sbsDeviceId ?? Alsanor.DeviceInfo.DeviceId.uniqueIdentifier;
				report["userId"] = _sbsUserId;
				report["appVersion"] = _appVersion;
				report["os"] = _operatingSystem;
				report["deviceModel"] = _deviceModel;
				report["breadcrumbs"] = new List<Dictionary<string, object>>(_breadcrumbs);
				report["objects"] = SerializeObjects();
			}

			string body;
			try
			{
				body = JsonMapper.ToJson(report);
			}
			catch (Exception ex)
			{
				report["metaData"] = new Dictionary<string, object> { { Constants.MetaKeySource, source }, { Constants.MetaKeyEncodingError, ex.Message } };
				report["objects"] = new Dictionary<string, object>();
				body = JsonMapper.ToJson(report);
			}

			string url = _url;
			ThreadPool.QueueUserWorkItem(state => Send(url, body));
		}

		/// <summary>
		/// Values become strings; if together they exceed Constants.MaxMetaDataSize each is cut to an equal share.
		/// </summary>
		private static Dictionary<string, object> LimitMetaData(Dictionary<string, object> metadata)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			if (metadata == null || metadata.Count == 0)
			{
				return result;
			}

			int total = 0;
			foreach (KeyValuePair<string, object> pair in metadata)
			{
				string value = pair.Value == null ? null : Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
				result[pair.Key] = value;
				total += pair.Key.Length + (value == null ? 0 : value.Length);
			}

			if (total > Constants.MaxMetaDataSize)
			{
				int share = Constants.MaxMetaDataSize / metadata.Count;
				foreach (string key in new List<string>(result.Keys))
				{
					result[key] = Cut((string) result[key], share);
				}
			}
			return result;
		}

		/// <summary>
		/// Each object as JSON text, cut to Constants.MaxObjectsToSerializeSize; a failure gives its message instead.
		/// </summary>
		private static Dictionary<string, object> SerializeObjects()
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> pair in _objectsToSerialize)
			{
				string json;
				try
				{
					json = JsonMapper.ToJson(pair.Value);
				}
				catch (Exception ex)
				{
					json = Constants.MetaKeyEncodingError + ": " + ex.GetType().Name + ": " + ex.Message;
				}
				result[pair.Key] = Cut(json, Constants.MaxObjectsToSerializeSize);
			}
			return result;
		}

		private static string Cut(string text, int length)
		{
			return text == null || text.Length <= length ? text : text.Substring(0, length);
		}

		private static void Send(string url, string body)
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest) WebRequest.Create(url);
				request.Method = "POST";
				request.ContentType = "application/json";
				request.Timeout = REQUEST_TIMEOUT_SECONDS * 1000;
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(bytes, 0, bytes.Length);
				}
				using (request.GetResponse())
				{
				}
			}
			catch (Exception ex)
			{
				Debug.LogWarning("ErrorAnalytics: could not send report to " + url + ": " + ex.Message);
			}
		}
	}
}
