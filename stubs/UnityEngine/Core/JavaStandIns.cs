// Stand-ins of the Java classes the game reaches through AndroidJavaClass/AndroidJavaObject (not the Java code).
// Each is registered under its Java class name; tests and the host read and set their public static state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.Java;

namespace UnityEngine
{
	internal static class JavaStandIns
	{
		static bool s_done;

		internal static void EnsureRegistered()
		{
			if (s_done)
			{
				return;
			}
			s_done = true;
			AndroidJavaStandIns.Register("com.unity3d.player.UnityPlayer", typeof(UnityPlayer));
			AndroidJavaStandIns.Register("android.app.Activity", typeof(Activity));
			AndroidJavaStandIns.Register("android.content.ContentResolver", typeof(ContentResolver));
			AndroidJavaStandIns.Register("android.provider.Settings$Secure", typeof(SettingsSecure));
			AndroidJavaStandIns.Register("com.cyvelio.game.immersivemode.ImmersiveModeEnabler", typeof(ImmersiveModeEnabler));
			AndroidJavaStandIns.Register("com.alsanor.agentalice.progressspinner.ProgressSpinner", typeof(ProgressSpinner));
			AndroidJavaStandIns.Register("com.alsanor.agentalice.fixoldandroid.FixOldAndroid", typeof(FixOldAndroid));
			AndroidJavaStandIns.Register("com.alsanor.agentalice.referrer.ReferralReceiver", typeof(ReferralReceiver));
			AndroidJavaStandIns.Register("net.alsanor.android.LowMemoryWarningService", typeof(LowMemoryWarningService));
			AndroidJavaStandIns.Register("com.alsanor.sbs.unity.device.utils.ProxySettings", typeof(ProxySettings));
			AndroidJavaStandIns.Register("com.alsanor.agentalice.movieplayer.MoviePlayer", typeof(MoviePlayer));
			AndroidJavaStandIns.Register("com.alsanor.androidstore.UnityBridge", typeof(UnityBridge));
		}
	}
}

namespace UnityEngine.Java
{
	public static class UnityPlayer
	{
		public static readonly Activity currentActivity = new Activity();

		public static void UnitySendMessage(string gameObject, string method, string message)
		{
			AndroidJavaStandIns.UnitySendMessage(gameObject, method, message);
		}
	}

	public sealed class Activity
	{
		readonly ContentResolver _resolver = new ContentResolver();

		public ContentResolver getContentResolver()
		{
			return _resolver;
		}

		public string getPackageName()
		{
			return Application.bundleIdentifier;
		}
	}

	public sealed class ContentResolver
	{
	}

	public static class SettingsSecure
	{
		public static string AndroidId = "";

		public static string getString(ContentResolver resolver, string name)
		{
			if (name != "android_id")
			{
				return null;
			}
			if (AndroidId.Length == 0)
			{
				ulong h = 14695981039346656037UL;
				foreach (char c in SystemInfo.deviceUniqueIdentifier)
				{
					h = (h ^ c) * 1099511628211UL;
				}
				AndroidId = h.ToString("x16");
			}
			return AndroidId;
		}
	}

	public static class ImmersiveModeEnabler
	{
		public static bool Enabled;
		public static int EnableCalls;

		public static void EnableImmersiveMode()
		{
			Enabled = true;
			EnableCalls++;
		}

		public static void DisableImmersiveMode()
		{
			Enabled = false;
		}
	}

	public static class ProgressSpinner
	{
		public static bool Visible;

		public static void ShowProgressSpinner()
		{
			Visible = true;
		}

		public static void HideProgressSpinner()
		{
			Visible = false;
		}
	}

	public static class FixOldAndroid
	{
		public static int Applied;

		public static void Fix()
		{
			Applied++;
		}
	}

	public static class ReferralReceiver
	{
		public static string Referrer = "";

		public static string GetReferrerString()
		{
			return Referrer;
		}
	}

	public static class LowMemoryWarningService
	{
		public static bool Started;
		public static int LowRamDevice;

		public static void start(Activity activity)
		{
			Started = true;
		}

		public static int isLowRamDevice()
		{
			return LowRamDevice;
		}

		public static void SendTrimMemory(int level)
		{
			AndroidJavaStandIns.UnitySendMessage("AndroidMemoryMonitor", "OnTrimMemory", level.ToString());
		}

		public static void SendLowMemory()
		{
			AndroidJavaStandIns.UnitySendMessage("AndroidMemoryMonitor", "OnLowMemory", "");
		}
	}

	public sealed class ProxySettings
	{
		public static string Host = "";
		public static int Port = -1;
		public static string ExclusionList = "";

		public ProxySettings(Activity activity)
		{
		}

		public string getHost()
		{
			return Host;
		}

		public int getPort()
		{
			return Port;
		}

		public string getExclusionList()
		{
			return ExclusionList;
		}
	}

	public static class MoviePlayer
	{
		public static float PlaySeconds = 2f;
		public static string LastPath;
		public static bool Playing;
		static int s_generation;

		public static void PlayMovie(string path, bool muted)
		{
			LastPath = path;
			Playing = true;
			int generation = ++s_generation;
			float end = Time.time + PlaySeconds;
			GameObject runner = new GameObject("MoviePlayer (native)");
			Object.DontDestroyOnLoad(runner);
			runner.AddComponent<MovieClock>().Init(() => Time.time >= end || generation != s_generation, () =>
			{
				if (generation == s_generation)
				{
					Finish();
				}
			});
		}

		public static void FinishNow()
		{
			s_generation++;
			Finish();
		}

		static void Finish()
		{
			Playing = false;
			foreach (MonoBehaviour mb in PlayerLoop.Behaviours())
			{
				if (mb.isActiveAndEnabled && Messages.Find(mb.GetType(), "OnMovieFinished").Length > 0)
				{
					MonoBehaviour target = mb;
					PlayerLoop.Post(() =>
					{
						if (target != null)
						{
							target.gameObject.SendMessage("OnMovieFinished", "", SendMessageOptions.DontRequireReceiver);
						}
					});
				}
			}
		}

		internal sealed class MovieClock : MonoBehaviour
		{
			Func<bool> _done;
			Action _then;

			internal void Init(Func<bool> done, Action then)
			{
				_done = done;
				_then = then;
			}

			void Update()
			{
				if (_done != null && _done())
				{
					_done = null;
					_then();
					Destroy(gameObject);
				}
			}
		}
	}

	public enum PurchaseOutcome
	{
		Cancelled,
		Failed,
		Paid
	}

	// The Google Play billing bridge. It answers unpaid: a purchase fails (or is cancelled) unless a test sets
	// NextPurchase = PurchaseOutcome.Paid before buying. Answers go to the game object named at Initialize by
	// UnitySendMessage (ProductsLoaded, PaymentSucceeded, TransactionSucceeded, TransactionCancelled, TransactionFailed).
	public static class UnityBridge
	{
		public sealed class ProductListing
		{
			public string Title;
			public string Description = "";
			public long PriceMicros = 990000;
			public string Currency = "EUR";
		}

		public static readonly Dictionary<string, ProductListing> Catalogue = new Dictionary<string, ProductListing>();
		public static int QueryState = 1;
		public static PurchaseOutcome DefaultOutcome = PurchaseOutcome.Failed;
		public static PurchaseOutcome? NextPurchase;
		public static readonly List<string> Consumed = new List<string>();
		public static readonly List<string> Purchases = new List<string>();
		public static string GameObjectName { get; private set; }
		public static string PublicKey { get; private set; }
		static string[] s_productIds = new string[0];
		static string s_lastSignature = "";
		static int s_orders;

		public static void Initialize(string[] productIds, string gameObjectName, string publicKey)
		{
			s_productIds = productIds ?? new string[0];
			GameObjectName = gameObjectName;
			PublicKey = publicKey;
			string available = QueryState == 1 || QueryState == 2 ? string.Join("|", s_productIds) : "";
			AndroidJavaStandIns.UnitySendMessage(gameObjectName, "ProductsLoaded", available);
		}

		public static int GetProductQueryState()
		{
			return QueryState;
		}

		public static string GetProductData(string productId)
		{
			ProductListing p;
			if (!Catalogue.TryGetValue(productId, out p))
			{
				p = new ProductListing { Title = productId };
			}
			decimal price = p.PriceMicros / 1000000m;
			return JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "productId", productId },
				{ "title", p.Title ?? productId },
				{ "description", p.Description },
				{ "price", price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + p.Currency },
				{ "price_amount_micros", p.PriceMicros },
				{ "price_currency_code", p.Currency }
			});
		}

		public static void MakePurchase(string productId)
		{
			PurchaseOutcome outcome = NextPurchase ?? DefaultOutcome;
			NextPurchase = null;
			if (outcome == PurchaseOutcome.Paid)
			{
				s_orders++;
				string json = JsonSerializer.Serialize(new Dictionary<string, object>
				{
					{ "orderId", "GPA.STANDIN-" + s_orders.ToString("D4") },
					{ "packageName", Application.bundleIdentifier },
					{ "productId", productId },
					{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
					{ "purchaseState", 0 },
					{ "purchaseToken", Guid.NewGuid().ToString("N") }
				});
				s_lastSignature = "";
				Purchases.Add(productId);
				AndroidJavaStandIns.UnitySendMessage(GameObjectName, "PaymentSucceeded", json);
			}
			else
			{
				AndroidJavaStandIns.UnitySendMessage(GameObjectName, outcome == PurchaseOutcome.Failed ? "TransactionFailed" : "TransactionCancelled", productId);
			}
		}

		public static string GetLastPurchaseSignature()
		{
			return s_lastSignature;
		}

		public static void ConsumePurchase(string productId)
		{
			Consumed.Add(productId);
			AndroidJavaStandIns.UnitySendMessage(GameObjectName, "TransactionSucceeded", productId);
		}
	}
}
