/*
 * Owns the loader and the AB testing object, and keeps the current game config and AB test list
 * that callers query. Init must run first: it needs the core's game id, builds both collaborators,
 * and loads configs from the cache. It falls back to bundled assets when the cache is empty, has a
 * bad signature, or BundledOnly is set. Fetch pulls a new remote copy and, on success, reloads it
 * from storage. Every path that yields configs ends in SetupConfigs, which splits the config and
 * ab_tests sections and hands them to AB testing.
 */
using System;

using LitJson;
using SimpleJSON;

using Promises;

using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.ConfigService.ABTesting;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Core.Exceptions;

using Alsanor.Services.Extensions;

namespace Alsanor.Services.ConfigService {
    public class SbsConfigService {

        public const string CONFIG_KEY_GAME = "config";
        public const string CONFIG_KEY_ABTESTS = "ab_tests";

        /// <summary>
        /// Receives the verified response body. Returning false makes the fetch report Rejected and
        /// skip saving.
        /// </summary>
        public delegate bool ConfigValidator(SbsDictionary node);

        protected SbsCore _core;
        protected SbsConfigLoader _configLoader;
        protected SbsABTesting _abTesting;
        protected string _bundleVersion;

        protected SimpleJSON.JSONNode _gameConfig;
        protected SimpleJSON.JSONArray _abTestsConfig;

        /// <summary>
        /// When true, the initial load reads only bundled assets, and successful fetches are saved
        /// but not applied.
        /// </summary>
        public bool BundledOnly { get; set; }

        public SbsConfigService (SbsCore core, string bundleVersion) {
            Assert.That(core != null, "[SbsConfigService] constructor - core cannot be null!");
            _core = core;
            _bundleVersion = bundleVersion;
        }

        // Configure the service.
        /// <param name="publicKey">Your Public Key</param>
        /// <returns>The AB testing instance.</returns>
        public ISbsABTesting Init (string publicKey) {
            Assert.That(publicKey != null, "[SbsConfigService] Configure - publicKey cannot be null!");

            var gameId = _core.Credentials.sbs_id;
            Assert.That(gameId != null, "[SbsConfigService] Configure - please call SBS.Init() before Configuring the ConfigService!");

            _configLoader = new SbsConfigLoader(gameId, publicKey, _core, _bundleVersion);
            // AB testing is created before loading so that SetupConfigs can call into it.
            _abTesting = new SbsABTesting(_core.UniqueDeviceId);

            LoadInitialConfigs();

            return _abTesting;
        }

        // Initially loads configs from either cache or bundled.
        private void LoadInitialConfigs () {
            SimpleJSON.JSONNode configs = null;

            try {
                configs = BundledOnly ? _configLoader.GetBundledConfigs() : _configLoader.GetFetchedConfigs();
            } catch (Exception ex) {
                // Only a signature failure on cached data is recovered from: the cached file and
                // its ETag are dropped and the bundled configs are used. Anything else, and any
                // error while BundledOnly is set, is rethrown.
                if (!BundledOnly && ex is SbsInvalidSignatureException) {
                    _configLoader.ClearDiskCache();
                    configs = null;
                } else {
                    throw ex;
                }
            }

            // A missing cache file also falls back to the bundled configs. Bundled loading throws
            // when no assets exist.
            if (configs == null && !BundledOnly) {
                configs = _configLoader.GetBundledConfigs();
            }

            Assert.That(configs != null, "[SbsConfigService] Failed to load initial configs");

            SetupConfigs(configs);
        }

        // Setup the game config and ab tests.
        protected virtual void SetupConfigs (SimpleJSON.JSONNode configs) {
            _gameConfig = configs[CONFIG_KEY_GAME];

            Assert.That(_gameConfig != null, "[SbsConfigService] Failed to get game config from ConfigLoader");

            // AB testing is set up only when ab_tests is a JSON array. Bundled configs without an
            // ab_tests asset leave an empty object here, so the list is cleared and AB testing is
            // not touched.
            if ((configs[CONFIG_KEY_ABTESTS] as SimpleJSON.JSONArray) != null) {
                _abTestsConfig = configs[CONFIG_KEY_ABTESTS].AsArray;
                _abTesting.Setup(_gameConfig, _abTestsConfig);
            } else {
                _abTestsConfig = null;
            }
        }

        // Fetch the configurations from the API. 
        /// <param name="validator">Any extra validation that wants to run on the configs.</param>
        /// <returns>The SbsConfigLoader.FetchResult.</returns>
        public SbsConfigLoader.FetchResult Fetch (ConfigValidator validator = null) {
            var result = _configLoader.Fetch(validator);

            // Any result other than Success leaves the applied configs unchanged.
            if (result == SbsConfigLoader.FetchResult.Success && !BundledOnly) {
                var configs = _configLoader.GetFetchedConfigs();

                Assert.That(configs != null, "[SbsConfigService] Failed to load fetched configs");

                SetupConfigs(configs);
            }

            return result;
        }

        /// <summary>
        /// Wraps Fetch in a Promise through Promise.WithAction; the promised value is Fetch's
        /// FetchResult.
        /// </summary>
        public Promise<SbsConfigLoader.FetchResult> FetchAsync (ConfigValidator validator = null) {
            return Promise.WithAction<SbsConfigLoader.FetchResult>(() => {
                return Fetch(validator);
            });
        }

        // Get a specific piece of game configuration
        /// <param name="name">The name of the configuration</param>
        /// <returns>The SimpleJSON Node for the configuration</returns>
        public SimpleJSON.JSONNode GetConfig (string name) {
            Assert.That(_gameConfig != null, "[SbsConfigService] Config service needs to be initialized before calling GetConfig");
            // Reads one top-level key of the config section. For bundled configs, that key is an
            // asset name.
            return _gameConfig[name];
        }

        // Reapply the configurations to the ABTesting AB Groups. Used for force reevaluating the ABGroups.
        public void ReloadConfigs () {
            // Passes the stored sections again without changing the setup flag. _abTestsConfig is
            // null when the last configs had no ab_tests array.
            _abTesting.ReloadGameConfig(_gameConfig, _abTestsConfig);
        }

        // Clear the cached configurations.
        public void ClearConfigsCache () {
            _configLoader.ClearDiskCache();
            // After the cache is cleared, the initial load falls back to the bundled configs.
            LoadInitialConfigs();
        }

        public ISbsABTesting getSbsABTesting() {
            return _abTesting;
        }
    }
}
