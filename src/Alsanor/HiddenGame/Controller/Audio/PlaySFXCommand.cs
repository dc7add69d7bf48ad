/*
 * Triggers the clip named by the injected SFXName on the MasterAudio SFX playlist.
 */
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Audio
{
    public class PlaySFXCommand : Command
    {
        [Inject]
        public string SFXName { get; set; }

        public override void Execute()
        {
            MasterAudio.TriggerPlaylistClip("SFX", SFXName);
        }
    }
}
