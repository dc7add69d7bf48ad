/*
 * A fingerprints puzzle item that adds an integer DistanceBuffer, 20 by default and settable from
 * data, to the settings shared by every puzzle.
 */
using Alsanor.HiddenGame.Model.General;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class FingerprintsPuzzle : Puzzle
    {
        private int _distanceBuffer = 20;
        
        public FingerprintsPuzzle() { }
        public FingerprintsPuzzle(Episode episode) : base(episode) { }
        public FingerprintsPuzzle(Episode episode, string id) : base(episode, id)
        {
        }

        public int DistanceBuffer
        {
            get { return _distanceBuffer; }
            set { _distanceBuffer = value; }
        }
    }
}
