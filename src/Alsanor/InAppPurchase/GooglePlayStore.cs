/*
 * Connects the shared store logic to Android through static calls on a Java bridge class, which
 * reports back through GooglePlayStoreBehaviour. PaymentSucceeded turns the purchase JSON into a
 * Transaction and runs the OnShouldFinishTransaction check. It asks the bridge to consume the
 * purchase only when that check passes. Success is reported separately through
 * TransactionSucceeded. Product data and query status are read from the bridge on demand.
 */
using Promises;
using SimpleJSON;
using UnityEngine;
using Alsanor.InAppPurchase;

namespace Alsanor.InAppPurchase {
public class GooglePlayStore : AbstractStore {

	/// <summary>
	/// Bridge status codes. setQueryState maps LessThanExpected, Success and PaymentIsDisabled
	/// directly, and any other value, NotInitialized and InProgress included, to Failed.
	/// </summary>
	enum QueryState {
		NotInitialized = -1,
		InProgress = 0,
		Success = 1,
		LessThanExpected = 2,
		PaymentIsDisabled = 3,
		Failed = 4
	}

	private const string TRANSACTION_ERROR_NOT_AVAILABLE="1";
	private const string TRANSACTION_ERROR_NOT_ALLOWED="2";

	/// <summary>
	/// Created when the store is constructed; every bridge call is a static method on this Java
	/// class.
	/// </summary>
	protected AndroidJavaClass androidNative = new AndroidJavaClass ("com.alsanor.androidstore.UnityBridge");

	public GooglePlayStore(string gameObjectName) : base(gameObjectName){
	}

	public void PaymentSucceeded (string purchaseJson) {
		Transaction transaction = getTransaction(purchaseJson);

		// A failed or rejected check becomes false, so the purchase is not consumed and
		// ValidationError is reported.
		OnShouldFinishTransaction(transaction).Rescue(error => false).QueueOnMainThread(result => {

			if (result) {
				androidNative.CallStatic("ConsumePurchase", transaction.productId);
			} else {
				OnTransactionFailed(transaction.productId, TransactionErrorCode.ValidationError);
			}
		});
	}

	public void TransactionSucceeded (string productId) {
		OnTransactionSucceeded(productId);
	}
		
	private Transaction getTransaction(string purchaseJson) {
		var transaction = new Transaction();
		JSONNode jsonData = JSON.Parse(purchaseJson);
		transaction.productId = jsonData["productId"];
		transaction.transactionId = jsonData["orderId"];
		// receiptInBase64 holds the raw purchase JSON as received, and the signature is fetched
		// from the bridge separately, not from that JSON.
		transaction.receiptInBase64 = purchaseJson;
		transaction.signature = androidNative.CallStatic<string> ("GetLastPurchaseSignature");
		transaction.storeId = StoreId.GooglePlayStore;
		return transaction;
	}

	public void TransactionCancelled (string productId) {
		OnTransactionCancelled(productId);
	}

	public void TransactionFailed (string productId) {
		// Only a product ID arrives, so the error code is always Unknown.
		OnTransactionFailed(productId, TransactionErrorCode.Unknown);
	}

	/// <summary>
	/// Unlike AppleStore, this neither sets _queryState nor clears _products before the bridge
	/// starts loading.
	/// </summary>
	protected override void initialize (StoreInitData data) {
		androidNative.CallStatic ("Initialize",
		 	data.productIds,
		 	_gameObjectName,
		 	data.publicKey
		 );
	}

	protected override void makePurchase (string productId) {
		androidNative.CallStatic ("MakePurchase",
		 	productId
		 );
	}

	protected override int getInternalQueryState () {
		return androidNative.CallStatic<int> ("GetProductQueryState");
	}

	protected override void setQueryState (int internalQueryState) {
		switch ((QueryState)internalQueryState) {
		case QueryState.LessThanExpected:
			_queryState = ProductQueryState.LessThanExpected;
			break;
		case QueryState.Success:
			_queryState = ProductQueryState.Success;
			break;
		case QueryState.PaymentIsDisabled: 
			_queryState = ProductQueryState.PaymentIsDisabled;
			break;
		default:
			_queryState = ProductQueryState.Failed;
			break;	
		}
	}

	protected override Product getProductForId (string productId) {	
		string jsonString = androidNative.CallStatic<string> ("GetProductData", productId);
		return productFromJsonString(jsonString);
	}

	private Product productFromJsonString(string jsonData) {
		JSONNode data = JSON.Parse(jsonData);
		var product = new Product();
		product.productId = data["productId"];
		product.title = data["title"];
		product.description = data["description"];
		product.priceText = data["price"];
		// Converts micros to units: 990000 becomes 0.99.
		product.priceAmount = data["price_amount_micros"].AsFloat/1000000f;
		product.currencyCode = data["price_currency_code"];
		return product;
	}
}
}
