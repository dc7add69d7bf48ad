// The back end as the booted game reaches it on the server stand-in: player buckets, signatures, payments,
// tracking, error reports, server time and the signed config.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.CDNService;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Setup;
using Alsanor.InAppPurchase;
using Alsanor.Services;
using Alsanor.Services.ConfigService;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.Core.Network.SSL;
using Alsanor.Services.Core.Storage;
using Alsanor.Services.Utilities;
using LitJson;
using strange.extensions.context.impl;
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
			World.Until(() => false, 0.3); // the game takes in the answer (its ETag) after the server stored it
		}

		// The requests the stand-in answered after the one numbered since.
		static JsonNode[] Requests(int since = 0)
		{
			return World.Admin("GET", "/_admin/requests?since=" + since).AsArray().ToArray();
		}

		static int LastRequest()
		{
			return (int)Requests().Last()["seq"];
		}

		// What a person sees below a path (the host's tree command).
		static string Screen(string path)
		{
			StringWriter screen = new StringWriter();
			HiddenHost.Program.Execute("tree " + path, screen);
			return screen.ToString();
		}

		// Until the configs the game fetched from the stand-in are applied as the main menu applies them.
		static bool FetchAndApplyConfigsUntil(Func<bool> applied)
		{
			World.Get<IConfigService>().FetchConfigs(true);
			return World.Until(() =>
			{
				World.Get<RefreshConfigsSignal>().Dispatch();
				return applied();
			});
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

		// The save-state sync that the start hands to the core service before the player is signed in runs once the
		// sign-in succeeds.
		[Fact]
		public void SyncHandedOverBeforeSignInRunsOnceSignedIn()
		{
			SbsCoreService core = (SbsCoreService)World.Get<ISbsCoreService>();
			typeof(SbsCoreService).GetProperty("state").SetValue(core, AuthState.NotAuthenticated);
			World.Get<Player>().TotalScenesPlayed = 4712;
			core.ForceSyncCurrentSaveStateSignal = World.Get<ForceSyncCurrentSaveStateSignal>();
			Assert.True(World.Until(() => core.state == AuthState.Authenticated && (int)Bucket("playerstate")["data"]["TotalScenesPlayed"] == 4712, 30),
				"the player was not synced after the sign-in");
		}

		// A player saved in the old store layout (KeyValueStore/player.json, signed in its .sbsmeta) is moved to the
		// new store on the first start after the update.
		[Fact]
		public void SaveInTheOldStoreLayoutIsMovedToTheNewOne()
		{
			string store = SbsStorageService.FullPathToKvsDir;
			string old = Path.Combine(Application.persistentDataPath, "KeyValueStore");
			Player player = JsonMapper.ToObject<Player>(JsonMapper.ToJson(World.Get<Player>()));
			player.TotalScenesPlayed = 4713;
			string json = JsonMapper.ToJson(player);
			Directory.Move(store, store + ".kept");
			try
			{
				Directory.CreateDirectory(old);
				File.WriteAllText(Path.Combine(old, "player.json"), json);
				File.WriteAllText(Path.Combine(old, "player.json.sbsmeta"), new SbsMetaData(2) { Signature = CryptoUtils.GetMD5String(json) }.Serialize());
				PlayerPrefs.DeleteKey(".kvs_v1");
				File.Delete(Path.Combine(AppConstants.PERSISTENT_DATA_DIR, ".kvs_v1"));
				Assert.Equal(4713, new SbsStorageService().LoadPlayerState().TotalScenesPlayed);
			}
			finally
			{
				Directory.Delete(old, true);
				if (Directory.Exists(store))
				{
					Directory.Delete(store, true);
				}
				Directory.Move(store + ".kept", store);
			}
		}

		// A save that is not forced stays on the device until 120 s have passed since the last sync; then the next
		// save syncs it too.
		[Fact]
		public void SavesSyncAtMostEvery120SecondsUnlessForced()
		{
			SyncPlayer(300);
			World.Get<Player>().TotalScenesPlayed = 301;
			World.Get<SaveCurrentPlayerSignal>().Dispatch();
			IStorageService storage = World.Get<IStorageService>();
			Assert.True(World.Until(() => storage.LoadPlayerState().TotalScenesPlayed == 301), "the player was not saved");
			World.Until(() => false, 1);
			Assert.Equal(300, (int)Bucket("playerstate")["data"]["TotalScenesPlayed"]);

			Dictionary<string, DateTime> lastSyncs = (Dictionary<string, DateTime>)typeof(SbsStorageService)
				.GetField("lastSyncs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(storage);
			lastSyncs["playerstate"] = lastSyncs["playerstate"].AddSeconds(-121);
			World.Get<SaveCurrentPlayerSignal>().Dispatch();
			Assert.True(World.Until(() => (int)Bucket("playerstate")["data"]["TotalScenesPlayed"] == 301), "the later save was not synced");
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

		// A server error (500, 503) is sent again at once, up to five sends in all.
		[Fact]
		public void ServerErrorsAreRetriedUpToFiveSends()
		{
			Assert.True(SBS.KeyValueStore.WriteJsonToBucket("retry", "{\"v\":1}", 1, null));
			foreach (int faults in new[] { 4, 5 })
			{
				SBS.ResetEtags();
				World.Admin("POST", "/_test/fail?path=/retry/&status=503&count=" + faults);
				int since = LastRequest();
				if (faults == 4)
				{
					Assert.Contains("\"v\":1", SBS.KeyValueStore.ReadFromBucket("retry").Data);
				}
				else
				{
					Assert.Throws<SbsNetworkingRequestFailedException>(() => SBS.KeyValueStore.ReadFromBucket("retry"));
				}
				Assert.Equal(faults == 4 ? new[] { 503, 503, 503, 503, 200 } : new[] { 503, 503, 503, 503, 503 },
					Requests(since).Where(r => ((string)r["url"]).StartsWith("/retry/")).Select(r => (int)r["status"]).ToArray());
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
			Assert.True(World.Until(() => World.Admin("GET", "/_admin/tracking?name=funnel&step_d=init_done").AsArray().Count > 0), "no funnel step");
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

		// A config from the CDN is taken when its signature verifies with the stand-in's public key; a saved copy
		// changed on the device is dropped at the next start, whose fetch takes the server's configs again; with the
		// placeholder key the game carries by default, the fetch is refused and the bundled configs stay.
		[Fact]
		public void FetchedConfigIsTakenOnlyWithAVerifiedSignature()
		{
			World.Admin("PUT", "/_admin/ab_config/test_probe", "{\"fetched\":true}");
			string storage = null;
			SbsCore core = null;
			Func<string, SbsConfigService> service = key =>
			{
				storage = Path.Combine(World.Dir, Guid.NewGuid().ToString("N"));
				core = new SbsCore(SbsConstants.SBS_ENVIRONMENT_ID, new SbsBasePathStorage(storage, new SbsFileStorage()), new SbsCertificateValidator());
				SbsConfigService configs = new SbsConfigService(core, Version.Load().ToString());
				configs.Init(key);
				Assert.False(configs.GetConfig("test_probe")["fetched"].AsBool);
				return configs;
			};

			string publicKey = ((string)World.Admin("GET", "/_admin/config-public-key")).Trim();
			SbsConfigService verified = service(publicKey);
			Assert.Equal(SbsConfigLoader.FetchResult.Success, verified.Fetch());
			Assert.True(verified.GetConfig("test_probe")["fetched"].AsBool);
			File.AppendAllText(Directory.GetFiles(storage, "sbs-configs-*.json").Single(), " ");
			SbsConfigService restarted = new SbsConfigService(core, Version.Load().ToString());
			restarted.Init(publicKey);
			Assert.False(restarted.GetConfig("test_probe")["fetched"].AsBool);
			Assert.Equal(SbsConfigLoader.FetchResult.Success, restarted.Fetch());

			SbsConfigService placeholder = service("SBS_CONFIG_PUBLIC_KEY_PLACEHOLDER");
			Assert.Contains("Validation Error", Assert.ThrowsAny<Exception>(() => placeholder.Fetch()).Message);
			Assert.False(placeholder.GetConfig("test_probe")["fetched"].AsBool);
		}

		// Configs changed on the server reach the game: a config replaced, one patched for the device's A/B group, and
		// a force update; the next start reads them from the signed copy the fetch left on the device.
		[Fact]
		public void ServerConfigsAreAppliedWithTheirABGroupsAndKeptForTheNextStart()
		{
			EpisodeGateConfigManager gate = World.Get<EpisodeGateConfigManager>();
			DailyRewardsConfigManager rewards = World.Get<DailyRewardsConfigManager>();
			IConfigService configs = World.Get<IConfigService>();
			int price = gate.PreorderPrice, amount = rewards.GetAllDailyRewards()[0].amount;
			string tests = World.Admin("GET", "/_admin/ab_config/ab_tests").ToJsonString();
			World.Admin("PUT", "/_admin/ab_config/episode_gate", World.Admin("GET", "/_admin/ab_config/episode_gate").ToJsonString()
				.Replace("\"preorderPrice\":" + price, "\"preorderPrice\":" + (price + 1)));
			World.Admin("PUT", "/_admin/ab_config/ab_tests", tests.TrimEnd(']') + (tests.Trim() == "[]" ? "" : ",")
				+ "{\"name\":\"rewards\",\"key\":\"9\",\"position\":\"1\",\"modulo\":1,\"groups\":[{\"key\":\"B\",\"remainders\":\"0\","
				+ "\"patches\":[{\"key\":\"$.daily_rewards.dailyRewards.0.amount\",\"value\":\"" + (amount + 1) + "\"}]}]}]");
			World.Admin("PUT", "/_admin/ab_config/force_update", "{\"major\":99,\"minor\":0,\"patch\":0}");
			try
			{
				Assert.True(FetchAndApplyConfigsUntil(() => gate.PreorderPrice == price + 1), "the changed config was not applied");
				Assert.Equal(amount + 1, rewards.GetAllDailyRewards()[0].amount);
				Assert.EndsWith("B", configs.AbTestTrackingData);
				Assert.True(configs.HasToForceUpdate);

				// The next start reads the configs before its own fetch answers.
				ConfigService next = new ConfigService { InjectionBinder = ((HiddenRootContext)Context.firstContext).injectionBinder };
				next.Init();
				Assert.True(next.HasToForceUpdate);
				Assert.EndsWith("B", next.AbTestTrackingData);
				World.Until(() => false, 0.5);
			}
			finally
			{
				foreach (string id in new[] { "episode_gate", "ab_tests", "force_update" })
				{
					World.Admin("DELETE", "/_admin/ab_config/" + id);
				}
			}
			Assert.True(FetchAndApplyConfigsUntil(() => gate.PreorderPrice == price && !configs.HasToForceUpdate), "the configs did not change back");
			Assert.Equal(amount, rewards.GetAllDailyRewards()[0].amount);
		}

		// A fetched config the game cannot apply is reported, and the game goes back to the configs it was shipped with,
		// also for the configs it could apply.
		[Fact]
		public void AConfigThatFailsToApplyFallsBackToTheBundledOnes()
		{
			EpisodeGateConfigManager gate = World.Get<EpisodeGateConfigManager>();
			IConfigService configs = World.Get<IConfigService>();
			int price = gate.PreorderPrice;
			string groups = configs.AbTestTrackingData;
			World.Admin("PUT", "/_admin/ab_config/episode_gate", World.Admin("GET", "/_admin/ab_config/episode_gate").ToJsonString()
				.Replace("\"preorderPrice\":" + price, "\"preorderPrice\":" + (price + 1)));
			World.Admin("PUT", "/_admin/ab_config/daily_rewards", "{\"dailyRewards\":\"none\"}");
			try
			{
				Assert.True(FetchAndApplyConfigsUntil(() => World.Admin("GET", "/_admin/errors?errorClass=ConfigService.ConfigError").AsArray().Count > 0),
					"no config error reported");
				Assert.Equal(price, gate.PreorderPrice);
				Assert.NotEmpty(World.Get<DailyRewardsConfigManager>().GetAllDailyRewards());
			}
			finally
			{
				World.Admin("DELETE", "/_admin/ab_config/episode_gate");
				World.Admin("DELETE", "/_admin/ab_config/daily_rewards");
			}
			Assert.True(FetchAndApplyConfigsUntil(() => configs.AbTestTrackingData == groups), "the fetched configs were not taken again");
		}

		// The next episode is fetched on Wi-Fi at the start. When the player moves on to it, what is missing is
		// downloaded by its manifest with progress, a file the CDN does not give is fetched from the fallback host, and
		// the episode loads. Once it is finished, the next episode load deletes the assets it no longer needs.
		[Fact]
		public void SecondEpisodeDownloadsLoadsAndIsCleanedUpOnceFinished()
		{
			const string episode = "oberon_part2";
			string root = DownloadHelper.LocalRoot + "/Episodes/" + episode + "/" + AssetFormats.LaterFormat;
			string character = root + "/characters/" + episode + ".character.florist.unity3d";
			Assert.True(World.Until(() => JsonNode.Parse(File.ReadAllText(root + "/manifest.json")).AsObject()
				.All(f => File.Exists(DownloadHelper.LocalRoot + "/" + f.Key)), 30), "the next episode was not fetched at the start");
			World.Until(() => false, 0.5);
			Directory.Delete(root, true);

			List<float> progress = new List<float>();
			Action<float> onProgress = progress.Add;
			World.Get<ShowDownloadProgressSignal>().AddListener(onProgress);
			World.Admin("POST", "/_test/fail?path=/cdn/Episodes/" + episode + "/" + AssetFormats.LaterFormat + "/characters/&host=127.0.0.1&count=1000");
			int since = LastRequest();
			Player player = World.Get<Player>();
			UIFlowModel ui = World.Get<UIFlowModel>();
			try
			{
				World.Get<LoadEpisodeSignal>().Dispatch(episode);
				Assert.True(World.Until(() => player.CurrentEpisode.Id == episode && ui.AllMainViewsStarted
					&& Screen("MainMenuScene/MainMenu/Map/MainMenuView/JournalView").Contains("Search the chapel"), 60), "the second episode did not load");
			}
			finally
			{
				World.Admin("DELETE", "/_test/fail");
				World.Get<ShowDownloadProgressSignal>().RemoveListener(onProgress);
			}
			Assert.True(File.Exists(character));
			Assert.Contains(progress, p => p > 0 && p < 1);
			Assert.Equal(1f, progress.Last());
			JsonNode[] fetched = Requests(since).Where(r => ((string)r["url"]).Contains("/characters/" + episode + ".character.florist")).ToArray();
			Assert.Contains(fetched, r => ((string)r["host"]).StartsWith("127.0.0.1:") && (int)r["status"] == 503);
			Assert.Contains(fetched, r => ((string)r["host"]).StartsWith("localhost:") && (int)r["status"] == 200);

			HiddenBaseContext menu = ui.CurrentMainView.Context;
			player.CurrentEpisode.Progress.Finish(DateTime.UtcNow);
			World.Get<LoadEpisodeSignal>().Dispatch("oberon_part1");
			Assert.True(World.Until(() => ui.CurrentMainView.Context != menu && ui.CurrentMainView.View == MainView.MainMenuScene && ui.AllMainViewsStarted, 60),
				"the first episode did not load again");
			// The player did not reach the second episode in play: what the test gave the player goes again.
			player.EpisodeProgresses.Remove(episode);
			player.AllEpisodeIds.Remove(episode);
			Assert.Equal("oberon_part1", player.CurrentEpisode.Id);
			Assert.False(File.Exists(character), "the finished episode's characters stayed");
			Assert.True(File.Exists(root + "/scenes/" + episode + ".scene1.scene_background.unity3d"));
		}

		// A scene background or a text that fails to load is handed on as null, also to a caller that asks for the
		// background again while the failure is handed on.
		[Fact]
		public void FailedLoadsAreHandedOnAsNull()
		{
			ILoaderService loader = World.Get<ILoaderService>();
			Scene missing = new Scene(World.Get<Player>().CurrentEpisode, "no_such_scene");
			string background = "not called", text = "not called";
			loader.LoadSceneBackground(missing, first => loader.LoadSceneBackground(missing, again => background = first == null && again == null ? null : "loaded"));
			new WWWLoader(true).LoadTextAsync("no_such_file.json", loaded => text = loaded);
			Assert.True(World.Until(() => background == null && text == null, 10), "background: " + background + ", text: " + text);
		}

		// Without Wi-Fi the manifest is fetched only when the player allows mobile downloads; otherwise the copy on the
		// device serves.
		[Fact]
		public void OnMobileDataOnlyAllowedDownloadsFetchTheManifest()
		{
			AAContentManager content = World.Get<AAContentManager>();
			string manifest = DownloadHelper.LocalRoot + "/Episodes/oberon_part2/" + AssetFormats.LaterFormat + "/manifest.json";
			Assert.True(World.Until(() => File.Exists(manifest), 30), "no manifest on the device");
			Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
			try
			{
				foreach (bool allowed in new[] { false, true })
				{
					World.Get<ToggleAllowMobileDownloadsSignal>().Dispatch(allowed);
					int since = LastRequest();
					bool? done = null;
					content.UpdateEpisode("oberon_part2", false, (id, file) => true, (id, success) => done = success);
					Assert.True(World.Until(() => done != null) && done.Value);
					Assert.Equal(allowed, Requests(since).Any(r => ((string)r["url"]).EndsWith("/oberon_part2/" + AssetFormats.LaterFormat + "/manifest.json")));
				}
			}
			finally
			{
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
				World.Get<ToggleAllowMobileDownloadsSignal>().Dispatch(false);
			}
		}

		// A command an admin left in the player's Command bucket is applied when the main menu processes commands: the
		// player sees it, gets it, keeps it, and the command is marked done on the server.
		[Fact]
		public void AdminCommandFromTheBackEndIsAppliedToThePlayer()
		{
			Player player = World.Get<Player>();
			int cash = player.Cash;
			World.Admin("PUT", "/_admin/kv/Command/" + User + "?format_version=1",
				"[{\"created_at\":1,\"name\":\"AddCash\",\"id\":\"probe\",\"args\":[50],\"completed_at\":0,\"success\":false,\"result\":null}]");
			World.Get<ProcessSbsCommandsSignal>().Dispatch();
			Assert.True(World.Until(() => Screen("HiddenRoot/Popups/GenericPopup").Contains("You received 50 coins.")), "no admin popup");
			HiddenHost.Program.Execute("tap HiddenRoot/Popups/GenericPopup/Panel/Button1", TextWriter.Null);

			Assert.True(World.Until(() => World.Get<IStorageService>().LoadPlayerState().Cash == cash + 50), "the cash was not saved");
			Assert.Equal(cash + 50, player.Cash);
			JsonNode done = Bucket("Command")["data"][0];
			Assert.Equal(new object[] { true, "ok", true }, new object[] { (bool)done["success"], (string)done["result"], (long)done["completed_at"] > 0 });
		}

		// The texts and the dialogues come again from the spreadsheets on the update command: the general and episode
		// texts are replaced by the sheets' and a dialogue takes its lines, speakers and moods from the sheet.
		[Fact]
		public void LocalizationAndDialoguesAreUpdatedFromTheSpreadsheets()
		{
			const string folder = "HiddenGame%2FStory%2BArtContent%2FLocalization";
			Episode episode = World.Get<Player>().CurrentEpisode;
			World.Admin("PUT", "/_admin/sheets?folder=" + folder + "&spreadsheet=General_Localization&worksheet=Sheet1",
				"key,en\nmainmenuscene.bottombar.shopbutton,Shop (sheet)\n");
			World.Admin("PUT", "/_admin/sheets?folder=" + folder + "%2Foberon_part1&spreadsheet=oberon_part1.general&worksheet=Sheet1",
				"key,en\nfind_vine.Name,Search the garden (sheet)\n");
			World.Admin("PUT", "/_admin/sheets?folder=" + folder + "%2Foberon_part1&spreadsheet=oberon_part1.dialogue&worksheet=Dialogues",
				"Key,Left,Left Mood,Right,Right Mood,Speaker,EN\nfind_vine.dialogue_start,ben,Angry,alice,Happy,ben,\"Well, Alice, \"\"sheet\"\" text\"\n");
			foreach (Scene scene in episode.FindAllItems<Scene>())
			{
				World.Admin("PUT", "/_admin/sheets?folder=" + folder + "%2Foberon_part1&spreadsheet=oberon_part1.objects&worksheet=Scene" + scene.Number, "key,en\n");
			}
			Dialogue dialogue = episode.Tasks.First(t => t.Id == "find_vine").DialogueStart;
			try
			{
				World.Get<UpdateLocalisationSignal>().Dispatch(null);
				// The two sheets are read apart, so either may come first.
				Assert.True(World.Until(() => Localization.GetText("oberon_part1.find_vine.Name") == "Search the garden (sheet)"
					&& Localization.GetText("mainmenuscene.bottombar.shopbutton") == "Shop (sheet)"), "the texts were not updated");
				Assert.Equal("Well, Alice, \"sheet\" text", Localization.GetText(dialogue.Id));
				DialogueLine line = Assert.Single(dialogue.Lines);
				Assert.Equal(new object[] { "ben", Speaker.MoodType.Angry, "alice", Speaker.MoodType.Happy, 0 },
					new object[] { line.Speakers[0].Id, line.Speakers[0].Mood, line.Speakers[3].Id, line.Speakers[3].Mood, line.ActiveSpeakerIndex });
			}
			finally
			{
				Localization.LoadGeneral();
				Localization.LoadEpisode(episode.Id);
			}
		}

		// The Facebook association and the Open Graph relay, which no game screen calls, work on their stand-ins once
		// somebody is signed in to Facebook.
		[Fact]
		public void FacebookAssociationAndOpenGraphStoryReachTheServer()
		{
			FB.TestSignIn("fb-probe", "token");
			try
			{
				Assert.True(SBS.Facebook.AssociateWithFacebookId(FB.UserId));
				Assert.Equal("fb-probe", SBS.Credentials.facebook_id);
				JsonNode sbs = World.Admin("GET", "/_admin/sbs");
				Assert.Contains("facebook/fb-probe", sbs["users"][User]["links"].AsArray().Select(l => (string)l));

				Assert.True(SBS.OpenGraphRelay.PublishStoryForFacebookId(FB.UserId, "clue_found", new Dictionary<string, object> { { "clue", "vines" } }));
				JsonNode story = World.Admin("GET", "/_admin/sbs")["stories"].AsArray().Last();
				Assert.Equal(new[] { "fb-probe", "clue_found", User, "vines" },
					new[] { (string)story["facebook_id"], (string)story["story_id"], (string)story["user"], (string)story["variables"]["clue"] });
			}
			finally
			{
				FB.Logout();
			}
		}
	}
}
