/*
 * Picks looping music for a puzzle scene: the puzzle's VariationName if it is set, otherwise a
 * random name from PuzzleSceneMusicNames. With neither, nothing new is triggered.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Random = UnityEngine.Random;

namespace Alsanor.HiddenGame.Controller.Audio
{
    public class PlayPuzzleSceneMusicCommand : PlayMusicCommand
    {
        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        public override void Execute()
        {
            var names = Player.CurrentEpisode.EpisodeAudio.PuzzleSceneMusicNames;
            // The current task's Item must be a Puzzle; any other type makes this cast throw.
            var puzzle = (Puzzle) Player.CurrentTask.Item;
            if (!string.IsNullOrEmpty(puzzle.VariationName))
            {
                PlayMusic(puzzle.VariationName);
            }
            else if (names.Count > 0)
            {
                PlayMusic(names[Random.Range(0, names.Count)]);
            }
        }
    }
}
