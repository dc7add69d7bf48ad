/*
 * Describes shop items and timed packs read from JSON, with a consistency check on each entry and
 * a derived discount for packs.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.InAppPurchase;

namespace Alsanor.HiddenGame.Service.Configuration
{
	public class ShopEntry
	{
		public string id;
		public string uniqueItemIdentifier;
		public int amount;
		public int gifted;
		public PlayerItem playerItem = PlayerItem.None;
		public int price;
		public string realValue;
		public bool mostPopular;
		public bool bestDeal;
		public Product product;
	    public bool isAvailable = true;

        /// <summary>
        /// Ignored by JSON in both directions.
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
	    public int itemOrderId;

        public bool IsValid
        {
            get
            {
                // Valid when an item is set and id and product are either both present or both
                // absent; for example, id "x" with a null product fails.
                return playerItem != PlayerItem.None && (String.IsNullOrEmpty(id) == object.Equals(product, null));
            }
        }

        public bool IsPurchase
        {
            get
            {
                return !String.IsNullOrEmpty(id);
            }
        }
	}

	public class PackConfig : ShopEntry
	{
		public Product referenceProduct;
		public string triggerPoints;
		public int durationInHours;
		/// <summary>
		/// -1 means no fixed discount, so DiscountPercentage computes one instead.
		/// </summary>
		public int discount = -1;
		public List<ShopEntry> items;

		public int DiscountPercentage
		{
			get
			{
				if (discount == -1)
				{
					// Derived from the pack's price relative to referenceProduct's price,
					// truncated toward zero by the int cast; needs both products set.
					return (int) ((1f - product.priceAmount/referenceProduct.priceAmount) * 100f);
				}

				return discount;
			}
		}
	}
}
