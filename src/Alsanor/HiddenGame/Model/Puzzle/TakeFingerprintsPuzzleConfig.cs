/*
 * Holds three lists of layer layouts for a fingerprint puzzle (fingerprints, swipe tiles and item
 * tiles), each starting empty.
 */
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.HOGame.Layout;

namespace Alsanor.HiddenGame.Model.Puzzle {
    public class TakeFingerprintsPuzzleConfig : PuzzleConfig {
        public List<LayerLayout> Fingerprints = new List<LayerLayout>();
        public List<LayerLayout> SwipeTiles = new List<LayerLayout>();
        public List<LayerLayout> ItemTiles = new List<LayerLayout>();
    }
}
