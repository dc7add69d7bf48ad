/*
 * Drives the global map screen. On registration it fills the view with episode cells, centres on
 * the player's current episode, starts the gate countdown and hooks the back button. A cell or
 * quit press stores an episode id and the signal that will load it, detaches the input handlers
 * and fades to black. Only when the fade-in completes is the current main view closed and the
 * stored signal dispatched. The back button skips the fade and loads the current episode at once.
 */
using System.Collections;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Model.Player.Progress;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Views.GlobalMap
{
	public class GlobalMapMediator : Mediator
	{
		/// <summary>
		/// Set together with loadSignalToDispatch before InitLoadingEpisode and read in
		/// DispatchLoadSignal after the fade.
		/// </summary>
		private string episodeIdToLoad;
		private Signal<string> loadSignalToDispatch;

		[Inject]
		public GlobalMapView View { get; set; }

		[Inject]
		public ShowLoadingMenuSignal ShowLoadingMenuSignal { get; set; }

		[Inject]
		public LoadMainMenuSceneSignal LoadMainMenuSceneSignal { get; set; }

		[Inject]
		public LoadEpisodeSignal LoadEpisodeSignal { get; set; }

		[Inject]
		public IEpisodeManager EpisodeManager { get; set; }

		[Inject]
		public EpisodeGateConfigManager EpisodeGateConfigManager { get; set; }

		[Inject]
		public Player Player { get; set; }

		[Inject]
		public PlaySFXSignal PlaySFXSignal { get; set; }

		[Inject]
		public ILoaderService LoaderService { get; set; }

		[Inject]
		public LoadEpisodeGateAfterEpisodeSignal LoadEpisodeGateAfterEpisodeSignal { get; set; }

		[Inject]
		public LoadingFadeinCompletedSignal LoadingFadeinCompletedSignal { get; set; }

		[Inject]
		public CloseCurrentMainViewSignal CloseCurrentMainViewSignal { get; set; }

		[Inject]
		public ShowOffersSignal ShowOffersSignal { get; set; }

		public override void OnRegister()
		{
			View.EpisodeButtonPressedSignal.AddListener(EpisodeCellPressed);
			View.QuitButtonPressedSignal.AddListener(HandleQuitButtonPressed);
			ShowEpisodeCells();
			View.CenterOnEpisode(Player.CurrentEpisodeIndex);
			StartCoroutine(UpdateRoutine());
			BackButtonView.PushBackButtonHandler(HandleBackButtonPressed);
			ShowOffersSignal.Dispatch();
		}

		public override void OnRemove()
		{
			base.OnRemove();
			StopCoroutine(UpdateRoutine());
			LoadingFadeinCompletedSignal.RemoveListener(DispatchLoadSignal);
			BackButtonView.PopBackButtonHandler(HandleBackButtonPressed);
		}

		private void ShowEpisodeCells()
		{
			View.SetEpisodes(Player.CurrentEpisodeIndex, EpisodeManager.EpisodeProgresses, EpisodeManager, LoaderService);
		}

		private void EpisodeCellPressed(string episodeId)
		{
			// Reset so that a press matching neither case below starts no loading.
			episodeIdToLoad = null;

			// Episode can be played
			if (EpisodeManager.EpisodeUnlocked(episodeId) && EpisodeManager.EpisodeWasStarted(episodeId))
			{
				episodeIdToLoad = episodeId;
				loadSignalToDispatch = LoadEpisodeSignal;
			}
			// Episode locked and gate must be displayed
			else
			{
				var prevProgress = EpisodeManager.GetPreviousEpisodeProgress(episodeId);

				if (prevProgress != null && prevProgress.IsFinished)
				{
					episodeIdToLoad = prevProgress.Id;
					loadSignalToDispatch = LoadEpisodeGateAfterEpisodeSignal;
				}
			}

			if (episodeIdToLoad != null)
			{
				InitLoadingEpisode();
			}
		}

		private void HandleQuitButtonPressed()
		{
			episodeIdToLoad = Player.CurrentEpisodeId;
			loadSignalToDispatch = LoadEpisodeSignal;
			InitLoadingEpisode();
		}

		private void InitLoadingEpisode()
		{
			// With the input handlers removed, another press during the fade cannot replace the
			// stored id and signal.
			View.EpisodeButtonPressedSignal.RemoveListener(EpisodeCellPressed);
			View.QuitButtonPressedSignal.RemoveListener(HandleQuitButtonPressed);
			BackButtonView.PopBackButtonHandler(HandleBackButtonPressed);

			PlaySFXSignal.Dispatch("tap_open");
			// DispatchLoadSignal runs only after the loading screen reports that its fade-in is
			// complete.
			LoadingFadeinCompletedSignal.AddListener(DispatchLoadSignal);
			ShowLoadingMenuSignal.Dispatch(LoadingState.FadeToBlack);
		}

		private void HandleBackButtonPressed()
		{
			View.EpisodeButtonPressedSignal.RemoveListener(EpisodeCellPressed);
			View.QuitButtonPressedSignal.RemoveListener(HandleQuitButtonPressed);
			BackButtonView.PopBackButtonHandler(HandleBackButtonPressed);
			LoadEpisodeSignal.Dispatch(Player.CurrentEpisodeId);
		}

		private void DispatchLoadSignal()
		{
			LoadingFadeinCompletedSignal.RemoveListener(DispatchLoadSignal);
			CloseCurrentMainViewSignal.Dispatch();
			loadSignalToDispatch.Dispatch(episodeIdToLoad);
		}

		private IEnumerator UpdateRoutine()
		{
			var lastEpisodeId = Player.LastEpisodeId;

			// The countdown runs only when the last episode is finished and its gate is still
			// closed; otherwise the routine ends at once.
			if (!Player.EpisodeProgresses[lastEpisodeId].IsFinished || EpisodeGateConfigManager.IsGateFinished(lastEpisodeId))
			{
				yield break;
			}
		
			while (!EpisodeGateConfigManager.IsGateFinished(lastEpisodeId))
			{
				View.UpdateEpisodeGateTimer(EpisodeGateConfigManager.RemainingUnlockTimeForNextEpisode(lastEpisodeId));
				// The timer is refreshed once per second until the gate is finished, after which
				// the next episode is unlocked.
				yield return new UnityEngine.WaitForSeconds(1f);
			}

			// The view may be destroyed while the routine waits, so it is checked before
			// unlocking.
			if (View != null)
			{
				View.UnlockEpisode(EpisodeManager);
			}
		}
	}
}
