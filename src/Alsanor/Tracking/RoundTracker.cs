using System;
using System.Collections.Generic;
using System.IO;
using Alsanor.Tracking.Constants;
using Alsanor.Tracking.Tools;

namespace Alsanor.Tracking
{
	/// <summary>
	/// Tracks round start and end per level and keeps, persisted, how often each level was started.
	/// </summary>
	public class RoundTracker
	{
		public const string PERSISTENT_DATA_FILENAME = "roundTrackerData";

		public enum RoundOutcome
		{
			RoundWon,
			RoundLost,
			RoundQuitOrCanceled
		}

		public class RoundTrackerData
		{
			public Dictionary<string, int> triesPerLevel = new Dictionary<string, int>();
		}

		private string _path;
		private PersistentData<RoundTrackerData> _data;
		private string _runningLevelName;
		private DateTime _runningRoundStart;

		public RoundTracker(string path)
		{
			Load(path);
		}

		/// <summary>
		/// Loads the level tries kept in path and starts the tracking lifecycle: the first session starts from here.
		/// </summary>
		public void StartLifecycle(string path)
		{
			if (path != _path)
			{
				Load(path);
			}
			Tracking.sessionTracker.StartLifecycle();
		}

		public int GetTriesForLevel(string levelName)
		{
			int tries;
			return _data.data.triesPerLevel.TryGetValue(levelName ?? string.Empty, out tries) ? tries : 0;
		}

		public void TrackStartOfRound(int level, string levelName, Dictionary<string, object> data)
		{
			levelName = levelName ?? string.Empty;
			int tries = GetTriesForLevel(levelName) + 1;
			_data.data.triesPerLevel[levelName] = tries;
			_data.Write();

			_runningLevelName = levelName;
			_runningRoundStart = Alsanor.Threadsafe.Time.UtcNow();

			Tracking.Send(CallId.ROUND_START, new Dictionary<string, object> {
				{ "lvl", level },
				{ "lvl_n", levelName },
				{ "tries", tries }
			}, data);
		}

		/// <summary>
		/// The duration is 0 when no round of this level was started before.
		/// </summary>
		public void TrackEndOfRound(int level, string levelName, int score, RoundOutcome outcome, Dictionary<string, object> data)
		{
			levelName = levelName ?? string.Empty;
			int duration = levelName == _runningLevelName ? (int) (Alsanor.Threadsafe.Time.UtcNow() - _runningRoundStart).TotalSeconds : 0;
			_runningLevelName = null;

			Tracking.Send(CallId.ROUND_END, new Dictionary<string, object> {
				{ "lvl", level },
				{ "lvl_n", levelName },
				{ "score", score },
				{ "outcome", (int) outcome },
				{ "tries", GetTriesForLevel(levelName) },
				{ "dur", duration }
			}, data);
		}

		private void Load(string path)
		{
			_path = path;
			_data = new PersistentData<RoundTrackerData>(Path.Combine(path, PERSISTENT_DATA_FILENAME));
			_data.Load();
		}
	}
}
