/*
 * Drives the episode gate screen, which sits between the finished current episode and the next
 * one, by turning injected model state into calls on EpisodeGateSceneView and turning the view's
 * button names into game signals. OnRegister builds the view, checks the time service and
 * subscribes to wake-up, button-enable and back-button events; OnRemove takes those subscriptions
 * away again. While the time service is valid, a per-second tick pushes the gate state and the
 * unlock countdown to the view; while it is not, an internet-required popup blocks the screen.
 * Button clicks are ignored until EnableEpisodeGateButtonsSignal has fired once.
 */
using strange.extensions.mediation.impl;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Controller;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Service.CDNService;
using Alsanor.HiddenGame.Model.Localization;
using System;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.EpisodeGate
{
	public class EpisodeGateSceneMediator : Mediator
	{
#region Dependencies

		[Inject]
		public Alsanor.HiddenGame.Model.Player.Progress.Player Player { get; set; }

		[Inject]
		public EpisodeGateSceneView View{ get; set; }
		
		[Inject]
		public IEpisodeManager EpisodeManager { get; set; }

		[Inject]
		public LoadGlobalMapSceneSignal LoadGlobalMapSceneSignal { get; set; }
		
		[Inject]
		public TryUnlockNextEpisodeSignal TryUnlockNextEpisodeSignal { get; set; }

		[Inject]
		public TryPreorderNextEpisodeSignal TryPreorderNextEpisodeSignal { get; set; }

		[Inject]
		public LoadEpisodeSignal LoadEpisodeSignal { get; set; }

		[Inject]
		public EpisodeGateConfigManager EpisodeGateConfigManager { get; set; }

		[Inject]
		public ShowTrailerSignal ShowTrailerSignal { get; set; }

		[Inject]
		public UIFlowModel UIFlowModel { get; set; }

		[Inject]
		public CloseMainViewSignal CloseMainViewSignal { get; set; }

		[Inject]
		public EnableEpisodeGateButtonsSignal EnableEpisodeGateButtonsSignal { get; set; }

		[Inject]
		public ITimeService TimeService { get; set; }

		[Inject]
		public AwakeFromBackgroundSignal AwakeFromBackgroundSignal { get; set; }

		[Inject]
		public ShowGenericPopupSignal ShowGenericPopupSignal { get; set; }

		[Inject]
		public ShowLoadingMenuSignal ShowLoadingMenuSignal { get; set; }

		[Inject]
		public TrackFunnelSignal TrackFunnelSignal { get; set; }
		
		[Inject]
		public AAContentManager AAContentManager { get; set; }

		[Inject]
		public GameSettings GameSettings { get; set; }

		[Inject]
		public ToggleAllowMobileDownloadsSignal ToggleAllowMobileDownloadsSignal { get; set; }

		[Inject]
		public ITickService TickService { get; set; }

		[Inject]
		public ShowOffersSignal ShowOffersSignal { get; set; }
		
		[Inject]
		public ITrackingService TrackingService { get; set; }

		[Inject]
		public GenericConfigurationManager GenericConfigurationManager { get; set; }

#endregion

		/// <summary>
		/// Key looked up in the current episode's icon dictionary; if it is absent, the box art
		/// image keeps whatever sprite the prefab has.
		/// </summary>
		const string BOX_ART = "box_art";

#region PopupConfig

		/// <summary>
		/// Event name sent to the tracking service when the bonus tasks button is pressed, just
		/// before the gate closes.
		/// </summary>
		const string BONUS_TASKS_TRACKING_EVENT = "show_missions";

		protected PopupConfig _internetRequiredPopup;

		/// <summary>
		/// Callbacks are wired once, on the first read where buttonCallbacks is still null: retry
		/// runs a new connection check, the toggle changes the mobile download setting, and closing
		/// the popup reloads the current episode.
		/// </summary>
		protected PopupConfig InternetRequiredPopup
		{
			get
			{
				if( _internetRequiredPopup.buttonCallbacks == null )
				{
					_internetRequiredPopup = PopupConfig.InternetRequired;
					_internetRequiredPopup.buttonCallbacks = new UnityEngine.Events.UnityAction[]{
						TriggerCheckConnection
					};
					_internetRequiredPopup.toggleCallbacks = new UnityEngine.Events.UnityAction<bool>[]{
						HandlePopupToggleChanged
					};
					_internetRequiredPopup.closeButtonCallback = HandlePopupCancel;
				}

				// Refreshed on every read, so the toggle always shows the current
				// AllowMobileDownloads value even though the callbacks were set earlier.
				_internetRequiredPopup.buttonStates = new bool[]{ true };
				_internetRequiredPopup.toggleStates = new bool[]{ GameSettings.AllowMobileDownloads };
				return _internetRequiredPopup;
			}
		}
#endregion

#region Properties

		/// <summary>
		/// Stays false until EnableEpisodeGateButtonsSignal fires; it is never reset to false here.
		/// </summary>
		bool _enableButtons;

		public int PreorderPrice
		{
			get
			{
				return EpisodeGateConfigManager.PreorderPrice;
			}
		}

		/// <summary>
		/// Added to the episode number shown in the title and subtracted from the episodes-left
		/// count for the finale teaser, so both use the same shift of one episode.
		/// </summary>
		const int EPISODE_GATE_FINALE_TEASER_OFFSET = 1;
#endregion

#region Lifecycle

		/// <summary>
		/// SetupView must run first, because CheckConnection can start the tick that calls
		/// View.UpdateDisplay, which needs the state Init set up.
		/// </summary>
		public override void OnRegister()
		{
			SetupView();
			
			CheckConnection();

			AwakeFromBackgroundSignal.AddListener(HandleAwakeFromBackground);

			EnableEpisodeGateButtonsSignal.AddListener(EnableButtons);

			BackButtonView.PushBackButtonHandler(HandleBackButtonPressed);
			ShowOffersSignal.Dispatch();
			TryDisplayEpisodeFinaleTeaser();
		}

		/// <summary>
		/// Undoes every subscription made in OnRegister, SetupView and CheckConnection, including
		/// the tick listener, so a removed mediator gets no more updates.
		/// </summary>
		public override void OnRemove() {
			View.ButtonClickedSignal.RemoveListener(HandleButtonClicked);
			EnableEpisodeGateButtonsSignal.RemoveListener(EnableButtons);
			AwakeFromBackgroundSignal.RemoveListener(HandleAwakeFromBackground);
			TickService.SecondsUpdateSignal.RemoveListener(UpdateRoutine);

			BackButtonView.PopBackButtonHandler(HandleBackButtonPressed);
		}

		void HandleAwakeFromBackground()
		{
			CheckConnection();
		}
#endregion

#region Setup

		void SetupView()
		{
			EpisodeGateState state = EpisodeManager.GetEpisodeGateState();
			// Zero-based index plus one plus the offset; for example, a current episode at index 2
			// gives the title number 4.
			int episodeNumber = EpisodeManager.GetEpisodeIndex(Player.CurrentEpisode.Id) + 1 + EPISODE_GATE_FINALE_TEASER_OFFSET;
			string episodeTitle = Localization.GetFormattedText("episode.with.number.label", episodeNumber);
			bool showPreviewButton = AAContentManager.IsCutsceneAvailable(Player.CurrentEpisodeId, Player.CurrentEpisode.Trailer.Id);

			View.Init(state, episodeTitle, showPreviewButton);

			View.ButtonClickedSignal.AddListener(HandleButtonClicked);

			Sprite boxArt;
			if( Player.CurrentEpisode.Data.IconsDictionary.TryGetValue(BOX_ART, out boxArt))
			{
				View.imageBoxArt.sprite = boxArt;
			}

			//NOTE: We want to disable the first preview button because of how LC is setup.
			if ( Player.CurrentEpisode.Id == Player.AllEpisodeIds[0] )
			{
				// Runs after View.Init has shown or hidden the preview button, so for the first
				// episode in AllEpisodeIds this hide wins whatever cutscene availability said.
				View.buttonPreview.gameObject.SetActive(false);
			}
		}

		void HandlePopupCancel()
		{
			CloseGateAndReturnToLastEpisode();
		}

		protected void HandlePopupToggleChanged(bool state)
		{
			ToggleAllowMobileDownloadsSignal.Dispatch(state);
		}

		/// <summary>
		/// A valid time service ends the loading screen, hides the popup and starts the per-second
		/// update; an invalid one shows the popup over a black fade and stops the update, so the
		/// countdown never runs on unchecked time.
		/// </summary>
		void CheckConnection()
		{
			if ( TimeService.IsValid == true )
			{
				ShowLoadingMenuSignal.Dispatch(LoadingState.End);
				ShowGenericPopupSignal.Dispatch(false, InternetRequiredPopup);
				TickService.SecondsUpdateSignal.AddListener(UpdateRoutine);
			}
			else
			{
				ShowGenericPopupSignal.Dispatch(true, InternetRequiredPopup);
				ShowLoadingMenuSignal.Dispatch(LoadingState.FadeToBlack);
				TickService.SecondsUpdateSignal.RemoveListener(UpdateRoutine);
			}
		}

		/// <summary>
		/// Hides the popup and shows the loading menu while the time service updates, with the CDN
		/// front timeout from the generic configuration; the result is ignored and CheckConnection
		/// is run again on the main thread to decide which screen to show.
		/// </summary>
		void TriggerCheckConnection()
		{
			ShowGenericPopupSignal.Dispatch(false, InternetRequiredPopup);
			ShowLoadingMenuSignal.Dispatch(LoadingState.FadeToLoadingMenu);

			TimeService.UpdateAsync(GenericConfigurationManager.Cdn.progressTimeoutFront).QueueOnMainThread((time) => {
				CheckConnection();
			});
		}

		/// <summary>
		/// Called once per second while the time service is valid; gets the gate state again and
		/// the time left until the next episode unlocks, and the view redraws only the parts that
		/// changed.
		/// </summary>
		void UpdateRoutine(float delta)
		{
			View.UpdateDisplay(EpisodeManager.GetEpisodeGateState(), EpisodeGateConfigManager.RemainingUnlockTimeForNextEpisode(Player.CurrentEpisode.Id));
		}

		void EnableButtons()
		{
			_enableButtons = true;
		}
#endregion

#region Input

		/// <summary>
		/// The id is the GameObject name of the clicked button, so renaming a button in the prefab
		/// breaks its case here; names that match no case are ignored.
		/// </summary>
		void HandleButtonClicked (string buttonId)
		{
			if ( _enableButtons == false ) 
			{
				return;
			}

			switch (buttonId)
			{
				case "buttonPreorder":
					TryPreorderNextEpisodeSignal.Dispatch();
					break;
				case "buttonUnlock":
					TryUnlockNextEpisodeSignal.Dispatch();
					break;
				case "buttonPlay":
					TrackFunnelStepPlayNow();
					CloseMainViewSignal.Dispatch(MainView.EpisodeGateScene);
					CloseMainViewSignal.Dispatch(MainView.StarterPackScene);
					// Play now closes both the gate and the starter pack views before loading the
					// episode that follows the current one.
					AlsanorDebug.Trace(Player.CurrentEpisodeId,EpisodeManager.GetNextEpisodeId(Player.CurrentEpisodeId));
					LoadEpisodeSignal.Dispatch(EpisodeManager.GetNextEpisodeId(Player.CurrentEpisode.Id));
					break;
				case "buttonPreview":
					ShowTrailerSignal.Dispatch();
					break;
				case "buttonClose":
					CloseGateAndReturnToLastEpisode();
					break;
				case "buttonBonusTasks":
					TrackingService.TrackEvent(BONUS_TASKS_TRACKING_EVENT);
					CloseGateAndReturnToLastEpisode();
					break;
			}
		}

		/// <summary>
		/// Pops its own handler before closing, so the next handler on the back-button stack takes
		/// over.
		/// </summary>
		void HandleBackButtonPressed() 
		{
			BackButtonView.PopBackButtonHandler(HandleBackButtonPressed);	
			CloseGateAndReturnToLastEpisode();
		}

		/// <summary>
		/// Reloads the player's current episode, leaving the gate without moving on to the next
		/// one.
		/// </summary>
		void CloseGateAndReturnToLastEpisode() 
		{
			LoadEpisodeSignal.Dispatch(Player.CurrentEpisodeId);
		}
#endregion

		void TrackFunnelStepPlayNow()
		{
			TrackFunnelSignal.Dispatch(FunnelType.play_now_next_episode.ToString(), false);
		}

		/// <summary>
		/// The teaser shows only when the shifted count is above zero and no more than
		/// GAME_FINALE_TEASER_EPISODES_COUNT; for example, an episodes-left count of 3 becomes 2
		/// and is shown if that constant is 2 or more, while a count of 1 becomes 0 and hides it.
		/// </summary>
		void TryDisplayEpisodeFinaleTeaser()
		{
			int episodesLeft = EpisodeManager.GetEpisodesLeftCount(Player.CurrentEpisodeIndex) - EPISODE_GATE_FINALE_TEASER_OFFSET;
			bool gameFinaleWarningShown = episodesLeft <= GameConstants.GAME_FINALE_TEASER_EPISODES_COUNT && episodesLeft > 0;
			View.ShowGameFinaleTeaser(gameFinaleWarningShown, episodesLeft);
		}
	}
}
