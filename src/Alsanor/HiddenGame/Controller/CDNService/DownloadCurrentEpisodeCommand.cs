
/*
 * Specializes ADownloadEpisodeCommand so EpisodeId always reads Player.CurrentEpisodeId; the empty
 * setter discards injected values.
 */
namespace Alsanor.HiddenGame.Controller.CDNService
{
    public class DownloadCurrentEpisodeCommand : ADownloadEpisodeCommand
    {
        [Inject]
        public override string EpisodeId
        {
            get { return Player.CurrentEpisodeId; }
            set { }
        }
    }
}
