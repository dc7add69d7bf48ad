/*
 * Answers questions about the ordered list of episodes, which it receives as a config holder
 * through UpdateConfig. It looks up ids by index and neighbours by id, and reports release, early
 * access, unlock and start status. It also covers bonus-task availability, gate state and progress
 * for each episode.
 */
using System;
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.Player.Progress;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Setting;

namespace Alsanor.HiddenGame.Service.Configuration
{
	public interface IEpisodeManager : IConfigHolder
	{
		List<string> AllEpisodes { get; }

		List<string> AvailableEpisodesPlusOne { get; }

        /// <summary>
        /// Maps between integer positions and string ids, so the index-based and id-based lookups
        /// below are two views of the same ordering.
        /// </summary>
        string GetEpisodeId(int episodeIndex);

        int GetEpisodesLeftCount(int episodeIndex);

        bool HasNextEpisode(string episodeId);

        int GetNextEpisodeIndex(string episodeId);

        int GetEpisodeIndex(string episodeId);

        int GetPreviousEpisodeIndex(string episodeId);

        string GetNextEpisodeId(string episodeId);

        string GetPreviousEpisodeId(string episodeId);

        bool GetNextEpisodeIsReleased(string episodeId);

        bool GetNextEpisodeIsEarlyAccess(string episodeId);

        bool NextEpisodeUnlocked(string episodeId);

        bool IsNextEpisodeAccessible(string currentEpisodeId);

        bool EpisodeUnlocked(string episodeId);

        bool NextEpisodeWasStarted(string episodeId);

        bool EpisodeWasStarted(string episodeId);

        bool PreviousEpisodeFinishedOrSkipped(string episodeId);

        bool EpisodeNeedsAppUpdate(string episodeId);

        bool AreBonusTasksAvailableForEpisode(string episodeId);

        bool ShouldDisplayBonusTasksPanel(string episodeId);

        /// <summary>
        /// Takes the current episode's id and reports the release date of the episode after it.
        /// </summary>
        DateTime GetNextEpisodeReleaseDate(string currentEpisodeId);

        EpisodeGateState GetEpisodeGateState();

        /// <summary>
        /// Progress objects, given either as the full list or looked up relative to a given episode
        /// id.
        /// </summary>
        List<EpisodeProgress> EpisodeProgresses { get; }

        EpisodeProgress GetNextEpisodeProgress(string episodeId);

        EpisodeProgress GetPreviousEpisodeProgress(string episodeId);
    }
}
