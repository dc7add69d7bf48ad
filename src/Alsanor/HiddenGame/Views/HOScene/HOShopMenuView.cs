/*
 * Drives a popup that offers a single hint-token or super-hint-token shop entry and reports what
 * the player does with it. SetupShopMenuView styles the popup and ShowPopup plays the show
 * animation, and only once that ends are the close and buy handlers attached. A buy click
 * dispatches BuyItemSignal and detaches the buy handler. The caller then answers with
 * PlayBoughtAnimation, which closes the popup when the item view's animation completes, or with
 * ShowOutOfCash, which blocks input during its animation and then turns it back on. Closing
 * detaches all handlers, plays the hide animation, deactivates the object and dispatches
 * PopupClosedSignal.
 */
using System;
using System.Collections;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views.Common;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.HiddenGame.Views.HOScene
{
	public class HOShopMenuView : BaseView
	{
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private Text _outOfText;
        [SerializeField]
        private PointerListener _ContinueText;
        [SerializeField]
        private PointerListener _backgroundImage;
        [SerializeField]
        private ShopItemView _shopItemView;
        [SerializeField]
        private Sprite _hintIcon;
        [SerializeField]
        private Sprite _hintImage;
        [SerializeField]
        private Color _hintBannerColor;
        [SerializeField]
        private Sprite _superhintIcon;
        [SerializeField]
        private Sprite _superhintImage;
        [SerializeField]
        private Color _superhintBannerColor;

        [SerializeField]
        private AnimationClip _showAnimation;
        [SerializeField]
        private AnimationClip _hideAnimation;
        [SerializeField]
        private AnimationClip _outOufCashAnimation;
        private bool _interactionEnabled = false;
        public Signal<ShopEntry> BuyItemSignal = new Signal<ShopEntry>();
        public Signal PopupClosedSignal = new Signal();
		public Signal ShopItemPanelDisappearedSignal = new Signal();

        public void SetupShopMenuView(ShopEntry entry)
        {
            Sprite buttonImage;
            Color bannerColor;
            // Only HintToken gets the hint artwork and text, and every other item falls through to
            // the super-hint style.
            if (entry.playerItem == PlayerItem.HintToken)
            {
                buttonImage = _hintImage;
                bannerColor = _hintBannerColor;
                _icon.sprite = _hintIcon;
                _outOfText.text = Localization.GetText("hoscene.shopmenupanel.outof.hinttoken");
            }
            else
            {
                buttonImage = _superhintImage;
                bannerColor = _superhintBannerColor;
                _icon.sprite = _superhintIcon;
                _outOfText.text = Localization.GetText("hoscene.shopmenupanel.outof.superhinttoken");
            }
            _shopItemView.Setup(entry);
            // Passes the icon sprite chosen just above, so this call must stay after the branch.
            _shopItemView.SetupStyle(buttonImage, Color.white, bannerColor, _icon.sprite);
        }

        public void ShowPopup()
        {
            gameObject.SetActive(true);
            StartCoroutine(AnimationCoroutine(_showAnimation, ()=>
            {
                EnableInteraction();
            }));
        }

        /// <summary>
        /// True from the end of the show animation until a close or out-of-cash animation starts,
        /// and it stays true after a buy click even though the buy handler is gone by then.
        /// </summary>
        public bool InteractionEnabled
        {
            get { return _interactionEnabled; }
        }

        /// <summary>
        /// Adds the three handlers when status is true and removes them when it is false, so calls
        /// should alternate to keep each handler attached once.
        /// </summary>
        void EnableInteraction(bool status = true)
        {
            _interactionEnabled = status;
            if (status)
            {
                _ContinueText.onClick.AddListener(ClosePopup);
                _backgroundImage.onClick.AddListener(ClosePopup);
                _shopItemView.OnClick += HandleBuyAction;
            }
            else
            {
                _ContinueText.onClick.RemoveListener(ClosePopup);
                _backgroundImage.onClick.RemoveListener(ClosePopup);
                _shopItemView.OnClick -= HandleBuyAction;
            }
        }

        void HandleBuyAction(ShopEntry itemShopEntry)
        {
            // Detaches before dispatching so repeated clicks send one purchase request until
            // interaction is enabled again.
            _shopItemView.OnClick -= HandleBuyAction;
            BuyItemSignal.Dispatch(itemShopEntry);
        }

	    public void PlayBoughtAnimation()
	    {
            _shopItemView.PlayBoughtAnimation();
            // The handler removes itself when it runs, so each purchase closes the popup once.
            _shopItemView.AnimationCompleted += HandleBoughtAnimationCompleted;
	    }

        void HandleBoughtAnimationCompleted()
        {
            _shopItemView.AnimationCompleted -= HandleBoughtAnimationCompleted;
            ClosePopup();
        }

        /// <summary>
        /// The parameter lets this method be registered directly as a click listener, and the
        /// clicked listener is ignored.
        /// </summary>
        public void ClosePopup(PointerListener listener = null)
        {
            // Detaching first means clicks during the hide animation cannot start a second close
            // or a buy.
            EnableInteraction(false);
            StartCoroutine(AnimationCoroutine(_hideAnimation, HandleOnPopupClosed));
        }

        void HandleOnPopupClosed()
        {
            gameObject.SetActive(false);
            PopupClosedSignal.Dispatch();
        }

        /// <summary>
        /// Swaps the clip on the object's legacy Animation component and plays it; with no callback
        /// the coroutine ends right after starting, otherwise it polls once per frame until
        /// playback stops and then runs the callback.
        /// </summary>
        IEnumerator AnimationCoroutine(AnimationClip clip, Action callback = null)
        {
            animation.clip = clip;
            animation.Play();

            if(callback == null)
            {
                yield break;
            }

            while(animation.isPlaying)
            {
                yield return null;
            }

            callback();
        }

        public void ShowOutOfCash()
        {
            // Removing the handlers here keeps clicks out during the animation and clears them
            // before the callback adds them again.
            EnableInteraction(false);
            StartCoroutine(AnimationCoroutine(_outOufCashAnimation, ()=>
            {
                EnableInteraction();
            }));
        }

		public void OnShopItemPanelDisappeared()
		{
			ShopItemPanelDisappearedSignal.Dispatch();
		}

        /// <summary>
        /// Refreshes only the item's data and leaves the sprites, colours and out-of text as
        /// SetupShopMenuView set them.
        /// </summary>
        public void UpdateProductView(ShopEntry entry)
        {
            _shopItemView.Setup(entry);
        }
    }
}
