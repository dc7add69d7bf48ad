/*
 * A lock-pick puzzle config that adds a cover layer and a container layer.
 */
using Alsanor.HiddenGame.Model.HOGame.Layout;

namespace Alsanor.HiddenGame.Model.Puzzle
{
    public class LockPickPuzzleConfig : PuzzleConfig
    {
        public LayerLayout CoverLayer;
        public LayerLayout ContainerLayer;
    }
}
