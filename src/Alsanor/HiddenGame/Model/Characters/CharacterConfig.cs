/*
 * Serializable layout of a character's artwork: a front layer, a back layer and a list of extra
 * layers, each paired with a mood.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using MoodType = Alsanor.HiddenGame.Model.Player.Setting.Speaker.MoodType;

namespace Alsanor.HiddenGame.Model.Characters
{
    [System.Serializable]
    public class CharacterConfig
    {
        [System.Serializable]
        public class MoodLayerLayout
        {
            public MoodType Mood;
            public LayerLayout Layout;
        }

        public LayerLayout Front;
        public LayerLayout Back;

        /// <summary>
        /// Starts as an empty list rather than null, so it can be enumerated before anything is
        /// added.
        /// </summary>
        public List<MoodLayerLayout> MoodLayers = new List<MoodLayerLayout>();
    };
}
