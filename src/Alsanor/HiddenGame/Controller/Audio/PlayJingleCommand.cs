/*
 * Plays a named clip on the Jingle playlist and, unless that playlist is muted, ducks the Music
 * playlist for the length of the jingle playlist's current clip.
 */
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Audio
{
    public class PlayJingleCommand : Command
    {
        [Inject]
        public string Name { get; set; }

        private PlaylistController JinglePlaylistController
        {
            get { return PlaylistController.InstanceByName("Jingle"); }
        }

        private PlaylistController MusicPlaylistController
        {
            get { return PlaylistController.InstanceByName("Music"); }
        }

        public override void Execute()
        {
            MasterAudio.TriggerPlaylistClip("Jingle", Name);

            // Muted jingles skip ducking, so the music volume is left alone when no jingle is
            // heard.
            if (!JinglePlaylistController.isMuted)
            {
                MusicPlaylistController.DuckMusicForTime(JinglePlaylistController.CurrentPlaylistClip.length, 1f, 0.75f);
            }
        }
    }
}
