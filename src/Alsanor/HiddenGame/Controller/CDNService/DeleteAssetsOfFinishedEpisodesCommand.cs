/*
 * Frees space taken by finished episodes: each one's assets go through AAContentManager, with
 * ShouldDeleteFile as the per-file test. AAFileCheck then deletes character files, cutscenes other
 * than the trailer while the next episode is unstarted, and puzzles other than bonus puzzles not
 * yet completed.
 */
using System.Collections.Generic;
using System.Linq;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.CDNService;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.CDNService
{
    public class DeleteAssetsOfFinishedEpisodesCommand : Command
    {
        [Inject]
        public AAContentManager AAContentManager { get; set; }

        [Inject]
        public IEpisodeManager EpisodeManager { get; set; }

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        public override void Execute()
        {
            var finishedEpisodesDictEntries = Player.EpisodeProgresses.Where(epKvp => epKvp.Value.IsFinished);

            foreach (var episodeKeyValuePair in finishedEpisodesDictEntries)
            {
                AAContentManager.DeleteAssetsForEpisode(episodeKeyValuePair.Key, ShouldDeleteFile);
            }
        }

        private bool ShouldDeleteFile(string episodeId, string file)
        {
            // Reads the progress again by the passed id rather than using the loop's entry.
            var episodeProgress = Player.EpisodeProgresses.GetValueOrDefault(episodeId);
            bool startedNextEpisode = EpisodeManager.GetNextEpisodeProgress(episodeId) != null;

            return AAFileCheck.ShouldDeleteFile(file, episodeProgress, startedNextEpisode);
        }
    }
}
