using System;
using System.Collections.Generic;

namespace Alsanor.HiddenGame.Model.HOGame.Layout
{
    /// <summary>
    /// A place in the scene that shows one of its containers per round. Set groups the spots that
    /// unlock together with mastery.
    /// </summary>
    [Serializable]
    public class Spot
    {
        public int Set;
        public SpotType Type;
        public List<HOContainer> HOContainers = new List<HOContainer>();
    }
}
