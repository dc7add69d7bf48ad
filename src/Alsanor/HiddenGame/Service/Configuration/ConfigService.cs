/*
 * Loads game configuration JSON strings, one for each entry in CONFIG_IDS, and hands changed
 * strings to the holder bound to each type. Init reads the configs available now and starts a
 * fetch; a successful fetch rereads them. Strings that differ from the last applied ones are
 * collected in _updatedConfigs. ApplyUpdatedConfigs, called separately, pushes them to their
 * holders. If a holder throws, it switches to bundled configs only and applies those instead.
 * config_overrides can redirect a config id to another key, and force_update supplies the minimum
 * app version.
 */
#pragma warning disable 0219

using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Services;
using Alsanor.Services.ConfigService;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.ErrorAnalytics;
using Log = Alsanor.Services.ErrorAnalytics.Log;
using Alsanor.Services.Utilities;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Util.Versioning;
using Version = Alsanor.HiddenGame.Util.Versioning.Version;

namespace Alsanor.HiddenGame.Service.Configuration
{
    /* The config service is a wrapper for the Alsanor.Service.ConfigService.
     * it manages all game-specific configurations.
     */
    public class ConfigService : IConfigService
    {
        /* Config id from sbs (first index) and the type of the config holder (second index). */
        public static readonly IList<KeyValuePair<string, Type>> CONFIG_IDS = new List<KeyValuePair<string, Type>> {
            new KeyValuePair<string, Type>("episode_release_list", typeof(IEpisodeManager)),
            new KeyValuePair<string, Type>("timer_price_configuration", typeof(TimerPriceConfigManager)),
            new KeyValuePair<string, Type>("feature_ab_tests", typeof(FeatureABTestConfigManager)),
            new KeyValuePair<string, Type>("shop_items", typeof(IPaymentService)),
            new KeyValuePair<string, Type>("ho_bonus_settings", typeof(HiddenGame.Model.HOGame.HOBonusSettingsManager)),
            new KeyValuePair<string, Type>("episode_gate", typeof(EpisodeGateConfigManager)),
            new KeyValuePair<string, Type>("generic_configuration", typeof(GenericConfigurationManager)),
            new KeyValuePair<string, Type>("task_overrides", typeof(TaskOverridesConfigManager)),
            new KeyValuePair<string, Type>("episode_mastery_scores", typeof(EpisodeMasteryConfigManager)),
            new KeyValuePair<string, Type>("bonus_tasks", typeof(BonusTasksConfigManager)),
            new KeyValuePair<string, Type>("daily_rewards", typeof(DailyRewardsConfigManager))
        };

        /// <summary>
        /// Resolves each holder type in CONFIG_IDS to its instance.
        /// </summary>
        [Inject]
        public IInjectionBinder InjectionBinder { get; set; }

        /// <summary>
        /// Compares version numbers; for example a minimum of 120 against an app at 118 gives true.
        /// </summary>
        public bool HasToForceUpdate {
            get { return _forceUpdateIfBelowVersion.VersionAsNumber > _appVersion.VersionAsNumber; }
        }

        public string AbTestTrackingData
        {
            get { return _sbsConfigService != null ? _sbsConfigService.getSbsABTesting().trackingData : null; }
        }

        private Version _forceUpdateIfBelowVersion;
        private Version _appVersion;
        /// <summary>
        /// Blocks overlapping fetches unless a fetch is forced.
        /// </summary>
        private bool _waitingForServer;
        /// <summary>
        /// Set after the first successful fetch; only then are apply failures reported through
        /// TrackErrorWithFetchedConfig.
        /// </summary>
        private bool _fetched;
        private string _configOverridesJson;
        private Dictionary<string, string> _configOverrides = new Dictionary<string, string>();
        /// <summary>
        /// The last string applied per holder type; ReadGameConfigs compares against it to find
        /// changes.
        /// </summary>
        private Dictionary<Type, string> _configs = new Dictionary<Type, string>();
        private Dictionary<Type, string> _updatedConfigs = new Dictionary<Type, string>();
        private Alsanor.Services.ConfigService.SbsConfigService _sbsConfigService;

        private class ConfigOverrides
        {
            public Dictionary<string, string> overrides;
        }

        /// <summary>
        /// The config service must exist and be initialized before ReadConfigs, since
        /// GetConfigFromSbs reads through it.
        /// </summary>
        [PostConstruct]
        public void Init()
        {
            _sbsConfigService = SBS.GetConfigService(Version.Load().ToString());
            _sbsConfigService.Init(SbsConstants.SBS_CONFIG_PUBLIC_KEY);

            _appVersion = Version.Load();
            ReadConfigs();
            FetchConfigs(false);
        }

        /* Applies updated configs to their respective backends.
         * if a config fails to apply, this method will retry with the configs delivered in the app.*/
        public void ApplyUpdatedConfigs()
        {
            if (_updatedConfigs.IsNullOrEmptyCollection())
            {
                return;
            }

            foreach (var element in _updatedConfigs)
            {
                var configHolder = (IConfigHolder)InjectionBinder.GetInstance(element.Key);
                try
                {
                    // Recorded before UpdateConfig, so a string that fails still counts as
                    // applied. The bundled reread then sees any different bundled string as a
                    // change.
                    _configs[element.Key] = element.Value;
                    configHolder.UpdateConfig(element.Value);
                }
                catch (Exception exc)
                {
                    // If the switch to bundled-only succeeds and finds changed strings, those are
                    // applied recursively. If already bundled-only, or nothing differs, the error
                    // is rethrown. The return is needed because ReadGameConfigs has rebuilt
                    // _updatedConfigs, which this loop is enumerating.
                    bool switchedToBundled = SwitchToBundledConfigsOnly();
                    if (switchedToBundled)
                    {
                        if (_fetched)
                        {
                            // After the reread this holds the bundled string for the same type, or
                            // null when bundled matches the failed string.
                            string bundledConfig = _updatedConfigs.GetValueOrDefault(element.Key);
                            TrackErrorWithFetchedConfig(exc, element.Key, element.Value, bundledConfig);
                        }
                        // The recursion is bounded: a second failure finds BundledOnly already
                        // set, and so rethrows.
                        ApplyUpdatedConfigs();
                    }
                    else
                    {
                        throw exc;
                    }
                    return;
                }
            }

            AlsanorDebug.Trace("Updating configs finished.");
            _updatedConfigs.Clear();
        }

        private bool SwitchToBundledConfigsOnly()
        {
            var currentSetting = _sbsConfigService.BundledOnly;
            // Reinitializes and rereads only when not already bundled-only; otherwise it returns
            // false at once.
            if (!currentSetting)
            {
                AlsanorDebug.LogWarning("Switching to bundled configs");
                _sbsConfigService.BundledOnly = true;
                _sbsConfigService.Init(SbsConstants.SBS_CONFIG_PUBLIC_KEY);
                return ReadConfigs();
            }

            return false;
        }

        private bool SwitchToFetchedConfigs()
        {
            var currentSetting = _sbsConfigService.BundledOnly;
            if (currentSetting)
            {
                AlsanorDebug.LogWarning("Switching to fetched configs");
                _sbsConfigService.BundledOnly = false;
                _sbsConfigService.Init(SbsConstants.SBS_CONFIG_PUBLIC_KEY);
            }

            // Rereads even when already in fetched mode; the caller ignores the result.
            return ReadConfigs();
        }

        private bool ReadConfigs()
        {
            ReadForceUpdateConfig();
            ReadConfigOverridesConfig();
            return ReadGameConfigs();
        }

        private void ReadForceUpdateConfig()
        {
            // Skipped in CI builds; a read or parse error is logged as fatal and the previous
            // minimum is kept.
            if (!SbsConstants.CI_BUILD)
            {
                try
                {
                    string fuConfig = GetConfigFromSbs("force_update");
                    if (!string.IsNullOrEmpty(fuConfig))
                    {
                        this._forceUpdateIfBelowVersion = Json.Deserialize<Version>(fuConfig);
                    }
                }
                catch (Exception exc)
                {
                    Log.Fatal(exc);
                }
            }
        }

        /* set new config overrides property according to newly read JSON and store that JSON */
        private void ReadConfigOverridesConfig()
        {
            var overridesJson = GetConfigFromSbs("config_overrides");
            // An ordinal comparison skips reparsing unchanged JSON; a null config clears the
            // overrides. A parsed object with no overrides leaves the field null, which
            // GetConfigKeyForAbTest checks for.
            if (!string.Equals(_configOverridesJson, overridesJson, StringComparison.Ordinal))
            {
                _configOverridesJson = overridesJson;
                if (overridesJson != null)
                {
                    ConfigOverrides overrides = Json.Deserialize<ConfigOverrides>(overridesJson);
                    _configOverrides = overrides.overrides;
                }
                else
                {
                    _configOverrides.Clear();
                }
            }
        }

        private bool ReadGameConfigs()
        {
            // Rebuilt from scratch on each read, so unapplied changes from an earlier read are
            // replaced by the current state.
            _updatedConfigs.Clear();
            foreach (var pair in CONFIG_IDS)
            {
                string configKey = GetConfigKeyForAbTest(pair.Key);
                string configJson = GetConfigFromSbs(configKey);
                // A type never applied before is always queued, even when its string is null.
                if (!_configs.ContainsKey(pair.Value) || configJson != _configs[pair.Value])
                {
                    _updatedConfigs[pair.Value] = configJson;
                }
            }
            return !_updatedConfigs.IsNullOrEmptyCollection();
        }

        private string GetConfigFromSbs(string key)
        {
            var json = _sbsConfigService.GetConfig(key);
            return json == null ? null : json.ToString();
        }

        private string GetConfigKeyForAbTest(string configId)
        {
            if (_configOverrides != null && _configOverrides.ContainsKey(configId))
            {
                return _configOverrides[configId];
            }

            return configId;
        }

        /// <summary>
        /// A no-op before Init. forceFetch bypasses the in-flight guard, so two fetches can be
        /// outstanding at once.
        /// </summary>
        public void FetchConfigs(bool forceFetch = false)
        {
            if (_sbsConfigService == null)
            {
                return;
            }

            if (_waitingForServer && !forceFetch)
            {
                return;
            }

            _waitingForServer = true;
            _sbsConfigService.FetchAsync()
                .QueueOnMainThread(HandleFetchResult, HandleFetchError);
        }

        /// <summary>
        /// Only Success triggers a reread, and even then nothing is applied until
        /// ApplyUpdatedConfigs runs.
        /// </summary>
        private void HandleFetchResult(SbsConfigLoader.FetchResult result)
        {
            _waitingForServer = false;

            switch (result)
            {
                case SbsConfigLoader.FetchResult.Success:
                    _fetched = true;
                    SwitchToFetchedConfigs();
                    break;
            }
        }

        private void HandleFetchError(Exception error)
        {
            _waitingForServer = false;
            AlsanorDebug.LogWarningFormatted("FAILED, EXCEPTION:\n{0}", error.Message);
        }

        /// <summary>
        /// Logs the holder type, the failed fetched string, the bundled replacement and the
        /// exception details together.
        /// </summary>
        private void TrackErrorWithFetchedConfig(Exception ex, Type configHolderType, string configJson, string bundledConfigJson)
        {
            var customData = new Dictionary<string, object>()
            {
                { "Manager", configHolderType },
                { "fetched", configJson },
                { "bundled", bundledConfigJson },
                { "ex.Message", ex.Message },
                { "ex.StackTrace", ex.StackTrace }
            };
            Log.Error("ConfigService.ConfigError", null, customData);
        }
    }
}
