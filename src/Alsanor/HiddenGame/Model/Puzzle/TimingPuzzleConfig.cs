/*
 * Describes a timing puzzle as a list of targets. Each target has start and final layer layouts
 * and a target layout that, unless it is set, is computed once as the mean center of the start
 * layouts.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.HiddenGame.Model.HOGame.Layout;

namespace Alsanor.HiddenGame.Model.Puzzle {
    public class TimingPuzzleConfig : PuzzleConfig {
        public List<TimingPuzzleTargetLayout> PuzzleTargets = new List<TimingPuzzleTargetLayout>();
    }

    public class TimingPuzzleTargetLayout {
        LayerLayout _target;

        public List<LayerLayout> TargetLayoutsStart = new List<LayerLayout>();
        public List<LayerLayout> TargetLayoutsFinal = new List<LayerLayout>();

        public LayerLayout Target {
            get {
                if (_target == null) {
                    // Averages the start centers; e.g. centers (0,0) and (4,2) give (2,1). The
                    // result is cached in _target, so later edits to TargetLayoutsStart are not
                    // reflected. An empty start list gives 0/0, which is NaN for floats.
                    var x = GetSum(TargetLayoutsStart.Select(l => l.CenterX)) / TargetLayoutsStart.Count;
                    var y = GetSum(TargetLayoutsStart.Select(l => l.CenterY)) / TargetLayoutsStart.Count;
                    _target = new LayerLayout {CenterX = x, CenterY = y};
                }
                return _target;
            }
            set { _target = value; }
        }

        float GetSum(IEnumerable<float> numbers) {
            var sum = 0f;
            foreach (var num in numbers)
                sum += num;
            return sum;
        }
    }
}
