/*
 * Loads the starter pack scene additively, without disabling input. When that scene's context
 * starts, it shows the starter pack popup on the first showing and the starter pack icon. The
 * first showing stamps the offer's start time, which is where the expiry countdown in
 * ShowOffersCommand begins.
 */
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Service;
using Alsanor.Tracking.Parameters;
using System;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Controller.GameFlow;

namespace Alsanor.HiddenGame.Controller.StarterPack
{
	public class ShowStarterPackCommand : LoadAndRetainUntilContextStartedCommand
	{
		[Inject]
		public PackConfig PackConfig { get; set; }

		[Inject]
		public ShowStarterPackIconSignal ShowStarterPackIconSignal { get; set; }

		[Inject]
		public ShowStarterPackSignal ShowStarterPackSignal { get; set; }

		[Inject]
		public Model.Player.Progress.Player Player { get; set; }

		[Inject]
		public ITimeService TimeService { get; set; }

		[Inject]
		public ITrackingService TrackingService { get; set; }

		[Inject]
		public SaveCurrentPlayerSignal SaveCurrentPlayerSignal { get; set; }

		[Inject]
		public UIFlowModel UIFlowModel { get; set; }

		protected override MainView MainView {
			get { return MainView.StarterPackScene; }
		}

		protected override bool LoadAdditively {
			get { return true; }
		}

		protected override bool DisableInput {
			get { return false;}
		}

		protected override void HandleContextAction (HiddenBaseContext context)
		{
			// Contexts for other main views are ignored and the base handler is not called for
			// them, so the command stays retained until its own scene's context arrives.
			if (context.MainView != MainView) {
				return;
			}

			// Views are shown before the base handler runs.
			ShowStarterPackViews ();

			base.HandleContextAction (context);
		}

		private void ShowStarterPackViews ()
		{
			// DateTime.MinValue marks an offer that is registered but never shown; the popup needs
			// that and a network that is not reported unreachable, as buying it needs one. The
			// indexer throws if the pack id has no entry.
			if (Player.ActiveOffers [PackConfig.id] == DateTime.MinValue && NetworkStatus.status != NetworkStatus.Method.NotReachable) {
				ShowStarterPackSignal.Dispatch (PackConfig);
				// Replacing MinValue with the current time marks the offer as shown and starts its
				// timer. The player is saved right after so that mark is kept.
				Player.ActiveOffers [PackConfig.id] = TimeService.CurrentTime;
				TrackingService.TrackEvent ("starter_pack", "show", Player.LastCompletedTaskId);
				SaveCurrentPlayerSignal.Dispatch ();
			}

			// Runs after the block above, so the icon also appears on the first showing. If the
			// popup was skipped for lack of network, the entry is still MinValue and no icon is
			// shown.
			if (Player.ActiveOffers [PackConfig.id] != DateTime.MinValue) {
				ShowStarterPackIconSignal.Dispatch (PackConfig);
			}
		}
	}
}
