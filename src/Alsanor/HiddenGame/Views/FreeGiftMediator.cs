/*
 * Runs the free gift screen: when SetFreeGiftSceneSignal delivers an amount, the mediator grants
 * that much cash at once, reports the grant and fills in the view's texts. The reward is already
 * granted before the player taps the button; the tap only closes the view and shows a popup for
 * the cash added. While the mediator is registered, the back button is taken over and does nothing
 * but log.
 */
using strange.extensions.mediation.impl;
using Alsanor.HiddenGame.Controller;
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Views.PlayerItemPopup;


namespace Alsanor.HiddenGame.Views
{
    public class FreeGiftMediator : Mediator 
    {
        /// <summary>
        /// Kept from SetFreeGift for the popup shown on the button click; it is 0 if the button is
        /// pressed before any amount arrives.
        /// </summary>
        private int _amount;

#region Dependencies
        [Inject]
        public FreeGiftView View { get; set; }

        [Inject]
        public SetFreeGiftSceneSignal SetFreeGiftSignal{ get; set; }

        [Inject]
        public CloseCurrentMainViewSignal CloseCurrentMainViewSignal { get; set; }

        [Inject]
        public GrantRewardsSignal GrantRewardsSignal { get; set; }
        
        [Inject]
        public FreeGiftGrantedSignal FreeGiftGrantedSignal { get; set; }

        [Inject]
        public ShowPlayerItemPopupSignal ShowPlayerItemPopupSignal { get; set; }
#endregion

        public override void OnRegister()
        {
            SetFreeGiftSignal.AddListener(SetFreeGift);
            View.ButtonClickedSignal.AddListener(ButtonClicked);

            BackButtonView.PushBackButtonHandler(HandleBackButtonPressed);
        }

        public override void OnRemove()
        {
            SetFreeGiftSignal.RemoveListener(SetFreeGift);
            View.ButtonClickedSignal.RemoveListener(ButtonClicked);

            BackButtonView.PopBackButtonHandler(HandleBackButtonPressed);
        }

        void SetFreeGift(int amount)
        {
            _amount = amount;
            // The grant happens here, not on the button press, so closing the view by any other
            // route still leaves the cash with the player.
            GrantRewardsSignal.Dispatch(new List<Reward>{ new Reward(PlayerItem.Cash, _amount) }, false);
            FreeGiftGrantedSignal.Dispatch();

            View.TextAmount.text = amount.ToString();
            View.TextDescription.text = Localization.GetFormattedText("freegiftscene.textdescription", amount.ToString());
        }

        void ButtonClicked()
        {
            // Removes itself first, so a second tap cannot close the view or show the popup twice.
            View.ButtonClickedSignal.RemoveListener(ButtonClicked);
            CloseCurrentMainViewSignal.Dispatch();

            PlayerItemPopupConfig popupConfig = PlayerItemPopupConfig.Get(PlayerItem.Cash, PopupMessageType.Add, _amount, 5, false);
            ShowPlayerItemPopupSignal.Dispatch(popupConfig, delegate { });
        }
        
        /// <summary>
        /// Registered on the back-button stack only to take the press, so the gift layer cannot be
        /// left with the back button.
        /// </summary>
        void HandleBackButtonPressed()
        {
            AlsanorDebug.Trace("User tried to use back button during the free gift layer");
        }
    }
}
