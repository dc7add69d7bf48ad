/*
 * Base for the music commands: PlayMusic triggers a named clip on the Music playlist, then sets
 * that playlist's current source to loop.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.Player.Progress;
using Random = UnityEngine.Random;

namespace Alsanor.HiddenGame.Controller.Audio
{
    public abstract class PlayMusicCommand : Command
    {
        protected void PlayMusic(string name)
        {
            MasterAudio.TriggerPlaylistClip("Music", name);

            PlaylistController.InstanceByName("Music").CurrentPlaylistSource.loop = true;
        }
    }
}
