/*
 * Behaves like DownloadEpisodeCommand except that ReleaseOnCancel reports false.
 */
using strange.extensions.promise.api;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Controller.CDNService
{
    public class DownloadEpisodeCommandButFailOnCancel : DownloadEpisodeCommand
    {
        public override bool ReleaseOnCancel
        {
            get { return false; }
        }
    }
}
