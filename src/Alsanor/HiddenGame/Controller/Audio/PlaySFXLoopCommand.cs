/*
 * Starts or stops a looping sound effect. True triggers SFXName on the SFX playlist and sets its
 * source to loop; false stops the whole SFX playlist, not just that clip.
 */
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Audio
{
    public class PlaySFXLoopCommand : Command
    {
        [Inject]
        public string SFXName { get; set; }

        [Inject]
        public bool Toogle { get; set; }

        public override void Execute()
        {
            if (Toogle)
            {
                MasterAudio.TriggerPlaylistClip("SFX", SFXName);
                PlaylistController.InstanceByName("SFX").CurrentPlaylistSource.loop = true;
            }
            else
            {
                MasterAudio.StopPlaylist("SFX");
            }
        }
    }
}
