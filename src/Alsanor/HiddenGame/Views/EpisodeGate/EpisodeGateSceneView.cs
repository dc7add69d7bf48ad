/*
 * Shows the episode gate: panels, buttons, a countdown and the release date, chosen by the
 * EpisodeGateState that the mediator passes in. Init hooks each button to ButtonClickedSignal,
 * which carries the button's GameObject name, and draws the first state. After that, UpdateDisplay
 * is called every second to switch panels when the state changes and to refresh the timer and the
 * price on the active button.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Model.Localization;
using System;
using System.Globalization;
using Slash.Unity.DataBind.Core.Presentation;

namespace Alsanor.HiddenGame.Views.EpisodeGate
{
	public class EpisodeGateSceneView : View
	{
		public Image imageBoxArt;
		public Button buttonPlay;
		public Button buttonUnlock;
		public Button buttonPreorder;
		public Button buttonNotAvailable;
		public Button buttonPreview;
		public Button buttonBonusMissions;
		public Button[] buttonsClose;
		

		public GameObject panelEarlyAccess;
		public GameObject panelEarlyAccessAnnouncement;
		public GameObject panelEarlyAccessPlayNow;
		public GameObject panelUnlock;
		public GameObject panelAvailable;
		public GameObject panelBonusMissions;
		public GameObject panelFinale;

		public Text labelEpisodeTitle;
		public Text labelPanelAvailableEpisodeTitle;
		public Text labelEarlyAccessDate;
		public Text labelGameFinaleLowText;

		public EpisodeGateTimerView[] timerViews;

		private EpisodeGateTimerView _activeTimerDisplay;
		private Button _activeButton;

		public Signal<string> ButtonClickedSignal = new Signal<string>();

		/// <summary>
		/// Starts at Null, so the first UpdateState always lays out the panels.
		/// </summary>
		EpisodeGateState.State _cachedState = EpisodeGateState.State.Null;

		/// <summary>
		/// UpdateState always picks a timer view, so _activeTimerDisplay is set before SetTime
		/// here; when no price button applies, _activeButton is null and the price is skipped.
		/// </summary>
		public void UpdateDisplay(EpisodeGateState state, TimeSpan timeLeft)
		{
			UpdateState(state);
			_activeTimerDisplay.SetTime(timeLeft);

			if ( _activeButton )
			{
				_activeButton.SetText(state.price.ToString());
			}
		}

		void UpdateState(EpisodeGateState state)
		{
			//early out if state does not change
			if ( _cachedState == state.state && _activeTimerDisplay != null )
			{
				return;
			}

			// Null counts as early access here, but it matches no case below, so no price button
			// is picked for it.
			panelEarlyAccess.SetActive(state.state == EpisodeGateState.State.Null || state.state == EpisodeGateState.State.EarlyAccessAvailable);
			panelEarlyAccessPlayNow.SetActive(state.state == EpisodeGateState.State.EarlyAccessAvailable);
			panelEarlyAccessAnnouncement.SetActive(state.state == EpisodeGateState.State.EpisodeNotReleased);

			panelUnlock.SetActive(state.state == EpisodeGateState.State.EpisodeGateTimerRunning);
			panelAvailable.SetActive(state.state == EpisodeGateState.State.EpisodePlayable);
			panelBonusMissions.SetActive(state.bonusTasksAvailable);

			// Reads activeSelf right after SetActive above: the timer-running state uses the first
			// timer view and every other state uses the second, so timerViews needs at least two
			// entries.
			_activeTimerDisplay = panelUnlock.activeSelf ? timerViews[0] : timerViews[1];
			switch ( state.state )
			{
				case EpisodeGateState.State.EpisodeNotReleased:
					CultureInfo culture = Localization.GetCultureInfo();
					// Neutral cultures fall back to invariant date formatting; "M" gives month and
					// day, and "t" gives the short time of the early access date in local time.
					DateTimeFormatInfo dateTimeFormat = culture.IsNeutralCulture ? CultureInfo.InvariantCulture.DateTimeFormat : culture.DateTimeFormat;
					DateTime dateTime = state.earlyAccessDate.ToLocalTime();
					string dateString = dateTime.ToString("M", dateTimeFormat);
					string timeString = dateTime.ToString("t", dateTimeFormat);
					labelEarlyAccessDate.text = string.Format(Localization.GetText("episodegatescene.panelpreorder.panelbottomtext.label.date", true), dateString,timeString).ToLocalUpper(culture);
					_activeButton = buttonNotAvailable;
					break;
				case EpisodeGateState.State.EarlyAccessAvailable:
					_activeButton = buttonPreorder;
					break;
				case EpisodeGateState.State.EpisodeGateTimerRunning:
					_activeButton = buttonUnlock;
					break;
				// The playable state and Null have no price button, so UpdateDisplay sets no price
				// text for them.
				default:
					_activeButton = null;
					break;
			}

			_cachedState = state.state;
		}

		/// <summary>
		/// Should be called only once, since each call adds another set of click listeners to every
		/// button.
		/// </summary>
		public void Init(EpisodeGateState state, string episodeTitle, bool showPreviewButton)
		{
			buttonUnlock.onClick.AddListener(() => {
				HandleButtonClicked(buttonUnlock);
			});
			buttonPreorder.onClick.AddListener(() => {
				HandleButtonClicked(buttonPreorder);
			});
			buttonPreview.onClick.AddListener(() => {
				HandleButtonClicked(buttonPreview);
			});
			buttonPlay.onClick.AddListener(() => {
				HandleButtonClicked(buttonPlay);
			});
			buttonBonusMissions.onClick.AddListener(() => {
				HandleButtonClicked(buttonBonusMissions);
			});
			
			// Done after the listeners are added, and the mediator can still hide this button
			// afterwards.
			buttonPreview.gameObject.SetActive(showPreviewButton);
			
			// Each close button sends its own GameObject name, so the mediator closes the gate
			// only for close buttons named "buttonClose".
			foreach( Button buttonClose in buttonsClose)
			{
				buttonClose.onClick.AddListener(() => {
					HandleButtonClicked(buttonClose);
				});
			}

			labelEpisodeTitle.text = episodeTitle;
			labelPanelAvailableEpisodeTitle.text = episodeTitle;

			UpdateState(state);
		}

		void HandlePointerDown(PointerListener listener)
		{
			ButtonClickedSignal.Dispatch(listener.name);
		}

		void HandleButtonClicked(Button button)
		{
			ButtonClickedSignal.Dispatch(button.name);
		}

		/// <summary>
		/// The message is filled in even when status is false; only the panel visibility depends on
		/// status.
		/// </summary>
		public void ShowGameFinaleTeaser(bool status, int episodesLeftCount)
		{
			labelGameFinaleLowText.text = Localization.GetFormattedText("gamefinale.episodegate.message.message", episodesLeftCount);
			panelFinale.gameObject.SetActive(status);
		}
	}
}
