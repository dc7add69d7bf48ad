/*
 * Parses a JSON blob of general game settings into a private template and exposes parts of it
 * through properties and getters. UpdateConfig replaces the whole template on each call and also
 * copies the extended-logging flag into a static field shared by every instance. Only
 * HideDiskFullPopup copes with no config being loaded; RatingFilter and Cdn fall back to default
 * objects when their section is absent, while the other getters read their section directly. The
 * drop-amount and task-reward properties decode flat int arrays as pairs and build a new list on
 * every read.
 */
using LitJson;
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.Services.Core.Data;

namespace Alsanor.HiddenGame.Service.Configuration
{
    public class GenericConfigurationManager : IConfigHolder
    {
        /// <summary>
        /// Null until UpdateConfig yields a parsed result; most getters dereference it without a
        /// check, so they need a loaded config.
        /// </summary>
        private GenericConfigTemplate _genericConfigurations;

        public bool HideDiskFullPopup
        {
            // Falls back to false when nothing is loaded, unlike the getters below.
            get { return _genericConfigurations != null ? _genericConfigurations.hideDiskFullPopup : false; }
        }

        public GenericConfigurationManager()
        {
        }

        /// <summary>
        /// Static, so one value is shared process-wide; it stays true until a loaded config sets
        /// it.
        /// </summary>
        public static bool ExtendedLogging = true;

        public void UpdateConfig(string json)
        {
            _genericConfigurations = Json.Deserialize<GenericConfigTemplate>(json);

            // A null parse leaves ExtendedLogging at whatever value it had before.
            if (_genericConfigurations != null)
            {
                ExtendedLogging = _genericConfigurations.extendedLogging;
            }
        }

        public RatingFilterConfig RatingFilter
        {
            get
            {
                // A missing section yields a fresh default instance on each read, so changes made
                // to it are not kept.
                return _genericConfigurations.RatingFilter ?? new RatingFilterConfig();
            }
        }

        public CdnConfig Cdn
        {
            get
            {
                // Same fallback as RatingFilter: an absent Cdn section gives a new default
                // CdnConfig per read.
                return _genericConfigurations.Cdn ?? new CdnConfig();
            }
        }

        private class GenericConfigTemplate
        {
            public HOSceneConfig HOScene;
            public ItemsDropChanceConfig ItemsDropChance;
            public int[] StandardTaskRewards;
            public int[] RandomTaskRewards;
            public int MaxEnergyForRefill;
            public CdnConfig Cdn;
            public RatingFilterConfig RatingFilter;
            public bool hideDiskFullPopup = false;
            public int defaultCash;
            public bool extendedLogging = true;
            public CrossPromotionConfig CrossPromotion;
        }

        private class HOSceneConfig
        {
            public int superHintAffectedObjects;
        }

        /// <summary>
        /// Its initializers are the values a caller sees when Cdn falls back to a new instance.
        /// </summary>
        public class CdnConfig
        {
            public bool alwaysFallbackCdn = false;
            public float manifestTimeout = 10f;
            public float manifestTimeoutIfLocallyAvailable = 1f;
            public int progressTimeoutFront = 10;
            public int progressTimeoutBackground = 60;
            public bool fallbackWhenTimeout = true;
            public string fallbackHost = "cdn-fallback.example";
        }

        public class RatingFilterConfig
        {
            /// <summary>
            /// Empty arrays rather than null, so a default instance can be iterated at once.
            /// </summary>
            public string[] disabledForVersions = new string[] {};
            public int consecutivePlayingDays;
            public int sessionsPerDay;
            public int puzzleTimeElapsedThreshold;
            public int maxPlayedSessions;
            public string[] androidAchievements = new string[] {};
            public string[] iosAchievements = new string[] {};
            public string showAtEndOfEpisodeId;
            public bool askAgainIfRatedInOlderVersion;
            public bool askAgainIfDeclinedRatingInOlderVersion;
        }

        private class ItemsDropChanceConfig
        {
            public int[] EnergyDropChance;
            public int[] HintDropChance;
            public int[] CashDropChance;
            public int[] EnergyDropAmountChance;
            public int[] HintDropAmountChance;
            public int[] CashDropAmountChance;
        }

        private class RewardConfig
        {
            public int[] Rewards;
        }

        public int SuperHintNumberOfAffectedObjects
        {
            get
            {
                // Needs the HOScene section present; there is no default for it.
                return this._genericConfigurations.HOScene.superHintAffectedObjects;
            }
        }

        public int[] EnergyDropChance
        {
            get
            {
                // Returns the loaded array itself, so a caller writing into it changes the stored
                // config.
                return this._genericConfigurations.ItemsDropChance.EnergyDropChance;
            }
        }

        public int MaxEnergyForRefill
        {
            get
            {
                return this._genericConfigurations.MaxEnergyForRefill;
            }
        }

        public List<KeyValuePair<int, Reward>> EnergyDropAmountChance
        {
            get
            {
                var a = new List<KeyValuePair<int, Reward>>();
                // The array is read as pairs, the first value being the key and the second the
                // Energy amount; [70, 1, 30, 2] gives (70, 1 Energy) and (30, 2 Energy). The
                // length must be even, since i + 1 is read on every step.
                for (var i = 0; i < _genericConfigurations.ItemsDropChance.EnergyDropAmountChance.Length; i += 2)
                {
                    var kv = new KeyValuePair<int, Reward> (_genericConfigurations.ItemsDropChance.EnergyDropAmountChance [i], new Reward (PlayerItem.Energy, _genericConfigurations.ItemsDropChance.EnergyDropAmountChance [i + 1]));
                    a.Add (kv);
                }
                return a;
            }
        }

        public int[] HintDropChance
        {
            get
            {
                return this._genericConfigurations.ItemsDropChance.HintDropChance;
            }
        }

        public List<KeyValuePair<int, Reward>> HintDropAmountChance
        {
            get
            {
                var a = new List<KeyValuePair<int, Reward>>();
                // Same pair decoding as EnergyDropAmountChance, with HintToken as the reward item.
                for (var i = 0; i < _genericConfigurations.ItemsDropChance.HintDropAmountChance.Length; i += 2)
                {
                    var kv = new KeyValuePair<int, Reward> (_genericConfigurations.ItemsDropChance.HintDropAmountChance [i], new Reward (PlayerItem.HintToken, _genericConfigurations.ItemsDropChance.HintDropAmountChance [i + 1]));
                    a.Add (kv);
                }
                return a;
            }
        }

        public int[] CashDropChance
        {
            get
            {
                return this._genericConfigurations.ItemsDropChance.CashDropChance;
            }
        }

        public List<KeyValuePair<int, Reward>> CashDropAmountChance
        {
            get
            {
                var a = new List<KeyValuePair<int, Reward>>();
                // Same pair decoding again, with Cash as the reward item.
                for (var i = 0; i < _genericConfigurations.ItemsDropChance.CashDropAmountChance.Length; i += 2)
                {
                    var kv = new KeyValuePair<int, Reward> (_genericConfigurations.ItemsDropChance.CashDropAmountChance [i], new Reward (PlayerItem.Cash, _genericConfigurations.ItemsDropChance.CashDropAmountChance [i + 1]));
                    a.Add (kv);
                }
                return a;
            }
        }

        public List<Reward> StandardTaskRewards
        {
            get
            {
                var rewards = new List<Reward>();

                // Pairs here are [item, amount], with the first value cast to PlayerItem; [3, 50]
                // gives one Reward of item 3 with amount 50. The length must be even.
                for (var i = 0; i < _genericConfigurations.StandardTaskRewards.Length; i += 2)
                {
                    var reward = new Reward((PlayerItem)_genericConfigurations.StandardTaskRewards[i], _genericConfigurations.StandardTaskRewards[i + 1]);
                    rewards.Add(reward);
                }

                return rewards;
            }
        }

        public List<Reward> RandomTaskRewards
        {
            get
            {
                var rewards = new List<Reward>();

                // Decoded the same way as StandardTaskRewards.
                for (var i = 0; i < _genericConfigurations.RandomTaskRewards.Length; i += 2)
                {
                    var reward = new Reward((PlayerItem)_genericConfigurations.RandomTaskRewards[i], _genericConfigurations.RandomTaskRewards[i + 1]);
                    rewards.Add(reward);
                }

                return rewards;
            }
        }


		public int DefaultCash{
			get{ 
				return this._genericConfigurations.defaultCash;
			}
		}
		private class CrossPromotionConfig
		{
			public string host;
			public string callName;
			public string storeUrl;
		}

        /// <summary>
        /// These three getters each read one field and need the CrossPromotion section to be
        /// present.
        /// </summary>
        public string GetCrosspromotionHost()
        {
            return this._genericConfigurations.CrossPromotion.host;
        }

        public string GetCrosspromotionCallName()
        {
            return this._genericConfigurations.CrossPromotion.callName;
        }

        public string GetCrosspromotionStoreUrl()
		{
			return this._genericConfigurations.CrossPromotion.storeUrl;
		}
    }
}
