/*
 * Shop configuration filled from JSON through UpdateConfig. It lists product ids and looks up shop
 * entries by product id or player item. It returns hint, energy, all and valid purchase lists,
 * gives the configured packs, and loads cached store products.
 */
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.Player.Progress;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.InAppPurchase;
using Alsanor.HiddenGame.Model.Player.Setting;

namespace Alsanor.HiddenGame.Service.Configuration
{
    /// <summary>
    /// Config for ShopEntry Items
    /// </summary>
    public interface IPaymentService : IConfigHolder {
		string[] ProductIds { get; }

        ShopEntry GetPurchase(string productId);

        ShopEntry GetHOSceneItem(PlayerItem playerItem);

        List<ShopEntry> GetHints();

        List<ShopEntry> GetEnergy();

        List<ShopEntry> GetPurchases();

		List<ShopEntry> GetValidPurchases();

        List<PackConfig> GetPacks();

        Product[] LoadCachedProducts();
    }
}
