/*
 * Persistent MonoBehaviour that receives iOS native messages by method name and forwards each one
 * to its AppleStore, which Store.GetStore assigns. DontDestroyOnLoad keeps callbacks arriving
 * across scene loads.
 */
using UnityEngine;

namespace Alsanor.InAppPurchase {
public class AppleStoreBehaviour : MonoBehaviour {

	public AppleStore store;

	void Awake () {
		DontDestroyOnLoad(transform.gameObject);
	}

	public void ProductsLoaded (string productsIds) {
		store.ProductsLoaded(productsIds);
	}

	public void TransactionSucceeded (string transactionId) {
		store.TransactionSucceeded(transactionId);
	}

	public void TransactionDeferred (string productId) {
		store.TransactionDeferred(productId);
	}

	public void TransactionCancelled (string productId) {
		store.TransactionCancelled(productId);
	}

	public void TransactionFailed (string productIdAndErrorCode) {
		store.TransactionFailed(productIdAndErrorCode);
	}
}
}
