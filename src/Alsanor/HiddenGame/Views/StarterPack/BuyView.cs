/*
 * Fills the starter-pack purchase popup. It shows the pack's worth from the reference product's
 * price and the pack's own price on the OK button, both formatted in the product's currency, plus
 * a discount stamp. Each pack item then gets its matching item view and icons.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Util;
using Alsanor.InAppPurchase;

namespace Alsanor.HiddenGame.Views.StarterPack
{
	public class BuyView : AStarterPackView
	{
		[SerializeField]
		protected Text worthLabel;

		[SerializeField]
		protected Text buttonOkLabel;

		[SerializeField]
		protected Text bestPriceLabel;

		[SerializeField]
		protected StarterPackItemView[] itemsViews;

		[SerializeField]
		public Sprite[] largeItemIcons;

		[SerializeField]
		public Sprite[] smallItemIcons;

		public override void Setup(PackConfig packConfig)
		{
			worthLabel.text = Localization.GetFormattedText("starterpack.popupmain.total",
				GetCurrencyFormattedPrice(packConfig.referenceProduct));
			buttonOkLabel.text = Localization.GetFormattedText("starterpack.popupmain.button",
				GetCurrencyFormattedPrice(packConfig.product));
			bestPriceLabel.text = Localization.GetFormattedText("starterpack.popupmain.discountstamp",
				packConfig.DiscountPercentage + "%");

			// Pack items map by index onto itemsViews, so the pack must not have more items than
			// there are views.
			for (var i = 0; i < packConfig.items.Count; i++)
			{
				var entry = packConfig.items[i];
				var largeIcon = GetLargeItemIcon(entry.playerItem);
				var smallIcon = GetSmallItemIcon(entry.playerItem);
				itemsViews[i].Setup(entry, largeIcon, smallIcon);
			}
		}

		string GetCurrencyFormattedPrice(Product product)
		{
			return CurrencyTools.FormatCurrency(product.priceAmount, product.currencyCode);
		}

		Sprite GetLargeItemIcon(PlayerItem item)
		{
			// Picks the first sprite whose name contains the item's enum name, ignoring case; the
			// result is null when none matches, and the same matching is used for small icons.
			return largeItemIcons.FirstOrDefault(icon => icon.name.ContainsIgnoreCase(item.ToString()));
		}

		Sprite GetSmallItemIcon(PlayerItem item)
		{
			return smallItemIcons.FirstOrDefault(icon => icon.name.ContainsIgnoreCase(item.ToString()));
		}
	}
}
