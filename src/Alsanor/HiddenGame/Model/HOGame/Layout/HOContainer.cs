using System;
using UnityEngine;

namespace Alsanor.HiddenGame.Model.HOGame.Layout
{
    /// <summary>
    /// One hidden object of a scene layout. Id is the name of its GameObject under the scene root:
    /// the item id, optionally followed by '_' and a suffix that tells copies in other spots apart
    /// ("koala_2") or names a clue's effect ("letter_cardboard3dflip").
    /// </summary>
    [Serializable]
    public class HOContainer : ICloneable
    {
        public string Id;
        public LayerLayout ItemLayer;

        /// <summary>
        /// Assigned from the scene object when the round is set up.
        /// </summary>
        [NonSerialized]
        public PolygonCollider2D Collider;

        /// <summary>
        /// The item's id without the suffix, used for its label and to match clues.
        /// </summary>
        public string GetItemId()
        {
            return Id == null ? null : Id.Split('_')[0];
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return Id;
        }
    }
}
