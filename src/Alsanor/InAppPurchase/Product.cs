/*
 * Store-neutral product data that AppleStore, GooglePlayStore and StubStore fill from their own
 * sources.
 */
namespace Alsanor.InAppPurchase {
	public class Product {
		public string productId;
		public string title;
		public string description;
		public float priceAmount;
		public string currencyCode;
		public string priceText;
	}
}
