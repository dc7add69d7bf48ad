/*
 * Fades every playlist to full volume when the injected Status is true, or to silence when false,
 * over FadeTime (0.25).
 */
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Audio
{
    public class FadeGameAudioCommand : Command
    {
        [Inject]
        public bool Status { get; set; }

        protected virtual float FadeTime
        {
            get { return 0.25f; }
        }

        public override void Execute()
        {
            MasterAudio.FadeAllPlaylistsToVolume(Status ? 1f : 0f, FadeTime);
        }
    }
}
