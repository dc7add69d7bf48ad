/*
 * Fills Player.GlobalProgress at startup from the saved dictionary in storage. When no such save
 * exists, it builds one entry per episode id and seeds each from that episode's older per-episode
 * save, if one is present. Afterwards every entry gets its Id set from its dictionary key. Any
 * entry whose badge total is missing is refreshed by loading its episode through the loader
 * service.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using strange.extensions.command.impl;
using System.Collections.Generic;
using System;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Constants;
using Alsanor.Services.Core.Data;

namespace Alsanor.HiddenGame.Controller.Common
{
	public class InitGlobalProgressCommand : Command
	{
		#region injection
		[Inject]
		public IStorageService StorageService { get; set; }

		[Inject]
		public ILoaderService LoaderService { get; set; }

		[Inject]
		public SaveEpisodeProgressSignal SaveEpisodeProgressSignal { get; set; }
		[Inject]
		public Alsanor.HiddenGame.Model.Player.Progress.Player Player { get; set; }
		#endregion

		public override void Execute()
		{
			// A null result from storage means there is no global save yet, so the progress is
			// rebuilt from the per-episode saves.
			Player.GlobalProgress = StorageService.LoadGlobalProgress() ?? CreateGlobalProgress();
			foreach (var episodeProgress in Player.GlobalProgress) {
				CheckFixBadgeAmountForEpisode(episodeProgress.Key, episodeProgress.Value);
				// The dictionary key wins: each entry's Id is overwritten to match the key it is
				// stored under.
				episodeProgress.Value.Id = episodeProgress.Key;
			}
		}

		private Dictionary<string, GlobalEpisodeProgress> CreateGlobalProgress()
		{
			var globalProgress = new Dictionary<string, GlobalEpisodeProgress>();
			foreach (var episodeId in Player.AllEpisodeIds) {
				globalProgress[episodeId] = CreateGlobalEpisodeProgress(episodeId);
			}
			return globalProgress;
		}

		private GlobalEpisodeProgress CreateGlobalEpisodeProgress(string episodeId)
		{
			var globalEpisodeProgress = new GlobalEpisodeProgress();
			var episodeProgress = StorageService.Load(DataConstants.GetEpisodeProgressName(episodeId));
			MergeEpisodeProgressToGlobalProgressIfNecessary(episodeProgress, globalEpisodeProgress);
			return globalEpisodeProgress;
        }

		private void CheckFixBadgeAmountForEpisode(string episodeId, GlobalEpisodeProgress globalEpisodeProgress)
		{
			// A badge total of zero or less is treated as missing. The episode is then loaded, and
			// its values are copied into this entry inside the callback.
			if (globalEpisodeProgress.TotalBadges <= 0) {
				LoaderService.LoadEpisode(episodeId, (episode) => {
					GlobalEpisodeProgress.UpdateEpisodeValuesForGlobalProgress(episode, globalEpisodeProgress);
				}, false);				
			}
		}

		private void MergeEpisodeProgressToGlobalProgressIfNecessary(SbsDictionary episodeProgress, GlobalEpisodeProgress globalEpisodeProgress)
		{
			if (episodeProgress == null) {
				return;
			}
			// A save without a FormatVersion key counts as version 0. Only version 0 is merged;
			// any other version leaves the new entry at its defaults. Example: a save with
			// BadgesEarned 5 and three SceneProgress entries, two of them Discovered, yields
			// BadgesEarned 5 and PlayableScenes 2.
			var formatVersion = episodeProgress.HasKey("FormatVersion") ? episodeProgress.GetInt("FormatVersion") : 0;
			if (formatVersion == 0) {
				AlsanorDebug.LogWarning("Merging from formatversion 0/None to 1");
				globalEpisodeProgress.BadgesEarned = GetIfExisting(episodeProgress, "BadgesEarned", episodeProgress.GetInt);
				globalEpisodeProgress.BadgesSpent = GetIfExisting(episodeProgress, "BadgesSpent", episodeProgress.GetInt);
				// The stored string goes through DateTime.Parse, so a malformed value throws here
				// rather than defaulting.
				globalEpisodeProgress.DateFinished = GetIfExisting(episodeProgress, "DateFinished", (key) => DateTime.Parse(episodeProgress.GetString(key)));
				var allSceneProgress = episodeProgress.GetCollection("SceneProgress");
				foreach (var sceneProgress in allSceneProgress) {
					if (sceneProgress.GetBoolean("Discovered")) {
						globalEpisodeProgress.PlayableScenes++;
					}
				}
			}
		}

		/// <summary>
		/// When the key is absent, this returns default(T), which is 0 for the badge counts and
		/// DateTime.MinValue for the date. The conversion is only called when the key exists.
		/// </summary>
		private T GetIfExisting<T>(SbsDictionary jsonDict, string key, Func<string, T> conversion)
		{
			return (jsonDict.HasKey(key)) ? conversion(key) : default(T);
		}
	}
}
