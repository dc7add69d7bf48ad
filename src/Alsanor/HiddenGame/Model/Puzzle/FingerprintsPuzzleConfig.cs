/*
 * A fingerprints puzzle config holding an alpha-mask layer and the list of fingerprint layers that
 * count as correct.
 */
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.HOGame.Layout;

namespace Alsanor.HiddenGame.Model.Puzzle
{
    public class FingerprintsPuzzleConfig : PuzzleConfig
    {
        public LayerLayout AlphaMask;
        public List<LayerLayout> CorrectFingerprints = new List<LayerLayout>();
    }
}
