/*
 * Handles the rating prompt's answer. On register it tracks a show event and gives the view a
 * contact-form URL built from the game settings plus a feedback parameter. Each RateApp answer is
 * stored on the player, marks the session as asked, opens the update URL only for Yes, is tracked
 * by name, and closes the current main view.
 */
using UnityEngine;

using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Views.RatingFilter{
	
	public class RatingFilterMediator : Mediator {
		
		[Inject] public RatingFilterView View { get; set; }
		
		[Inject] public Alsanor.HiddenGame.Model.Player.Progress.Player Player { get; set; }
		
		[Inject] public CloseCurrentMainViewSignal CloseCurrentMainViewSignal { get; set; }
		
		[Inject] public GameSettings GameSettings { get; set; }
		
		[Inject] public ITrackingService TrackingService { get; set; }
		
		public override void OnRegister() {
			View.RateAppSignal.AddListener(HandleRateApp);
			TrackingService.TrackEvent ("ratingfilter", new object[]{"show"});
			View.Init (InitSupportViewCommand.BuildUrl (GameSettings, true) + "&extra=feedback");
		}
		
		private void HandleRateApp(RateApp rateApp) {
			Player.RateApp = rateApp;
			Player.AskedForRatingInSession = true;
			if(rateApp== RateApp.Yes)  {
				Application.OpenURL(Alsanor.HiddenGame.Constants.SbsConstants.UPDATE_URL);
			}

			TrackingService.TrackEvent ("ratingfilter", new object[]{rateApp.ToString()});
			CloseCurrentMainViewSignal.Dispatch();
		}
	}
}
