using System;
using UnityEngine;

namespace Alsanor.HiddenGame.Model.HOGame.Layout
{
    /// <summary>
    /// A layer's placement together with its sprite.
    /// </summary>
    [Serializable]
    public class LayerSprite
    {
        public LayerLayout Layer;
        public Sprite Sprite;

        public LayerSprite() { }

        public LayerSprite(LayerLayout layer, Sprite sprite)
        {
            Layer = layer;
            Sprite = sprite;
        }
    }
}
