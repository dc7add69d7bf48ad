/*
 * Fills a tracking event's parameter dictionary with player, settings, configuration and device
 * values. The three properties are assigned from outside and read only here, and each group is
 * skipped while its source is null. Values are written by indexer, so keys of the same name
 * already in the dictionary are overwritten rather than raising an error.
 */
using Alsanor.Services.ErrorAnalytics;

using System;
using System.Collections.Generic;

using Alsanor.Tracking;
using Alsanor.Tracking.Parameters;

using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;

using Alsanor.HiddenGame.Android;

namespace Alsanor.HiddenGame.Service
{
    public class StandardParameters : IParameterProvider
    {
        private Player _player;
        private GameSettings _gameSettings;
        private IConfigService _configService;

        public StandardParameters()
        {
        }

        /// <summary>
        /// The getter is private, so callers can inject a player but cannot read it back through
        /// this class.
        /// </summary>
        public Player Player {
            private get { return _player; }
            set { _player = value; }
        }

        public GameSettings GameSettings {
            private get { return _gameSettings; }
            set { _gameSettings = value; }
        }
        
        public IConfigService ConfigService {
            private get { return _configService; }
            set { _configService = value; }
        }

        public void AddParameters(Dictionary<string, object> data)
        {
            if (Player != null)
            {
                data["eid"] = Player.CurrentEpisodeId;
                data["energy"] = Player.Energy;
                data["hac"] = Player.Cash;
                data["hints"] = Player.RegularHintCharge;
                data["shints"] = Player.SuperHintCharge;
                data["cheater"] = Player.Cheated;
                data["resetted"] = Player.Resetted;

                // Badge counts come from the current episode's progress only when an episode is
                // set; otherwise stars_e and stars_s stay absent from the dictionary.
                if (Player.CurrentEpisode != null)
                {
                    var episode = Player.CurrentEpisode;
                    data["stars_e"] = episode.Progress.BadgesEarned;
                    data["stars_s"] = episode.Progress.BadgesSpent;
                }
            }

            if (GameSettings != null)
            {
                data["game_lng"] = GameSettings.Language.ToIsoCode();
            }

            if (ConfigService != null)
            {
                data["ab"] = ConfigService.AbTestTrackingData;
            }
            
            // These device values are written on every call, even when no player, settings or
            // config service has been assigned.
            data["lowram"] = AndroidMemoryMonitor.LowRamDevice;
            data["android_id"] = AndroidTracking.AndroidId;
            data["plusid"] = AndroidTracking.PlusId;
        }
    }
}
