/*
 * Controls the starter-pack countdown icon. It stays hidden until ShowStarterPackIconSignal
 * delivers a PackConfig. It then shows, updates its countdown on every seconds tick, and closes
 * for good once the time left becomes negative. Opening the settings menu hides it, and it returns
 * when the menu finishes moving closed. The main menu signal sets its visibility, and a click
 * dispatches ShowStarterPackSignal with the stored pack.
 */
using strange.extensions.mediation.impl;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Offers;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Util;

namespace Alsanor.HiddenGame.Views.StarterPack
{
	public class StarterPackIconMediator : Mediator
	{
		const string STARTER_PACK_ID = "com.alsanor.agentalice.pack.starter";

		[Inject]
		public StarterPackIconView StarterPackView { get; set; }

		[Inject]
		public ShowStarterPackIconSignal ShowStarterPackIconSignal { get; set; }

		[Inject]
		public ShowStarterPackSignal ShowStarterPackSignal { get; set; }

		[Inject]
		public ITickService TickService { get; set; }

		[Inject]
		public ShowOffersCommand ShowOffersCommand { get; set; }

		[Inject]
		public ShowSettingsMenuSignal ShowSettingsMenuSignal { get; set; }

		[Inject]
		public ShowMainMenuSignal ShowMainMenuSignal { get; set; }

		[Inject]
		public SettingsMenuMoveFinishedSignal SettingsMenuMoveFinishedSignal { get; set; }

		[Inject]
		public TriggerDailyRewardSignal TriggerDailyRewardSignal { get; set; }

		[Inject]
		public CloseDailyRewardPopupSignal CloseDailyRewardPopupSignal { get; set; }

		[Inject]
		public UIFlowModel UIFlowModel { get; set; }

		PackConfig packConfig;

		public override void OnRegister()
		{
			ShowStarterPackIconSignal.AddListener(HandleShowStarterPackSignal);
			StarterPackView.button.onClick.AddListener(HandleButtonClicked);
			ShowSettingsMenuSignal.AddListener(HandleShowSettingsMenuSignal);
			ShowMainMenuSignal.AddListener(SetActive);
			SettingsMenuMoveFinishedSignal.AddListener(HandleSettingsMenuMoveFinishedSignal);
			// Starts hidden; with no pack stored yet, SetActive(false) and SetActive(true) both
			// leave it hidden.
			SetActive(false);
		}

		public override void OnRemove()
		{
			ShowStarterPackIconSignal.RemoveListener(HandleShowStarterPackSignal);
			TickService.SecondsUpdateSignal.RemoveListener(HandleSecondsUpdatedSignal);
			ShowSettingsMenuSignal.RemoveListener(HandleShowSettingsMenuSignal);
			ShowMainMenuSignal.RemoveListener(SetActive);
			SettingsMenuMoveFinishedSignal.RemoveListener(HandleSettingsMenuMoveFinishedSignal);
		}

		void HandleShowSettingsMenuSignal(bool state)
		{
			if (state)
			{
				SetActive(false);
			}
		}

		void HandleSettingsMenuMoveFinishedSignal(bool state)
		{
			if (!state)
			{
				SetActive(true);
			}
		}

		void SetActive(bool state)
		{
			// Without a pack the icon stays hidden whatever state is requested.
			gameObject.SetActive(state && packConfig != null);
		}

		void HandleShowStarterPackSignal(PackConfig packConfig)
		{
			this.packConfig = packConfig;
			SetActive(true);
			TickService.SecondsUpdateSignal.AddListener(HandleSecondsUpdatedSignal);
			// Runs one update at once so the countdown shows before the first tick arrives.
			HandleSecondsUpdatedSignal(0f);
		}

		void HandleSecondsUpdatedSignal(float seconds)
		{
			var timeLeft = ShowOffersCommand.GetTimeLeft(packConfig);
			// Only negative time closes the icon; exactly zero still shows.
			if (timeLeft < System.TimeSpan.Zero)
			{
				Close();
			}
			else
			{
				StarterPackView.SetTime(timeLeft);
			}
		}

		void Close()
		{
			gameObject.SetActive(false);
			TickService.SecondsUpdateSignal.RemoveListener(HandleSecondsUpdatedSignal);
			// Dropping the show listener means later ShowStarterPackIconSignal dispatches no
			// longer reach this mediator.
			ShowStarterPackIconSignal.RemoveListener(HandleShowStarterPackSignal);
		}

		void HandleButtonClicked()
		{
			ShowStarterPackSignal.Dispatch(packConfig);
		}
	}
}
