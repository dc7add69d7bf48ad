// The economy and the smaller screens as a person reaches them: the item shop, real-money purchases, the starter
// pack, daily rewards, energy, the popups, notifications, audio and the settings menu.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.DailyRewards;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Setup;
using Alsanor.InAppPurchase;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Java;
using UnityEngine.UI;
using Xunit;
using static HiddenGame.Tests.World;

namespace HiddenGame.Tests
{
	public class EconomyTests
	{
		const string Shop = "ItemShopScene/ItemShopView/";
		const string FirstCard = Shop + "ItemContainer/Content/ShopItem/Card/";
		const string ItemPopup = "PlayerItemPopupScene/PlayerItemPopupView/";
		const string Settings = "MainMenuScene/MainMenu/SettingsMenuView/Panel/";
		const string Popups = "HiddenRoot/Popups/";

		public EconomyTests()
		{
			MainMenu();
		}

		// The start sequence ends once the main menu's context has started behind the loading screen.
		static void MainMenu()
		{
			World.Boot();
			// The main menu takes taps once its animations are over.
			Assert.True(World.Until(() => World.Get<UIFlowModel>().AllMainViewsStarted
				&& Find("MainMenuScene/MainMenu/Map/MainMenuView").GetComponent<GraphicRaycaster>().enabled), "the main menu did not start");
		}

		static Player Player
		{
			get { return World.Get<Player>(); }
		}

		static int ServerNow
		{
			get { return Alsanor.Threadsafe.Time.EpochTime(World.Get<ITimeService>().CurrentTime); }
		}

		// A line of the host's input, as a person types it.
		static void Host(string line)
		{
			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(output);
			try
			{
				HiddenHost.Program.Execute(line, output);
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.False(output.ToString().Contains("no object at") || output.ToString().Contains("not delivered"), line + ": " + output);
		}

		// The object is on the screen, and a moment passes before a person would touch it.
		static void Shows(string path, double seconds = 15)
		{
			Assert.True(World.Until(() => Find(path) != null, seconds), path + " did not show");
			Settle(0.1);
		}

		static void Gone(string path)
		{
			Assert.True(World.Until(() => Find(path) == null, 15), path + " did not close");
		}

		static void Settle(double seconds = 1)
		{
			World.Until(() => false, seconds);
		}

		static void AwakeFromBackground()
		{
			Host("pause");
			Host("resume");
			Settle();
		}

		// Runs one of the game's commands as the sequence that holds it runs it.
		static void RunCommand<TCommand>()
		{
			HiddenRootContext root = (HiddenRootContext)Context.firstContext;
			root.commandBinder.Bind<RunCommandSignal>().To<TCommand>();
			try
			{
				root.injectionBinder.GetInstance<RunCommandSignal>().Dispatch();
			}
			finally
			{
				root.commandBinder.Unbind<RunCommandSignal>();
			}
		}

		// The shop's hint tab sells for coins: the first card takes its price once, also after the tabs were switched,
		// and gives hints with a popup; when the coins fall short the out-of-coins popup shows and the shop turns to
		// its cash tab.
		[Fact]
		public void ShopSellsHintsForCoinsUntilTheCashRunsShort()
		{
			ShopEntry entry = World.Get<IPaymentService>().GetHints()[0];
			Player.Cash = entry.price + 2;
			int hints = Player.RegularHintCharge;

			Host("tap MainMenuScene/MainMenu/Map/MainMenuView/BottomBarView/ShopButton");
			Shows(FirstCard + "BuyButton");
			try
			{
				Host("tap " + Shop + "Tabs/Energy");
				Shows(Shop + "Tabs/Energy/Selected");
				Host("tap " + Shop + "Tabs/Hints");
				Shows(Shop + "Tabs/Hints/Selected");
				Shows(FirstCard + "BuyButton");
				Settle();
				Assert.Equal(entry.price.ToString(), Text(FirstCard + "BuyButton/Price"));
				Host("tap " + FirstCard + "BuyButton");
				Assert.Equal(new[] { 2, hints + entry.amount + entry.gifted }, new[] { Player.Cash, Player.RegularHintCharge });
				Assert.Equal("+" + (entry.amount + entry.gifted) + " hints", Text(ItemPopup + "AddItem/Amount"));
				Assert.True(World.Until(() => World.Get<IStorageService>().LoadPlayerState().RegularHintCharge == Player.RegularHintCharge), "not saved");
				Gone("PlayerItemPopupScene");

				Host("tap " + FirstCard + "BuyButton");
				Assert.Equal(new[] { 2, hints + entry.amount + entry.gifted }, new[] { Player.Cash, Player.RegularHintCharge });
				Assert.Equal("Out of coins", Text(ItemPopup + "OutOfItem/Header"));
				Shows(Shop + "Tabs/Cash/Selected");
				Gone("PlayerItemPopupScene");
			}
			finally
			{
				Host("tap " + Shop + "CloseButton");
				Gone("ItemShopScene");
			}
		}

		// The open shop covers the map: a tap on a scene's button beneath it is refused and the scene's info stays
		// closed; once the shop is closed the same tap opens it, and once the info is closed (it moves out) it opens
		// it again.
		[Fact]
		public void TheOpenShopTakesTapsMeantForTheMapBeneath()
		{
			const string Scene1 = "MainMenuScene/MainMenu/Map/MainMenuView/EpisodeMap/Scene1/Button";
			Button investigate = Find("MainMenuScene/MainMenu/Map/MainMenuView/SceneInfoView/Panel/buttonInvestigate").GetComponent<Button>();
			Host("tap MainMenuScene/MainMenu/Map/MainMenuView/BottomBarView/ShopButton");
			Shows(FirstCard + "BuyButton");
			HiddenHost.Program.Execute("tap " + Scene1, TextWriter.Null);
			Assert.Equal("covered by ItemShopScene/ItemShopView", UIInput.LastRefusal);
			Settle();
			Assert.False(investigate.enabled);
			Host("tap " + Shop + "CloseButton");
			Gone("ItemShopScene");
			Host("tap " + Scene1);
			Assert.True(World.Until(() => investigate.enabled), "the scene's info did not open");
			Host("tap MainMenuScene/MainMenu/Map/MainMenuView/SceneInfoView/Panel/buttonCloseSceneInfo");
			Settle();
			Host("tap " + Scene1);
			Assert.True(World.Until(() => investigate.enabled), "the scene's info did not open again");
			Host("tap MainMenuScene/MainMenu/Map/MainMenuView/SceneInfoView/Panel/buttonCloseSceneInfo");
		}

		// What lies over the main menu takes a tap meant for its journal: the loading panel, a popup of the boot scene,
		// and the main menu's own canvas, whose input is off while its animations run. A popup shown during a loading
		// lies over the loading panel and takes the player's answer.
		[Fact]
		public void LoadingPanelPopupsAndMenuAnimationsTakeTapsMeantForTheJournal()
		{
			const string Task = "MainMenuScene/MainMenu/Map/MainMenuView/JournalView/Tasks/0/Button";
			World.Get<ShowLoadingMenuSignal>().Dispatch(LoadingState.FadeToLoadingMenu);
			HiddenHost.Program.Execute("tap " + Task, TextWriter.Null);
			Assert.Equal("covered by HiddenRoot/LoadingMenuView/Panel", UIInput.LastRefusal);

			World.Get<ShowStorageErrorPopupSignal>().Dispatch(new IOException("read failed"), () => { });
			Shows(Popups + "GenericPopup/Panel/Button1");
			HiddenHost.Program.Execute("tap " + Task, TextWriter.Null);
			Assert.Equal("covered by HiddenRoot/Popups/GenericPopup", UIInput.LastRefusal);
			Host("tap " + Popups + "GenericPopup/Panel/Button1");
			Assert.True(World.Until(() => Text(Popups + "GenericPopup/Panel/Title") == "RESET ALL PROGRESS?"), "the popup took no answer");
			World.Get<ShowGenericPopupSignal>().Dispatch(false, Alsanor.HiddenGame.Views.Common.PopupConfig.StorageError);
			Gone(Popups + "GenericPopup");
			World.Get<ShowLoadingMenuSignal>().Dispatch(LoadingState.End);
			Gone("HiddenRoot/LoadingMenuView/Panel");

			World.Get<DisableInputSignal>().Dispatch(true);
			try
			{
				HiddenHost.Program.Execute("tap " + Task, TextWriter.Null);
				Assert.Equal("GraphicRaycaster on MainMenuView is disabled", UIInput.LastRefusal);
			}
			finally
			{
				World.Get<DisableInputSignal>().Dispatch(false);
			}
		}

		// A coin price may take the last coin; energy bought goes past the maximum; an energy bar extension raises
		// the maximum and refills once, and bought again it takes the coins and gives nothing.
		[Fact]
		public void CoinPricesEnergyAndTheOneTimeBarExtension()
		{
			IPaymentService payment = World.Get<IPaymentService>();
			ShopEntry energy = payment.GetEnergy().First(e => e.playerItem == PlayerItem.Energy);
			ShopEntry extension = payment.GetEnergy().First(e => e.playerItem == PlayerItem.EnergyBarExtension && e.price > 0);
			List<bool> results = new List<bool>();
			Action<ShopEntry, bool> onResult = (e, ok) => results.Add(ok);
			World.Get<BuyItemsSuccessSignal>().AddListener(onResult);
			int maxEnergy = Player.MaxEnergy;
			try
			{
				Player.Energy = Player.MaxEnergy;
				Player.Cash = energy.price;
				World.Get<BuyItemsSignal>().Dispatch(energy);
				Assert.Equal(new[] { 0, maxEnergy + energy.amount + energy.gifted }, new[] { Player.Cash, Player.Energy });

				Player.Energy = 1;
				Player.Cash = extension.price * 2;
				World.Get<BuyItemsSignal>().Dispatch(extension);
				Assert.Equal(new[] { extension.price, maxEnergy + extension.amount, maxEnergy + extension.amount }, new[] { Player.Cash, Player.MaxEnergy, Player.Energy });
				Assert.Contains(extension.uniqueItemIdentifier, Player.Inventory);
				World.Get<BuyItemsSignal>().Dispatch(extension);
				Assert.Equal(new[] { 0, maxEnergy + extension.amount }, new[] { Player.Cash, Player.MaxEnergy });
				Assert.Equal(new[] { true, true, true }, results);
			}
			finally
			{
				World.Get<BuyItemsSuccessSignal>().RemoveListener(onResult);
				Player.Inventory.Remove(extension.uniqueItemIdentifier);
				Player.MaxEnergy = maxEnergy;
				Player.Energy = maxEnergy;
			}
		}

		// Real money goes through the Android store bridge, which answers unpaid: a cancelled purchase only hides the
		// spinner, a failed one shows the failure message, and a paid one that the server's validation refuses fails
		// as well; the coins stay as they were and nothing is consumed.
		[Fact]
		public void RealMoneyPurchaseFromTheShopEndsUnpaid()
		{
			Assert.IsType<GooglePlayStore>(Store.GetStore());
			ShopEntry entry = World.Get<IPaymentService>().GetValidPurchases()[0];
			int cash = Player.Cash;
			Host("tap MainMenuScene/MainMenu/Map/MainMenuView/TopStatusBarView/CashButton");
			Shows(FirstCard + "BuyButton");
			try
			{
				Assert.Equal(entry.product.priceText, Text(FirstCard + "BuyButton/Price"));
				UnityBridge.NextPurchase = PurchaseOutcome.Cancelled;
				Host("tap " + FirstCard + "BuyButton");
				Assert.Null(Find(Shop + "Loading"));
				Assert.Null(Find(Shop + "TransactionFailedMessage"));

				Host("tap " + FirstCard + "BuyButton");
				Assert.Equal("The purchase did not go through.", Text(Shop + "TransactionFailedMessage/Message"));
				Host("tap " + Shop + "TransactionFailedMessage");

				UnityBridge.NextPurchase = PurchaseOutcome.Paid;
				Host("tap " + FirstCard + "BuyButton");
				Shows(Shop + "TransactionFailedMessage");
				Assert.Null(Find(Shop + "Loading"));
				Assert.Equal(cash, Player.Cash);
				Assert.DoesNotContain(entry.id, UnityBridge.Consumed);
				Host("tap " + Shop + "TransactionFailedMessage");
			}
			finally
			{
				Host("tap " + Shop + "CloseButton");
				Gone("ItemShopScene");
			}
		}

		// The starter pack's task registers its offer; the main menu then shows the popup once, after that only the
		// icon with the time left. Declined, the nag counts down; bought and paid (the server accepting), the pack's
		// items are granted with a popup each and the owned pack is offered no more; an offer past its hours is
		// dropped.
		[Fact]
		public void StarterPackIsOfferedOnceBoughtAndExpires()
		{
			const string Pack = "StarterPackScene/StarterPackPopupView/";
			PackConfig pack = World.Get<IPaymentService>().GetPacks()[0];
			Episode episode = Player.CurrentEpisode;
			ITask trigger = episode.Tasks.First(t => t.CompleteId == pack.triggerPoints), current = Player.CurrentTask;
			string progress = LitJson.JsonMapper.ToJson(episode.Progress);
			Assert.False(Player.ActiveOffers.ContainsKey(pack.id));
			try
			{
				foreach (ITask required in trigger.RequiredTasks)
				{
					required.Progress.Complete(true);
				}
				Player.CurrentTask = trigger;
				RunCommand<Alsanor.HiddenGame.Controller.Task.CompleteTaskCommand>();
				Shows("EndRoundScene");
				World.Get<CloseMainViewSignal>().Dispatch(MainView.EndRoundScene);
				Gone("EndRoundScene");
				Assert.Equal(DateTime.MinValue, Player.ActiveOffers[pack.id]);
			}
			finally
			{
				episode.SetProgressAndTriggerRelinkOfSubProgresses(LitJson.JsonMapper.ToObject<EpisodeProgress>(progress));
				Player.EpisodeProgresses[episode.Id] = episode.Progress;
				Player.CurrentTask = current;
				World.Get<SaveEpisodeProgressSignal>().Dispatch(episode.Progress);
			}

			World.Get<ShowOffersSignal>().Dispatch();
			Shows(Pack + "Buy/BuyButton");
			Assert.NotEqual(DateTime.MinValue, Player.ActiveOffers[pack.id]);
			string price = Alsanor.HiddenGame.Util.CurrencyTools.FormatCurrency(pack.product.priceAmount, pack.product.currencyCode);
			Assert.Equal("Buy for " + price, Text(Pack + "Buy/BuyButton/Label"));
			Assert.Equal("+" + pack.items[0].amount, Text(Pack + "Buy/Items/Item1/Amount"));
			Assert.StartsWith("1:23:59", Text("StarterPackScene/StarterPackIconView/Button/Time"));
			Host("tap " + Pack + "Buy/CancelButton");
			Shows(Pack + "Nag/Body");
			Assert.True(World.Until(() => Text(Pack + "Nag/Body").StartsWith("The offer ends in 1:23:59")), "no countdown");
			Host("tap " + Pack + "Nag/LaterButton");
			Gone(Pack);

			World.Get<CloseMainViewSignal>().Dispatch(MainView.StarterPackScene);
			Gone("StarterPackScene");
			World.Get<ShowOffersSignal>().Dispatch();
			Shows("StarterPackScene/StarterPackIconView");
			Settle();
			Assert.Null(Find(Pack));

			int cash = Player.Cash, energy = Player.Energy, hints = Player.RegularHintCharge;
			Host("tap StarterPackScene/StarterPackIconView/Button");
			Shows(Pack + "Buy/BuyButton");
			World.Admin("POST", "/_test/payments/accept");
			try
			{
				UnityBridge.NextPurchase = PurchaseOutcome.Paid;
				Host("tap " + Pack + "Buy/BuyButton");
				Assert.True(World.Until(() => Player.Inventory.Contains(pack.id)), "the paid pack was not granted");
			}
			finally
			{
				World.Admin("POST", "/_test/payments/refuse");
			}
			int[] amounts = pack.items.Select(i => i.amount).ToArray();
			Assert.Equal(new[] { cash + amounts[0], energy + amounts[1], hints + amounts[2] }, new[] { Player.Cash, Player.Energy, Player.RegularHintCharge });
			Assert.Contains(pack.id, UnityBridge.Consumed);
			Gone("StarterPackScene");
			Shows(ItemPopup + "AddItem");
			Assert.True(World.Until(() => Find("PlayerItemPopupScene") == null, 30), "the pack's popups did not end");

			World.Get<ShowOffersSignal>().Dispatch();
			Assert.False(Player.ActiveOffers.ContainsKey(pack.id));
			Player.Inventory.Remove(pack.id);
			Player.ActiveOffers[pack.id] = World.Get<ITimeService>().CurrentTime.AddHours(-pack.durationInHours - 1);
			World.Get<ShowOffersSignal>().Dispatch();
			Assert.False(Player.ActiveOffers.ContainsKey(pack.id));
			Settle();
			Assert.Null(Find("StarterPackScene"));
		}

		// Coming back to the game on a later day (the resume check) shows the reward of the day after the last one
		// claimed; claiming grants it and records today, so coming back the same day shows nothing.
		[Fact]
		public void DailyRewardIsClaimedOnceADay()
		{
			const string Popup = "DailyRewardsPopupScene/DailyRewardsPopupView/";
			DailyReward day2 = World.Get<DailyRewardsConfigManager>().GetDailyReward(2);
			Assert.Equal(PlayerItem.HintToken, day2.item);
			// Coming back checks the reward only once the main menu's animations, which end with the journal, were shown.
			Shows("MainMenuScene/MainMenu/Map/MainMenuView/JournalView/Tasks/0");
			Settle();
			Player.NumTotalSessions = Math.Max(3, Player.NumTotalSessions);
			Player.DailyRewardLastClaimedDay = 1;
			Player.DailyRewardsLastClaimDate = DateTime.Today.AddDays(-1);
			int hints = Player.RegularHintCharge;

			AwakeFromBackground();
			Shows(Popup + "ClaimButton");
			Assert.NotNull(Find(Popup + "Week/Day2/ToClaim"));
			Assert.NotNull(Find(Popup + "Week/Day1/Claimed"));
			Host("tap " + Popup + "ClaimButton");
			Assert.Equal(hints + day2.amount, Player.RegularHintCharge);
			Assert.Equal(new object[] { 2, DateTime.Today }, new object[] { Player.DailyRewardLastClaimedDay, Player.DailyRewardsLastClaimDate });
			Assert.Equal("+" + day2.amount + " hints", Text(ItemPopup + "AddItem/Amount"));
			Gone("PlayerItemPopupScene");
			Shows(Popup + "CloseButton");
			Assert.NotNull(Find(Popup + "Week/Day3/ToClaim"));
			Host("tap " + Popup + "CloseButton");
			Gone("DailyRewardsPopupScene");

			AwakeFromBackground();
			Assert.Null(Find("DailyRewardsPopupScene"));
			Assert.Equal(hints + day2.amount, Player.RegularHintCharge);
		}

		// The reward shows from the third session on, once the day has turned and while the feature is on; each week
		// takes the last seven rewards it may have, a special reward in its own day once, so the second week moves
		// up a day and the third repeats the first.
		[Fact]
		public void DailyRewardRulesSessionsDaysFlagAndTheCycle()
		{
			FeatureABTestConfigManager features = World.Get<FeatureABTestConfigManager>();
			Player player = new Player { NumTotalSessions = 3, DailyRewardsLastClaimDate = DateTime.Today.AddDays(-1) };
			CheckDailyRewardCommand check = new CheckDailyRewardCommand { Player = player, FeatureABTestConfigManager = features };
			Assert.True(check.ShouldDailyRewardSceneBeShown());
			player.NumTotalSessions = 2;
			Assert.False(check.ShouldDailyRewardSceneBeShown());
			player.NumTotalSessions = 3;
			player.DailyRewardsLastClaimDate = DateTime.Today;
			Assert.False(check.ShouldDailyRewardSceneBeShown());
			player.DailyRewardsLastClaimDate = DateTime.Today.AddDays(-3);
			features.FeatureABConfig.dailyRewardsEnabled = false;
			try
			{
				Assert.False(check.ShouldDailyRewardSceneBeShown());
				Assert.DoesNotContain(World.Get<IPaymentService>().GetEnergy(), e => e.playerItem == PlayerItem.EnergyBarExtension);
			}
			finally
			{
				features.FeatureABConfig.dailyRewardsEnabled = true;
			}

			DailyRewardsConfigManager rewards = World.Get<DailyRewardsConfigManager>();
			DailyReward special = rewards.GetDailyReward(14);
			Assert.True(special.special && special.item == PlayerItem.EnergyBarExtension);
			Assert.Same(rewards.GetDailyReward(2), rewards.GetDailyReward(8));
			Assert.Same(rewards.GetDailyReward(1), rewards.GetDailyReward(15));
			Assert.Same(rewards.GetDailyReward(7), rewards.GetDailyReward(21));
			List<DailyReward> week = rewards.GetDailyRewardsToDisplay(9);
			Assert.Equal(Enumerable.Range(8, 7), week.Select(r => r.dayNumber));
			Assert.Equal(new[] { true, false }, new[] { week[0].claimed, week[1].claimed });
			Assert.True(week[1].toBeClaimed && week[6].special);
			Assert.Same(special, rewards.GetNextSpecialReward(9));
		}

		// Energy spent below the maximum starts the recharge clock; one point comes back each 120 seconds of the
		// server's clock, several at once after a longer absence but never past the maximum; a refill fills it.
		[Fact]
		public void EnergyIsSpentRegeneratesOverTimeAndRefills()
		{
			int max = Player.MaxEnergy;
			Player.Energy = max;
			World.Get<ModifyPlayerEnergySignal>().Dispatch(-10);
			Assert.Equal(max - 10, Player.Energy);
			Assert.InRange(Player.NextEnergyRechargeDate - ServerNow, 118, 120);
			Assert.InRange(ServerNow - Player.MaxEnergyModDate, 0, 2);

			Player.NextEnergyRechargeDate = ServerNow - 250;
			Assert.True(World.Until(() => Player.Energy == max - 7), "three recharges did not come");
			Assert.InRange(Player.NextEnergyRechargeDate - ServerNow, 108, 110);
			Settle(0.5);
			Assert.Equal(max - 7, Player.Energy);

			Player.NextEnergyRechargeDate = ServerNow - 100000;
			Assert.True(World.Until(() => Player.FullEnergy), "the long absence did not fill the energy");
			Assert.Equal(max, Player.Energy);

			World.Get<ModifyPlayerEnergySignal>().Dispatch(-max);
			World.Get<GrantRewardsSignal>().Dispatch(new List<Reward> { new Reward(PlayerItem.EnergyRefill, 1) }, false);
			Assert.Equal(max, Player.Energy);
		}

		// The clock check at start and on resume: a max-energy change stamped more than ten minutes ahead of the
		// server's clock (the device's clock was moved on) marks and saves the player as a cheater; within ten
		// minutes it does not.
		[Fact]
		public void ClockCheatIsCaughtOnResume()
		{
			Player.Cheated = false;
			Player.MaxEnergyModDate = ServerNow + 500;
			Player.DailyRewardsLastClaimDate = DateTime.Today; // no reward popup on resume
			AwakeFromBackground();
			Assert.False(Player.Cheated);

			bool saved = false;
			Action<Player> onSave = player => saved |= player.Cheated;
			World.Get<PlayerUpdatedSignal>().AddListener(onSave);
			Player.MaxEnergyModDate = ServerNow + 700;
			AwakeFromBackground();
			try
			{
				Assert.True(Player.Cheated && saved);
			}
			finally
			{
				World.Get<PlayerUpdatedSignal>().RemoveListener(onSave);
				Player.Cheated = false;
				Player.MaxEnergyModDate = ServerNow;
			}
		}

		// Out of energy: the popup says so, then the shop opens on its energy tab with the countdown to the next
		// point first.
		[Fact]
		public void OutOfEnergyPopupLeadsToTheShop()
		{
			World.Get<ModifyPlayerEnergySignal>().Dispatch(-5);
			World.Get<ShowOutOfItemSignal>().Dispatch(PlayerItem.Energy);
			Shows(ItemPopup + "OutOfItem/Header");
			Assert.Equal("Out of energy", Text(ItemPopup + "OutOfItem/Header"));
			Shows(Shop + "Tabs/Energy/Selected");
			try
			{
				Assert.True(World.Until(() => Text(Shop + "ItemContainer/Content/CountdownShopItem/Card/Minutes/Value") == "01"), "no countdown");
			}
			finally
			{
				Host("tap " + Shop + "CloseButton");
				Gone("ItemShopScene");
				World.Get<ModifyPlayerEnergySignal>().Dispatch(5);
			}
		}

		// The free gift of the episode gate tutorial grants the price of skipping the gate's whole wait at once and
		// shows it; taking it closes the scene with the coins' popup.
		[Fact]
		public void FreeGiftGrantsItsCoins()
		{
			int cash = Player.Cash;
			EpisodeProgress episode = Player.CurrentEpisode.Progress;
			DateTime finished = episode.DateFinished;
			episode.DateFinished = World.Get<ITimeService>().CurrentTime;
			try
			{
				World.Get<TryDoEpisodeGateFreeGiftTutorialSignal>().Dispatch(Alsanor.HiddenGame.Model.Tutorial.TutorialStep.EpisodeGateFreeGift);
				Assert.True(World.Until(() => !string.IsNullOrEmpty(Text("FreeGiftScene/FreeGiftView/Amount"))), "no free gift");
			}
			finally
			{
				episode.DateFinished = finished;
			}
			int amount = int.Parse(Text("FreeGiftScene/FreeGiftView/Amount"));
			int hours = World.Get<EpisodeGateConfigManager>().GetNextEpisodeUnlockTimeInHours(Player.CurrentEpisodeId);
			Assert.Equal(World.Get<TimerPriceConfigManager>().GetSkipPrice(hours * 60, hours * 60), amount);
			Assert.Equal(cash + amount, Player.Cash);
			Assert.Equal("Here are " + amount + " coins for you!", Text("FreeGiftScene/FreeGiftView/Description"));
			Settle(0.1);
			Host("tap FreeGiftScene/FreeGiftView/TakeButton");
			Gone("FreeGiftScene");
			Assert.Equal("+" + amount + " coins", Text(ItemPopup + "AddItem/Amount"));
			Gone("PlayerItemPopupScene");
		}

		// The rating filter asks whether the player likes the game: yes leads to the rating question, whose answer is
		// kept and not asked again in the session; no leads to the feedback page from the game's server in the web
		// view, and closing it leaves the popup with the answer declined.
		[Fact]
		public void RatingFilterKeepsTheAnswer()
		{
			const string Rating = "RatingFilterScene/RatingFilterView/";
			Player.RateApp = RateApp.Later;
			Player.AskedForRatingInSession = false;
			RunCommand<Alsanor.HiddenGame.Controller.Common.TryTriggerRatingFlowCommand>();
			Shows(Rating + "Love/YesButton");
			Host("tap " + Rating + "Love/YesButton");
			Assert.Equal("Would you rate the game on Google Play?", Text(Rating + "Rate/Body"));
			Host("tap " + Rating + "Rate/LaterButton");
			Gone("RatingFilterScene");
			Assert.True(Player.RateApp == RateApp.Later && Player.AskedForRatingInSession);
			RunCommand<Alsanor.HiddenGame.Controller.Common.TryTriggerRatingFlowCommand>();
			Settle();
			Assert.Null(Find("RatingFilterScene"));

			Player.AskedForRatingInSession = false;
			RunCommand<Alsanor.HiddenGame.Controller.Common.TryTriggerRatingFlowCommand>();
			Shows(Rating + "Love/NoButton");
			Host("tap " + Rating + "Love/NoButton");
			Shows(Rating + "Feedback/HiddenWebView/CloseButton");
			Assert.StartsWith(SbsConstants.HIDDEN_SERVER + "/support?", Find(Rating + "Feedback/HiddenWebView/WebView").GetComponent<UniWebView>().url);
			Host("tap " + Rating + "Feedback/HiddenWebView/CloseButton");
			Gone("RatingFilterScene");
			Assert.Equal(RateApp.No, Player.RateApp);
			Player.RateApp = RateApp.Later;
		}

		// The end of the content shows the thank-you popup in place of the main menu; continuing shows the
		// cross-promotion, and closing it goes back to the main menu.
		[Fact]
		public void ThankYouPopupLeadsBackToTheMainMenu()
		{
			const string Thanks = "ThankyouPopupScene/ThankyouPopupView/";
			World.Get<ShowThankyouPopupSignal>().Dispatch();
			Shows(Thanks + "Thankyou/ContinueButton");
			Assert.Null(Find("MainMenuScene"));
			Assert.Equal("Thank you", Text(Thanks + "Thankyou/Title"));
			Host("tap " + Thanks + "Thankyou/ContinueButton");
			Shows(Thanks + "CrossPromotion/CloseButton");
			Host("tap " + Thanks + "CrossPromotion/CloseButton");
			Gone("ThankyouPopupScene");
			MainMenu();
		}

		// Going to the background schedules the local notifications through the Android plug-in: energy full when it
		// is low (120 seconds a missing point, less the time past the next recharge), the daily reward, and the six
		// come-back reminders; coming back clears them.
		[Fact]
		public void NotificationsAreScheduledInTheBackground()
		{
			int energy = Player.Energy;
			Player.NumTotalSessions = Math.Max(3, Player.NumTotalSessions);
			Player.DailyRewardsLastClaimDate = DateTime.Today; // no reward popup on resume
			World.Get<ModifyPlayerEnergySignal>().Dispatch(10 - energy);
			try
			{
				World.Get<ApplicationPausedSignal>().Dispatch();
				Settle();
				List<EtceteraAndroid.Notification> scheduled = EtceteraAndroid.ScheduledNotifications;
				EtceteraAndroid.Notification full = scheduled.Single(n => n.title == "Energy full");
				int expected = 120 * (Player.MaxEnergy - 10) + Player.NextEnergyRechargeDate - ServerNow;
				Assert.InRange((full.fireTimeUtc - DateTime.UtcNow).TotalSeconds, expected - 3, expected + 1);
				Assert.Single(scheduled, n => n.title == "Daily reward");
				Assert.Equal(6, scheduled.Count(n => n.title == "Detective!"));
				AwakeFromBackground();
				Assert.Empty(EtceteraAndroid.ScheduledNotifications);
			}
			finally
			{
				World.Get<ModifyPlayerEnergySignal>().Dispatch(energy - Player.Energy);
			}
		}

		// A save the device cannot read offers to reset the progress: confirming the reset calls back; a disk-full
		// error shows its own message.
		[Fact]
		public void StorageAndDiskErrorPopups()
		{
			const string Popup = Popups + "GenericPopup/Panel/";
			bool reset = false;
			World.Get<ShowStorageErrorPopupSignal>().Dispatch(new IOException("read failed"), () => reset = true);
			Shows(Popup + "Button1");
			Assert.Equal("The game data on this device could not be read.", Text(Popup + "Body"));
			Host("tap " + Popup + "Button1");
			Shows(Popup + "Title");
			Assert.Equal("RESET ALL PROGRESS?", Text(Popup + "Title"));
			Host("tap " + Popup + "Button1");
			Assert.True(reset);
			Gone(Popups + "GenericPopup");

			World.Get<ShowDiskErrorPopUpSignal>().Dispatch(new IOException("Disk full"));
			Shows(Popup + "Body");
			Assert.Equal("There is not enough free space on this device.", Text(Popup + "Body"));
			World.Get<ShowGenericPopupSignal>().Dispatch(false, Alsanor.HiddenGame.Views.Common.PopupConfig.DiskIOError);
			Gone(Popups + "GenericPopup");
		}

		// An episode's download shows its progress over the screen until it is done.
		[Fact]
		public void DownloadProgressShowsUntilDone()
		{
			const string Progress = "DownloadProgress/DownloadProgressView/";
			World.Get<ShowDownloadProgressSignal>().Dispatch(0f);
			Shows(Progress + "Bar/Fill");
			World.Get<ShowDownloadProgressSignal>().Dispatch(0.4f);
			Assert.Equal("40%", Text(Progress + "Percent"));
			Assert.Equal(400f, ((RectTransform)Find(Progress + "Bar/Fill").transform).sizeDelta.x);
			World.Get<ShowDownloadProgressSignal>().Dispatch(1f);
			Gone("DownloadProgress");
		}

		// Music plays per scene on its own playlist and loops; a jingle ducks it; sound effects play on theirs; a
		// fade lowers all playlists.
		[Fact]
		public void AudioPlaysMusicJinglesAndEffects()
		{
			PlaylistController music = PlaylistController.InstanceByName("Music");
			World.Get<PlayEpisodeMapMusicSignal>().Dispatch();
			Assert.Equal(Player.CurrentEpisode.EpisodeAudio.EpisodeMapMusicName, music.CurrentPlaylistClip.name);
			Assert.True(music.CurrentPlaylistSource.loop && music.ActiveAudioSource.isPlaying);

			World.Get<PlaySFXSignal>().Dispatch("tap_open");
			Assert.Equal("tap_open", PlaylistController.InstanceByName("SFX").CurrentPlaylistClip.name);
			World.Get<PlayJingleSignal>().Dispatch("jingle_start_task");
			Assert.Equal("jingle_start_task", PlaylistController.InstanceByName("Jingle").CurrentPlaylistClip.name);
			Settle(0.1);
			Assert.True(music.CurrentPlaylistSource.volume < 1f, "the music was not ducked");

			World.Get<FadeGameAudioSignal>().Dispatch(false);
			Settle(0.5);
			Assert.Equal(0f, music.PlaylistVolume);
			World.Get<FadeGameAudioSignal>().Dispatch(true);
			Settle(0.5);
			Assert.Equal(1f, music.PlaylistVolume);
		}

		// The settings menu: the music and sound toggles mute their playlists and the mobile-download toggle is kept,
		// all saved; the support page is asked of the game's server; the debug code is refused in a production build; a
		// language reloads the texts.
		[Fact]
		public void SettingsMenuTogglesLanguageAndTheDebugCode()
		{
			GameSettings settings = World.Get<GameSettings>();
			bool downloads = settings.AllowMobileDownloads;
			Host("tap MainMenuScene/MainMenu/Map/MainMenuView/TopStatusBarView/OptionsButton");
			Shows(Settings + "Music");
			Host("tap " + Settings + "Music");
			Host("tap " + Settings + "SoundEffects");
			Host("tap " + Settings + "MobileDownloads");
			Assert.True(settings.MuteMusic && settings.MuteSFX);
			Assert.True(PlaylistController.InstanceByName("Music").isMuted && PlaylistController.InstanceByName("Jingle").isMuted);
			Assert.True(World.Until(() => World.Get<IStorageService>().LoadSettings().MuteMusic), "the settings were not saved");
			Assert.Equal(!downloads, settings.AllowMobileDownloads);
			Host("tap " + Settings + "Music");
			Host("tap " + Settings + "SoundEffects");
			Host("tap " + Settings + "MobileDownloads");
			Assert.False(settings.MuteMusic || settings.MuteSFX || PlaylistController.InstanceByName("Music").isMuted);

			Host("tap " + Settings + "SupportButton");
			Assert.StartsWith(SbsConstants.HIDDEN_SERVER + "/support?game=aaa&", Find("MainMenuScene/MainMenu/HiddenWebView/WebView").GetComponent<UniWebView>().url);

			Host("tap " + Settings + "PasswordProtectedView");
			TouchScreenKeyboard.Current.Submit("25423");
			Host("tap " + Settings + "PasswordProtectedView/RedeemButton");
			Assert.False(settings.DebugUnlocked);

			Host("tap " + Settings + "LanguageSelectorView/Button");
			Host("tap " + Settings + "LanguageSelectorView/List/Content/de");
			try
			{
				Assert.Equal(AlsanorSystemLanguage.German, settings.Language);
				Assert.True(World.Until(() => Text("MainMenuScene/MainMenu/Map/MainMenuView/JournalView/Tasks/0/Title") == Localization.GetText(Player.CurrentEpisode.OpenTasks.First().NameKey, true)));
			}
			finally
			{
				MainMenu();
				Host("tap MainMenuScene/MainMenu/Map/MainMenuView/TopStatusBarView/OptionsButton");
				Shows(Settings + "LanguageSelectorView/Button");
				Host("tap " + Settings + "LanguageSelectorView/Button");
				Host("tap " + Settings + "LanguageSelectorView/List/Content/en");
				MainMenu();
			}
			Assert.Equal(Localization.GetText(Player.CurrentEpisode.OpenTasks.First().NameKey, true), Text("MainMenuScene/MainMenu/Map/MainMenuView/JournalView/Tasks/0/Title"));
			Assert.Equal(AlsanorSystemLanguage.English, settings.Language);

			// The journal opened over the settings closes them with their back handler: a back closes the journal,
			// the next asks to quit.
			Host("tap MainMenuScene/MainMenu/Map/MainMenuView/TopStatusBarView/OptionsButton");
			Shows(Settings + "Music");
			Host("tap MainMenuScene/MainMenu/Map/MainMenuView/JournalView/JournalButton");
			Gone(Settings + "Music");
			Host("back");
			Settle();
			Host("back");
			Shows(Popups + "ConfirmQuit");
			Host("tap " + Popups + "ConfirmQuit/Panel/Button2");
			Gone(Popups + "ConfirmQuit");
		}
	}

	public class RunCommandSignal : Signal
	{
	}
}
