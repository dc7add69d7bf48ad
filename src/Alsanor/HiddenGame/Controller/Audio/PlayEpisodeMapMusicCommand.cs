/*
 * Loops the current episode's map music on the Music playlist, by name, through the shared
 * PlayMusic helper.
 */
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Controller.Audio
{
    public class PlayEpisodeMapMusicCommand : PlayMusicCommand
    {
        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        public override void Execute()
        {
            PlayMusic(Player.CurrentEpisode.EpisodeAudio.EpisodeMapMusicName);
        }
    }
}
