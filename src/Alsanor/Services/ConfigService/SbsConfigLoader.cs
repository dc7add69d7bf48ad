/*
 * Fetches a signed game configuration over HTTP, saves the accepted body in the core's signed
 * storage, and reads it back later. When nothing is stored, it can instead read configs bundled
 * under Resources/Configuration. Both the storage file name and the request path include the
 * bundle version when one is given, so each build keeps its own cached copy. Fetch relies on the
 * core's ETag cache: a 304 leaves the stored file untouched, while forceReload or ClearDiskCache
 * drop the ETag. GetBundledConfigs builds the {config, ab_tests} object that SbsConfigService
 * reads.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Alsanor.Services.ConfigService;
using SimpleJSON;

using UnityEngine;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Core.Storage;

using Alsanor.Services.Extensions;

namespace Alsanor.Services.ConfigService {
    public class SbsConfigLoader {

        /// <summary>
        /// Success means a verified body that was accepted and saved. NotModified is a 304, and
        /// Rejected is a verified body that the caller's validator refused. Failed covers every
        /// other status and an empty 200 body.
        /// </summary>
        public enum FetchResult {
            Success,
            NotModified,
            Rejected,
            Failed
        }

        public const string HOST_NAME = "cdn-sbs-config.example";
        public const string CONFIGS_FILENAME = "sbs-configs";
        public const int CONFIG_LOAD_TIMEOUT = 15;

        protected string _gameId;
        protected string _publicKey;
        protected SbsCore _core;

        protected ISbsStorage _storage;
        protected string _bundleVersion;

        public SbsConfigLoader (string gameId, string publicKey, SbsCore core, string bundleVersion) {
            Assert.That(gameId != null, "[SbsConfigLoader] constructor - gameId cannot be null");
            Assert.That(publicKey != null, "[SbsConfigLoader] constructor - publicKey cannot be null");
            Assert.That(core != null, "[SbsConfigLoader] constructor - core cannot be null");

            _gameId = gameId;
            _publicKey = publicKey;
            _core = core;
            _bundleVersion = bundleVersion;

            // Saves and loads go through the core's SignedStorage rather than through this class.
            _storage = core.SignedStorage;
        }

        /// <summary>
        /// Builds a fresh SbsCore instead of taking a shared one, so ETags and storage come from
        /// that new core.
        /// </summary>
        public SbsConfigLoader(string gameId, string publicKey, string bundleVersion) : this(gameId, publicKey, new SbsCore(), bundleVersion) {}

        protected string filename {
            get { 
                // With bundle version "1.2" this gives "sbs-configs-1.2.json"; a null or empty
                // version gives "sbs-configs.json".
                if (!string.IsNullOrEmpty(_bundleVersion)) {
                    return string.Format("{0}-{1}.json", CONFIGS_FILENAME, _bundleVersion);
                }
                return CONFIGS_FILENAME + ".json";
            }
        }

        // Fetch the configurations from the API. 
        /// <param name="validator">Any extra validation that wants to run on the configs.</param>
        /// <returns>The SbsConfigLoader.FetchResult.</returns>
        public virtual FetchResult Fetch (SbsConfigService.ConfigValidator validator = null, Boolean forceReload = false) {
            var result = FetchResult.Failed;
            var request = CreateSbsRequest();

            // Removing the cached ETag for the request path forces a full download rather than a
            // 304 answer.
            if (forceReload) {
                _core.ETags.RemoveEtag(request.Path);
            }

            var response = _core.Networking.SendRequest(request);

            if ((int)response.StatusCode == 200 && !string.IsNullOrEmpty(response.BodyString)) {
                // The signature is checked before the custom validator runs and before anything is
                // stored. A bad signature throws instead of returning a result.
                if (!SbsConfigValidation.VerifySBSResponse(response.BodyString, response.SignatureConfig, response.SignatureAlgo, _publicKey)) {
                    throw new Exception("Validation Error: Retrieved response with invalid signature.");
                }
                // The validator sees the body parsed into an SbsDictionary. With no validator,
                // every verified body is accepted.
                if (validator == null || validator.Invoke(new SbsDictionary(response.BodyString))) {
                    _storage.Save(filename, response.BodyString, SbsDataHelper.FORMAT_VERSION_NOT_SET);
                    result = FetchResult.Success;
                } else {
                    result = FetchResult.Rejected;
                }
            } else if ((int)response.StatusCode == 304) {
                result = FetchResult.NotModified;
            }
            return result;
        }

        // Retrieve the configurations fetched from the API. 
        /// <returns>The fetched configs.</returns>
        public virtual SimpleJSON.JSONNode GetFetchedConfigs () {
            // Returns null when nothing is stored under the current file name, which lets callers
            // fall back to the bundled configs.
            var richData = _storage.Load(filename);

            if (richData != null) {
                return SimpleJSON.JSON.Parse(richData.Data);
            }
            return null;
        }

        // Retrieve the configurations bundled with the app. 
        /// <returns>The bundled configs.</returns>
        public virtual SimpleJSON.JSONNode GetBundledConfigs () {
            // Each TextAsset under Resources/Configuration becomes one entry, keyed by its asset
            // name.
            var configs = Resources.LoadAll<TextAsset>("Configuration/");

            if (configs.Length == 0) {
                throw new Exception("Bundled configs not found - Please include default configs at Resources/Configuration");
            }

            JSONNode result = new JSONClass();
            result["config"] = new JSONClass();
            result["ab_tests"] = new JSONClass();

            // Walks the assets from last to first. An asset named ab_tests, in any letter case,
            // replaces the ab_tests entry; any other asset, such as "levels", goes to
            // result["config"]["levels"]. When two assets share a name, the earlier one in the
            // array is written last and wins.
            for (var configIndex = configs.Length - 1; configIndex >= 0; configIndex--) {
                var config = configs[configIndex];
                if (config.name.EqualsIgnoreCase("ab_tests")) {
                    result["ab_tests"] = SimpleJSON.JSON.Parse(config.text);
                } else {
                    result["config"][config.name] = SimpleJSON.JSON.Parse(config.text);
                }
            }

            return result;
        }

        // Clear the cached configurations.
        public virtual void ClearDiskCache () {
            _storage.Delete(filename);
            // Also clears the ETag so that the next Fetch downloads a full body. Otherwise a 304
            // would leave no file to load.
            _core.ETags.SetEtagForPath(GetPath(), null);
        }

        /// <summary>
        /// Gets the request headers.
        /// </summary>
        /// <returns>The request headers.</returns>
        private static Dictionary<string, string> GetRequestHeaders()
        {
            var headers = new Dictionary<string, string>();
            headers["X-SBS-ID"] = "id";
            return headers;
        }

        private SbsRequest CreateSbsRequest() {
            return new SbsRequest() {
                Method = HttpMethod.GET,
                Protocol = "http",
                Path = GetPath(),
                Host = HOST_NAME,
                TimeoutInSeconds = CONFIG_LOAD_TIMEOUT,
                UseSignature = false,
                Headers = GetRequestHeaders()
            };
        }

        private string GetPath () {
            if (!string.IsNullOrEmpty(_bundleVersion)) {
                // Bundle version "1.2" and game id "g" give "/ab_config/1.2/g.json"; without a
                // version the path is "/ab_config/g.json".
                return string.Format("/ab_config/{0}/{1}.json", _bundleVersion, _gameId);
            }
            return string.Format("/ab_config/{0}.json", _gameId);
        }
    }
}
