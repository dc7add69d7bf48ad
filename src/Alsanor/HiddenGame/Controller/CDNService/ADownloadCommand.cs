/*
 * Base for the download commands. ShouldDownloadFile looks up the player's progress for the
 * episode and whether the next episode has progress, then lets AAFileCheck decide. Missing
 * progress means download, and a yes marks the file as used in Unity's cache.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.CDNService;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.CDNService
{
    public abstract class ADownloadCommand : Command
    {
        [Inject]
        public AAContentManager AAContentManager { get; set; }

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public IEpisodeManager EpisodeManager { get; set; }

        protected bool ShouldDownloadFile(string episodeId, string file)
        {
            var episodeProgress = Player.EpisodeProgresses.GetValueOrDefault(episodeId);
            bool startedNextEpisode = EpisodeManager.GetNextEpisodeProgress(episodeId) != null;

            return AAFileCheck.ShouldDownloadFile(file, episodeProgress, startedNextEpisode);
        }
    }
}
