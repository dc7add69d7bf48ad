
/*
 * Specializes ADownloadEpisodeCommand to take EpisodeId from injection rather than from the
 * player's current episode.
 */
namespace Alsanor.HiddenGame.Controller.CDNService
{
    public class DownloadEpisodeCommand : ADownloadEpisodeCommand
    {
        [Inject]
        public override string EpisodeId { get; set; }
    }
}
