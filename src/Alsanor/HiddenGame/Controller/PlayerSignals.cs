/*
 * Declares player UI signals for the trailer, running out of an item, the item popup, and the item
 * shop. The popup show and setup signals pass a PlayerItemPopupConfig with an Action. Shop setup
 * adds a ShopEntry to the ItemShopProductCategory.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;

using strange.extensions.signal.impl;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using System;

namespace Alsanor.HiddenGame.Controller
{
	public class ShowTrailerSignal : Signal
	{
	}
	
	public class ShowOutOfItemSignal : Signal<PlayerItem>
	{
	}
	
	/// <summary>
	/// The Action is handed to listeners unchanged; this type neither invokes nor stores it.
	/// </summary>
	public class ShowPlayerItemPopupSignal : Signal<PlayerItemPopupConfig, Action>
	{
	}
	
	public class SetupPlayerItemPopupViewSignal : Signal<PlayerItemPopupConfig, Action>
	{
	}
	
	public class HidePlayerItemPopupSignal : Signal
	{
	}
	
	public class PlayerItemPoupSkippedSignal : Signal
	{
	}
	
	public class ShowItemShopSignal : Signal<ItemShopProductCategory>
	{
	}
	
	public class SetupItemShopSignal : Signal<ItemShopProductCategory, ShopEntry>
	{
	}
}
