/*
 * A rotating tiles puzzle item that adds nothing to Puzzle; its constructors just pass the episode
 * and id through.
 */
using Alsanor.HiddenGame.Model.General;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class RotatingTilesPuzzle : Puzzle
    {
        public RotatingTilesPuzzle() { }
        public RotatingTilesPuzzle(Episode episode) : base(episode) { }
        public RotatingTilesPuzzle(Episode episode, string id) : base(episode, id)
        {
        }
    }
}
