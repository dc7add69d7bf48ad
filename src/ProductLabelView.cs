/*
 * Product amount label for a shop item: shows "+amount", optionally a gifted-amount text on a
 * coloured banner, and plays a bought animation. AnimationCompleted is raised once the clip stops
 * playing, and ShopItemView forwards it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;

public class ProductLabelView : MonoBehaviour
{
        /// <summary>
        /// Starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event Action AnimationCompleted = () => { };
        public const string GIFTED_TEXTKEY = "ItemShopScene.ShopItem.ProductLabel.GiftedText";
        public Text AmountText;
        public Text GiftedText;
        public Image Banner;
        public Image Icon;

        public void Setup(int amount, int gifted, Color textColor, Color bannerColor, Sprite icon)
        {
                AmountText.text = string.Format("+{0}", amount);
                Icon.sprite = icon;
                // The banner appears only when a gifted text is assigned and the gifted amount is
                // positive; otherwise both are hidden.
                if (GiftedText && gifted > 0)
                {
                        // The key is lowercased before lookup, and the gifted count fills the
                        // localized text.
                        GiftedText.text = string.Format(Localization.GetFormattedText(GIFTED_TEXTKEY.ToLower(), gifted.ToString()), new object[0]);
                        Banner.color = bannerColor;
                        GiftedText.gameObject.SetActive(true);
                        Banner.gameObject.SetActive(true);
                }
                else
                {
                        if (GiftedText) GiftedText.gameObject.SetActive(false);
                        Banner.gameObject.SetActive(false);
                }
        }

        public void PlayBoughtAnimation()
        {
                animation.Play();
                StartCoroutine(AnimationCoroutine());
        }

        private IEnumerator AnimationCoroutine()
        {
                // Polls once per frame until the default clip stops, then raises the event.
                while (animation.isPlaying)
                {
                        yield return null;
                }
                AnimationCompleted();
        }

}
