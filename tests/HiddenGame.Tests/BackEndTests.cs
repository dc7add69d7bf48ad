// The back end as the booted game reaches it on the server stand-in: player buckets, signatures, payments,
// tracking, error reports, server time and the signed config.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.InAppPurchase;
using Alsanor.Services;
using Alsanor.Services.ConfigService;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.Core.Network.SSL;
using Alsanor.Services.Core.Storage;
using LitJson;
using UnityEngine;
using UnityEngine.Java;
using Xunit;
using Version = Alsanor.HiddenGame.Util.Versioning.Version;

namespace HiddenGame.Tests
{
	public class BackEndTests
	{
		public BackEndTests()
		{
			World.Boot();
		}

		static string User
		{
			get { return SBS.Credentials.user_id; }
		}

		static JsonNode Bucket(string name)
		{
			return World.Admin("GET", "/_admin/kv/" + name + "/" + User);
		}

		static void SyncPlayer(int marker)
		{
			World.Get<Player>().TotalScenesPlayed = marker;
			World.Get<ForceSyncCurrentSaveStateSignal>().Dispatch();
			Assert.True(World.Until(() => (int)Bucket("playerstate")["data"]["TotalScenesPlayed"] == marker), "the player was not synced");
		}

		// The player the game syncs to its bucket reads back from there.
		[Fact]
		public void PlayerBucketIsSavedAndReadBack()
		{
			SyncPlayer(4711);
			Assert.Equal(2, (int)Bucket("playerstate")["format_version"]);
			SBS.ResetEtags();
			ISbsData read = SBS.KeyValueStore.ReadFromBucket("playerstate");
			Assert.Equal(2, read.FormatVersion);
			Assert.Equal(4711, JsonMapper.ToObject<Player>(read.Data).TotalScenesPlayed);
		}

		// Another device wrote the bucket since: the write is refused (412/428), the game's merge handler keeps its
		// own player and the write goes through with the server's ETag.
		[Fact]
		public void ConflictingBucketIsMergedWithTheLocalPlayerWinning()
		{
			SyncPlayer(100);
			World.Admin("PUT", "/_admin/kv/playerstate/" + User + "?format_version=2", "{\"TotalScenesPlayed\":1}");
			SyncPlayer(200);
			JsonNode[] log = World.Admin("GET", "/_admin/requests").AsArray().ToArray();
			int[] puts = log.Skip(Array.FindLastIndex(log, r => (string)r["method"] == "PUT" && ((string)r["url"]).StartsWith("/_admin/kv/playerstate/")))
				.Where(r => (string)r["method"] == "PUT" && (string)r["url"] == "/playerstate/" + User).Select(r => (int)r["status"]).ToArray();
			Assert.Contains(puts, status => status == 412 || status == 428);
			Assert.Contains(200, puts.SkipWhile(status => status != 412 && status != 428));
		}

		// A bucket read while the client holds its ETag answers "unchanged" (304, no data). Read in full, the client
		// refuses an answer whose signature does not match (changed on the way), and the stand-in refuses a request
		// signed with the wrong password.
		[Fact]
		public void SignatureChecksRefuseChangedAnswersAndWrongPasswords()
		{
			Assert.True(SBS.KeyValueStore.WriteJsonToBucket("probe", "{\"v\":\"genuine-0000\"}", 1, null));
			Assert.Null(SBS.KeyValueStore.ReadFromBucket("probe").Data);
			SBS.ResetEtags();
			Relay.Swap = new[] { "genuine-0000", "forged!-0000" };
			try
			{
				Assert.Contains("signature", Assert.Throws<SbsNetworkingRequestFailedException>(() => SBS.KeyValueStore.ReadFromBucket("probe")).Message);
			}
			finally
			{
				Relay.Swap = null;
			}
			Assert.Contains("genuine-0000", SBS.KeyValueStore.ReadFromBucket("probe").Data);

			SBS.ResetEtags();
			string password = SBS.Credentials.password;
			SBS.Credentials.password = "wrong" + password;
			try
			{
				Assert.Contains(": 401", Assert.Throws<SbsNetworkingRequestFailedException>(() => SBS.KeyValueStore.ReadFromBucket("probe")).Message);
			}
			finally
			{
				SBS.Credentials.password = password;
			}
		}

		// A paid purchase goes to validation: the stand-in refuses by default, so the purchase stays unconsumed and no
		// cash is granted; once a test lets it accept, the purchase is consumed and granted.
		[Fact]
		public void PaymentValidationIsRefusedByDefault()
		{
			string product = World.Get<IPaymentService>().ProductIds[0];
			Player player = World.Get<Player>();
			int cash = player.Cash;
			int failed = 0;
			Action<string, TransactionErrorCode> onFailed = (id, code) => failed++;
			World.Get<TransactionFailedSignal>().AddListener(onFailed);

			UnityBridge.NextPurchase = PurchaseOutcome.Paid;
			Store.GetStore().Purchase(product);
			Assert.True(World.Until(() => failed == 1), "the refused purchase did not fail");
			Assert.Equal("refused", (string)World.Admin("GET", "/_admin/payments")["payments"].AsArray().Last()["Answer"]);
			Assert.DoesNotContain(product, UnityBridge.Consumed);
			Assert.Equal(cash, player.Cash);

			World.Admin("POST", "/_test/payments/accept");
			try
			{
				UnityBridge.NextPurchase = PurchaseOutcome.Paid;
				Store.GetStore().Purchase(product);
				Assert.True(World.Until(() => player.Cash > cash), "the accepted purchase was not granted");
				Assert.Contains(product, UnityBridge.Consumed);
			}
			finally
			{
				World.Admin("POST", "/_test/payments/refuse");
				World.Get<TransactionFailedSignal>().RemoveListener(onFailed);
			}
		}

		// An event the game tracks arrives at the tracking server with its values, the device's and the game's
		// standard parameters.
		[Fact]
		public void TrackedEventArrives()
		{
			World.Get<ITrackingService>().TrackEvent("test_probe", "a b&c=d/ü", 42);
			JsonNode call = null;
			Assert.True(World.Until(() => (call = World.Admin("GET", "/_admin/tracking?call=event&type1=test_probe").AsArray().FirstOrDefault()) != null));
			JsonNode p = call["params"];
			Assert.Equal(new[] { "event", "a b&c=d/ü", "42", User, "Android" },
				new[] { (string)p["name"], (string)p["type2"], (string)p["type3"], (string)p["sbsid"], (string)p["pf"] });
			Assert.False(string.IsNullOrEmpty((string)p["uid"]));
			Assert.All(new[] { "eid", "game_lng", "ab", "lowram" }, key => Assert.NotNull(p[key]));
		}

		// An exception in a frame is reported to error analytics with the device and user, and the game counts the
		// crash (a crash marker).
		[Fact]
		public void ExceptionInAFrameIsReported()
		{
			int markers = Directory.GetFiles(AppConstants.CRASH_MARKER_DIR).Length;
			PlayerLoop.Post(() => throw new InvalidOperationException("error-probe"));
			JsonNode report = null;
			Assert.True(World.Until(() => (report = World.Admin("GET", "/_admin/errors?message=error-probe").AsArray().FirstOrDefault()["report"]) != null));
			Assert.EndsWith("InvalidOperationException", (string)report["errorClass"]);
			Assert.Equal(new[] { "error", "log_callback", SBS.Credentials.device_id, User },
				new[] { (string)report["severity"], (string)report["metaData"]["__SDK_EA_source"],
					(string)report["deviceId"], (string)report["userId"] });
			Assert.Contains(nameof(ExceptionInAFrameIsReported), (string)report["stackTrace"]);
			Assert.True(World.Until(() => Directory.GetFiles(AppConstants.CRASH_MARKER_DIR).Length > markers), "no crash marker");
		}

		// The game's clock is the time server's, not the device's.
		[Fact]
		public void TimeServiceReadsTheServerClock()
		{
			ITimeService time = World.Get<ITimeService>();
			World.Admin("POST", "/_test/time?offset=86400");
			try
			{
				time.UpdateAsync(10).AwaitAndThrowErrorIfHappened();
				Assert.True(time.IsValid);
				Assert.InRange((time.CurrentTime - DateTime.UtcNow.AddDays(1)).TotalSeconds, -5, 5);
			}
			finally
			{
				World.Admin("POST", "/_test/time?offset=0");
				time.UpdateAsync(10).Await();
			}
		}

		// A config from the CDN is taken when its signature verifies with the stand-in's public key; with the
		// placeholder key the game carries, the fetch is refused and the bundled configs stay.
		[Fact]
		public void FetchedConfigIsTakenOnlyWithAVerifiedSignature()
		{
			World.Admin("PUT", "/_admin/ab_config/test_probe", "{\"fetched\":true}");
			Func<string, SbsConfigService> service = key =>
			{
				SbsCore core = new SbsCore(SbsConstants.SBS_ENVIRONMENT_ID,
					new SbsBasePathStorage(Path.Combine(World.Dir, Guid.NewGuid().ToString("N")), new SbsFileStorage()), new SbsCertificateValidator());
				SbsConfigService configs = new SbsConfigService(core, Version.Load().ToString());
				configs.Init(key);
				Assert.False(configs.GetConfig("test_probe")["fetched"].AsBool);
				return configs;
			};

			SbsConfigService verified = service(((string)World.Admin("GET", "/_admin/config-public-key")).Trim());
			Assert.Equal(SbsConfigLoader.FetchResult.Success, verified.Fetch());
			Assert.True(verified.GetConfig("test_probe")["fetched"].AsBool);

			SbsConfigService placeholder = service(SbsConstants.SBS_CONFIG_PUBLIC_KEY);
			Assert.Contains("Validation Error", Assert.ThrowsAny<Exception>(() => placeholder.Fetch()).Message);
			Assert.False(placeholder.GetConfig("test_probe")["fetched"].AsBool);
		}
	}
}
