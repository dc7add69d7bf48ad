/*
 * Store abstraction: Setup initialises the store and Purchase starts a buy. Results come back
 * through set-only handlers for product loading, approval to finish a transaction, success,
 * deferral, cancellation and failure.
 */
using Promises;

namespace Alsanor.InAppPurchase {

	/// <summary>
	/// Apple product details, including a numeric price, its currency code and its display text.
	/// </summary>
	public struct AppleProduct {
		public string productId;
		public string title;
		public string description;
		public float priceAmount;
		public string currencyCode;
		public string priceText;
	}

	public delegate void ProductsLoadedEventHandler(Product[] products, ProductQueryState state);
	/// <summary>
	/// Returns a promise of bool, so the handler decides asynchronously whether the store finishes
	/// the transaction.
	/// </summary>
	public delegate Promise<bool> ShouldFinishTransactionEventEventHandler(Transaction transaction);
	public delegate void TransactionSucceededEventHandler(string productId);
	public delegate void TransactionDeferredEventHandler(string productId);
	public delegate void TransactionCancelledEventHandler(string productId);
	public delegate void TransactionFailedEventHandler(string productId, TransactionErrorCode errorCode);

	public interface IStore {
		ProductsLoadedEventHandler ProductsLoadedEvent {
			set;
		}

		ShouldFinishTransactionEventEventHandler ShouldFinishTransactionEvent {
			set;
		}

		TransactionSucceededEventHandler TransactionSucceededEvent {
			set;
		}

		TransactionDeferredEventHandler TransactionDeferredEvent {
			set;
		}

		TransactionCancelledEventHandler TransactionCancelledEvent {
			set;
		}

		TransactionFailedEventHandler TransactionFailedEvent {
			set;
		}

		void Setup(StoreInitData data);

		void Purchase(string productId);

		/// <summary>
		/// The loaded products and the state of the query, available to read alongside the loaded
		/// event.
		/// </summary>
		Product[] products { get; }

		ProductQueryState queryState { get; }
	}
}
