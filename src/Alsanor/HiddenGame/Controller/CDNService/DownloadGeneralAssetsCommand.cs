/*
 * Downloads an episode's asset content through AAContentManager when that episode is not bundled
 * with the game, and keeps the command alive while the download runs asynchronously. Execute
 * checks ShouldDownload, fades to the loading menu and retains. StartDownloading subscribes to
 * progress updates and asks the manager to update the episode. HandleDownloadFinished
 * unsubscribes, hides the progress display and releases. The popup config built here wires a
 * try-again button, a cancel button and a mobile-downloads toggle to the handlers below.
 */
using Alsanor.HiddenGame.Service.CDNService;
using UnityEngine.EventSystems;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Controller.CDNService
{
	public class DownloadGeneralAssetsCommand : ADownloadCommand
	{
		#region private
		/// <summary>
		/// Stays null until EpisodeId is first read or explicitly set.
		/// </summary>
		public string _episodeId;
		#endregion

		[Inject]
		public AAContentManager AAContentManager { get; set; }
		[Inject]
		public ShowLoadingMenuSignal ShowLoadingMenuSignal { get; set; }
		[Inject]
		public ShowDownloadProgressSignal ShowDownloadProgressSignal { get; set; }


		public virtual string EpisodeId
		{
			// On the first read with nothing set, this falls back to "aa_general" and stores it,
			// so later reads return the same id.
			get { return _episodeId ?? (_episodeId = "aa_general"); }
			set { _episodeId = value; }
		}

		public virtual bool ReleaseOnCancel
		{
			get { return true; }
		}

		protected virtual bool ShouldDownload
		{
			get { return !GameConstants.IsBundledEpisode(EpisodeId); }
		}

		/// <summary>
		/// Callbacks are wired only once, on the first read while buttonCallbacks is still null.
		/// Button and toggle states are rebuilt on every read, so the toggle always mirrors the
		/// current AllowMobileDownloads setting.
		/// </summary>
		protected override PopupConfig popup {
			get {
				if (_popup.buttonCallbacks == null) {
					_popup.id = GenericPopUpId.InternetRequired;
					_popup.buttonCallbacks = new UnityEngine.Events.UnityAction[] {
						HandleTryAgain, HandleCanceled
					};
					_popup.toggleCallbacks = new UnityEngine.Events.UnityAction<bool>[] {
						HandlePopupToggleChanged
					};
				}
				_popup.buttonStates = new bool[] { true, true };
				_popup.toggleStates = new bool[] { GameSettings.AllowMobileDownloads };
				return _popup;
			}
		}

		public override void Execute()
		{
			if (ShouldDownload) {
				TryStartDownloading();
			}
		}

		protected void TryStartDownloading()
		{
			ShowLoadingMenuSignal.Dispatch(LoadingState.FadeToLoadingMenu);
			// Retain keeps the command from finishing when Execute returns. The matching Release
			// comes from HandleDownloadFinished or from a cancel.
			Retain();
			StartDownloading();
		}

		protected virtual void StartDownloading()
		{
			// The handler is subscribed before the download starts, so early progress updates
			// reach the UI. HandleDownloadFinished removes it again.
			AAContentManager.ProgressUpdated += HandleProgressUpdated;
			AAContentManager.UpdateEpisode(EpisodeId, Timeout, HandleDownloadFinished);
		}

		protected virtual void HandleDownloadFinished(string result)
		{
			// A null result is logged as a failure but still goes through the same cleanup and
			// Release, so the command completes either way.
			if (result == null) {
				AlsanorDebug.LogWarning("Failed downloading " + EpisodeId);
			} else {
				AlsanorDebug.Log("done downloading " + EpisodeId);
			}
			AAContentManager.ProgressUpdated -= HandleProgressUpdated;
			ShowDownloadProgressSignal.Dispatch(false, 0);
			Release();
		}

		protected void HandleTryAgain()
		{
			AlsanorDebug.LogWarning(EpisodeId);
			ShowPopup(false);
			// A retry reuses the retain taken in TryStartDownloading, so it does not retain again.
			StartDownloading();
		}

		protected virtual void HandleCanceled()
		{
			ShowLoadingMenuSignal.Dispatch(LoadingState.End);
			ShowPopup(false);
			// By default a cancel points EpisodeId back at the player's current episode and
			// releases normally. A subclass that returns false from ReleaseOnCancel makes the
			// command fail instead.
			if (ReleaseOnCancel) {
				EpisodeId = Player.CurrentEpisodeId;
				Release();
			} else {
				Fail();
			}
		}

		protected virtual void HandleProgressUpdated(int filesLeft)
		{
			ShowDownloadProgressSignal.Dispatch(true, filesLeft);
		}
	}
}
