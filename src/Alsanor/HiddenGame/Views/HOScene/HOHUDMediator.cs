/*
 * Connects the hidden-object HUD view to game-wide signals. It shows the HUD when a game starts
 * and hides it when the game ends, forwards clue-found steps to the view and refreshes item
 * labels. While a game runs, it also updates the multiplier bar every frame and handles the back
 * button. GameStarts registers the frame listener and the back button handler, and GameEnds,
 * HandleQuit and OnRemove each undo both. ClueFound sets _clueFoundShowing and
 * ShowClueFoundPopupCompleted clears it; in between, it blocks the back button.
 */
using System;
using System.Linq;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.HiddenContent;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Views.HOScene
{
	public class HOHudMediator : Mediator
	{
		[Inject]
		public HOHudView View { get; set; }

		[Inject]
		public HOUpdateItemsSignal HOUpdateItemsSignal { get; set; }

		[Inject]
		public HOClueFoundSignal HOClueFoundSignal { get; set; }

		[Inject]
		public HOSetupClueFoundEffectSignal HOSetupClueFoundEffectSignal { get; set; }

		[Inject]
		public HOShowClueFoundPopupSignal HOShowClueFoundPopupSignal { get; set; }

		[Inject]
		public HOSkipClueFoundEffectSignal HOSkipClueFoundEffectSignal { get; set; }

		[Inject]
		public HOClueFoundCompletedSignal HOClueFoundCompletedSignal { get; set; }

		[Inject]
		public HOStartGameSignal HOStartGameSignal { get; set; }

		[Inject]
		public HOEndGameSignal HOEndGameSignal { get; set; }

		[Inject]
		public HOPauseSignal HOPauseSignal { get; set; }

		[Inject]
		public HOQuitSignal HOQuitSignal { get; set; }

		[Inject]
		public HOGameModel HOGameModel { get; set; }

		[Inject]
		public PlaySFXSignal PlaySFXSignal { get; set; }

		[Inject]
		public FadeGameAudioSignal FadeGameAudioSignal { get; set; }

		[Inject]
		public TutorialConfigManager TutorialConfigManager { get; set; }
		
		[Inject]
		public ITickService TickService { get; set; }

		private bool _clueFoundShowing;

		public override void OnRegister()
		{
			// The HUD stays hidden until HOStartGameSignal arrives.
			gameObject.SetActive(false);

			HOStartGameSignal.AddListener(GameStarts);
			HOEndGameSignal.AddListener(GameEnds);
			HOUpdateItemsSignal.AddListener(UpdateItemSlots);
			HOClueFoundSignal.AddListener(ClueFound);
			HOSetupClueFoundEffectSignal.AddListener(SetupClueFoundEffect);
			HOShowClueFoundPopupSignal.AddListener(ShowClueFoundPopup);
			HOClueFoundCompletedSignal.AddListener(ShowClueFoundPopupCompleted);

			View.PauseStateChangeSignal.AddListener(PauseStateChanged);
			View.QuitSignal.AddListener(HandleQuit);
			View.AppPauseStatusChangedSignal.AddListener(ApplicationPaused);
			View.SkipClueFoundEffectSignal.AddListener(OnSkip);
			// Completion from the view is re-dispatched as the global signal, which in turn
			// reaches ShowClueFoundPopupCompleted below.
			View.ClueFoundCompleted.AddListener(HOClueFoundCompletedSignal.Dispatch);
		}

		
		public override void OnRemove()
		{
			HOStartGameSignal.RemoveListener(GameStarts);
			HOEndGameSignal.RemoveListener(GameEnds);
			HOUpdateItemsSignal.RemoveListener(UpdateItemSlots);
			HOClueFoundSignal.RemoveListener(ClueFound);
			HOSetupClueFoundEffectSignal.RemoveListener(SetupClueFoundEffect);
			HOShowClueFoundPopupSignal.RemoveListener(ShowClueFoundPopup);
			HOClueFoundCompletedSignal.RemoveListener(ShowClueFoundPopupCompleted);

			View.PauseStateChangeSignal.RemoveListener(PauseStateChanged);
			View.QuitSignal.RemoveListener(HandleQuit);
			View.AppPauseStatusChangedSignal.RemoveListener(ApplicationPaused);
			View.ClueFoundCompleted.RemoveListener(HOClueFoundCompletedSignal.Dispatch);
			
			TickService.FrameUpdateSignal.RemoveListener(UpdateMultiplierBar);
			BackButtonView.PopBackButtonHandler(HandleBackButtonPressed);
		}

		/// <summary>
		/// Pauses the game when a clue is found. The flag keeps the back button from acting until
		/// the popup completes.
		/// </summary>
		private void ClueFound(Clue clue)
		{
			GamePauseTriggered(true);
			_clueFoundShowing = true;
		}

		private void SetupClueFoundEffect(HOItemFoundAnimationInfo info, Action<string> callback)
		{
			View.ShowClueFoundEffect(info, callback);
		}

		private void ShowClueFoundPopup()
		{
			View.ShowClueFoundMenu();
			PlaySFXSignal.Dispatch("clue_show");
		}

		private void ShowClueFoundPopupCompleted()
		{
			PlaySFXSignal.Dispatch("clue_remove");
			_clueFoundShowing = false;
		}

		private void OnSkip()
		{
			HOSkipClueFoundEffectSignal.Dispatch();
		}

		private void UpdateItemSlots(HOContainer[] activeObjects)
		{
			// Each slot becomes lower-cased localized text under the key made of CompleteId, a
			// dot, then the item id. Empty slots stay null, so the array keeps the same length and
			// slot order.
			var items = activeObjects.Select(hoc => hoc != null ? Localization.GetText(HOGameModel.Scene.CompleteId + '.' + hoc.GetItemId(), forceLowerCase: true) : null).ToArray();
			View.UpdateItems(items);
		}

		private void UpdateMultiplierBar(float deltaTime)
		{
			// The bar only moves while the game runs and a multiplier above 1 is active.
			if (!HOGameModel.Paused && HOGameModel.ScoreMultiplier > 1)
				View.UpdateMultiplierBar(HOGameModel.ScoreMultiplierRemainingProgress);
		}

		private void GameStarts()
		{
			View.gameObject.SetActive(true);
			TickService.FrameUpdateSignal.AddListener(UpdateMultiplierBar);
			BackButtonView.PushBackButtonHandler(HandleBackButtonPressed);
		}

		private void GameEnds()
		{
			BackButtonView.PopBackButtonHandler(HandleBackButtonPressed);
			TickService.FrameUpdateSignal.RemoveListener(UpdateMultiplierBar);
			if(View.gameObject != null)
				View.gameObject.SetActive(false);
			else
				AlsanorDebug.LogError("View.gameObject should not be null.");
		}

		private void ApplicationPaused(bool pauseStatus)
		{
			// Only the app going to the background pauses the game, and only if it is not already
			// paused. Returning to the app leaves the pause menu open.
			if (pauseStatus && !HOGameModel.Paused)
			{
				PauseStateChanged(pauseStatus);
			}
		}

		private void PauseStateChanged(bool pause)
		{
			PlaySFXSignal.Dispatch("tap_close");
			GamePauseTriggered(pause);
			View.TogglePauseMenu(pause, animate: true);
		}

		private void GamePauseTriggered(bool pause)
		{
			HOPauseSignal.Dispatch(pause);
		}

		/// <summary>
		/// Ignored while the HUD is inactive or a clue popup is up. Also ignored while unpaused
		/// during an open HOItem or TaskComplete tutorial step, though a paused game can still be
		/// resumed. Otherwise it toggles pause.
		/// </summary>
		private void HandleBackButtonPressed()
		{
			if (!View.gameObject.activeInHierarchy || _clueFoundShowing)
				return;
			
			if (!HOGameModel.Paused && (TutorialConfigManager.HasOpenStep(TutorialStep.HOItem) || TutorialConfigManager.HasOpenStep(TutorialStep.TaskComplete)))
				return;
			
			PauseStateChanged(!HOGameModel.Paused);
		}
		
		/// <summary>
		/// Removes the per-game back button handler and frame listener before dispatching quit, as
		/// GameEnds does.
		/// </summary>
		private void HandleQuit()
		{
			BackButtonView.PopBackButtonHandler(HandleBackButtonPressed);
			TickService.FrameUpdateSignal.RemoveListener(UpdateMultiplierBar);
			PlaySFXSignal.Dispatch("tap_close");
			HOQuitSignal.Dispatch();
		}
	}
}
