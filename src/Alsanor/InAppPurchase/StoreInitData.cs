/*
 * Input to initialize: product IDs, public key and app user name.
 */
namespace Alsanor.InAppPurchase {
	public class StoreInitData {
		public string[] productIds { get; set; }
		public string publicKey { get; set; }
		public string appUserName { get; set; }
	}
}
