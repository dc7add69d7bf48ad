/*
 * Checks the config for a required forced update, and when one is needed fades to black and shows
 * an update popup whose OK button opens the update URL.
 */
namespace Alsanor.HiddenGame.Controller.Common {
    using UnityEngine;
    using UnityEngine.Events;
    using System;
    using Alsanor.HiddenGame.Constants;
    using Alsanor.HiddenGame.Model.Player;
    using Alsanor.HiddenGame.Service;
	using Alsanor.HiddenGame.Service.Configuration;
	using Alsanor.HiddenGame.Views.Common;
	using strange.extensions.command.impl;
	using Alsanor.Threadsafe;
	
	public class CheckForForceUpdateCommand : Command {
		[Inject]
		public ShowGenericPopupSignal ShowGenericPopupSignal { get; set; }
        [Inject]
        public ShowLoadingMenuSignal ShowLoadingMenuSignal { get; set; }
		[Inject]
		public IConfigService ConfigService { get; set; }

        private PopupConfig _popupConfig;

        PopupConfig PopupConfig
        {
            get {
                // The popup config is built on first use, with its id and OK callback.
                if (_popupConfig.buttonCallbacks == null) {
					_popupConfig.id = GenericPopUpId.ForceUpdate;
                    _popupConfig.buttonCallbacks = new UnityAction[] { HandleButtonOk };
                }
                return _popupConfig;
            }
        }

        public override void Execute()
        {
			try {
				if (ConfigService.HasToForceUpdate) {
		            // The command stays retained; HandleButtonOk opens the URL but does not
		            // release it.
		            Retain();

					ShowLoadingMenuSignal.Dispatch(LoadingState.FadeToBlack);
	                ShowGenericPopupSignal.Dispatch(true, PopupConfig);
				}
			} catch (Exception e) {
                // Any exception while checking is logged as a warning, and no update popup is
                // shown.
                AlsanorDebug.LogWarning(e.Message);
			}
        }

		void HandleButtonOk()
		{
			Application.OpenURL(SbsConstants.UPDATE_URL);
		}
    }
}
