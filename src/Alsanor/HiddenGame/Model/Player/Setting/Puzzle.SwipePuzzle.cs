/*
 * A swipe puzzle item with only the shared Puzzle settings; its constructors forward to the base.
 */
using Alsanor.HiddenGame.Model.General;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class SwipePuzzle : Puzzle
    {
        public SwipePuzzle() { }
        public SwipePuzzle(Episode episode) : base(episode) { }
        public SwipePuzzle(Episode episode, string id) : base(episode, id)
        {
        }
    }
}
