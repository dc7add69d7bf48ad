/*
 * Downloads the episode about to be played, together with the shared "aa_general" content, in the
 * foreground, and keeps the command alive until every requested download has finished. Execute
 * retains the command. StartDownloading then subscribes to AAContentManager.ProgressUpdated and
 * asks for an update of each episode. Progress reports fill a per-episode byte table that drives
 * the progress signal, and completion callbacks mark each episode Finished or Failed. When all are
 * Finished the command unsubscribes, fades to the loading menu and releases. A failure instead
 * shows a connection popup: its retry button restarts the downloads, and its close button fails
 * the command and reloads the current episode.
 */
namespace Alsanor.HiddenGame.Controller.CDNService
{
    using System.Collections;
    using System.Collections.Generic;
	using Alsanor.HiddenGame;
    using Alsanor.HiddenGame.Constants;
    using Alsanor.HiddenGame.Model.Player;
    using Alsanor.HiddenGame.Service;
    using Alsanor.HiddenGame.Service.CDNService;
    using Alsanor.HiddenGame.Service.Configuration;
    using Alsanor.HiddenGame.Views.Common;
    using UnityEngine;
    using UnityEngine.Events;

	using System;
	using System.Linq;
	using Alsanor.Services.ErrorAnalytics;
	using Alsanor.Services.Utilities;
	using Alsanor.Threadsafe;

	public class ADownloadEpisodeCommand : ADownloadCommand
	{
		/// <summary>
		/// Byte counts for one episode, or their sum from TotalDownloadBytes; total is fixed by the
		/// first progress report for the episode and left changes with every report.
		/// </summary>
		public class DownloadBytes
		{
			public readonly int total;
			public int left;

			public DownloadBytes(int total)
			{
				this.total = total;
			}

			public DownloadBytes(int total, int left)
			{
				this.total = total;
				this.left = left;
			}
		}

		/// <summary>
		/// Per-episode state kept in _episodesToUpdate; completion is declared only when every
		/// entry is Finished.
		/// </summary>
		public enum DownloadState
		{
			Started,
			Finished,
			Failed
		}

		[Inject]
		public AwakeFromBackgroundSignal AwakeFromBackgroundSignal { get; set; }

		[Inject]
		public ShowGenericPopupSignal ShowGenericPopupSignal { get; set; }

		[Inject]
		public GameSettings GameSettings { get; set; }

		[Inject]
		public ITrackingService TrackingService { get; set; }

		[Inject]
		public ToggleAllowMobileDownloadsSignal ToggleAllowMobileDownloadsSignal { get; set; }

		[Inject]
		public ShowDownloadProgressSignal ShowDownloadProgressSignal { get; set; }

		[Inject]
		public LoadEpisodeSignal LoadEpisodeSignal { get; set; }

		[Inject]
		public ShowLoadingMenuSignal ShowLoadingMenuSignal { get; set; }

		[Inject]
		public SaveCurrentPlayerSignal SaveCurrentPlayerSignal { get; set; }

		virtual public string EpisodeId { get; set; }

		/// <summary>
		/// Keeps the fade to the loading menu from repeating when a popup retry calls
		/// StartDownloading again.
		/// </summary>
		bool fadedToLoadingMenuOnce = false;

		/// <summary>
		/// An entry appears only after an episode's first progress report, so its count matching
		/// _episodesToUpdate means every requested episode has reported at least once.
		/// </summary>
		Dictionary<string, DownloadBytes> _bytesPerEpisode = new Dictionary<string, DownloadBytes>();
		/// <summary>
		/// Episodes of the current attempt with their states; its keys are also what a retry
		/// downloads again.
		/// </summary>
		Dictionary<string, DownloadState> _episodesToUpdate = new Dictionary<string, DownloadState>();

		/// <summary>
		/// Cached popup configs; GetPopupConfig attaches the button and toggle callbacks when
		/// buttonCallbacks is still null.
		/// </summary>
		PopupConfig _internetRequiredPopup = PopupConfig.InternetRequired;
		PopupConfig _connectionLostPopup = PopupConfig.ConnectionLost;

		public override void Execute()
		{
			// For GameConstants.FIRST_EPISODE the list is empty, so the command is not retained
			// and ends right after Execute.
			var episodesToUpdate = GatherEpisodesToUpdate(EpisodeId);
			if(!episodesToUpdate.IsNullOrEmptyCollection()) {
				// Retain keeps the command alive across the asynchronous callbacks until Release
				// or Fail is called.
				Retain();
				StartDownloading(episodesToUpdate);
			}
		}

		public override void Release()
		{
			AwakeFromBackgroundSignal.RemoveListener(HandleAwakeFromBackground);
            base.Release();
        }

        private List<string> GatherEpisodesToUpdate(string episodeIdToPlay)
		{
			var episodesToUpdate = new List<string>();
			if (episodeIdToPlay != GameConstants.FIRST_EPISODE) {
				episodesToUpdate.Add(episodeIdToPlay);
				episodesToUpdate.Add("aa_general");
			}
			return episodesToUpdate;
		}

		private void StartDownloading(IEnumerable<string> episodesToUpdate)
		{
            if (!fadedToLoadingMenuOnce)
            {
                fadedToLoadingMenuOnce = true;
                ShowLoadingMenuSignal.Dispatch(LoadingState.FadeToLoadingMenu);
            }
			// Clearing both tables on a retry makes byte totals be captured again from fresh first
			// reports, so progress restarts from zero.
			_episodesToUpdate.Clear();
			_bytesPerEpisode.Clear();
			foreach (var episodeId in episodesToUpdate) {
				_episodesToUpdate[episodeId] = DownloadState.Started;
			}
			// Subscribing before the updates start means reports raised while they start are still
			// received.
			AAContentManager.ProgressUpdated += HandleProgressUpdated;
			foreach (var episodeId in episodesToUpdate) {
				AAContentManager.UpdateEpisode(episodeId, foreground: true, shouldDownload: ShouldDownloadFile, callback: HandleDownloadFinished);
			}
			AlsanorDebug.Trace("Started downloading episodes", episodesToUpdate);
        }

        private void HandleDownloadFinished(string episodeId, bool success)
		{
			ErrorAnalytics.AddBreadcrumb(string.Format("[{0}]: Done downloading: {1}, Sucess: {2}", DateTime.Now.ToLongTimeString(), episodeId, success));
			if (success) {
				SetFinishedAndCheckCompletion(episodeId);
			}
			else {
				SetFailedAndShowPopup(episodeId);
			}
		}

        private void SetFinishedAndCheckCompletion(string episodeId)
        {
            // Example: with "ep5" and "aa_general" requested, if ep5 finishes first the loop
            // returns on aa_general's Started state; the second success passes the loop.
            _episodesToUpdate[episodeId] = DownloadState.Finished;
            TrackDownloadCompletion(episodeId, true);
            foreach (var kvp in _episodesToUpdate) {
                if (kvp.Value != DownloadState.Finished) {
                    return;
                }
            }
			// Release also removes the wake-from-background listener.
			AAContentManager.ProgressUpdated -= HandleProgressUpdated;
			ErrorAnalytics.AddBreadcrumb(string.Format("[{0}]: Done downloading all needed episodes {1}", DateTime.Now.ToLongTimeString(), AlsanorDebug.EnumerableToString(_episodesToUpdate)));
            ShowLoadingMenuSignal.Dispatch(LoadingState.FadeToLoadingMenu);
            Release();
        }

		private void SetFailedAndShowPopup(string episodeId)
		{
			AlsanorDebug.LogWarning("Failed downloading " + episodeId);
			_episodesToUpdate[episodeId] = DownloadState.Failed;
			TrackDownloadCompletion(episodeId, false);
			// Unsubscribing stops progress updates for the remaining episodes; a retry subscribes
			// again. Their completion callbacks can still arrive.
			AAContentManager.ProgressUpdated -= HandleProgressUpdated;
			var totalBytes = TotalDownloadBytes;
			// Whether any bytes arrived picks the popup: total 1000 with left 1000 gives the
			// internet-required popup, and left 400 gives the connection-lost one.
			ShowPopup(totalBytes.left < totalBytes.total);
		}

		void HandleProgressUpdated(string episodeId, int bytesLeftForEpisode)
		{
			// Reports for episodes this command did not request are ignored, since the event is
			// shared through AAContentManager.
			if (!_episodesToUpdate.ContainsKey(episodeId)) {
				return;
			}

			if (!_bytesPerEpisode.ContainsKey(episodeId)) {
				// The first report sets total to the bytes still missing at that moment, so
				// content already present is not counted; 0 means nothing to download.
				_bytesPerEpisode[episodeId] = new DownloadBytes(bytesLeftForEpisode, bytesLeftForEpisode);

				if (bytesLeftForEpisode > 0) {
					TrackingService.TrackEvent("started_download", "episode", episodeId);
				}

				// True only on the first report of the last episode, so this breadcrumb is logged
				// once per attempt.
				if (_bytesPerEpisode.Count == _episodesToUpdate.Count) {
					ErrorAnalytics.AddBreadcrumb(string.Format("[{0}]: Fetched manifest for all episodes to download ({1}). Needs to download {2:0.00} MB", Alsanor.Threadsafe.Time.Now().ToLongTimeString(), AlsanorDebug.EnumerableToString(_episodesToUpdate.Keys), TotalDownloadBytes.left / 1024f / 1024f));
				}
			}
			_bytesPerEpisode[episodeId].left = bytesLeftForEpisode;
			// Overall progress waits for every episode's first report, because an earlier sum
			// would understate the total. Example: totals 800 and 200 with 400 and 200 left give
			// (1000 - 600) / 1000 = 0.4.
			if (_bytesPerEpisode.Count == _episodesToUpdate.Count) {
				var totalBytes = TotalDownloadBytes;
				if (totalBytes.total > 0) {
					var progress = (float)(totalBytes.total - totalBytes.left) / totalBytes.total;
					ShowDownloadProgressSignal.Dispatch(Mathf.Max(0f, progress));
				}
			}
			else {
				// Until every episode has reported, any episode with bytes to fetch shows the bar
				// at zero.
				if (bytesLeftForEpisode > 0) {
					ShowDownloadProgressSignal.Dispatch(0f);
				}
			}
		}

		/// <summary>
		/// Recomputed from _bytesPerEpisode on every access; episodes that have not reported yet
		/// add nothing.
		/// </summary>
		DownloadBytes TotalDownloadBytes
		{
			get {
				int totalSum = 0;
				int leftSum = 0;
				foreach (var db in _bytesPerEpisode.Values) {
					totalSum += db.total;
					leftSum += db.left;
				}
				return new DownloadBytes(totalSum, leftSum);
			}
		}

		private void TrackDownloadCompletion(string episodeId, bool success)
		{
			// An event is tracked only when this episode had bytes to fetch and some bytes arrived
			// overall, so episodes that were already up to date send nothing.
			var bytes = _bytesPerEpisode.GetValueOrDefault(episodeId);
			var totalBytes = TotalDownloadBytes;
			if (bytes != null && bytes.total > 0 && totalBytes.left < totalBytes.total) {
				var evt = success ? "completed_download" : "failed_download";
				TrackingService.TrackEvent(evt, "episode", episodeId);
			}
		}

		private PopupConfig GetPopupConfig(bool hasConnection, bool showCloseButton)
		{
			var popupConfig = hasConnection ? _connectionLostPopup : _internetRequiredPopup;
			if (popupConfig.buttonCallbacks == null) {
				popupConfig = hasConnection ? _connectionLostPopup = PopupConfig.ConnectionLost : _internetRequiredPopup = PopupConfig.InternetRequired;
				popupConfig.buttonCallbacks = new UnityAction[] { HandlePopupRetry };
				popupConfig.toggleCallbacks = new UnityAction<bool>[] { HandlePopupToggleChanged };
				popupConfig.closeButtonCallback = HandlePopupCancel;
				popupConfig.buttonStates = new [] { true };
				popupConfig.toggleStates = new [] { GameSettings.AllowMobileDownloads };
			}
			// Set on every call because the close button depends on which episodes are involved.
			popupConfig.shouldShowCloseButton = showCloseButton;
			return popupConfig;
		}

		private void ShowPopup(bool hasConnection, string episodeId = null)
		{
            // Job.make runs the coroutine; ShowPopup is only called here without an episode id, so
            // all requested episodes are inspected.
            Job.make(ShowPopupCoroutine(GetPopupConfig(hasConnection, ShouldShowCloseButton(episodeId))));
        }

        IEnumerator ShowPopupCoroutine(PopupConfig config)
        {
            yield return new WaitForEndOfFrame();
            // While the popup is up, returning from the background shows it again with the current
            // connection state.
            AwakeFromBackgroundSignal.AddListener(HandleAwakeFromBackground);
            ShowGenericPopupSignal.Dispatch(true, config);
        }


		/// <summary>
		/// True as soon as one inspected id is not special; for example {"ep5", "aa_general"} gives
		/// true and {"aa_general"} gives false.
		/// </summary>
		bool ShouldShowCloseButton(string episodeId)
		{
			var episodesToInspect = episodeId != null ? EnumerableExtensions.Yield(episodeId) : _episodesToUpdate.Keys;
			foreach (var id in episodesToInspect) {
				bool isSpecialEpisode = id == "aa_general" || id == "aa_bundled" || id == GameConstants.FIRST_EPISODE;
				if (!isSpecialEpisode) {
					return true;
				}
			}
			return false;
		}

		private void HandleAwakeFromBackground()
		{
			ShowPopup(AAContentManager.HasConnection);
		}

		private void HandlePopupRetry()
		{
			AwakeFromBackgroundSignal.RemoveListener(HandleAwakeFromBackground);
			// ToList copies the keys, because StartDownloading clears _episodesToUpdate before it
			// walks its argument.
			StartDownloading(_episodesToUpdate.Keys.ToList());
		}

		private void HandlePopupCancel()
		{
			AwakeFromBackgroundSignal.RemoveListener(HandleAwakeFromBackground);
			// Fills the progress bar, ends the retained command with Fail, then reloads the
			// player's current episode.
			ShowDownloadProgressSignal.Dispatch(1f);
			Fail();
			AlsanorDebug.Trace("Reload current episode", GetType().Name);
			LoadEpisodeSignal.Dispatch(Player.CurrentEpisodeId);
		}

		private void HandlePopupToggleChanged(bool state)
		{
			ToggleAllowMobileDownloadsSignal.Dispatch(state);
		}
	}
}
