/*
 * Purchase record handed to OnShouldFinishTransaction, tagged with the store it came from.
 */
namespace Alsanor.InAppPurchase {
	public class Transaction {
		public StoreId storeId;
		public string transactionId;
		public string productId;
		public string receiptInBase64;
		public string signature;
	}
}
