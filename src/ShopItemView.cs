/*
 * Shop item card: Setup fills the price button for the entry, SetupStyle applies image and label
 * colours, and StartAnimations shows the most popular or best deal badge. Handlers are removed
 * before being added so pooled reuse never stacks them, and Reset detaches the click handler when
 * the item is released.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.UguiExtensions.Localization;

public class ShopItemView : BaseShopItemView
{
		/// <summary>
		/// Raised when the label's bought animation ends.
		/// </summary>
		public event Action AnimationCompleted = () => { };

		[SerializeField] private Image _image;
		[SerializeField] private Button _buyButton;
		[SerializeField] private Image _cashIcon;
		[SerializeField] private ProductLabelView ProductLabel;
		[SerializeField] private Animation _bestPriceAnimation;

		/// <summary>
		/// Must run after Setup, since the label reads Entry; the AnimationCompleted
		/// forwarder is attached once no matter how often it is called.
		/// </summary>
		public void SetupStyle(Sprite image, Color textColor, Color bannerColor, Sprite icon)
		{
				ProductLabel.Setup(Entry.amount, Entry.gifted, textColor, bannerColor, icon);
				ProductLabel.AnimationCompleted -= HandleLabelAnimationCompleted;
				ProductLabel.AnimationCompleted += HandleLabelAnimationCompleted;
				_image.sprite = image;
		}

		private void HandleLabelAnimationCompleted()
		{
				AnimationCompleted();
		}

		public override void Setup(ShopEntry entry)
		{
				base.Setup(entry);
				// Non-purchase entries show a numeric price with the cash icon; purchases show the
				// product's price text without it.
				if (!entry.IsPurchase)
				{
						_buyButton.GetComponentsInChildren<Text>(true).First().text = Entry.price.ToString();
						_cashIcon.gameObject.SetActive(true);
				}
				else
				{
						_buyButton.SetText(Entry.product.priceText);
						_cashIcon.gameObject.SetActive(false);
				}

				// The badge stays hidden until StartAnimations, which runs when loading ends.
				_bestPriceAnimation.gameObject.SetActive(false);

				_buyButton.onClick.RemoveListener(HandleClick);
				_buyButton.onClick.AddListener(HandleClick);
		}

		public override void StartAnimations()
		{
				// Most popular takes precedence when both flags are set.
				if (Entry.mostPopular)
				{
						_bestPriceAnimation.gameObject.SetActive(true);
						_bestPriceAnimation.GetComponentInChildren<Text>().text = Localization.GetText("itemshopscene.shopitem.productlabel.mostpopular", true);
						_bestPriceAnimation.Play();
				}
				else if (Entry.bestDeal)
				{
						_bestPriceAnimation.gameObject.SetActive(true);
						_bestPriceAnimation.GetComponentInChildren<Text>().text = Localization.GetText("itemshopscene.shopitem.productlabel.bestdeal", true);
						_bestPriceAnimation.Play();
				}
		}

		public override void Reset()
		{
				base.Reset();
				_buyButton.onClick.RemoveListener(HandleClick);
		}

		public void PlayBoughtAnimation()
		{
				// Its end reaches AnimationCompleted through the forwarder attached in SetupStyle.
				ProductLabel.PlayBoughtAnimation();
		}

}
