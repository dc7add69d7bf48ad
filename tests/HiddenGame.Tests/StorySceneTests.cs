// The story's other scenes as a person reaches them: a dialogue with a choice, the episode gate's unlock price and
// gather your thoughts' follow-up task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static HiddenGame.Tests.World;

namespace HiddenGame.Tests
{
	public class StorySceneTests
	{
		const string Journal = "MainMenuScene/MainMenu/Map/MainMenuView/JournalView/Tasks/0/";
		const string Dialogue = "DialogueScene/DialogueSceneView/";
		const string Gate = "EpisodeGateScene/EpisodeGateSceneView/";
		const string Thoughts = "GatherYourThoughtsScene/GatherYourThoughtsView/";
		const string Cutscene = "Cutscene/CutsceneView/VideoPlayer/Subtitle";
		const string Map = "GlobalMapScene/GlobalMapView/Episodes/Content/";

		public StorySceneTests()
		{
			World.Boot();
		}

		static Player Player
		{
			get { return World.Get<Player>(); }
		}

		// A tap once the screen has settled, as a person waits for the line or the card to come in.
		static void Tap(string path)
		{
			StringWriter output = new StringWriter();
			HiddenHost.Program.Execute("wait 1", output);
			HiddenHost.Program.Execute("tap " + path, output);
			Assert.True(output.ToString().Length == 0, path + ": " + output);
		}

		static void Shows(string path, string text = null)
		{
			if (!World.Until(() => Find(path) != null && (text == null || Text(path) == text)))
			{
				Assert.Fail(path + " did not show " + text + (Find(path) != null ? " but " + Text(path) : "") + "\n" + HiddenHost.Program.Tree(null));
			}
		}

		static EpisodeProgress Saved
		{
			get { return World.Get<IStorageService>().LoadPlayerState().EpisodeProgresses["oberon_part1"]; }
		}

		// A new player's progress in the bundled episode with the tasks before the scene done, stars to pay for them,
		// the tutorials and the rating question behind; on Dispose the round's end is continued as a person does, the
		// player goes back as they were and the main menu shows again.
		sealed class Story : IDisposable
		{
			readonly Episode _episode = Player.CurrentEpisode;
			readonly string _progress;
			readonly List<ITask> _tasks;
			readonly Dictionary<TutorialStep, int> _steps = new Dictionary<TutorialStep, int>(Player.DoneTutorialSteps);
			readonly List<string> _episodes = Player.AllEpisodeIds.ToList();
			readonly int _cash = Player.Cash;
			readonly bool _asked = Player.AskedForRatingInSession;

			public Story(params string[] done)
			{
				_progress = JsonMapper.ToJson(_episode.Progress);
				_tasks = _episode.Tasks.ToList();
				Attach(new EpisodeProgress(_episode.Id));
				foreach (string id in done)
				{
					_episode.Tasks.First(t => t.Id == id).Progress.Complete(true);
				}
				_episode.FindItem<Scene>("scene1").Progress.Mastery = 3;
				World.Get<TutorialConfigManager>().CompleteAllTutorialSteps();
				Player.AllEpisodeIds = new List<string> { _episode.Id };
				Player.AskedForRatingInSession = true;
				World.Get<SaveEpisodeProgressSignal>().Dispatch(_episode.Progress);
			}

			void Attach(EpisodeProgress progress)
			{
				_episode.SetProgressAndTriggerRelinkOfSubProgresses(progress);
				Player.EpisodeProgresses[_episode.Id] = progress;
			}

			// The task's end screen is continued to the main menu.
			public void Continue()
			{
				GameObject end = null;
				Assert.True(World.Until(() => (end = EndRoundContinueButton()) != null, 30), "the task's end did not show");
				Tap(PathOf(end.transform));
				Assert.True(World.Until(() => Find("EndRoundScene") == null && Find("MainMenuScene/MainMenu") != null, 30), "the main menu did not come back");
			}

			public void Dispose()
			{
				_episode.Tasks.Clear();
				_episode.Tasks.AddRange(_tasks);
				Attach(JsonMapper.ToObject<EpisodeProgress>(_progress));
				Player.DoneTutorialSteps = _steps;
				Player.AllEpisodeIds = _episodes;
				Player.Cash = _cash;
				Player.AskedForRatingInSession = _asked;
				if (World.Get<UIFlowModel>().CurrentMainView.View != MainView.MainMenuScene)
				{
					World.Get<LoadMainMenuSceneSignal>().Dispatch();
				}
				Assert.True(World.Until(() => World.Get<UIFlowModel>().CurrentMainView.View == MainView.MainMenuScene
					&& Find("MainMenuScene/MainMenu") != null && Find("EndRoundScene") == null, 30), "the main menu did not come back");
				World.Get<SaveEpisodeProgressSignal>().Dispatch(_episode.Progress);
			}

		}

		// The journal's task opens its dialogue over the main menu: each tap shows the next line with its speakers
		// in their slots, the talking side facing front; the choice shows its two answers and waits for one, and
		// after it only the line for that answer shows. The answer is kept in the episode's progress and saved.
		[Fact]
		public void DialogueShowsOnlyTheLinesOfTheChosenAnswer()
		{
			using (Story story = new Story("find_vine"))
			{
				Shows(Journal + "Title", "Examine the blood stain");
				Tap(Journal + "Button");
				Shows(Dialogue + "TextPanel/Text", "This stain is fresh. Did you see who came through here?");
				Assert.NotNull(Find(Dialogue + "Speakers/Left/alice/Front"));
				Assert.NotNull(Find(Dialogue + "Speakers/Right/gardener/Back"));
				Assert.NotNull(Find(Dialogue + "Clue/ClueImage"));
				Tap(Dialogue + "Screen");
				Shows(Dialogue + "TextPanel/Text", "I... I was in the greenhouse all night, miss. I heard nothing.");
				Assert.NotNull(Find(Dialogue + "Speakers/Right/gardener/Front"));
				Assert.NotNull(Find(Dialogue + "Speakers/Left/alice/Back"));

				Tap(Dialogue + "Screen");
				Shows(Dialogue + "Options/Question", "How should Alice press him?");
				Assert.Equal(new[] { "Diplomatic", "Forceful" }, new[] { Text(Dialogue + "Options/OptionA/Label"), Text(Dialogue + "Options/OptionB/Label") });
				Assert.Null(Find(Dialogue + "TextPanel"));
				Tap(Dialogue + "Screen");
				Assert.NotNull(Find(Dialogue + "Options"));
				Tap(Dialogue + "Options/OptionB");
				Shows(Dialogue + "TextPanel/Text", "All right, all right! There was blood on the greenhouse door this morning.");
				Assert.Equal(new[] { "oberon_part1.follow_blood.dialogue_start.B" }, Player.CurrentEpisode.Progress.ChoicesMade);
				Tap(Dialogue + "Screen");
				Shows(Dialogue + "TextPanel/Text", "Then the greenhouse is where we go next.");
				Tap(Dialogue + "Screen");

				Assert.True(World.Until(() => Find("DialogueScene") == null), "the dialogue did not end");
				Assert.True(World.Until(() => Saved.CompletedTasks.Contains("follow_blood")), "the task was not saved");
				Assert.Equal(new[] { "oberon_part1.follow_blood.dialogue_start.B" }, Saved.ChoicesMade);
				story.Continue();
			}
		}

		// Finishing the story opens the gate to the next episode with its timer and, the first time, the skip
		// tutorial. Unlocking costs the price of the gate's 72 hours in timer_price_configuration, scaled by the
		// share of time left: short of coins the gate stays locked and the shop opens; later, with less time left,
		// the price is lower, and paying it unlocks the next episode.
		[Fact]
		public void GateUnlockCostsTheShareOfTheTimerLeft()
		{
			ITimeService time = World.Get<ITimeService>();
			using (new Story(Player.CurrentEpisode.Tasks.Select(t => t.Id).ToArray()))
			{
				try
				{
					Player.DoneTutorialSteps[TutorialStep.EpisodeGateSkip] = 0;
					World.Get<FinishEpisodeSignal>().Dispatch();
					Shows(Gate + "PanelUnlock/buttonUnlock/Label", "120");
					Assert.Equal(new[] { "02", "23" }, new[] { Text(Gate + "PanelUnlock/Timer/Days/Value"), Text(Gate + "PanelUnlock/Timer/Hours/Value") });
					Shows("EpisodeGateScene/TutorialEpisodeGateSkip/Hint/Label", "Unlock now");
					Player.Cash = 119;
					Tap(Gate + "PanelUnlock/buttonUnlock");
					Shows("ItemShopScene/ItemShopView/Tabs/Cash/Selected");
					Assert.Equal(119, Player.Cash);
					Assert.False(Player.CurrentEpisode.Progress.HasSkippedTimerForNextEpisode);
					Tap("ItemShopScene/ItemShopView/CloseButton");
					Assert.True(World.Until(() => Find("ItemShopScene") == null), "the shop did not close");

					World.Admin("POST", "/_test/time?offset=216000");
					time.UpdateAsync(10).Await();
					// 12 of the 72 hours left: ceil(720 / 4320 * 120) coins.
					Shows(Gate + "PanelUnlock/buttonUnlock/Label", "20");
					Player.Cash = 50;
					Tap(Gate + "PanelUnlock/buttonUnlock");
					Shows(Gate + "PanelAvailable/buttonPlay/Label", "Play");
					Assert.Equal(30, Player.Cash);
					Assert.Null(Find("EpisodeGateScene/TutorialEpisodeGateSkip/Hint"));
					Assert.True(World.Until(() => Saved.HasSkippedTimerForNextEpisode), "the unlock was not saved");
				}
				finally
				{
					World.Admin("POST", "/_test/time?offset=0");
					time.UpdateAsync(10).Await();
				}
			}
		}

		// Gather your thoughts shows its clue cards one at a time, each pinned to the board after a tap; the question
		// note then offers the tasks that follow it. The one not chosen is completed with it and the chosen one stays
		// open; the conclusion card is pinned last, and the choice is saved with the task.
		[Fact]
		public void GatherYourThoughtsCompletesTheFollowUpNotChosen()
		{
			using (Story story = new Story("find_vine", "follow_blood", "find_blood", "find_corpse", "talk_gardener", "cinematic_boathouse"))
			{
				Shows(Journal + "Title", "Gather your thoughts");
				Tap(Journal + "Button");
				Shows(Thoughts + "ForegroundFrame/Text", "The vines were torn by someone running.");
				Assert.Null(Find(Thoughts + "Board/Frame0"));
				Tap(Thoughts + "Screen");
				Shows(Thoughts + "ForegroundFrame/Text", "The blood leads from the garden to the greenhouse.");
				Assert.NotNull(Find(Thoughts + "Board/Frame0"));
				Tap(Thoughts + "Screen");
				Shows(Thoughts + "ForegroundFrame/Text", "Mr. Oberon was found in the boathouse.");
				Tap(Thoughts + "Screen");
				Shows(Thoughts + "QuestionNote");
				Assert.Equal(2, Find(Thoughts + "Board/Connections").GetComponentsInChildren<Image>().Count(i => i.name.StartsWith("Connection")));

				Tap(Thoughts + "QuestionNote");
				Shows(Thoughts + "TaskSelection/Question", "Who should Alice question next?");
				Assert.Equal(new[] { "The nephew", "The greenhouse" }, new[] { Text(Thoughts + "TaskSelection/Task0/Label"), Text(Thoughts + "TaskSelection/Task1/Label") });
				Assert.True(World.Until(() => Find(Thoughts + "TaskSelection/Task1").GetComponent<Button>().enabled), "the answers did not come in");
				Tap(Thoughts + "TaskSelection/Task1");
				Shows(Thoughts + "ForegroundFrame/Text", "The attack happened in the greenhouse.");
				Func<string, ITask> task = id => Player.CurrentEpisode.Tasks.First(t => t.Id == id);
				Assert.True(task("question_nephew").Progress.Completed);
				Assert.False(task("search_greenhouse").Progress.Completed);

				Tap(Thoughts + "Screen");
				Shows(Thoughts + "CompleteButton/Label", "Done");
				Assert.NotNull(Find(Thoughts + "Board/Frame3"));
				Tap(Thoughts + "CompleteButton");
				Assert.True(World.Until(() => Saved.CompletedTasks.Contains("gather_thoughts")), "the task was not saved");
				Assert.Contains("question_nephew", Saved.CompletedTasks);
				Assert.DoesNotContain("search_greenhouse", Saved.CompletedTasks);
				story.Continue();
			}
		}

		// The cinematic task plays its cutscene through the video player with its subtitles in turn, then its closing
		// dialogue; it completes and is saved, and gather your thoughts, which starts at once, follows.
		[Fact]
		public void CinematicPlaysItsCutsceneWithSubtitles()
		{
			using (new Story("find_vine", "follow_blood", "find_blood", "find_corpse", "talk_gardener"))
			{
				Shows(Journal + "Title", "The boathouse at night");
				Tap(Journal + "Button");
				Shows(Cutscene, "Midnight. A boat leaves the manor's jetty.");
				Shows(Cutscene, "Only one shadow returns.");
				Shows(Dialogue + "TextPanel/Text", "Someone rowed across the lake at midnight.");
				Tap(Dialogue + "Screen");
				Shows(Dialogue + "TextPanel/Text", "And came back alone.");
				Tap(Dialogue + "Screen");
				Assert.True(World.Until(() => Saved.CompletedTasks.Contains("cinematic_boathouse")), "the task was not saved");
				Shows(Thoughts + "ForegroundFrame/Text", "The vines were torn by someone running.");
			}
		}

		// With the story finished, the global map shows the episode's cell with its stars and the next one behind its
		// gate's timer; the next episode's cell opens the gate.
		[Fact]
		public void GlobalMapOpensTheGateFromTheNextEpisodesCell()
		{
			using (new Story(Player.CurrentEpisode.Tasks.Select(t => t.Id).ToArray()))
			{
				Player.CurrentEpisode.Progress.DateFinished = World.Get<ITimeService>().CurrentTime;
				Tap("MainMenuScene/MainMenu/Map/MainMenuView/TopStatusBarView/GlobalMapButton");
				Shows(Map + "Episode1/Button/Title", "Episode 1");
				Shows(Map + "Episode1/Button/InProgress/Badges", "3 / 24");
				Shows(Map + "Episode2/Button/EpisodeGate/Timer/Days/Value", "02");
				Tap(Map + "Episode2/Button");
				Shows(Gate + "PanelUnlock/buttonUnlock/Label", "120");
			}
		}
	}
}
