/*
 * Describes a player reward as an item type plus an amount. Localization keys are built from the
 * lowercased type name: Cash gives "rewardtype.cash" and "rewardtype.cash.value". A static table
 * maps six item types to a predicate on the amount. Cash, Energy and the two hint tokens need at
 * least 1, and both refill types need exactly 1; types absent from the table have no predicate.
 * AllowNegativeValues is kept out of JSON, so it is set only through the three-argument
 * constructor or by direct assignment.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class Reward
    {

        private const string LOCAL_PREFIX = "rewardtype.";
        private const string VALUE_SUFFIX = ".value";

        /// <summary>
        /// The parameterless constructor leaves one Energy unless these fields are assigned
        /// afterwards.
        /// </summary>
        public PlayerItem Type = PlayerItem.Energy;
        public int Value = 1;

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing), NotLocalized]
        public bool AllowNegativeValues;

        public Reward() { }
        public Reward(PlayerItem type, int amount)
        {
            Type = type;
            Value = amount;
        }

        public Reward(PlayerItem type, int amount, bool allowNegativeValues)
        {
            Type = type;
            Value = amount;
            AllowNegativeValues = allowNegativeValues;
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing), NotLocalized]
        public string LocaKey
        {
            get
            {
                return LOCAL_PREFIX + Type.ToString().ToLower();
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing), NotLocalized]
        public string ValueLocaKey
        {
            get
            {
                return LOCAL_PREFIX + Type.ToString().ToLower() + VALUE_SUFFIX;
            }
        }

        /// <summary>
        /// When adding new Validation, be sure those rewards are not giveable in a Mission reward
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing), NotLocalized]
        public static readonly Dictionary<PlayerItem, Predicate<int>> ValidationForRewards = new Dictionary<PlayerItem, Predicate<int>>
        {
            { PlayerItem.Cash, value => value >= 1 },
            { PlayerItem.Energy, value => value >= 1 },
            { PlayerItem.HintToken, value => value >= 1 },
            { PlayerItem.SuperHintToken, value => value >= 1 },
            { PlayerItem.ConditionalEnergyRefill, value => value == 1 },
            { PlayerItem.EnergyRefill, value => value == 1 }
        };

        /// <summary>
        /// Prints the type and amount only; AllowNegativeValues is not included.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[Reward: Type={0}, Value={1}]", Type, Value);
        }
    }
}
