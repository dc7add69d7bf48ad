/*
 * Declares shop and in-app purchase signals: buying a ShopEntry and its success with a bool,
 * transaction outcomes keyed by a string, and store setup and product-loading events with no
 * payload.
 */
using Alsanor.HiddenGame.Service.Configuration;

using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Controller
{
	public class BuyItemsSignal : Signal<ShopEntry>
	{
	}
	
	public class BuyItemsSuccessSignal : Signal<ShopEntry, bool>
	{
	}
	
	public class PurchaseSignal : Signal<string>
	{
		
	}
	public class TransactionSucceededSignal : Signal<string>
	{
		
	}
	/// <summary>
	/// Unlike the other transaction outcomes, a failure also carries an
	/// InAppPurchase.TransactionErrorCode next to the string.
	/// </summary>
	public class TransactionFailedSignal : Signal<string, InAppPurchase.TransactionErrorCode>
	{
		
	}
	public class TransactionDeferredSignal : Signal<string>
	{
		
	}
	public class TransactionCancelledSignal : Signal<string>
	{
	}
	
	public class ReinitializeStoreSignal : Signal
	{
		
	}
	public class StoreProductsLoadedSignal : Signal
	{
		
	}
	public class LoadStoreProductsFailedSignal : Signal
	{
		
	}

	public class CloseShopSignal : Signal
	{
	}
}
