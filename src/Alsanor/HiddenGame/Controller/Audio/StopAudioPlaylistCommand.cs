/*
 * Stops whichever MasterAudio playlist is named by the injected PlayListName, such as "Music" or
 * "SFX".
 */
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Audio
{
    public class StopAudioPlaylistCommand : Command
    {
        [Inject]
        public string PlayListName { get; set; }

        public override void Execute()
        {
            MasterAudio.StopPlaylist(PlayListName);
        }
    }
}
