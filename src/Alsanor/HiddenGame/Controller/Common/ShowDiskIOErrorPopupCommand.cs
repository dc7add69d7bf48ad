/*
 * Shows a one-button error popup for the injected exception, unless the configuration hides it.
 * The popup's body text and the logging depend on whether the exception message mentions "disk
 * full". If so, a warning is logged and "diskfull" is tracked; otherwise a fatal error is logged
 * and "generic" is tracked. The command is retained while the popup is shown, and its OK button
 * hides the popup and quits the application. If building or dispatching the popup throws, the
 * message is logged and the command is released.
 */
using System;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.HiddenGame.Model.Localization;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class ShowDiskIOErrorPopupCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public ShowGenericPopupSignal ShowGenericPopupSignal
        {
            get;
            set;
        }

        [Inject]
        public Exception Exception
        {
            get;
            set;
        }

        [Inject]
        public GenericConfigurationManager GenericConfigurationManager
        {
            get;
            set;
        }

        [Inject]
        public ITrackingService TrackingService
        {
            get;
            set;
        }

        private PopupConfig _popupConfig;
        private PopupConfig PopupConfig
        {
            get {
                // Built lazily on first access: the DiskIOError config gets HandleButtonOk as its
                // only callback. Once the callbacks are set, later accesses return the stored
                // value.
                if(_popupConfig.buttonCallbacks == null)
                {
                    _popupConfig = PopupConfig.DiskIOError;
                    _popupConfig.buttonCallbacks = new UnityEngine.Events.UnityAction[] {
                        HandleButtonOk
                    };
                }
                return _popupConfig;
            }
        }

        public override void Execute ()
        {
            // Returning here skips Retain, so the command finishes right away and no popup
            // appears.
            if(GenericConfigurationManager.HideDiskFullPopup)
            {
                return;
            }

            try
            {
                PopupConfig popupConfig = PopupConfig;
                // The body is set on popupConfig, the value that is dispatched below.
                popupConfig.body = DecideMessageBody();

                ShowGenericPopupSignal.Dispatch(true, popupConfig);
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
            ShowGenericPopupSignal.Dispatch(false, PopupConfig);
            UnityEngine.Application.Quit();
        }

        private string DecideMessageBody() {
            // Case-insensitive substring match on the exception message. Any other message takes
            // the generic path.
            if (Exception.Message.ContainsIgnoreCase("disk full"))
            {
                Alsanor.Services.ErrorAnalytics.Log.Warning (Exception);
                TrackingService.TrackEvent("errorpopup", "diskfull");
                return Localization.GetText("error.disk.body", true);
            } else
            {
                Alsanor.Services.ErrorAnalytics.Log.Fatal (Exception);
                TrackingService.TrackEvent("errorpopup", "generic");
                return Localization.GetText("error.general.body", true);
            }
        }
    }
}
