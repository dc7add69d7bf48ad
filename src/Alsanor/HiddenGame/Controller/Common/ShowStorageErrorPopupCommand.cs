/*
 * Handles a storage error with two popups. The first, StorageError, offers confirm and quit.
 * Confirm opens a second popup, ConfirmResetPopup, offering reset and quit. Reset hides the popup,
 * runs the injected Callback and releases the command. Quit hides the popup and quits the
 * application. The command stays retained while popups are open. If showing the first popup
 * throws, the new exception is logged together with the name, message and stack trace of the
 * injected exception, and the command is released.
 */
using System;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.HiddenGame.Model.Localization;
using System.Collections.Generic;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class ShowStorageErrorPopupCommand : strange.extensions.command.impl.Command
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
        public Action Callback
        {
            get;
            set;
        }

        private PopupConfig _popupConfig;
        private PopupConfig PopupConfig
        {
            get {
                // Built lazily: StorageError gets confirm and quit as its two button callbacks, in
                // that order.
                if(_popupConfig.buttonCallbacks == null)
                {
                    _popupConfig = PopupConfig.StorageError;
                    _popupConfig.buttonCallbacks = new UnityEngine.Events.UnityAction[] {
                        HandleButtonConfirm,
                        HandleButtonQuit
                    };
                }
                return _popupConfig;
            }
        }

        private PopupConfig _confirmPopupConfig;
        private PopupConfig ConfirmPopupConfig
        {
            get {
                if (_confirmPopupConfig.buttonCallbacks == null) {
                    // Built the same way for the reset confirmation: reset and quit, in that
                    // order.
                    _confirmPopupConfig = PopupConfig.ConfirmResetPopup;
                    _confirmPopupConfig.buttonCallbacks = new UnityEngine.Events.UnityAction[] {
                        HandleButtonReset,
                        HandleButtonQuit
                    };
                }
                return _confirmPopupConfig;
            }
        }

        //--------------------------------------------------

        public override void Execute ()
        {
            try
            {   
                ShowGenericPopupSignal.Dispatch(true, PopupConfig);
                Retain();
            }
            catch (Exception innerEx)
            {
                // innerEx is the failure from showing the popup. The extra data describes the
                // injected storage exception that caused the popup.
                Dictionary<string, object> extraData = new Dictionary<string, object>();
                extraData.Add("innerEx.Name", Exception.GetType().Name);
                extraData.Add("innerEx.Message", Exception.Message);
                extraData.Add("innerEx.StackTrace", Exception.StackTrace);
                Alsanor.Services.ErrorAnalytics.Log.Warning (innerEx, extraData: extraData);
                Release();
            }
        }
   
        private void HandleButtonConfirm()
        {
            // Shows the confirmation popup without hiding the first one.
            ShowGenericPopupSignal.Dispatch(true, ConfirmPopupConfig);
        }

        private void HandleButtonReset()
        {
            ShowGenericPopupSignal.Dispatch(false, PopupConfig);
            // Callback runs before Release, while the command is still retained.
            Callback();
            Release();
        }
            
        private void HandleButtonQuit()
        {
            ShowGenericPopupSignal.Dispatch(false, PopupConfig);
            UnityEngine.Application.Quit();
        }
    }
}
