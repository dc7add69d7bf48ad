/*
 * Chooses looping music for an HO scene. The current task's VariationName wins; otherwise a random
 * entry from the episode's HOSceneMusicNames is used, and with neither the fixed "map_a" clip
 * plays.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Random = UnityEngine.Random;

namespace Alsanor.HiddenGame.Controller.Audio
{
    public class PlayHOMusicCommand : PlayMusicCommand
    {
        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        public override void Execute()
        {
            var names = Player.CurrentEpisode.EpisodeAudio.HOSceneMusicNames;
            if ((Player.CurrentTask != null) && (!string.IsNullOrEmpty(Player.CurrentTask.VariationName)))
            {
                PlayMusic(Player.CurrentTask.VariationName);
            }
            else if (names.Count > 0)
            {
                // Random.Range with int arguments excludes the upper bound, so with 3 names
                // songIdx is 0, 1 or 2.
                int songIdx = Random.Range(0, Player.CurrentEpisode.EpisodeAudio.HOSceneMusicNames.Count);
                PlayMusic(Player.CurrentEpisode.EpisodeAudio.HOSceneMusicNames[songIdx]);
            }
            else
            {
                PlayMusic("map_a");
            }
        }
    }
}
