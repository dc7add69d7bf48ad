/*
 * A puzzle item with no settings of its own; its constructors only forward to Puzzle.
 */
namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class EmptyPuzzle : Puzzle
    {
        public EmptyPuzzle() { }
        public EmptyPuzzle(Episode episode) : base(episode) { }
        public EmptyPuzzle(Episode episode, string id) : base(episode, id) { }
    }
}
