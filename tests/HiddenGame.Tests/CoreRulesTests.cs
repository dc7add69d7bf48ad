// The game's own rules: episode tasks, scoring of a hidden-object round, settings kept on the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Setup;
using Alsanor.Services.Core.Exceptions;
using LitJson;
using strange.extensions.context.impl;
using UnityEngine;
using Xunit;

namespace HiddenGame.Tests
{
	public class CoreRulesTests
	{
		// An episode file as the loader reads it; tasks come before the items they name and before the tasks they need.
		static readonly string EpisodeFile = Regex.Replace(@"{'@typeInfo':'#Episode','Id':'test_episode',
			'Tasks':[
				{'@typeInfo':'#ExamineClueTask','Id':'Examine_Letter','ItemId':'letter','RequiredTasksIds':['find_letter']},
				{'@typeInfo':'#FindClueInSceneTask','Id':'find_in_scene2','ItemId':'scene2','RequiredTasksIds':['examine_letter']},
				{'@typeInfo':'#FindClueInSceneTask','Id':'find_letter','ItemId':'Scene 1','CluesToFindIds':['Letter']}],
			'Items':[{'@typeInfo':'#Scene','Id':'scene1'},{'@typeInfo':'#Scene','Id':'scene2'},{'@typeInfo':'#Clue','Id':'letter'}]}",
			"#(\\w+)", "Alsanor.HiddenGame.Model.Player.Setting.$1, Assembly-CSharp").Replace('\'', '"');

		static Episode LoadEpisode()
		{
			return JsonMapper.ToObject<Episode>(EpisodeFile, true);
		}

		static string[] Ids(IEnumerable<ITask> tasks)
		{
			return tasks.Select(t => t.Id).ToArray();
		}

		// Lookups ignore spaces and case; a task opens once the tasks it needs are done; completed tasks come in the
		// order they were completed; what the player save keeps of it opens the same tasks after a reload.
		[Fact]
		public void EpisodeTasksOpenAlongTheirRequirementsAndSurviveAReload()
		{
			Episode episode = LoadEpisode();
			ITask examine = episode.Tasks[0], findInScene2 = episode.Tasks[1], findLetter = episode.Tasks[2];
			Scene scene1 = episode.FindItem<Scene>("Scene 1");
			Assert.Same(episode.FindAllItems<Scene>()[0], scene1);
			Assert.Null(episode.FindItem<Clue>("scene1"));
			Assert.Same(scene1, findLetter.Item);
			Assert.Same(episode.FindItem<Clue>("LETTER"), ((FindClueInSceneTask)findLetter).CluesToFind.Single());
			Assert.Same(findLetter, examine.RequiredTasks.Single());
			Assert.Same(examine, findInScene2.RequiredTasks.Single());

			Assert.Equal(new[] { "find_letter" }, Ids(episode.OpenTasks));
			findLetter.Progress.Complete();
			Assert.Equal(new[] { "examine_letter" }, Ids(episode.OpenTasks));
			examine.Progress.Complete();
			Assert.Equal(new[] { "find_in_scene2" }, Ids(episode.OpenTasks));
			Assert.Equal(new[] { "find_letter", "examine_letter" }, Ids(episode.CompletedTasks));
			Assert.Equal(3, episode.OpenAndCompletedTasks.Count());
			Assert.True(episode.HasOpenStoryTasks);
			Assert.False(episode.HasOpenBonusTasks);
			episode.CreateAndAddTask<TradeBadgesTask>("bonus_trade");
			Assert.True(episode.HasOpenBonusTasks);

			Episode reloaded = LoadEpisode();
			reloaded.SetProgressAndTriggerRelinkOfSubProgresses(JsonMapper.ToObject<EpisodeProgress>(JsonMapper.ToJson(episode.Progress)));
			Assert.Equal(new[] { "find_in_scene2" }, Ids(reloaded.OpenTasks));
			Assert.Equal(new[] { "examine_letter", "find_letter" }, Ids(reloaded.CompletedTasks).OrderBy(id => id));
		}

		// A round played through the HO scene's signal bindings: each find scores 10000 times the combo multiplier,
		// which a miss leaves alone and time lets run out; the finished round adds time and accuracy bonuses from the
		// ho_bonus_settings config, records the high score and total on the scene and counts the round.
		[Fact]
		public void HORoundScoresFindsCombosMissesAndTime()
		{
			World.Boot();
			Player player = World.Get<Player>();
			Scene scene = player.CurrentEpisode.FindAllPlayableScenes().First();
			int totalBefore = scene.Progress.TotalScore, highscoreBefore = scene.Progress.Highscore, played = player.TotalScenesPlayed;
			GameObject go = new GameObject("HOSceneTest");
			HOSceneContext context = new HOSceneContext(go.AddComponent<ContextView>(), false);
			context.Start();
			HOGameModel model = context.injectionBinder.GetInstance<HOGameModel>();
			try
			{
				HOContainer[] items = new[] { "cup", "key_1", "hat" }
					.Select(id => new HOContainer { Id = id, Collider = new GameObject(id).AddComponent<PolygonCollider2D>() }).ToArray();
				model.Scene = scene;
				model.HiddenObjectsToFind = items.ToList();
				model.ActiveObjects = new[] { items[0], items[1] };
				World.Get<HOStartGameSignal>().Dispatch();

				Action<string> find = id =>
				{
					context.injectionBinder.GetInstance<HOItemFoundSignal>().Dispatch(id, false);
					context.injectionBinder.GetInstance<HOReplaceHiddenObjectSignal>().Dispatch(id);
				};
				find("cup");
				Assert.Equal(new object[] { 10000, 1, items[2] }, new object[] { model.BaseScore, model.ScoreMultiplier, model.ActiveObjects[0] });
				find("hat");
				find("hat"); // found already: ignored
				Assert.Equal(new object[] { 30000, 2 }, new object[] { model.BaseScore, model.ScoreMultiplier });
				context.injectionBinder.GetInstance<HOMissedClickSignal>().Dispatch();
				Assert.Equal(new object[] { 1, 2 }, new object[] { model.MissedClicks, model.ScoreMultiplier });
				Assert.True(World.Until(() => model.ScoreMultiplier == 0, 10), "the combo did not run out");
				find("key_1");
				Assert.Equal(new object[] { 40000, 1 }, new object[] { model.BaseScore, model.ScoreMultiplier });

				HOBonusSettingsManager.HOBonusSettings bonus = World.Get<HOBonusSettingsManager>().Settings;
				Assert.Equal(Math.Max(bonus.minAccuracy, bonus.baseAccuracy - bonus.minAccuracy), model.AccuracyScore);
				Assert.Equal(Math.Min((int)((bonus.baseTimebonus / model.ElapsedTimeInSeconds + 50) / 100) * 100, bonus.maxTimebonus), model.TimeScore);
				Assert.Equal(40000 + model.TimeScore + model.AccuracyScore, model.LastPlayScore);
				Assert.Equal(totalBefore + model.LastPlayScore, scene.Progress.TotalScore);
				Assert.Equal(Math.Max(highscoreBefore, model.LastPlayScore), scene.Progress.Highscore);
				Assert.Equal(played + 1, player.TotalScenesPlayed);
				Assert.All(items, item => Assert.False(item.Collider.enabled));
			}
			finally
			{
				World.Get<ITickService>().FrameUpdateSignal.RemoveListener(model.UpdateElapsedTime);
				UnityEngine.Object.DestroyImmediate(go);
			}
		}

		// The settings the game saves (SaveSettingsSignal) load back as they were, and a changed file is refused.
		[Fact]
		public void GameSettingsAreKeptSignedOnTheDevice()
		{
			World.Boot();
			GameSettings settings = World.Get<GameSettings>();
			settings.Language = AlsanorSystemLanguage.German;
			settings.MuteSFX = true;
			settings.AllowNotifications = true;
			settings.DateAskedForNotifications = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
			settings.NotificationsRequestCount = 3;
			World.Get<SaveSettingsSignal>().Dispatch();

			IStorageService storage = World.Get<IStorageService>();
			GameSettings loaded = null;
			Assert.True(World.Until(() => (loaded = storage.LoadSettings()).NotificationsRequestCount == 3), "the settings were not saved");
			Assert.Equal(AlsanorSystemLanguage.German, loaded.Language);
			Assert.True(loaded.MuteSFX && loaded.AllowNotifications);
			Assert.Equal(settings.DateAskedForNotifications, loaded.DateAskedForNotifications.ToUniversalTime());

			World.Until(() => false, 1); // saves the game dispatched itself land first
			string file = Path.Combine(SbsStorageService.FullPathToKvsDir, "settings.json");
			string saved = File.ReadAllText(file);
			File.WriteAllText(file, saved.Replace("3", "4"));
			Assert.Throws<SbsInvalidSignatureException>(() => storage.LoadSettings());
		}
	}
}
