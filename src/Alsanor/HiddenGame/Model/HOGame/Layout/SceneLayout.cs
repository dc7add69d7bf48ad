using System;
using System.Collections.Generic;

namespace Alsanor.HiddenGame.Model.HOGame.Layout
{
    /// <summary>
    /// All spots and clues of a hidden-object scene.
    /// </summary>
    [Serializable]
    public class SceneLayout
    {
        public List<Spot> Spots = new List<Spot>();
        public List<ClueContainer> ClueContainers = new List<ClueContainer>();
    }
}
