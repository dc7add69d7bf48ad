/*
 * Builds the shop catalogue from JSON config and connects it to the in-app store. UpdateConfig
 * parses the catalogue, numbers its entries, rebuilds ProductIds from cash and pack entries and
 * then signals the store to reinitialise. Init, which runs after injection, routes store events to
 * signals and to the two handlers here. When the store reports products, they are attached to
 * matching cash and pack entries, and on full success they are also cached to a file. Each
 * purchase is validated by its receipt: the store gets an answer at once, and server errors start
 * a background retry every 15 seconds. All getters read the shared _config, so UpdateConfig must
 * have run before any of them is called.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Promises;
using UnityEngine;
using LitJson;
using Alsanor.Services;
using Alsanor.Services.Utilities;
using Alsanor.Services.Payment;
using static Alsanor.Services.SBS;
using Alsanor.Services.ErrorAnalytics;
using Log = Alsanor.Services.ErrorAnalytics.Log;
using Alsanor.InAppPurchase;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Progress;


namespace Alsanor.HiddenGame.Service.Configuration {
	public class PaymentService : IConfigHolder, IPaymentService {

        /// <summary>
        /// Root object of the config JSON; UpdateConfig keeps only its shopConfiguration.
        /// </summary>
        public class ShopConfigContainer
        {
            public ShopConfiguration shopConfiguration;
        }

        public class ShopConfiguration
        {
            public List<ShopEntry> hints;
            public List<ShopEntry> energy;
            public List<ShopEntry> cash;
            public List<ShopEntry> hoScene;
            public List<ShopEntry> energyBarExtension;
            public List<PackConfig> packs;

            /// <summary>
            /// Gives each entry its zero-based position as itemOrderId, counted separately per
            /// list; hoScene and packs are not numbered. Every list walked here must be non-null.
            /// </summary>
            public void Setup()
            {
                for (int ci = 0; ci < cash.Count; ++ci)
                {
                    cash[ci].itemOrderId = ci;
                }

                for (int ei = 0; ei < energy.Count; ++ei)
                {
                    energy[ei].itemOrderId = ei;
                }

                for (int bi = 0; bi < energyBarExtension.Count; ++bi)
                {
                    energyBarExtension[bi].itemOrderId = bi;
                }

                // Hints are numbered in two independent sequences, one for SuperHintToken entries
                // and one for all others, so entries [SuperHintToken, other, SuperHintToken] get
                // 0, 0 and 1.
                int superHintCount = 0;
                int batHintCount = 0;
                for (int hi = 0; hi < hints.Count; ++hi)
                {
                    var shopEntry = hints[hi];
                    if (hints[hi].playerItem == PlayerItem.SuperHintToken)
                    {
                        shopEntry.itemOrderId = superHintCount++;
                    }
                    else
                    {
                        shopEntry.itemOrderId = batHintCount++;
                    }
                }
            }
        }
        
		const float VALIDATION_RETRY_DELAY_IN_SECONDS = 15f; //in seconds

        /// <summary>
        /// readonly rather than const because persistentDataPath is only known at run time.
        /// </summary>
        readonly string CACHE_FILE_NAME = Application.persistentDataPath + "/cachedProducts.json";
		ShopConfiguration _config;
		/// <summary>
		/// Starts as an empty array, not null, so ProductIds can be enumerated before any config
		/// arrives.
		/// </summary>
		string[] _productIds = new string[0];
	
        public PaymentService() {
        }

        #region Dependency Injections

        [Inject]
        public PurchaseSignal PurchaseSignal { get; set; }
		[Inject]
		public TransactionFailedSignal TransactionFailedSignal { get; set; }
		[Inject]
		public TransactionDeferredSignal TransactionDeferredSignal { get; set; }
		[Inject]
		public TransactionCancelledSignal TransactionCancelledSignal { get; set; }
		[Inject]
        public ReinitializeStoreSignal ReinitializeStoreSignal { get; set; }
		[Inject]
		public StoreProductsLoadedSignal StoreProductsLoadedSignal { get; set; }
		[Inject]
		public LoadStoreProductsFailedSignal LoadStoreProductsFailedSignal { get; set; }

        [Inject]
        public ITrackingService TrackingService { get; set; }

		[Inject]
		public FeatureABTestConfigManager FeatureABTestConfigManager { get; set; }

        #endregion

				#region Construct & Distruct, IConfigHolder, MainModel

		public string[] ProductIds { get { return _productIds; } }

		/// <summary>
		/// Marked PostConstruct so the injected signals are available when the store callbacks are
		/// assigned; each assignment replaces any handler the store held before.
		/// </summary>
		[PostConstruct]
		public void Init() {
			var store = Store.GetStore();
			
			store.TransactionSucceededEvent = PurchaseSignal.Dispatch;
			store.TransactionFailedEvent = TransactionFailedSignal.Dispatch;
			store.TransactionDeferredEvent = TransactionDeferredSignal.Dispatch;
			store.TransactionCancelledEvent = TransactionCancelledSignal.Dispatch;
			store.ProductsLoadedEvent = CheckUpdateProducts;
			// The store's finish decision is routed to OnTransactionValidation, whose promise
			// resolves to true except on a definite validation failure.
			store.ShouldFinishTransactionEvent = OnTransactionValidation;
		}

		public void UpdateConfig(string json) {
            // Replaces the whole catalogue; Setup must run before anything reads itemOrderId.
            _config = JsonMapper.ToObject<ShopConfigContainer>(json).shopConfiguration;
            _config.Setup();
			// Product ids are the cash ids plus the pack ids; Union drops duplicates, so an id
			// found in both lists appears once. Packs are optional in the config.
			_productIds = _config.cash.Select(entry => entry.id).ToArray();
			if (_config.packs != null)
				_productIds = _productIds.Union(_config.packs.Select(entry => entry.id)).ToArray();
			// Dispatched only after ProductIds is rebuilt, so listeners see the new id set.
			ReinitializeStoreSignal.Dispatch();
		}

        #endregion


        #region Validate transaction

        /// <summary>
        /// Tracking data is collected before the promise is created, using the purchase entry that
        /// matches the transaction's product id. The action then checks the receipt and signature
        /// and yields Success, Failure or Error.
        /// </summary>
        private Promise<PaymentValidationResult> PaymentValidationPromiseFromTransaction(Transaction transaction) 
		{
			Dictionary<string, string> trackingDict = TrackingService.GetPaymentTrackingData(GetPurchase(transaction.productId));
			Promise<PaymentValidationResult> promise = Promise.WithAction(
				() => {
					return PaymentValidation.ValidateGooglePlayReceipt(transaction.receiptInBase64, transaction.signature, trackingDict);
				}
			);

			return promise;
		}

		/// <summary>
		/// Waits 15 seconds and validates again. Success or Failure ends the chain, and Failure
		/// only logs a warning with the product and the retry count. An Error result or a rejected
		/// promise schedules another attempt with the count raised by one. No limit on attempts
		/// appears here, so continued errors keep the chain running. Its outcome never changes the
		/// answer already given to the store.
		/// </summary>
		private IEnumerator RetryValidateTransactionAfterServerErrorRoutine(Transaction transaction, int numberOfRetries) 
		{
			yield return new WaitForSeconds(VALIDATION_RETRY_DELAY_IN_SECONDS);

			var promise = PaymentValidationPromiseFromTransaction(transaction);
			promise.QueueOnMainThread(
				obj => {
					PaymentValidationResult res = (PaymentValidationResult)obj;
					switch (res)
					{		
						case PaymentValidationResult.Success:
							AlsanorDebug.Trace("PAYMENT : PURCHASE VALIDATION SUCCESS " + transaction.productId + " after " + numberOfRetries + " retries");                   
							break;
						case PaymentValidationResult.Failure:
							string message = "Player purchase was flagged invalid after retry.";
							Dictionary<string, object> parameters = new Dictionary<string, object>();
							parameters.Add("Product", transaction.productId);
							parameters.Add("retry count", numberOfRetries);
							Log.Warning(message, null, parameters);
							break;
                    	case PaymentValidationResult.Error:
							AlsanorDebug.Trace("PAYMENT : PURCHASE VALIDATION ERROR " + transaction.productId + " after " + numberOfRetries + " retries");
							RetryValidateTransactionAfterServerError(transaction, numberOfRetries + 1);
                    		break;
					}
				},
				error => {
					AlsanorDebug.Trace("PAYMENT : PURCHASE VALIDATION ERROR " + error + " for " + transaction.productId + " after " + numberOfRetries + " retries");
					RetryValidateTransactionAfterServerError(transaction, numberOfRetries + 1);
				}
			);
			yield return true;
		}

		/// <summary>
		/// Runs the retry routine as a coroutine-backed promise; the promise is not kept, so
		/// callers fire and forget.
		/// </summary>
		private void RetryValidateTransactionAfterServerError(Transaction transaction, int numberOfRetries) 
		{
			Promise.WithCoroutine<bool>(() => RetryValidateTransactionAfterServerErrorRoutine(transaction, numberOfRetries));
		}
		#endregion
		
		#region Interface implement
		/// <summary>
		/// Only a Failure result gives false. Success gives true, and an Error result or a rejected
		/// promise also gives true while a background retry starts with count 0. So the store is
		/// told true whenever the validation server could not give an answer.
		/// </summary>
		private Promise<bool> OnTransactionValidation(Transaction transaction)
		{	
			AlsanorDebug.Trace("PAYMENT : STARTING PURCHASE VALIDATION " + transaction.productId);
			Deferred<bool> deferedObject = new Deferred<bool>();

			var promise = PaymentValidationPromiseFromTransaction(transaction);
			promise.QueueOnMainThread(
				obj => {
					var result = (PaymentValidationResult)obj;
					bool validationResult = true;
					switch (result)
					{		
						case PaymentValidationResult.Success:
							AlsanorDebug.Trace("PAYMENT : PURCHASE VALIDATION SUCCCESS " + transaction.productId);
							break;
						case PaymentValidationResult.Failure:
							AlsanorDebug.Trace("PAYMENT : PURCHASE VALIDATION FAILURE " + transaction.productId);
							validationResult = false;
							break;
                    	case PaymentValidationResult.Error:
							AlsanorDebug.Trace("PAYMENT : PURCHASE VALIDATION ERROR (1) " + transaction.productId);
							RetryValidateTransactionAfterServerError(transaction, 0);
							break;
					}
					// Fulfilled after every result branch, so the returned promise settles once
					// the validation promise resolves.
					deferedObject.Fulfill(validationResult);
				},
				error => 
				{
					AlsanorDebug.Trace("PAYMENT : PURCHASE VALIDATION ERROR (2) " + transaction.productId);
					RetryValidateTransactionAfterServerError(transaction, 0);
					deferedObject.Fulfill(true);
				}                
			);

			return deferedObject.promise;
		}

        /// <summary>
        /// A null product array is treated as empty. InProgress is ignored. Success attaches the
        /// products and caches them. LessThanExpected logs the configured cash ids next to the
        /// returned ids, then attaches what came back without caching it. Failed and
        /// PaymentIsDisabled clear the cash products and signal failure.
        /// </summary>
        private void CheckUpdateProducts(Product[] passedProducts, ProductQueryState productQueryState)
        {
            var products = passedProducts ?? new Product[0];

            switch (productQueryState)
            {
                case ProductQueryState.InProgress:
                    break;
                case ProductQueryState.Success:
                    DoUpdateProducts(products);
                    CacheProducts(products);
                    break;
                case ProductQueryState.LessThanExpected:
                    // For example, with five cash ids configured and three returned, the log lists
                    // both sets, and the two unmatched cash entries get a null product in
                    // DoUpdateProducts.
                    string message = string.Format("ProductQueryState.LessThanExpected: Store returned {0} products", products.Length);
                    var parameters = new Dictionary<string, object>();
                    parameters.Add("products in configuration", AlsanorDebug.EnumerableToString(_config.cash.Select((ShopEntry se) => se != null ? se.id : "NULL ID")));
                    parameters.Add("products from store", AlsanorDebug.EnumerableToString(products.Select((Product p) => p != null ? p.productId : "NULL PRODUCT ID")));
                    Log.Warning(message, null, parameters);
                    DoUpdateProducts(products);
                    break;
                case ProductQueryState.Failed:
                    FailUpdateProducts();
                    break;
                case ProductQueryState.PaymentIsDisabled:
                    FailUpdateProducts();
                    break;
            }
        }

        /// <summary>
        /// Matches on productId; an entry with no matching product is set to null, so products from
        /// an earlier load are dropped. Packs get both their own product and a referenceProduct
        /// matched on realValue.
        /// </summary>
        private void DoUpdateProducts(Product[] products) {
			_config.cash.ForEach(entry => entry.product = products.FirstOrDefault(p => p.productId == entry.id));
			if (_config.packs != null)
			{
				_config.packs.ForEach(entry => entry.product = products.FirstOrDefault(p => p.productId == entry.id));
				_config.packs.ForEach(entry => entry.referenceProduct = products.FirstOrDefault(p => p.productId == entry.realValue));
			}
			StoreProductsLoadedSignal.Dispatch();
		}

        private void CacheProducts(Product[] products)
        {
            // Called only after a fully successful query, so the cache holds complete product
            // sets.
            RetryIO.WriteAllText(CACHE_FILE_NAME, JsonMapper.ToJson(products));
        }

        /// <summary>
        /// Any read or parse failure, such as a missing file or malformed JSON, returns an empty
        /// array instead of throwing.
        /// </summary>
        public Product[] LoadCachedProducts()
        {
            try
            {
                string contents = RetryIO.ReadAllText(CACHE_FILE_NAME);

                return JsonMapper.ToObject<Product[]>(contents);
            }
            catch
            {
                return new Product[0];
            }
        }

        /// <summary>
        /// Only cash entries are cleared; pack products keep whatever the last successful load set.
        /// </summary>
        private void FailUpdateProducts() {
			_config.cash.ForEach(entry => entry.product = null);
			LoadStoreProductsFailedSignal.Dispatch();
		}
		#endregion


		#region IPaymentService
		/// <summary>
		/// Builds a new list on each call: cash entries followed by packs, viewed as ShopEntry. A
		/// null packs list counts as empty, and Union drops entries that compare equal.
		/// </summary>
		public List<ShopEntry> GetIAPs() {
			return _config.cash.Union((_config.packs ?? new List<PackConfig>()).Select(p=>(ShopEntry)p)).ToList();
		}

		/// <summary>
		/// Searches both cash and packs; returns null when no entry has the id.
		/// </summary>
		public ShopEntry GetPurchase(string productId) {
			return GetIAPs().Find(e => e.id == productId);
		}

		/// <summary>
		/// Returns the first hoScene entry for the item, or null if there is none.
		/// </summary>
		public ShopEntry GetHOSceneItem(PlayerItem playerItem) {
			return _config.hoScene.Find(e => e.playerItem == playerItem);
		}

		public List<ShopEntry> GetHints() {
			return _config.hints.Where(e => e.IsValid).ToList();
		}

		/// <summary>
		/// With daily rewards enabled, every energy bar extension entry is appended without the
		/// IsValid filter that normal energy entries go through.
		/// </summary>
		public List<ShopEntry> GetEnergy() {
			var config = _config.energy.Where(e=>e.IsValid);
			if (FeatureABTestConfigManager.FeatureABConfig.dailyRewardsEnabled)
			{
				config = config.Concat(_config.energyBarExtension);
			}

			return config.ToList();
		}

		/// <summary>
		/// Returns the live config list, so changes to it change the catalogue; GetValidPurchases
		/// returns a filtered copy instead.
		/// </summary>
		public List<ShopEntry> GetPurchases() {
			return _config.cash;
		}

        public List<ShopEntry> GetValidPurchases()
        {
            return _config.cash.Where(e => e.IsValid && e.isAvailable).ToList();
        }

		/// <summary>
		/// Returns null when the config has no packs.
		/// </summary>
		public List<PackConfig> GetPacks() {
			return _config.packs;
		} 
		#endregion
	}
}
