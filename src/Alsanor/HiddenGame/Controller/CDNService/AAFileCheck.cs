using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Controller.CDNService
{
    /// <summary>
    /// Decides per file whether a downloaded episode asset is kept, fetched or deleted.
    /// </summary>
    public static class AAFileCheck
    {
        /// <summary>
        /// Captures the third folder after "Episodes/"; for example "Episodes/a/b/puzzles/x" gives
        /// dir "puzzles".
        /// </summary>
        private const string REGEX_ASSET_DIR = @"Episodes\/(.*)\/(.*)\/(?<dir>.*)\/(.*)$";

        /// <summary>
        /// This method check if we need this file for this episode, so it should be downloaded.
        /// </summary>
        /// <returns>
        /// True if we need this file, otherwise false
        /// </returns>
        public static bool ShouldDownloadFile(string file, EpisodeProgress episodeProgress, bool startedNextEpisode)
        {
            bool shouldDownload = InternalShouldDownloadFile(file, episodeProgress, startedNextEpisode);
            if (shouldDownload)
            {
                // Marks needed files as used so the cache keeps them.
                UnityEngine.Caching.MarkAsUsed(file, 0);
            }

            return shouldDownload;
        }

        private static bool InternalShouldDownloadFile(string file, EpisodeProgress episodeProgress, bool startedNextEpisode)
        {
            // Missing progress and the shared bundled and general sets are always downloaded.
            if (episodeProgress == null || episodeProgress.Id == "aa_bundled" ||
                episodeProgress.Id == "aa_general")
            {
                return true;
            }

            string assetDir;
            if (ExtractAssetDirFromFileString(file, out assetDir))
            {
                return NeedsFile(file, assetDir, episodeProgress, startedNextEpisode);
            }

            // If there is no valid dir behind the Episodes/0x folder its a theme folder or something else. Just download it!
            return true;
        }

        /// <summary>
        /// As with download, missing progress, a shared set or an unmatched path means the file
        /// is kept.
        /// </summary>
        public static bool ShouldDeleteFile(string file, EpisodeProgress episodeProgress, bool startedNextEpisode)
        {
            if (episodeProgress == null || episodeProgress.Id == "aa_bundled" ||
                episodeProgress.Id == "aa_general")
            {
                return false;
            }

            string assetDir;
            if (ExtractAssetDirFromFileString(file, out assetDir))
            {
                return !NeedsFile(file, assetDir, episodeProgress, startedNextEpisode);
            }

            // If there is no valid dir behind the Episodes/0x folder its a theme folder or something else. Don't delete it!
            return false;
        }

        private static bool NeedsFile(string file, string dir, EpisodeProgress episodeProgress, bool startedNextEpisode)
        {
            switch (dir)
            {
                case "puzzles":
                    return NeedsPuzzle(file, episodeProgress);
                case "cutscenes":
                    return NeedsCutscene(file, episodeProgress, startedNextEpisode);
                case "characters":
                    return NeedsCharacter(episodeProgress);
            }

            // This "should not" happen, but if we don't know this file -> Just Download it!
            return true;
        }

        private static bool NeedsPuzzle(string file, EpisodeProgress episodeProgress)
        {
            // After the story only bonus puzzles not yet completed are needed.
            if (episodeProgress.IsFinished)
            {
                if (episodeProgress.FinishedBonusTasks)
                {
                    return false;
                }
                if (episodeProgress.Id.IsBonusPuzzle(file))
                {
                    var completedTasks = episodeProgress.CompletedBonusTasks.Select(t => episodeProgress.Id.GetPuzzleDataBundleUrl(t));
                    var isCompleted = completedTasks.Any<string>(url => url == file);
                    return !isCompleted;
                }

                // Episode is finished but no longer in possession of post story puzzles -> Don't need them more anymore!
                return false;
            }

            // During the story a puzzle is needed until its task is completed.
            return !episodeProgress.CompletedTasks.Select(t => episodeProgress.Id.GetPuzzleDataBundleUrl(t)).Any(url => url == file);
        }

        private static bool NeedsCutscene(string file, EpisodeProgress episodeProgress, bool startedNextEpisode)
        {
            if (episodeProgress.IsFinished)
            {
                // If the episode is finished and the next episode was started, trailer is no longer needed.
                return Path.GetFileNameWithoutExtension(file) == episodeProgress.Id.GetTrailerId() && !startedNextEpisode;
            }

            // A cutscene is needed while no completed task's cutscene path is a prefix of the
            // file.
            return !episodeProgress.CompletedTasks.Select(t => episodeProgress.Id.GetCutsceneFile(episodeProgress.Id + "." + t)).Any(file.StartsWith);
        }

        private static bool NeedsCharacter(EpisodeProgress episodeProgress)
        {
            return !episodeProgress.IsFinished;
        }

        private static bool ExtractAssetDirFromFileString(string file, out string dir)
        {
            Match match = Regex.Match(file, REGEX_ASSET_DIR);
            // On a failed match Groups["dir"] is empty, not null, so null is set here to report
            // the failure.
            dir = match.Success ? match.Groups["dir"].Value : null;
            return dir != null;
        }
    }
}
