/*
 * Shows an out-of-item popup for the injected item and, once the popup reports completion, opens
 * the item shop on the category for that item. Execute returns early when the UI flow already has
 * the shop scene queued, so neither the popup nor the shop is dispatched.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using strange.extensions.command.impl;


namespace Alsanor.HiddenGame.Controller.PlayerItemPopup
{
    /// <summary>
    /// Lets player know when an item is out of a certain category
    /// </summary>
    public class ShowOutOfItemCommand : Command
    {
        [Inject]
        public PlayerItem PlayerItem { get; set; }

        [Inject]
        public ShowItemShopSignal ShowItemShopSignal { get; set; }

        [Inject]
        public ShowPlayerItemPopupSignal ShowPlayerItemPopupSignal { get; set; }

        [Inject]
        public UIFlowModel UIFlowModel { get; set; }

        public override void Execute()
        {
            // MainViewToLoad is nullable, so it is checked for null before its value is compared
            // with the shop scene.
            if (UIFlowModel.MainViewToLoad != null && UIFlowModel.MainViewToLoad.Value == MainView.ItemShopScene)
            {
                return;
            }
            
            var popupConfig = PlayerItemPopupConfig.Get(PlayerItem, PopupMessageType.OutOf, 0);
            // HandlePopupCompleted goes along as the popup's callback, so the shop opens only
            // after the popup reports it is done.
            ShowPlayerItemPopupSignal.Dispatch(popupConfig, HandlePopupCompleted);
        }
        
        private void HandlePopupCompleted()
        {
            // Energy is the fallback, so any item not matched by the switch opens the energy
            // category.
            ItemShopProductCategory categoryToShow = ItemShopProductCategory.Energy;

            switch (PlayerItem)
            {
                case PlayerItem.Energy:
                    categoryToShow = ItemShopProductCategory.Energy;
                    break;

                // Both hint token kinds open the same Hint category.
                case PlayerItem.HintToken:
                    categoryToShow = ItemShopProductCategory.Hint;
                    break;

                case PlayerItem.SuperHintToken:
                    categoryToShow = ItemShopProductCategory.Hint;
                    break;

                case PlayerItem.Cash:
                    categoryToShow = ItemShopProductCategory.Cash;
                    break;
            }

            ShowItemShopSignal.Dispatch(categoryToShow);
        }
    }
}
