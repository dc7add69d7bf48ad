// The hidden-object round as a person plays it from the map: the scene's objects tapped through the host, the end-round
// screen and the saved mastery, a hint, a super hint and the in-round shop, quitting; and the scoring rules it rests on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Setup;
using LitJson;
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static HiddenGame.Tests.World;

namespace HiddenGame.Tests
{
	public class HORoundTests
	{
		const string Map = "MainMenuScene/MainMenu/Map/MainMenuView/EpisodeMap/Scene1/Button";
		const string Hud = "HOScene/HUD/HOHudView/";
		const string Objects = "HOScene/HOSceneView/HO_SCENE_ROOT/";
		const string Background = "HOScene/HOSceneView/oberon_part1.scene1.background";
		const string Blocker = "HOScene/HOSceneView/oberon_part1.scene1.blocker";
		const string End = "EndRoundScene/EndRoundView/Stage2/";

		public HORoundTests()
		{
			World.Boot();
		}

		static Player Player
		{
			get { return World.Get<Player>(); }
		}

		static Scene Scene1
		{
			get { return Player.CurrentEpisode.FindItem<Scene>("scene1"); }
		}

		static HOGameModel Round
		{
			get { return World.Get<GameState>().HOGameModel; }
		}

		static void Shows(string path, string text = null)
		{
			if (!World.Until(() => Find(path) != null && (text == null || Text(path) == text), 30))
			{
				Assert.Fail(path + " did not show " + text + (Find(path) != null ? " but " + Text(path) : ""));
			}
		}

		// A free round of scene1 from the map, with its clue task and the item tutorial behind the player, the scene not
		// yet played, energy to play it and the rating question asked already; on Dispose the player goes back as they
		// were and the main menu shows again.
		sealed class FreeRound : IDisposable
		{
			readonly Episode _episode = Player.CurrentEpisode;
			readonly string _progress;
			readonly Dictionary<TutorialStep, int> _steps = new Dictionary<TutorialStep, int>(Player.DoneTutorialSteps);
			readonly int[] _items = { Player.Energy, Player.Cash, Player.RegularHintCharge, Player.SuperHintCharge };
			readonly bool _asked = Player.AskedForRatingInSession;

			public FreeRound()
			{
				_progress = JsonMapper.ToJson(_episode.Progress);
				_episode.Tasks.First(t => t.Id == "find_vine").Progress.Complete(true);
				Scene1.Progress.TotalScore = Scene1.Progress.Highscore = Scene1.Progress.Mastery = 0;
				Player.DoneTutorialSteps[TutorialStep.HOItem] = 2;
				Player.Energy = Player.MaxEnergy;
				Player.AskedForRatingInSession = true;
				World.Get<SaveEpisodeProgressSignal>().Dispatch(_episode.Progress);
			}

			// The map's scene button, the scene info's investigate button, then the round's four objects in the HUD. The
			// map takes taps once its animations after the last round are over, so a person taps again until it does.
			public HOGameModel Start()
			{
				const string title = "MainMenuScene/MainMenu/Map/MainMenuView/SceneInfoView/Panel/Title";
				Shows(Map);
				for (int i = 0; i < 30 && Text(title) != "Manor Garden"; i++)
				{
					Host("tap " + Map);
					World.Until(() => Text(title) == "Manor Garden", 1);
				}
				Shows(title, "Manor Garden");
				Host("tap MainMenuScene/MainMenu/Map/MainMenuView/SceneInfoView/Panel/buttonInvestigate");
				Shows(Hud + "Slot3/Label");
				Assert.True(World.Until(() => Round != null && Round.Scene == Scene1), "the round did not start");
				return Round;
			}

			public void Dispose()
			{
				_episode.SetProgressAndTriggerRelinkOfSubProgresses(JsonMapper.ToObject<EpisodeProgress>(_progress));
				Player.EpisodeProgresses[_episode.Id] = _episode.Progress;
				Player.DoneTutorialSteps = _steps;
				Player.Energy = _items[0];
				Player.Cash = _items[1];
				Player.RegularHintCharge = _items[2];
				Player.SuperHintCharge = _items[3];
				Player.QuitGameplayInCurrentSession = false;
				Player.AskedForRatingInSession = _asked;
				if (Find("MainMenuScene/MainMenu") == null || Find("HOScene") != null)
				{
					World.Get<LoadMainMenuSceneSignal>().Dispatch();
				}
				Assert.True(World.Until(() => World.Get<UIFlowModel>().CurrentMainView.View == MainView.MainMenuScene
					&& Find("MainMenuScene/MainMenu") != null && Find("HOScene") == null, 30), "the main menu did not come back");
				World.Get<SaveEpisodeProgressSignal>().Dispatch(_episode.Progress);
			}
		}

		// The active object that a HUD slot names, as a person reads the slot and looks for the object.
		static HOContainer Named(HOGameModel round, string slot)
		{
			string label = Text(Hud + slot + "/Label");
			return round.ActiveObjects.Single(o => o != null && Localization.GetText(Scene1.CompleteId + "." + o.GetItemId(), true) == label);
		}

		// From the map: the round picks one object per spot of the sets open at the scene's mastery, none twice, but none
		// from the blocked spot, which the blocker layer covers until the scene is expanded; the HUD names four of them.
		// Each tapped object is found and its slot takes the next one; a tap on the background is a missed click. When all
		// are found the end-round screen shows the round's scores and the scene's new mastery, the save holds them, and
		// back on the map the scene's button shows the mastery.
		[Fact]
		public void ARoundFromTheMapEndsWithItsScoresAndTheNewMasterySaved()
		{
			using (FreeRound free = new FreeRound())
			{
				int energy = Player.Energy;
				HOGameModel round = free.Start();
				Assert.Equal(energy - 10, Player.Energy);
				SceneLayout layout = UnityEngine.Object.FindObjectOfType<SceneLayoutComponent>().sceneLayout;
				Assert.Equal(layout.Spots.Where(s => s.Set == 0 && s.Type != SpotType.Blocked).SelectMany(s => s.HOContainers).OrderBy(o => o.Id), round.HiddenObjectsToFind.OrderBy(o => o.Id));
				Assert.NotNull(Find(Blocker));
				Assert.Null(Find(Objects + layout.Spots.Single(s => s.Type == SpotType.Blocked).HOContainers.Single().Id));
				Assert.Equal(4, round.ActiveObjects.Select(o => o.Id).Distinct().Count());

				Host("tap " + Background);
				Assert.True(World.Until(() => round.MissedClicks == 1), "the miss was not counted");
				while (Find(Hud + "Slot0/Label") != null && round.ActiveObjects.Any(o => o != null))
				{
					string slot = "Slot" + Array.FindIndex(round.ActiveObjects, o => o != null);
					HOContainer item = Named(round, slot);
					Host("tap " + Objects + item.Id);
					Assert.True(World.Until(() => round.FoundObjects.Contains(item) && Text(Hud + slot + "/Label") != Localization.GetText(Scene1.CompleteId + "." + item.GetItemId(), true)
						|| Find("EndRoundScene") != null), item.Id + " was not found");
				}
				Assert.Equal(7, round.FoundObjects.Distinct().Count());

				Shows(End + "HighScore/Value", string.Format("{0:n0}", round.LastPlayScore));
				HOBonusSettingsManager.HOBonusSettings bonus = World.Get<HOBonusSettingsManager>().Settings;
				Assert.Equal(bonus.baseAccuracy - bonus.minAccuracy, round.AccuracyScore);
				Assert.Equal(new[] { round.BaseScore, round.AccuracyScore, round.TimeScore }.Select(s => string.Format("{0:n0}", s)),
					new[] { Text(End + "BaseScore/Value"), Text(End + "AccuracyScore/Value"), Text(End + "TimeScore/Value") });
				int mastery = Scene1.Progress.CalculateMastery(round.LastPlayScore);
				Assert.True(mastery > 0);
				Assert.Equal(mastery, Scene1.Progress.Mastery);
				Assert.True(World.Until(() => World.Get<IStorageService>().LoadPlayerState().EpisodeProgresses["oberon_part1"].SceneProgress
					.First(s => s.Id == "scene1").Mastery == mastery), "the mastery was not saved");

				Host("tap " + End + "CloseButton");
				Shows(Map + "/Progress", mastery + "/8");
			}
		}

		// The lock-pick task's expansion of the scene, granted as a completed task grants it: the blocker layer is gone and
		// the blocked spot's object shows among the objects to find.
		[Fact]
		public void TheExpandedSceneOffersTheBlockedSpotWithoutItsBlocker()
		{
			using (FreeRound free = new FreeRound())
			{
				World.Get<GrantSceneAccessesSignal>().Dispatch(Player.CurrentEpisode.Tasks.First(t => t.Id == "puzzle_lockpick").SceneAccesses);
				HOGameModel round = free.Start();
				HOContainer blocked = UnityEngine.Object.FindObjectOfType<SceneLayoutComponent>().sceneLayout.Spots.Single(s => s.Type == SpotType.Blocked).HOContainers.Single();
				Assert.Null(Find(Blocker));
				Assert.Contains(blocked, round.HiddenObjectsToFind);
				Assert.NotNull(Find(Objects + blocked.Id));
			}
		}

		// A hint costs a token and shows its effect on one of the active objects; a super hint costs a super hint token and
		// finds objects for the player. With no super hint left the button opens the in-round shop, which pauses the round
		// and sells one for coins; afterwards the round goes on.
		[Fact]
		public void HintsSpendTokensAndTheShopSellsMoreWhenTheyRunOut()
		{
			using (FreeRound free = new FreeRound())
			{
				Player.SuperHintCharge = 1;
				Player.Cash = 100;
				HOGameModel round = free.Start();
				int hints = Player.RegularHintCharge;
				Host("tap " + Hud + "HintButton");
				Shows(Hud + "HintButton/Charges", (hints - 1).ToString());
				Vector3 hint = Find("HOScene/HOSceneView/Hint(Clone)").transform.localPosition;
				Assert.Contains(round.ActiveObjects, o => (Vector2)hint == o.ItemLayer.Origin);

				Host("tap " + Hud + "SuperHintButton");
				Assert.Equal(0, Player.SuperHintCharge);
				int superHinted = World.Get<GenericConfigurationManager>().SuperHintNumberOfAffectedObjects;
				Assert.True(World.Until(() => round.FoundObjects.Count == superHinted && !round.Paused), "the super hint did not find its objects");

				HiddenHost.Program.Execute("wait 4", TextWriter.Null);
				Host("tap " + Hud + "SuperHintButton");
				Shows("HOScene/HUD/ShopMenu/Panel/OutOf", "Out of super hints");
				Assert.True(round.Paused);
				ShopEntry entry = World.Get<IPaymentService>().GetHOSceneItem(PlayerItem.SuperHintToken);
				Host("tap HOScene/HUD/ShopMenu/Panel/Card/BuyButton");
				Assert.True(World.Until(() => Find("HOScene/HUD/ShopMenu") == null && !round.Paused), "the shop did not close");
				Assert.Equal(new[] { entry.amount, 100 - entry.price }, new[] { Player.SuperHintCharge, Player.Cash });
				Shows(Hud + "SuperHintButton/Charges", entry.amount.ToString());
			}
		}

		// The pause button pauses the round: the objects cannot be found while its menu shows. Quit leaves for the map; the
		// energy stays spent and the scene keeps the score it had.
		[Fact]
		public void QuitLeavesTheRoundForTheMapWithoutScoring()
		{
			using (FreeRound free = new FreeRound())
			{
				HOGameModel round = free.Start();
				int energy = Player.Energy;
				Host("tap " + Hud + "PauseButton");
				Shows(Hud + "PauseMenu/QuitButton");
				Assert.True(round.Paused);
				Host("tap " + Objects + Named(round, "Slot0").Id);
				Assert.Empty(round.FoundObjects);

				Host("tap " + Hud + "PauseMenu/QuitButton");
				Assert.True(World.Until(() => Find("HOScene") == null && Find(Map) != null, 30), "the map did not come back");
				Assert.Null(World.Get<GameState>().HOGameModel);
				Assert.True(Player.QuitGameplayInCurrentSession);
				Assert.Equal(new[] { energy, 0, 0 }, new[] { Player.Energy, Scene1.Progress.TotalScore, Scene1.Progress.Mastery });
			}
		}

		// The rules of the end of a round, through the HO scene's bindings: the combo multiplier stops rising at 6, the
		// accuracy bonus never drops below its minimum and the time bonus not above its maximum, and the scene's mastery
		// follows its total score. The first episode's clue task lifts a round that would earn no star to the next one;
		// mastery never falls below what was reached.
		[Fact]
		public void FinishingARoundCapsItsBonusesAndNeverLowersMastery()
		{
			Scene scene = Player.CurrentEpisode.FindItem<Scene>("scene2");
			int total = scene.Progress.TotalScore, highscore = scene.Progress.Highscore, mastery = scene.Progress.Mastery, played = Player.TotalScenesPlayed;
			ITask task = Player.CurrentTask;
			GameState state = World.Get<GameState>();
			bool delay = state.DelayBadgeUpdate;
			GameObject go = new GameObject("HOSceneTest");
			HOSceneContext context = new HOSceneContext(go.AddComponent<ContextView>(), false);
			context.Start();
			HOGameModel model = context.injectionBinder.GetInstance<HOGameModel>();
			// Seven objects found one after the other with fifty misses, after the round's first frames.
			Func<int, int, ITask, HOGameModel> play = (totalBefore, masteryBefore, clueTask) =>
			{
				scene.Progress.TotalScore = totalBefore;
				scene.Progress.Mastery = masteryBefore;
				Player.CurrentTask = clueTask;
				HOContainer[] items = Enumerable.Range(0, 7).Select(i => new HOContainer { Id = "item" + i, Collider = new GameObject().AddComponent<PolygonCollider2D>() }).ToArray();
				model.BaseScore = model.ScoreMultiplier = 0;
				model.Scene = scene;
				model.Task = clueTask;
				model.HiddenObjectsToFind = items.ToList();
				model.ActiveObjects = items.ToArray();
				model.MissedClicks = 50;
				foreach (HOContainer item in items)
				{
					context.injectionBinder.GetInstance<HOItemFoundSignal>().Dispatch(item.Id, false);
					context.injectionBinder.GetInstance<HOReplaceHiddenObjectSignal>().Dispatch(item.Id);
				}
				return model;
			};
			try
			{
				World.Get<ITickService>().FrameUpdateSignal.AddListener(model.UpdateElapsedTime);
				World.Until(() => false, 0.2);
				HOBonusSettingsManager.HOBonusSettings bonus = World.Get<HOBonusSettingsManager>().Settings;
				play(0, 0, null);
				Assert.Equal(new[] { 270000, bonus.minAccuracy, bonus.maxTimebonus }, new[] { model.BaseScore, model.AccuracyScore, model.TimeScore });
				Assert.Equal(scene.Progress.CalculateMastery(model.LastPlayScore), scene.Progress.Mastery);

				// Short of the third star by what the bonuses leave open: the clue task adds the missing points.
				ITask clueTask = Player.CurrentEpisode.Tasks.First(t => t is FindClueInSceneTask && t.Item == scene);
				int before = scene.MasteryScoreRequirements[2] - 270000 - bonus.minAccuracy - bonus.maxTimebonus - 1000;
				state.DelayBadgeUpdate = false;
				play(before, 2, clueTask);
				Assert.Equal(271000, model.BaseScore);
				Assert.Equal(new[] { scene.MasteryScoreRequirements[2], 3 }, new[] { scene.Progress.TotalScore, scene.Progress.Mastery });
				Assert.True(state.DelayBadgeUpdate);

				play(0, 7, null);
				Assert.Equal(7, scene.Progress.Mastery);
			}
			finally
			{
				World.Get<ITickService>().FrameUpdateSignal.RemoveListener(model.UpdateElapsedTime);
				state.DelayBadgeUpdate = delay;
				UnityEngine.Object.DestroyImmediate(go);
				scene.Progress.TotalScore = total;
				scene.Progress.Highscore = highscore;
				scene.Progress.Mastery = mastery;
				Player.TotalScenesPlayed = played;
				Player.CurrentTask = task;
			}
		}
	}
}
