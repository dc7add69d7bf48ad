/*
 * Marker attribute with no data of its own; only its type reaches Unity's inspector.
 */
using UnityEngine;
using Alsanor.HiddenGame.Model.HOGame;

namespace Alsanor.HiddenGame.Model
{
    public class CheckIfEpisodeSettingEqualAttribute : PropertyAttribute
    {
        public CheckIfEpisodeSettingEqualAttribute() : base() { }
    }
}
