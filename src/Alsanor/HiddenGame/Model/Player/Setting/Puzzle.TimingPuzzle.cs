/*
 * A timing puzzle item that adds a DistanceBuffer, 20 by default, and two public variation name
 * fields on top of the shared puzzle settings.
 */
using Alsanor.HiddenGame.Model.General;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class TimingPuzzle : Puzzle
    {
        public string VariationStartName;
        public string VariationCompleteName;

        private int _distanceBuffer = 20;
        
        public TimingPuzzle() { }
        public TimingPuzzle(Episode episode) : base(episode) { }
        public TimingPuzzle(Episode episode, string id) : base(episode, id)
        {
        }
        
        public int DistanceBuffer
        {
            get { return _distanceBuffer; }
            set { _distanceBuffer = value; }
        }
    }
}
