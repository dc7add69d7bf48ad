/*
 * An assemble puzzle item that adds a DistanceBuffer setting, 20 unless data overrides it, to the
 * shared puzzle settings.
 */
namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class AssemblePuzzle : Puzzle
    {
        private int _distanceBuffer = 20;
        
        public AssemblePuzzle() { }
        public AssemblePuzzle(Episode episode) : base(episode) { }
        public AssemblePuzzle(Episode episode, string id) : base(episode, id) { }
        
        public int DistanceBuffer
        {
            get { return _distanceBuffer; }
            set { _distanceBuffer = value; }
        }
    }
}
