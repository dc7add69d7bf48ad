/*
 * Connects PlayerItemPopupView to the app's signals. On registration it waits for one
 * SetupPlayerItemPopupViewSignal dispatch, then wires the view's three completion signals and
 * starts the popup with the injected Player. The end of the show animation dispatches
 * HidePlayerItemPopupSignal, popup completion runs the caller's callback, and the end of the hide
 * animation closes the PlayerItemPopupScene main view.
 */
using System;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.UI;
using strange.extensions.mediation.impl;
using DG.Tweening;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.PlayerItemPopup
{
    public class PlayerItemPopupMediator : Mediator
    {
        [Inject]
        public PlayerItemPopupView View { get; set; }

        [Inject]
        public SetupPlayerItemPopupViewSignal SetupPlayerItemPopupViewSignal { get; set; }

        [Inject]
        public CloseMainViewSignal CloseMainViewSignal { get; set; }

        [Inject]
        public HidePlayerItemPopupSignal HidePlayerItemPopupSignal { get; set; }

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        public override void OnRegister()
        {
            base.OnRegister();

            SetupPlayerItemPopupViewSignal.AddListener(SetupPlayerItemPopupView);
            // Registers the empty HandleBackButton with BackButtonView; OnRemove pops the same
            // handler.
            BackButtonView.PushBackButtonHandler(HandleBackButton);
        }

        public override void OnRemove()
        {
            SetupPlayerItemPopupViewSignal.RemoveListener(SetupPlayerItemPopupView);
            BackButtonView.PopBackButtonHandler(HandleBackButton);
        }


        private void SetupPlayerItemPopupView(PlayerItemPopupConfig popupConfig, Action callback)
        {
            // Unsubscribing on the first dispatch means the popup is set up once; later dispatches
            // are not received.
            SetupPlayerItemPopupViewSignal.RemoveListener(SetupPlayerItemPopupView);
            View.ShowAnimationCompleted.AddListener(() => HidePlayerItemPopupSignal.Dispatch() );
            View.PopUpCompleted.AddListener(() =>
                                                {
                                                    // The callback is optional; a null one is skipped.
                                                    if (callback != null)
                                                    {
                                                        callback();
                                                    }
                                                });
            View.HideAnimationCompleted.AddListener(()=>CloseMainViewSignal.Dispatch(MainView.PlayerItemPopupScene));
            View.ShowPlayerItemPopupView(popupConfig, Player);    
        }
        
        private void HandleBackButton(){}
    }
}
