/*
 * Clears the code field on registration and handles each submitted code. In a non-production
 * build, a code equal to GameConstants.DEBUG_PASSWORD dispatches ToggleDebugMenuSignal with true.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Views;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Constants;

namespace Alsanor.HiddenGame.Views.MainMenu
{
	public class PasswordProtectedMediator : Mediator
	{
		[Inject]
		public PasswordProtectedView View { get; set; }

		[Inject]
		public Alsanor.HiddenGame.Service.Configuration.IEpisodeManager EpisodeManager { get; set; }

        [Inject]
        public ToggleDebugMenuSignal ToggleDebugMenuSignal { get; set; }

        public override void OnRegister ()
		{
			View.InputFieldText = string.Empty;
			View.InputFieldUpdatedSignal.AddListener(EnteredPasswordsUpdated);

		}

		public override void OnRemove ()
		{
			View.InputFieldUpdatedSignal.RemoveListener(EnteredPasswordsUpdated);
		}

		private void EnteredPasswordsUpdated (string enteredKey)
		{
            if (!SbsConstants.PRODUCTION_BUILD && enteredKey == GameConstants.DEBUG_PASSWORD) {
                UnlockDebugMenu ();
			}
            // The field is cleared after every submission, whether or not the code matched, so an
            // entered code never stays visible.
            View.InputFieldText = string.Empty;
		}

		private void UnlockDebugMenu ()
		{
			ToggleDebugMenuSignal.Dispatch (true);
		}



	}
}
