// The seven puzzles: each started from its task as the root context binds it, played in its scene (the host's scene
// file and the scene's own context) with a person's taps, drags and holds, and won by its rule; the skip and the quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Model.UI;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static HiddenGame.Tests.World;

namespace HiddenGame.Tests
{
	public class PuzzleTests
	{
		public PuzzleTests()
		{
			World.Boot();
		}

		static Player Player
		{
			get { return World.Get<Player>(); }
		}

		static void Shows(string path)
		{
			Assert.True(World.Until(() => Find(path) != null, 30), path + " did not show");
		}

		static void Gone(string path)
		{
			Assert.True(World.Until(() => Find(path) == null, 30), path + " did not go");
		}

		// A puzzle task with the tasks it needs behind the player, a badge to pay for it and the rating question asked
		// already, started as the journal starts it, its tutorial shown and tapped away; on Dispose the player goes back as
		// they were and the main menu shows again.
		sealed class PuzzleRun : IDisposable
		{
			readonly Episode _episode = Player.CurrentEpisode;
			readonly string _progress;
			readonly int[] _items = { Player.Energy, Player.Cash };
			readonly List<string> _tutorials = new List<string>(Player.ShownPuzzleTutorials);
			public readonly ITask Task;
			public readonly int Energy;

			public PuzzleRun(string taskId, string tutorial, string screen)
			{
				_progress = JsonMapper.ToJson(_episode.Progress);
				Task = _episode.Tasks.First(t => t.Id == taskId);
				Behind(Task.RequiredTasks);
				if (_episode.Progress.BadgesToUse < Task.BadgesCost)
				{
					_episode.FindItem<Scene>("scene1").Progress.Mastery += Task.BadgesCost;
				}
				Energy = Player.Energy = Player.MaxEnergy;
				Player.AskedForRatingInSession = true;
				World.Get<ProcessTaskSignal>().Dispatch(Task);
				Shows(tutorial + "/TapToPlay");
				Host("tap " + screen);
				Gone(tutorial);
			}

			static void Behind(IEnumerable<ITask> tasks)
			{
				foreach (ITask task in tasks)
				{
					Behind(task.RequiredTasks);
					task.Progress.Complete(true);
				}
			}

			public PuzzleGameModel Model
			{
				get { return World.Get<GameState>().PuzzleGameModel; }
			}

			// Won: the task is completed and its energy, with the puzzle's, is granted.
			public void Won()
			{
				Assert.True(World.Until(() => Task.Progress.Completed), Task.Id + " was not completed");
				int energy = Task.Rewards.Where(r => r.Type == PlayerItem.Energy).Sum(r => r.Value) + Model.EnergyReward;
				Assert.Equal(Energy + energy, Player.Energy);
			}

			public void Dispose()
			{
				if (!Task.Progress.Completed)
				{
					World.Get<QuitPuzzleSignal>().Dispatch();
				}
				GameObject end = null;
				if (World.Until(() => (end = EndRoundContinueButton()) != null, Task.Progress.Completed ? 30 : 0))
				{
					Host("tap " + PathOf(end.transform));
				}
				_episode.SetProgressAndTriggerRelinkOfSubProgresses(JsonMapper.ToObject<EpisodeProgress>(_progress));
				Player.EpisodeProgresses[_episode.Id] = _episode.Progress;
				Player.ShownPuzzleTutorials = _tutorials;
				Player.Energy = _items[0];
				Player.Cash = _items[1];
				Player.QuitGameplayInCurrentSession = false;
				if (end == null && World.Get<UIFlowModel>().CurrentMainView.View != MainView.MainMenuScene)
				{
					World.Get<LoadMainMenuSceneSignal>().Dispatch();
				}
				Assert.True(World.Until(() => World.Get<UIFlowModel>().CurrentMainView.View == MainView.MainMenuScene
					&& Find("MainMenuScene/MainMenu") != null && Find("EndRoundScene") == null, 30), "the main menu did not come back");
				World.Get<SaveEpisodeProgressSignal>().Dispatch(_episode.Progress);
			}

		}

		// Lock pick: the pins go up in the lock's secret order; a wrong pin drops them all and the order starts over. The end
		// screen then counts the puzzle's energy, one by one, into the task's energy reward.
		[Fact]
		public void LockPickOpensWhenThePinsAreRaisedInTheLocksOrder()
		{
			const string Pins = "LockPickPuzzleScene/LockPickPuzzleView/Lock/Pins/Pin";
			using (PuzzleRun run = new PuzzleRun("puzzle_lockpick", "LockPickPuzzleScene/TutorialPanel", "LockPickPuzzleScene/Screen"))
			{
				List<int> order = ((LockPickPuzzle)run.Task.Item).Sequence;
				Assert.Equal(new[] { 0, 1, 2, 3 }, order.OrderBy(i => i));
				Host("tap " + Pins + order[0]);
				Host("tap " + Pins + order[2]);
				Host("wait 1");
				foreach (int pin in order.Take(3))
				{
					Host("tap " + Pins + pin);
				}
				Host("wait 3");
				Assert.False(run.Task.Progress.Completed);
				Host("tap " + Pins + order[3]);
				run.Won();
				Func<string, string> text = path => Find("EndRoundScene/EndRoundView/Stage2/Rewards/" + path).GetComponent<Text>().text;
				Assert.True(World.Until(() => text("EnergyAmount") == "x0" && text("Reward0/Label") == "Energy: " + (Player.Energy - run.Energy), 30),
					"the end screen did not count the puzzle's energy into the task's");
				// The reward slot slides back in to its place in the scene (500, -250) once the energy is counted.
				RectTransform slot = Find("EndRoundScene/EndRoundView/Stage2/PuzzleRewardAnimation").GetComponent<RectTransform>();
				Assert.True(World.Until(() => slot.anchoredPosition == new Vector2(500, -250), 5), "the reward slot stays at " + slot.anchoredPosition);
			}
		}

		// Fingerprints: a print from the file dropped on the place of the same print stays there; another one plays its
		// wrong effect and goes back. The file is done when every place holds its print.
		[Fact]
		public void FingerprintsAreDoneWhenEveryPlaceHoldsItsPrint()
		{
			const string View = "FingerprintsPuzzleScene/FingerprintsPuzzleView";
			using (PuzzleRun run = new PuzzleRun("puzzle_fingerprints", "FingerprintsPuzzleScene/TutorialPanel", "FingerprintsPuzzleScene/Screen"))
			{
				Dictionary<string, string> places = new Dictionary<string, string> { { "print_thumb", " 780 500" }, { "print_index", " 780 313" } };
				Func<string, string> part = print => View + "/File/" + Find(View + "/File").GetComponentsInChildren<Image>()
					.First(i => i.name == "Image" && i.sprite.name == print).transform.parent.name;
				Host("drag " + part("print_decoy_1") + places["print_thumb"]);
				Shows(part("print_decoy_1") + "/IncorrectEffect");
				Assert.Null(Find(View + "/Places/print_thumb"));
				Host("drag " + part("print_thumb") + places["print_thumb"]);
				Shows(View + "/Places/print_thumb");
				Assert.False(run.Task.Progress.Completed);
				Host("drag " + part("print_index") + places["print_index"]);
				run.Won();
			}
		}

		// Take fingerprints: dusting over a print uncovers it once most of it is clear; holding it takes it once its bar
		// is full, and a shorter hold lets the bar drain. Done when every print is taken.
		[Fact]
		public void TakeFingerprintsIsDoneWhenEveryUncoveredPrintIsHeldUntilTaken()
		{
			const string View = "TakeFingerprintsPuzzleScene/TakeFingerprintsPuzzleView";
			using (PuzzleRun run = new PuzzleRun("puzzle_takefingerprints", "TakeFingerprintsPuzzleScene/TutorialPanel", "TakeFingerprintsPuzzleScene/Screen"))
			{
				Assert.Null(Find(View + "/Highlights/Highlight"));
				Host("drag " + View + " 537 475");
				Shows(View + "/Highlights/Highlight");
				Host("hold " + View + "/Highlights/Highlight 1");
				Host("wait 2");
				Assert.NotNull(Find(View + "/Prints/print_handle"));
				Host("hold " + View + "/Highlights/Highlight 2");
				Gone(View + "/Prints/print_handle");
				Host("drag " + View + " 737 500");
				Host("hold " + View + "/Highlights/Highlight(Clone) 2");
				run.Won();
			}
		}

		// Swipe: the dust goes where the finger wipes; the picture is uncovered once more than 65% of it is clear (two
		// strokes from the middle to the top corners clear about half, two more to the bottom corners the rest).
		[Fact]
		public void SwipeIsDoneOnceMostOfTheMaskIsWipedAway()
		{
			using (PuzzleRun run = new PuzzleRun("puzzle_swipe", "SwipePuzzleScene/TutorialPanel", "SwipePuzzleScene/Screen"))
			{
				Host("drag SwipePuzzleScene/Screen 470 230");
				Host("drag SwipePuzzleScene/Screen 805 230");
				Host("wait 3");
				Assert.False(run.Task.Progress.Completed);
				Host("drag SwipePuzzleScene/Screen 470 480");
				Host("drag SwipePuzzleScene/Screen 805 480");
				run.Won();
			}
		}

		// Rotating tiles: each tap turns a tile a quarter; a tile glows until it is upright, and the box opens when none
		// glows.
		[Fact]
		public void RotatingTilesAreDoneWhenEveryTileIsUpright()
		{
			const string Tiles = "RotatingTilesPuzzleScene/RotatingTilesPuzzleView/Tiles/";
			using (PuzzleRun run = new PuzzleRun("puzzle_rotatingtiles", "RotatingTilesPuzzleScene/RotatingTilesPuzzleView/TilesTutorial", "RotatingTilesPuzzleScene/Screen"))
			{
				Shows(Tiles + "tile_3/Glow");
				for (int tile = 0; tile < 4; tile++)
				{
					Assert.False(run.Task.Progress.Completed);
					for (int taps = 0; Find(Tiles + "tile_" + tile + "/Glow") != null; taps++)
					{
						Assert.True(taps < 3, "tile_" + tile + " did not come upright");
						Host("tap " + Tiles + "tile_" + tile);
						Host("wait 1");
					}
				}
				run.Won();
			}
		}

		// Timing: the crosshair's line sweeps to and fro over the target; a tap while it is on the target hits it, a tap
		// off it misses. The second hit destroys the target and the next one comes. Done when the last is destroyed.
		[Fact]
		public void TimingIsDoneWhenTheLastTargetIsDestroyed()
		{
			const string View = "TimingPuzzleScene/TimingPuzzleView";
			using (PuzzleRun run = new PuzzleRun("puzzle_timing", "TimingPuzzleScene/TutorialPanel", "TimingPuzzleScene/Screen"))
			{
				Func<string, bool> onTarget = line => Math.Abs(Find(View + "/Crosshair/" + line).transform.localPosition[line == "Line1" ? 0 : 1]) < 50f;
				Action<string> fire = line =>
				{
					Assert.True(World.Until(() => onTarget(line)), line + " did not come over the target");
					HiddenHost.Program.Execute("tap " + View, TextWriter.Null);
				};
				Shows(View + "/Crosshair/Line1");
				Assert.True(World.Until(() => !onTarget("Line1")));
				HiddenHost.Program.Execute("tap " + View, TextWriter.Null);
				Assert.Null(Find(View + "/Crosshair/Line2"));
				Host("wait 1");
				fire("Line1");
				Shows(View + "/Crosshair/Line2");
				fire("Line2");
				Shows(View + "/Targets/TimingPuzzleTargetView/CanvasGroup/bottle_broken");
				Host("wait 1");
				Assert.False(run.Task.Progress.Completed);
				fire("Line1");
				Shows(View + "/Crosshair/Line2");
				fire("Line2");
				run.Won();
			}
		}

		// Assemble: a piece dropped beside a piece it belongs to joins it; one dropped elsewhere stays apart. Done when
		// all pieces form one picture.
		[Fact]
		public void AssembleIsDoneWhenAllPiecesAreJoined()
		{
			const string Board = "AssemblePuzzleScene/PuzzleCamera/Puzzle/Board/Piece/";
			using (PuzzleRun run = new PuzzleRun("puzzle_assemble", "AssemblePuzzleScene/Canvas/TutorialPanel", "AssemblePuzzleScene/PuzzleCamera/Screen"))
			{
				Host("drag " + Board + "photo_left 640 300");
				Assert.Single(Find(Board + "photo_left").transform.parent.Cast<Transform>());
				Host("drag " + Board + "photo_left 537 126");
				Assert.NotNull(Find(Board + "photo_middle"));
				Host("wait 1");
				Assert.False(run.Task.Progress.Completed);
				Host("drag " + Board + "photo_left 809 501");
				run.Won();
			}
		}

		// The skip button stays off until one and a half times the time limit has run; then it solves the puzzle and the
		// task completes with no puzzle energy. The pause popup's quit goes back to the map with the task still open.
		[Fact]
		public void SkipAfterItsTimeCompletesThePuzzleAndQuitLeavesItOpen()
		{
			const string Hud = "LockPickPuzzleScene/PuzzleHudView/";
			using (PuzzleRun run = new PuzzleRun("puzzle_lockpick", "LockPickPuzzleScene/TutorialPanel", "LockPickPuzzleScene/Screen"))
			{
				Host("tap " + Hud + "PauseButton");
				Host("tap " + Hud + "PausePopup/QuitButton");
				Assert.True(World.Until(() => World.Get<UIFlowModel>().CurrentMainView.View == MainView.MainMenuScene), "quit did not go back to the map");
				Assert.False(run.Task.Progress.Completed);
				Assert.Null(World.Get<GameState>().PuzzleGameModel);
			}
			using (PuzzleRun run = new PuzzleRun("puzzle_lockpick", "LockPickPuzzleScene/TutorialPanel", "LockPickPuzzleScene/Screen"))
			{
				HiddenHost.Program.Execute("wait 28", TextWriter.Null);
				StringWriter refused = new StringWriter();
				TextWriter console = Console.Out;
				Console.SetOut(refused);
				HiddenHost.Program.Execute("tap " + Hud + "SkipButton", refused);
				Console.SetOut(console);
				Assert.Contains("not delivered", refused.ToString());
				Host("wait 3");
				Host("tap " + Hud + "SkipButton");
				run.Won();
				Assert.Equal(0, run.Model.EnergyReward);
			}
		}
	}
}
