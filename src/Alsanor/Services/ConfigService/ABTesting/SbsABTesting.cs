/*
 * Wraps an SbsABGroups object keyed by a unique id and gates group listing on a setup flag. Setup
 * must run once with the game config and the AB test list; it hands both to ReloadGameConfig,
 * which lets the groups object load groups and patch the config, and then marks the instance
 * ready. Until then GetAllGroups logs a hint and returns null, so trackingData is an empty string.
 */
using UnityEngine;
using Alsanor.Services.ConfigService.ABTesting;

namespace Alsanor.Services.ConfigService.ABTesting {
	public class SbsABTesting : ISbsABTesting {
        #region Fields

        protected SbsABGroups _groups;
        /// <summary>
        /// Set to true only by Setup, so calling ReloadGameConfig alone never makes the instance
        /// ready.
        /// </summary>
        protected bool _isSetup;

        #endregion
        #region Constructors

        public SbsABTesting (string uniqueId)
		{
            _groups = new SbsABGroups(uniqueId);
            _isSetup = false;
        }

        #endregion
        public string trackingData 
        {
            get { return GetAllGroupsAsString(); }
        }

        protected bool IsSetup() {
            if (!_isSetup) {
                Debug.Log("Please fetch configs using the ConfigService before using ABTesting!");
            }
            return _isSetup;
        }

        public void Setup(SimpleJSON.JSONNode gameConfig, SimpleJSON.JSONArray abTestsConfig) {
            ReloadGameConfig(gameConfig, abTestsConfig);
            _isSetup = true;
        }

        public void ReloadGameConfig (SimpleJSON.JSONNode gameConfig, SimpleJSON.JSONArray abTestsConfig) {
            _groups.loadGroupsAndPatchConfig(abTestsConfig, gameConfig);
        }

        public string[] GetAllGroups() {
            return IsSetup() ? _groups.abGroups : null;
        }

        public string GetAllGroupsAsString() {
            // A null list from an instance that is not set up joins to an empty string. Groups are
            // joined with no separator, so "A" and "B" give "AB".
            return string.Join(string.Empty, GetAllGroups() ?? new string[0]);
        }

        /// <summary>
        /// Unlike GetAllGroups, this lookup and ChangeGroupForABTest are not gated by the setup
        /// flag.
        /// </summary>
        public string GetGroupForABTest (string abTestname) {
            return _groups.groupForABTest(abTestname);
        }

        public void ChangeGroupForABTest (string abTestName, string toGroup) {
            _groups.changeGroupForABTest(abTestName, toGroup);
        }
    }
}
