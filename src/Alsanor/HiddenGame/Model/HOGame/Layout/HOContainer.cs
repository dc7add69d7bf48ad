using System;
using System.Linq;
using Alsanor.HiddenGame.Model.Player.Setting;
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
        /// The item's id without the suffix, used for its label and to match clues. Only a number
        /// or a clue effect counts as a suffix, so "blood_trail" stays whole.
        /// </summary>
        public string GetItemId()
        {
            int cut = Id == null ? -1 : Id.LastIndexOf('_');
            if (cut <= 0)
            {
                return Id;
            }

            string suffix = Id.Substring(cut + 1);
            Clue.ClueAnimationType effect;
            bool isSuffix = suffix.All(char.IsDigit) || (char.IsLetter(suffix[0]) && Enum.TryParse(suffix, true, out effect));
            return isSuffix ? Id.Substring(0, cut) : Id;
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
