/*
 * Runs one item popup. ShowPlayerItemPopupView activates either the add panel or the out-of-item
 * panel and lets the matching config component on the same object fill it and assign ShowAnimation
 * and HideAnimation. A coroutine then plays the show clip followed by the hide clip. The three
 * public signals mark these stages for the mediator. Setup has to come before Play, because the
 * clips are only assigned by the config components.
 */
using System.Collections;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Util;
using Alsanor.HiddenGame.Views.Common;
using Image = UnityEngine.UI.Image;
using Text = UnityEngine.UI.Text;

namespace Alsanor.HiddenGame.Views.PlayerItemPopup
{
    public class PlayerItemPopupView : BaseView
    {
        public GameObject outOfItemPanel;
        public GameObject addItemPanel;
        public Text SkipText;

        public Signal ShowAnimationCompleted = new Signal();
        public Signal HideAnimationCompleted = new Signal();
        public Signal PopUpCompleted = new Signal();

        public AnimationClip ShowAnimation { get; set; }
        public AnimationClip HideAnimation { get; set; }

        /// <summary>
        /// Set by a pointer press on skippable popups and never cleared, so a press during the show
        /// clip also applies to the hide clip; the routines read it through a lambda, so they see
        /// its current value.
        /// </summary>
        private bool _skipped;

        public void ShowPlayerItemPopupView(PlayerItemPopupConfig popupConfig, Model.Player.Progress.Player player)
        {
            SetupPopupView(popupConfig, player);
            
            SkipText.gameObject.SetActive(popupConfig.skippable);
            if (popupConfig.skippable)
            {
                // Skippable popups need a PointerListener on the same GameObject.
                gameObject.GetComponent<PointerListener>()
                          .onDown.AddListener((pl) => { _skipped = true; });
            }
            
            StartCoroutine(Play(popupConfig.item));
        }

        void SetupPopupView(PlayerItemPopupConfig popupConfig, Model.Player.Progress.Player player)
        {
            SetupPopupPanels(popupConfig.messageType);
            // A message type outside these three cases gets no config setup, so the clips keep
            // whatever values they already had.
            switch (popupConfig.messageType)
            {
                case PopupMessageType.OutOf:
                    GetComponent<PlayerItemPopupOutOfItemConfig>().Setup(popupConfig.item);
                    break;
                case PopupMessageType.NoBadgeToTrade:
                    GetComponent<PlayerItemPopupNoBadgeToTradeItemConfig>().Setup(popupConfig.item);
                    break;
                case PopupMessageType.Add:
                    GetComponent<PlayerItemPopupAddItemConfig>().Setup(popupConfig, player);
                    break;
            }
        }

        IEnumerator Play(PlayerItem item)
        {
            yield return StartCoroutine(animation.PlayAnimationRoutine(ShowAnimation, true, () => _skipped));
            ShowAnimationCompleted.Dispatch();

            // For Badge, PopUpCompleted fires before the hide clip, so the mediator's callback
            // runs while the popup hides; for every other item it fires after the hide clip ends.
            if (item == PlayerItem.Badge)
            {
                PopUpCompleted.Dispatch();
                yield return StartCoroutine(animation.PlayAnimationRoutine(HideAnimation, true, () => _skipped));
            }
            else
            {
                yield return StartCoroutine(animation.PlayAnimationRoutine(HideAnimation, true, () => _skipped));
                PopUpCompleted.Dispatch();
            }

            HideAnimationCompleted.Dispatch();
        }

        void SetupPopupPanels(PopupMessageType messageType)
        {
            // NoBadgeToTrade and OutOf both use the out-of-item panel.
            if (messageType == PopupMessageType.Add)
            {
                outOfItemPanel.SetActive(false);
                addItemPanel.SetActive(true);
            }
            else
            {
                outOfItemPanel.SetActive(true);
                addItemPanel.SetActive(false);
            }
        }
    }

    public struct PlayerItemPopupConfig
    {
        public PlayerItem item;
        public PopupMessageType messageType;
        public int amount;
        public string productImageIconId;
        public bool skippable;

        /// <summary>
        /// productImageIconId uses a one-based index: Badge with itemOrderId 0 gives
        /// "icon_Badge_1", which the add config matches against the large sprite names.
        /// </summary>
        public static PlayerItemPopupConfig Get(PlayerItem item, PopupMessageType messageType, int amount, int itemOrderId = 0, bool skippable = false)
        {
            return new PlayerItemPopupConfig
                       {
                           item = item,
                           messageType = messageType,
                           amount = amount,
                           productImageIconId = string.Format("icon_{0}_{1}",item,itemOrderId+1),

                           skippable = skippable
                       };
        }
    }
}
