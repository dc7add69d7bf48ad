/*
 * Bridges the shared store logic to iOS purchase code through native functions linked into the app
 * binary. Initialization passes the callback GameObject name and requests product data. Native
 * code then reports results by message, and AppleStoreBehaviour forwards each one to the public
 * Transaction* methods here. A successful transaction waits until the product query is no longer
 * in progress and is checked through OnShouldFinishTransaction. It is finished natively only when
 * that check passes. Every native call goes through a protected virtual wrapper, so a subclass can
 * replace the native side.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Promises;

namespace Alsanor.InAppPurchase {
public class AppleStore : AbstractStore {

	/// <summary>
	/// Raw status codes returned by productsLoadedStatus; setQueryState maps Success and
	/// LessThanExpected directly, and every other value, Error included, to Failed.
	/// </summary>
	enum QueryState {
		Success = 0,
		LessThanExpected = 1,
		Error = 2
	}

	/// <summary>
	/// Error codes that follow the '|' in the string given to TransactionFailed; any other code
	/// becomes Unknown.
	/// </summary>
	private const string TRANSACTION_ERROR_NOT_AVAILABLE="1";
	private const string TRANSACTION_ERROR_NOT_ALLOWED="2";

	/// <summary>
	/// Set by initialize and sent with every payment request.
	/// </summary>
	protected string _appUserName;

	/// <summary>
	/// "__Internal" binds to native functions statically linked into the iOS player rather than to
	/// a separate library.
	/// </summary>
	[DllImport("__Internal")]
	public static extern void setGameObjectName (string gameObjectName);

	[DllImport("__Internal")]
	public static extern bool canMakePayments ();

	[DllImport("__Internal")]
	public static extern void getProducts (string[] productIds, int count);

	[DllImport("__Internal")]
	public static extern void addPayment (string productId, int quantity, string appUserName);

	[DllImport("__Internal")]
	public static extern void finishTransaction (string transactionId);

	[DllImport("__Internal")]
	public static extern int productsLoadedStatus ();

	[DllImport("__Internal")]
	public static extern AppleProduct productForId (string productId);

	[DllImport("__Internal")]
	public static extern AppleTransaction transactionDataForId (string transactionId);

	/// <summary>
	/// canMakePaymentsNative is virtual and is called here, so an override runs before any subclass
	/// constructor body.
	/// </summary>
	public AppleStore(string gameObjectName) : base(gameObjectName) {
		if (!canMakePaymentsNative()) {
			_queryState = ProductQueryState.PaymentIsDisabled;
		}
	}

	public void TransactionSucceeded (string transactionId) {
		Promise.WithAction<bool>(() => {
			// Holds the transaction until the product query leaves InProgress, checking once per
			// second and blocking the thread that runs this action meanwhile.
			while (_queryState == ProductQueryState.InProgress) {
				Thread.Sleep(1000);
			}
			return true;
		}).Rescue(error => true).QueueOnMainThread(notImportant => {
			Transaction transaction = transactionDataForIdNative(transactionId);

			// A failed or rejected check becomes false, which leaves the native transaction
			// unfinished and reports ValidationError. On success the transaction is finished
			// before OnTransactionSucceeded is raised.
			OnShouldFinishTransaction(transaction).Rescue(error => false).QueueOnMainThread(result => {
				if (result) {
					finishTransactionNative(transactionId);
					OnTransactionSucceeded(transaction.productId);
				} else {
					OnTransactionFailed(transaction.productId, TransactionErrorCode.ValidationError);
				}
			});
		});
	}

	public void TransactionDeferred (string productId) {
		OnTransactionDeferred(productId);
	}

	public void TransactionCancelled (string productId) {
		OnTransactionCancelled(productId);
	}

	/// <summary>
	/// Expects "productId|code": for example "coins|2" reports coins with PaymentNotAllowed. A
	/// string without '|' makes parts[1] throw IndexOutOfRangeException.
	/// </summary>
	public void TransactionFailed (string productIdAndErrorCode) {
		string[] parts = productIdAndErrorCode.Split('|');
		TransactionErrorCode errorCode;
		if (parts[1].Equals(TRANSACTION_ERROR_NOT_AVAILABLE)) {
			errorCode = TransactionErrorCode.ProductNotAvailable;
		} else if (parts[1].Equals(TRANSACTION_ERROR_NOT_ALLOWED)) {
			errorCode = TransactionErrorCode.PaymentNotAllowed;
		} else {
			errorCode = TransactionErrorCode.Unknown;
		}
		OnTransactionFailed(parts[0], errorCode);
	}

	protected override void initialize (StoreInitData data) {
		// The callback name is sent before products are requested. _queryState is set to
		// InProgress and _products is cleared before the request, so TransactionSucceeded waits
		// for the answer.
		setGameObjectNameNative(_gameObjectName);
		_queryState = ProductQueryState.InProgress;
		_appUserName = data.appUserName;
		_products = null;
		getProductsNative(data.productIds, data.productIds.Length);
	}

	protected override void makePurchase (string productId) {
		// Quantity is always 1.
		addPaymentNative(productId, 1, _appUserName);
	}

	protected override int getInternalQueryState () {
		return productsLoadedStatusNative();
	}

	protected override void setQueryState (int internalQueryState) {
		switch ((QueryState)internalQueryState) {
		case QueryState.LessThanExpected:
			_queryState = ProductQueryState.LessThanExpected;
			break;
		case QueryState.Success:
			_queryState = ProductQueryState.Success;
			break;
		default:
			_queryState = ProductQueryState.Failed;
			break;
		}
	}

	protected override Product getProductForId (string productId) {
		return productForIdNative(productId);
	}

	protected virtual void setGameObjectNameNative (string gameObjectName) {
		setGameObjectName(gameObjectName);
	}

	protected virtual bool canMakePaymentsNative () {
		return canMakePayments();
	}

	protected virtual void getProductsNative (string[] productIds, int count) {
		getProducts(productIds, count);
	}

	protected virtual void addPaymentNative (string productId, int quantity, string appUserName) {
		addPayment(productId, quantity, appUserName);
	}

	protected virtual void finishTransactionNative (string transactionId) {
		finishTransaction(transactionId);
	}

	protected virtual int productsLoadedStatusNative () {
		return productsLoadedStatus();
	}

	/// <summary>
	/// Copies the native AppleProduct fields into a store-neutral Product.
	/// </summary>
	protected virtual Product productForIdNative (string productId) {
		AppleProduct appleProduct = productForId(productId);
		var product = new Product();
		product.productId = appleProduct.productId;
		product.title = appleProduct.title;
		product.description = appleProduct.description;
		product.priceAmount = appleProduct.priceAmount;
		product.priceText = appleProduct.priceText;
		product.currencyCode = appleProduct.currencyCode;
		return product;
	}

	protected virtual Transaction transactionDataForIdNative (string transactionId) {
		var transaction = new Transaction();
		AppleTransaction appleTransaction = transactionDataForId(transactionId);
		transaction.productId = appleTransaction.productId;
		transaction.transactionId = appleTransaction.transactionId;
		transaction.receiptInBase64 = appleTransaction.receiptInBase64;
		// signature is never set for Apple transactions and stays null.
		transaction.storeId = StoreId.AppleStore;
		return transaction;
	}
}
}
