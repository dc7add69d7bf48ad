/*
 * Sequence step for the trailer: when the current episode is a bundled one, it fails the command,
 * stopping the sequence, and dispatches the episode gate signal. For any other episode, it does
 * nothing and the sequence continues.
 */
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Controller.Cutscenes
{
    public class CheckToShowTrailerCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public Player Player {
            get;
            set;
        }

        [Inject]
        public ShowEpisodeGateSignal ShowEpisodeGateSignal {
            get;
            set;
        }

        public override void Execute ()
        {
            if (GameConstants.IsBundledEpisode(Player.CurrentEpisode.Id)) {
                Fail ();
                ShowEpisodeGateSignal.Dispatch ();
            }
        }
    }
}
