// Tasks as the journal starts them: ProcessTaskSignal through the root context's sequences to the completed task,
// its price, rewards, scene accesses, the tasks it opens and the map's sequence after it; the post-story tasks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.HiddenGame.Views.MainMenu;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using LitJson;
using UnityEngine;
using Xunit;
using static HiddenGame.Tests.World;

namespace HiddenGame.Tests
{
	public class TaskTests
	{
		// The bundled episode with a new player's progress, tutorials done and the rating asked for, so sequences
		// run to their end without a person; everything is put back afterwards.
		sealed class FreshEpisode : IDisposable
		{
			public readonly Player Player;
			public readonly GameState GameState;
			public readonly Episode Episode;
			readonly string _progress;
			readonly List<ITask> _tasks;
			readonly Dictionary<TutorialStep, int> _tutorial;
			readonly List<string> _episodeIds;
			readonly int _cash, _energy;
			readonly bool _resetted;

			public FreshEpisode()
			{
				World.Boot();
				Player = World.Get<Player>();
				GameState = World.Get<GameState>();
				Episode = Player.CurrentEpisode;
				_progress = JsonMapper.ToJson(Episode.Progress);
				_tasks = Episode.Tasks.ToList();
				_tutorial = new Dictionary<TutorialStep, int>(Player.DoneTutorialSteps);
				_episodeIds = Player.AllEpisodeIds.ToList();
				_cash = Player.Cash;
				_energy = Player.Energy;
				_resetted = Player.Resetted;
				Attach(new EpisodeProgress(Episode.Id));
				World.Get<TutorialConfigManager>().CompleteAllTutorialSteps();
				Player.AskedForRatingInSession = true;
				Player.Cash = 100;
				Player.Energy = Player.MaxEnergy;
			}

			void Attach(EpisodeProgress progress)
			{
				Episode.SetProgressAndTriggerRelinkOfSubProgresses(progress);
				Player.EpisodeProgresses[Episode.Id] = progress;
			}

			public T Add<T>(string id, IItem item, params ITask[] required) where T : ITask, new()
			{
				T task = Episode.CreateAndAddTask<T>(id);
				task.Item = item;
				task.RequiredTasks.AddRange(required);
				return task;
			}

			// A task of the bundled episode, opened by completing what it needs.
			public ITask Open(string id)
			{
				ITask task = Episode.Tasks.First(t => t.Id == id);
				foreach (ITask required in task.RequiredTasks)
				{
					Open(required.Id).Progress.Complete(true);
				}
				foreach (Scene scene in Episode.FindAllItems<Scene>())
				{
					scene.Progress.Discovered = Episode.OpenAndCompletedTasks.Any(t => t.Item == scene);
				}
				return task;
			}

			public T Item<T>(string id) where T : IItem
			{
				return Episode.FindItem<T>(id);
			}

			public void Badges(int badges)
			{
				Item<Scene>("scene1").Progress.Mastery = badges + Episode.Progress.BadgesSpent + Episode.Progress.BadgesTraded;
			}

			public void Dispose()
			{
				Episode.Tasks = _tasks;
				Attach(JsonMapper.ToObject<EpisodeProgress>(_progress));
				Player.DoneTutorialSteps = _tutorial;
				Player.AllEpisodeIds = _episodeIds;
				Player.Cash = _cash;
				Player.Energy = _energy;
				Player.Resetted = _resetted;
				Player.CurrentTask = null;
				World.Get<SaveCurrentPlayerSignal>().Dispatch();
			}
		}

		static void Start(ITask task)
		{
			World.Get<ProcessTaskSignal>().Dispatch(task);
		}

		static UIFlowModel UI
		{
			get { return World.Get<UIFlowModel>(); }
		}

		static bool Current(MainView view)
		{
			return UI.CurrentMainView.View == view && UI.MainViewToLoad == null;
		}

		// The end-round screen of a completed task, once it is up, left as its continue button leaves it.
		static void LeaveEndRound()
		{
			Assert.True(World.Until(() => Current(MainView.EndRoundScene)), "no end-round screen");
			World.Get<CloseMainViewSignal>().Dispatch(MainView.EndRoundScene);
		}

		// The map's sequence after gameplay to its end: a tap for each scene discovered, until the input is given back.
		static void FinishMapSequence(FreshEpisode s)
		{
			bool inputOn = false;
			Action<bool> disabled = d => inputOn = !d;
			World.Get<DisableInputSignal>().AddListener(disabled);
			try
			{
				Assert.True(World.Until(() =>
				{
					if (s.GameState.DiscoveredScenesToShow.Count > 0)
					{
						Input.Tap(Vector2.zero);
					}
					return inputOn && Current(MainView.MainMenuScene);
				}, 30), "the map's sequence did not end");
			}
			finally
			{
				World.Get<DisableInputSignal>().RemoveListener(disabled);
			}
		}

		// Back on the map, with nothing left loading.
		static void OnMap()
		{
			Assert.True(World.Until(() => Current(MainView.MainMenuScene), 30), "not back on the map: " + Describe());
		}

		// What the action leads to ends with the map loaded again.
		static void MapLoadedAgain(Action action)
		{
			bool loaded = false;
			Action<Alsanor.HiddenGame.Setup.HiddenBaseContext> started = c => loaded |= c.MainView == MainView.MainMenuScene;
			World.Get<ContextStartedSignal>().AddListener(started);
			try
			{
				action();
				Assert.True(World.Until(() => loaded, 30), "the map was not loaded again: " + Describe());
			}
			finally
			{
				World.Get<ContextStartedSignal>().RemoveListener(started);
			}
			OnMap();
		}

		static string Describe()
		{
			return UI.CurrentMainView.View + " started " + UI.CurrentMainView.Started + " loading " + UI.MainViewToLoad + " stack " + string.Join(",", UI.MainViewStack.Select(v => v.View));
		}

		static string SavedPlayer()
		{
			return JsonMapper.ToJson(World.Get<IStorageService>().LoadPlayerState());
		}

		// A story task from the journal: its badge is paid, it completes with its rewards and scene accesses and is
		// saved; the end-round screen shows it; back on the map the task it opened is new in the journal and that
		// task's scene is discovered.
		[Fact]
		public void StoryTaskIsPaidCompletedAndTheMapShowsWhatItOpened()
		{
			using (FreshEpisode s = new FreshEpisode())
			{
				Scene scene1 = s.Item<Scene>("scene1"), scene3 = s.Item<Scene>("scene3");
				s.Badges(2);
				ExamineClueTask examine = s.Add<ExamineClueTask>("test_examine", s.Item<Clue>("blood"));
				examine.Rewards = new List<Reward> { new Reward(PlayerItem.Cash, 7) };
				examine.SceneAccesses = new List<SceneAccess> { new SceneAccess { Type = AccessType.SceneLock, Scene = scene1 } };
				FindClueInSceneTask next = s.Add<FindClueInSceneTask>("test_next", scene3, examine);
				Assert.False(scene3.Progress.Discovered);
				Assert.DoesNotContain(next, s.Episode.OpenTasks);

				Start(examine);
				LeaveEndRound();
				Assert.True(examine.Progress.Completed);
				Assert.Equal(new object[] { 1, 107, true, true }, new object[] { s.Episode.Progress.BadgesToUse, s.Player.Cash, scene1.Progress.Disabled, scene3.Progress.Discovered });
				Assert.Contains(next, s.Episode.OpenTasks);
				Assert.Contains("test_examine", SavedPlayer());

				FinishMapSequence(s);
				Assert.Null(s.Player.CurrentTask);
				Assert.Empty(s.GameState.UnlockedTasksToShow);
				Assert.False(scene1.Playable);
				Assert.Contains(UnityEngine.Object.FindObjectsOfType<TaskItemView>(), v => v.Task == next && v.gameObject.activeSelf);
			}
		}

		// With the rating question due, it shows on the map before the journal offers the task just opened, so a quick
		// tap on that task starts nothing beside it; once the question is answered, the task plays from the journal.
		[Fact]
		public void RatingQuestionComesBeforeTheJournalOffersTheNextTask()
		{
			const string Rating = "RatingFilterScene/RatingFilterView/";
			using (FreshEpisode s = new FreshEpisode())
			{
				ExamineClueTask examine = s.Add<ExamineClueTask>("test_examine", s.Item<Clue>("blood"));
				ExamineClueTask next = s.Add<ExamineClueTask>("test_next", s.Item<Clue>("blood"), examine);
				examine.BadgesCost = next.BadgesCost = 0;
				Func<string> nextButton = () => PathOf(UnityEngine.Object.FindObjectOfType<JournalView>().TaskItems.First(v => v.Task == next).transform) + "/Button";
				// The map's sequence since the boot is over: the map takes taps.
				Assert.True(World.Until(() => UI.CurrentMainView.Started && Find("MainMenuScene/MainMenu/Map/MainMenuView").GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled, 30));
				s.Player.AskedForRatingInSession = s.Player.QuitGameplayInCurrentSession = false;

				Start(examine);
				LeaveEndRound();
				Assert.True(World.Until(() => Find(Rating) != null || Find(nextButton()) != null), "neither the question nor the task showed");
				HiddenHost.Program.Execute("tap " + nextButton(), TextWriter.Null);
				Assert.False(next.Progress.Completed);
				Host("tap " + Rating + "Love/YesButton");
				Host("tap " + Rating + "Rate/LaterButton");
				Assert.True(World.Until(() => Find(nextButton()) != null), "the journal did not offer the task");
				Host("tap " + nextButton());
				LeaveEndRound();
				FinishMapSequence(s);
				Assert.True(next.Progress.Completed);
			}
		}

		// A cinematic starts by itself once the task it needs is done, and completes without the end-round screen and
		// without rewards.
		[Fact]
		public void CinematicStartsByItselfAndSkipsTheEndRound()
		{
			using (FreshEpisode s = new FreshEpisode())
			{
				ExamineClueTask examine = s.Add<ExamineClueTask>("test_examine", s.Item<Clue>("blood"));
				examine.BadgesCost = 0;
				examine.Rewards = new List<Reward> { new Reward(PlayerItem.Cash, 5) };
				CinematicTask cinematic = s.Add<CinematicTask>("test_cinematic", s.Item<Character>("gardener"), examine);
				cinematic.Rewards = new List<Reward> { new Reward(PlayerItem.Cash, 50) };
				int endRounds = 0;
				Action<Alsanor.HiddenGame.Setup.HiddenBaseContext> started = c => endRounds += c.MainView == MainView.EndRoundScene ? 1 : 0;
				World.Get<ContextStartedSignal>().AddListener(started);
				try
				{
					Start(examine);
					LeaveEndRound();
					Assert.True(World.Until(() => cinematic.Progress.Completed), "the cinematic did not run");
					FinishMapSequence(s);
				}
				finally
				{
					World.Get<ContextStartedSignal>().RemoveListener(started);
				}
				Assert.Equal(new object[] { 1, 105 }, new object[] { endRounds, s.Player.Cash });
			}
		}

		// A task whose price is short is not started: the popup names what is missing, nothing is paid or completed.
		[Theory]
		[InlineData("badges")]
		[InlineData("energy")]
		[InlineData("timer skip")]
		[InlineData("trade")]
		public void TaskIsRefusedWhenItsPriceIsShort(string price)
		{
			using (FreshEpisode s = new FreshEpisode())
			{
				ITask task;
				PlayerItem missing;
				switch (price)
				{
					case "badges":
						task = s.Add<ExamineClueTask>("test_examine", s.Item<Clue>("blood"));
						missing = PlayerItem.Badge;
						break;
					case "energy":
						task = s.Add<FindClueInSceneTask>("test_find", s.Item<Scene>("scene1"));
						s.Player.Energy = 0;
						missing = PlayerItem.Energy;
						break;
					case "timer skip":
						TimerClueTask timer = s.Add<TimerClueTask>("test_timer", s.Item<Clue>("knife"));
						timer.TimerPeriodInMinutes = 60;
						timer.Progress.Start();
						s.Player.Cash = 0;
						task = timer;
						missing = PlayerItem.Cash;
						break;
					default:
						task = s.Add<TradeBadgesTask>("test_trade", null);
						missing = PlayerItem.Badge;
						break;
				}
				int cash = s.Player.Cash, energy = s.Player.Energy;
				PlayerItemPopupConfig? popup = null;
				Action<PlayerItemPopupConfig, Action> shown = (c, a) => popup = c;
				World.Get<ShowPlayerItemPopupSignal>().AddListener(shown);
				try
				{
					Start(task);
					Assert.True(World.Until(() => popup != null && GameObject.Find("PlayerItemPopupScene") != null), "no popup");
				}
				finally
				{
					World.Get<ShowPlayerItemPopupSignal>().RemoveListener(shown);
				}
				Assert.Equal(missing, popup.Value.item);
				Assert.False(task.Progress.Completed);
				Assert.Equal(new object[] { cash, energy, 0 }, new object[] { s.Player.Cash, s.Player.Energy, s.Episode.Progress.BadgesSpent });
				// The popup closes by itself; an item that can be bought then opens the shop, left with the back button.
				bool shopClosed = false;
				Assert.True(World.Until(() =>
				{
					if (!shopClosed && GameObject.Find("ItemShopScene") != null)
					{
						shopClosed = true;
						World.Until(() => false, 1);
						Input.PressKey(KeyCode.Escape);
					}
					return GameObject.Find("PlayerItemPopupScene") == null && GameObject.Find("ItemShopScene") == null
						&& shopClosed == (missing != PlayerItem.Badge) && Current(MainView.MainMenuScene);
				}, 30), "the popup or the shop stayed: " + Describe());
			}
		}

		// A timer task starts its timer on the first try, saved, and what waits for the start opens; before the time
		// is up the next try pays the skip price and completes it.
		[Fact]
		public void TimerTaskStartsAndIsSkippedForItsPrice()
		{
			using (FreshEpisode s = new FreshEpisode())
			{
				TimerClueTask timer = s.Add<TimerClueTask>("test_timer", s.Item<Clue>("knife"));
				timer.TimerPeriodInMinutes = 60;
				timer.Rewards = new List<Reward> { new Reward(PlayerItem.Cash, 4) };
				WaitForTimerStartTask wait = s.Add<WaitForTimerStartTask>("test_wait", null);
				wait.TimerTask = timer;
				ExamineClueTask whileWaiting = s.Add<ExamineClueTask>("test_while_waiting", s.Item<Clue>("blood"), wait);
				Assert.DoesNotContain(whileWaiting, s.Episode.OpenTasks);

				Start(timer);
				Assert.True(World.Until(() => timer.Progress.Started && SavedPlayer().Contains("test_timer")), "the timer was not started and saved");
				Assert.Contains(whileWaiting, s.Episode.OpenTasks);
				Assert.DoesNotContain(wait, s.Episode.OpenTasks);
				Assert.False(timer.Progress.Completed);

				int price = World.Get<TimerPriceConfigManager>().GetSkipPrice(timer);
				Assert.InRange(price, 1, 100);
				Start(timer);
				LeaveEndRound();
				FinishMapSequence(s);
				Assert.True(timer.Progress.Completed);
				Assert.Equal(100 - price + 4, s.Player.Cash);
			}
		}

		// A clue task plays its scene with the clues to find: the energy is paid, and the won round completes it.
		[Fact]
		public void ClueTaskPlaysItsSceneAndCompletesWithTheRound()
		{
			using (FreshEpisode s = new FreshEpisode())
			{
				Scene scene1 = s.Item<Scene>("scene1");
				FindClueInSceneTask find = s.Add<FindClueInSceneTask>("test_find", scene1);
				find.CluesToFind = new List<Clue> { s.Item<Clue>("vine") };
				find.Rewards = new List<Reward> { new Reward(PlayerItem.Cash, 3) };
				int energy = s.Player.Energy;

				Start(find);
				Assert.True(World.Until(() => s.GameState.HOGameModel != null && s.GameState.HOGameModel.Task == find && GameObject.Find("HO_SCENE_ROOT") != null), "the round did not start");
				Assert.Equal(energy - scene1.EnergyCost, s.Player.Energy);
				Assert.True(World.Until(() =>
				{
					GameObject root = GameObject.Find("HO_SCENE_ROOT");
					if (root != null && !Current(MainView.EndRoundScene))
					{
						foreach (Transform item in root.transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).ToList())
						{
							HiddenHost.Program.Execute("tap " + PathOf(item), TextWriter.Null);
						}
						// The found clue's popup waits for a touch of the screen.
						if (Find("HOScene/HUD/HOHudView/ClueFoundView/Frame") != null)
						{
							HiddenHost.Program.Execute("tap HOScene/HUD/HOHudView/ClueFoundView/Frame/Continue", TextWriter.Null);
						}
					}
					return find.Progress.Completed;
				}, 60), "the round was not won");
				LeaveEndRound();
				FinishMapSequence(s);
				Assert.Equal(103, s.Player.Cash);
			}
		}

		// The bundled puzzle task and gather-your-thoughts task each load their own scene and complete when it ends.
		[Theory]
		[InlineData("puzzle_lockpick", MainView.LockPickPuzzleScene)]
		[InlineData("gather_thoughts", MainView.GatherYourThoughtsScene)]
		public void SceneTaskCompletesWhenItsSceneEnds(string id, MainView view)
		{
			using (FreshEpisode s = new FreshEpisode())
			{
				ITask task = s.Open(id);
				s.Badges(task.BadgesCost);
				bool playing = false;
				Action play = () => playing = true;
				World.Get<StartPuzzleSignal>().AddListener(play);
				World.Get<GatherYourThoughtsStartGameSignal>().AddListener(play);
				try
				{
					Start(task);
					Assert.True(World.Until(() => UI.CurrentMainView.View == view), "its scene did not load");
					// The puzzle's tutorial panel is tapped away, as the player does.
					Assert.True(World.Until(() =>
					{
						World.Get<PuzzleTutorialCompletedSignal>().Dispatch();
						return playing;
					}), "its game did not start");
				}
				finally
				{
					World.Get<StartPuzzleSignal>().RemoveListener(play);
					World.Get<GatherYourThoughtsStartGameSignal>().RemoveListener(play);
				}
				if (task is LockPickPuzzleTask)
				{
					World.Get<EndPuzzleSignal>().Dispatch();
				}
				else
				{
					World.Get<GatherYourThoughtsEndGameSignal>().Dispatch();
				}
				LeaveEndRound();
				FinishMapSequence(s);
				Assert.True(task.Progress.Completed);
				Assert.Equal(task.BadgesCost, s.Episode.Progress.BadgesSpent);
			}
		}

		// The last story task finishes the episode: it is saved finished, the post-story tasks join the journal (the
		// gate to the next episode, the badge trade and the puzzle-piece hunt with its puzzle) and the gate shows.
		[Fact]
		public void LastStoryTaskFinishesTheEpisode()
		{
			using (FreshEpisode s = new FreshEpisode())
			{
				ExamineClueTask last = s.Add<ExamineClueTask>("test_last", s.Item<Clue>("blood"));
				last.BadgesCost = 0;
				foreach (ITask task in s.Episode.Tasks.Where(t => t.IsStoryTask && t != last))
				{
					task.Progress.Complete(true);
				}
				bool tradeInJournal = false, gate = false;
				Action showGate = () =>
				{
					gate = true;
					tradeInJournal = UnityEngine.Object.FindObjectsOfType<TaskItemView>().Any(v => v.Task is TradeBadgesTask && v.gameObject.activeSelf);
				};
				World.Get<ShowEpisodeGateSignal>().AddListener(showGate);
				try
				{
					Start(last);
					LeaveEndRound();
					Assert.True(World.Until(() => gate, 30), "the gate was not shown");
				}
				finally
				{
					World.Get<ShowEpisodeGateSignal>().RemoveListener(showGate);
				}
				Assert.True(s.Episode.Progress.IsFinished);
				Assert.True(World.Get<IStorageService>().LoadPlayerState().EpisodeProgresses[s.Episode.Id].IsFinished);
				Assert.Equal(new[] { "ShowEpisodeGateTask", "TradeBadgesTask", "FindPuzzlePiecesTask" },
					s.Episode.OpenTasks.Where(t => !t.IsStoryTask && !(t is MasterSceneTask)).Select(t => t.GetType().Name));
				List<AssemblePuzzleTask> puzzles = s.Episode.FindTasks<AssemblePuzzleTask>().Where(t => t.TaskCategory == TaskCategory.Bonus).ToList();
				Assert.NotEmpty(puzzles);
				Assert.All(puzzles, t => Assert.False(t.PossibleToStart));
				Assert.True(tradeInJournal);
				// The gate's back button loads the episode again.
				Assert.True(World.Until(() => UI.CurrentMainView.View == MainView.EpisodeGateScene, 30), "no gate scene");
				MapLoadedAgain(() => World.Get<LoadEpisodeSignal>().Dispatch(s.Episode.Id));
			}
		}

		// A task opened below the journal's three rows gets no row to show, and the map's sequence still ends.
		[Fact]
		public void TaskOpenedBelowTheJournalsRowsLeavesTheMapSequenceEnding()
		{
			using (FreshEpisode s = new FreshEpisode())
			{
				for (int i = 0; i < 3; i++)
				{
					s.Add<FindClueInSceneTask>("test_open" + i, s.Item<Scene>("scene1"));
				}
				ExamineClueTask examine = s.Add<ExamineClueTask>("test_examine", s.Item<Clue>("blood"));
				examine.BadgesCost = 0;
				FindClueInSceneTask next = s.Add<FindClueInSceneTask>("test_next", s.Item<Scene>("scene1"), examine);
				Start(examine);
				LeaveEndRound();
				FinishMapSequence(s);
				Assert.Contains(next, s.Episode.OpenTasks);
				Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<TaskItemView>(), v => v.Task == next);
			}
		}

		// A badge trade turns each unused badge into the trade's reward, completes the bonus task and saves it.
		[Fact]
		public void TradeBadgesTurnsEachBadgeIntoItsReward()
		{
			using (FreshEpisode s = new FreshEpisode())
			{
				TradeBadgesTask trade = s.Add<TradeBadgesTask>("test_trade", null);
				trade.TradeItem = PlayerItem.Cash;
				trade.TradeAmount = 10;
				s.Badges(3);

				Start(trade);
				Assert.True(World.Until(() => trade.Progress.Completed, 30), "the badges were not traded");
				FinishMapSequence(s);
				Assert.Equal(new object[] { 130, 3, 0 }, new object[] { s.Player.Cash, s.Episode.Progress.BadgesTraded, s.Episode.Progress.BadgesToUse });
				Assert.Contains("test_trade", s.Episode.Progress.CompletedBonusTasks);
				Assert.Contains("test_trade", SavedPlayer());
				Assert.True(World.Until(() => GameObject.Find("PlayerItemPopupScene") == null));
			}
		}

		// The journal's way out of a finished episode: the gate, the latest episode, or the story from the start
		// after the player confirms.
		[Theory]
		[InlineData("gate")]
		[InlineData("latest episode")]
		[InlineData("reset")]
		public void NavigationTaskLeavesTheEpisode(string kind)
		{
			using (FreshEpisode s = new FreshEpisode())
			{
				string loaded = null;
				Action<string> load = id => loaded = id;
				PopupConfig? popup = null;
				Action<bool, PopupConfig> shown = (show, config) => popup = show ? config : popup;
				World.Get<LoadEpisodeSignal>().AddListener(load);
				World.Get<ShowGenericPopupSignal>().AddListener(shown);
				try
				{
					MapLoadedAgain(() =>
					{
						switch (kind)
						{
							case "gate":
								Start(s.Add<ShowEpisodeGateTask>("test_gate", null));
								Assert.True(World.Until(() => UI.CurrentMainView.View == MainView.EpisodeGateScene, 30), "no gate scene");
								World.Get<LoadEpisodeSignal>().Dispatch(s.Episode.Id);
								break;
							case "latest episode":
								Start(s.Add<GoToLatestEpisodeTask>("test_latest", null));
								Assert.True(World.Until(() => loaded != null), "no episode loaded");
								Assert.Equal(s.Player.LastEpisodeId, loaded);
								break;
							default:
								s.Open("follow_blood");
								Start(s.Add<ResetPlayerTask>("test_reset", null));
								Assert.True(World.Until(() => popup != null && popup.Value.buttonCallbacks != null), "no confirmation");
								Assert.Null(loaded);
								popup.Value.buttonCallbacks[0]();
								Assert.True(World.Until(() => loaded != null), "no episode loaded");
								Assert.Equal(Alsanor.HiddenGame.Constants.GameConstants.FIRST_EPISODE, loaded);
								Assert.True(s.Player.Resetted);
								Assert.Empty(s.Episode.Progress.CompletedTasks);
								break;
						}
					});
				}
				finally
				{
					World.Get<LoadEpisodeSignal>().RemoveListener(load);
					World.Get<ShowGenericPopupSignal>().RemoveListener(shown);
				}
			}
		}

		// A task without a scene of its own picks one: mastering the episode plays its first scene not yet mastered,
		// a piece hunt without a scene shows every scene on the map to choose from.
		[Theory]
		[InlineData("master_scenes")]
		[InlineData("piece hunt")]
		public void GrindTaskPicksItsScene(string kind)
		{
			using (FreshEpisode s = new FreshEpisode())
			{
				bool roundStarted = false, allScenes = false;
				Action started = () => roundStarted = true, highlighted = () => allScenes = true;
				World.Get<HOStartGameSignal>().AddListener(started);
				World.Get<ShowAllScenesSignal>().AddListener(highlighted);
				try
				{
					if (kind == "master_scenes")
					{
						ITask master = s.Open("master_scenes");
						Scene scene1 = s.Item<Scene>("scene1");
						scene1.Progress.Mastery = scene1.MaxPossibleMastery;
						Start(master);
						Assert.True(World.Until(() => roundStarted, 30), "no round");
						Assert.Same(s.Item<Scene>("scene2"), master.Item);
						Assert.Same(master.Item, s.GameState.HOGameModel.Scene);
						MapLoadedAgain(() => World.Get<HOQuitSignal>().Dispatch());
					}
					else
					{
						Start(s.Add<FindPuzzlePiecesTask>("test_pieces", null));
						Assert.True(World.Until(() => allScenes), "the scenes were not shown");
						Assert.False(roundStarted);
						OnMap();
					}
				}
				finally
				{
					World.Get<HOStartGameSignal>().RemoveListener(started);
					World.Get<ShowAllScenesSignal>().RemoveListener(highlighted);
				}
			}
		}

		// While a piece hunt is open, a round in its scene may drop a puzzle piece, by the first episode's own drop
		// chances: after three rounds without a piece the fourth chance is sure.
		[Fact]
		public void PieceHuntRoundDropsAPiece()
		{
			using (FreshEpisode s = new FreshEpisode())
			{
				int rounds = s.Player.RoundsWithoutGettingPuzzlePieceReward;
				bool roundStarted = false;
				Action started = () => roundStarted = true;
				World.Get<HOStartGameSignal>().AddListener(started);
				try
				{
					s.Player.RoundsWithoutGettingPuzzlePieceReward = 3;
					s.Add<FindPuzzlePiecesTask>("test_pieces", s.Item<Scene>("scene1")).PuzzlePiecesToFind = 6;
					Start(s.Episode.Tasks.Last());
					Assert.True(World.Until(() => roundStarted, 30), "no round");
					Assert.Contains(s.GameState.HOGameModel.Rewards, r => r.Type == PlayerItem.PuzzlePiece);
					MapLoadedAgain(() => World.Get<HOQuitSignal>().Dispatch());
				}
				finally
				{
					World.Get<HOStartGameSignal>().RemoveListener(started);
					s.Player.RoundsWithoutGettingPuzzlePieceReward = rounds;
				}
			}
		}

		// A timer task first in the journal: the tutorial points at it over the journal to start its timer, then, once
		// it runs, to skip it; each tap on the hint does what it points at.
		[Fact]
		public void TimerTutorialsPointAtTheJournalTaskInTurn()
		{
			const string Hint = "MainMenuScene/MainMenu/Map/MainMenuView/TutorialJournal/Hint";
			using (FreshEpisode s = new FreshEpisode())
			{
				TimerClueTask timer = (TimerClueTask)s.Open("analyse_knife");
				// A map loaded with every step done first ends what the boot's map left waiting.
				MapLoadedAgain(() => World.Get<LoadEpisodeSignal>().Dispatch(s.Episode.Id));
				s.Player.DoneTutorialSteps[TutorialStep.TimerTaskStart] = 0;
				s.Player.DoneTutorialSteps[TutorialStep.TimerTaskSkip] = 0;
				MapLoadedAgain(() => World.Get<LoadEpisodeSignal>().Dispatch(s.Episode.Id));
				Assert.True(World.Until(() => GameObject.Find(Hint) != null), "no hint to start the timer");
				HiddenHost.Program.Execute("tap " + Hint + "/TaskButton", TextWriter.Null);
				Assert.True(timer.Progress.Started);
				Assert.True(World.Until(() => GameObject.Find(Hint) != null), "no hint to skip the timer");
				HiddenHost.Program.Execute("tap " + Hint + "/TaskButton", TextWriter.Null);
				Assert.True(World.Until(() => timer.Progress.Completed, 30), "the timer was not skipped");
				TutorialConfigManager tutorials = World.Get<TutorialConfigManager>();
				Assert.False(tutorials.HasOpenStep(TutorialStep.TimerTaskStart) || tutorials.HasOpenStep(TutorialStep.TimerTaskSkip));
				LeaveEndRound();
				FinishMapSequence(s);
			}
		}

		// Scene accesses: the last completed lock or unlock of a scene decides whether it can be played, and likewise
		// expansion and contraction, also when the player's save is loaded again.
		[Fact]
		public void LastCompletedSceneAccessDecidesAlsoAfterAReload()
		{
			Func<Episode> load = () => JsonMapper.ToObject<Episode>(File.ReadAllText(Path.Combine(Application.streamingAssetsPath,
				"Episodes", "oberon_part1", "Android.1024x768.Phone.ETC_RGB4", "oberon_part1.episode_setting.json")), true);
			Episode episode = load();
			Func<Episode, string, SceneProgress> scene = (e, id) => e.FindItem<Scene>(id).Progress;
			Func<Episode> reload = () =>
			{
				Episode reloaded = load();
				reloaded.SetProgressAndTriggerRelinkOfSubProgresses(JsonMapper.ToObject<EpisodeProgress>(JsonMapper.ToJson(episode.Progress)));
				return reloaded;
			};
			Action<string[]> complete = ids =>
			{
				foreach (string id in ids)
				{
					episode.Tasks.First(t => t.Id == id).Progress.Complete(true);
				}
			};

			complete(new[] { "find_vine", "follow_blood", "find_blood", "find_corpse", "puzzle_lockpick", "puzzle_takefingerprints" });
			Episode after = reload();
			Assert.True(scene(after, "scene2").Disabled);
			Assert.False(after.FindItem<Scene>("scene2").Playable);
			Assert.True(scene(after, "scene1").Expanded);
			Assert.True(scene(after, "scene3").Discovered);

			complete(new[] { "puzzle_fingerprints", "puzzle_swipe" });
			after = reload();
			Assert.False(scene(after, "scene2").Disabled);
			Assert.True(after.FindItem<Scene>("scene2").Playable);
		}
	}
}
