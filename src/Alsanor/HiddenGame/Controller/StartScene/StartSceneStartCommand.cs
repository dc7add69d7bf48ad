/*
 * On the start scene, tracks the INIT_DONE funnel step and then requests loading of the current
 * episode, falling back to the last episode when no current episode id is set.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Constants;

namespace Alsanor.HiddenGame.Controller.StartScene
{
    public class StartSceneStartCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public LoadEpisodeSignal LoadEpisodeSignal {
            get;
            set;
        }

        [Inject]
        public Player Player {
            get;
            set;
        }

        [Inject]
        public ITrackingService TrackingService {
            get;
            set;
        }

        //--------------------------------------------------

        public override void Execute ()
        {
            TrackingService.TrackFunnel (FunnelConstants.INIT_DONE);
            // The ?? operator falls back only when CurrentEpisodeId is null; an empty string is
            // passed on unchanged.
            LoadEpisodeSignal.Dispatch (Player.CurrentEpisodeId ?? Player.LastEpisodeId);
        }
    }
}
