/*
 * A serializable base for puzzle configs that holds a name and a list of background layers.
 */
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.HOGame.Layout;

namespace Alsanor.HiddenGame.Model.Puzzle
{
    [System.Serializable]
    public abstract class PuzzleConfig
    {
        public string Name;
        public List<LayerLayout> Backgrounds = new List<LayerLayout>();
    }
}
