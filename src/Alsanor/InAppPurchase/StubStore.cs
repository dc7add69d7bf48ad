/*
 * Store used on platforms other than iOS and Android. It builds products from the requested IDs,
 * reports loading as finished at once, and treats every purchase as an immediate success without
 * any validation.
 */
using UnityEngine;
using Promises;

namespace Alsanor.InAppPurchase {
public class StubStore : AbstractStore {
	public StubStore(string gameObjectName) : base(gameObjectName) {
		Debug.Log ("StubStore - created");
	}

	protected override void initialize (StoreInitData data) {
		Debug.Log ("StubStore - initialized");
		_products = new Product[data.productIds.Length];

		for (int i = 0; i < data.productIds.Length; i++) {
			string item = data.productIds[i];

			Product product = new Product();
			product.productId = item;
			product.title = "Title" + item;
			product.description = "Description" + item;
			// Price follows the index: the product at index 2 gets priceAmount 2 and priceText
			// "$2". currencyCode stays null.
			product.priceAmount = i * 1.0f;
			product.priceText = "$" + i;


			_products[i] = product;
		}

		_queryState = ProductQueryState.Success;
		// Loading completes synchronously inside initialize.
		_productsLoadedEvent(_products, _queryState);

	}

	protected override void makePurchase (string productId) {
		Debug.Log ("StubStore - makePurchase");
		// Reports success at once, with no OnShouldFinishTransaction check.
		OnTransactionSucceeded(productId);
	}

	protected override int getInternalQueryState () {
		Debug.Log ("StubStore - getInternalQueryState");
		// Returns 0, which setQueryState ignores, always setting Success.
		return 0;
	}

	protected override void setQueryState (int internalQueryState) {
		Debug.Log ("StubStore - setQueryState");
		_queryState = ProductQueryState.Success;
	}

	protected override Product getProductForId (string productId) {
		Debug.Log ("StubStore - getProductForId");
		var product = new Product();
		product.productId = productId;
		product.title = "Title " + productId;
		product.description = "Description " + productId;
		product.priceAmount = 1.0f;
		product.priceText = "$1";

		return product;
	}
}
}
