/*
 * A take-fingerprints puzzle item with no settings of its own; all three constructors forward to
 * Puzzle.
 */
using Alsanor.HiddenGame.Model.General;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class TakeFingerprintsPuzzle : Puzzle
    {
        public TakeFingerprintsPuzzle() { }
        public TakeFingerprintsPuzzle(Episode episode) : base(episode) { }
        public TakeFingerprintsPuzzle(Episode episode, string id) : base(episode, id) { }
    }
}
