/*
 * Shows a one-time in-app purchase warning popup and keeps the command alive until the player
 * confirms it. The popup config is built on first read. Execute returns at once if the settings
 * record that the warning was seen; otherwise it shows the popup and retains the command. The OK
 * handler marks the warning as seen, saves settings, hides the popup and releases the command.
 */
using strange.extensions.command.impl;
using System;
using UnityEngine.Events;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.HiddenGame.Model.Player;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class IAPWarning : Command
    {
        private PopupConfig _popupConfig;
        private PopupConfig PopupConfig
        {
            get
            {
                // A null buttonCallbacks means the config has not been filled yet, so the
                // localized texts and the OK callback are set only on the first read.
                if (_popupConfig.buttonCallbacks == null)
                {
                    _popupConfig.id = GenericPopUpId.IapWarning;
                    _popupConfig.buttonCallbacks = new UnityAction[] { HandleButtonOk };
                    _popupConfig.buttonCaptions = new string[] { Localization.GetText("mainmenuscene.popup.buttonok", true) };
                    _popupConfig.title = Localization.GetText("iap.warning.popup.title.android", true);
                    _popupConfig.body = Localization.GetText("iap.warning.popup.text.android", true);
                }
                return _popupConfig;
            }
        }

        [Inject]
        public ShowGenericPopupSignal ShowGenericPopupSignal { get; set; }
        [Inject]
        public GameSettings GameSettings { get; set; }
        [Inject]
        public SaveSettingsSignal SaveSettingsSignal { get; set; }

        public override void Execute()
        {
            if (GameSettings.HasSeenIAPWarning)
            {
                return;
            }

            try
            {
                ShowGenericPopupSignal.Dispatch(true, PopupConfig);
                // Retain keeps the command from finishing until HandleButtonOk calls Release.
                Retain();
            }
            catch (Exception ex)
            {
                AlsanorDebug.LogWarning(ex.Message);
                Release();
            }
        }

        private void HandleButtonOk()
        {
            // The flag is set before SaveSettingsSignal is dispatched so that the saved settings
            // already contain it.
            GameSettings.HasSeenIAPWarning = true;
            SaveSettingsSignal.Dispatch();
            // The same config is dispatched with false to hide the popup that was shown.
            ShowGenericPopupSignal.Dispatch(false, PopupConfig);
            Release();
        }
    }
}
