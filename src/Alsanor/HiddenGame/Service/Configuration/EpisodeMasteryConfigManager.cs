/*
 * Loads a JSON mastery config and resolves the per-scene score arrays for an episode id. Each
 * mapping lists episode ids and maps scene keys to indices into one shared list of score
 * requirements. A lookup uses the first mapping naming the episode, otherwise the mapping that
 * lists "_default". UpdateConfig has to run before any lookup, since _config starts out null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Alsanor.HiddenGame.Model;
using Alsanor.Services.Core.Data;

namespace Alsanor.HiddenGame.Service.Configuration
{
    public class EpisodeMasteryConfigManager : IConfigHolder
    {

        public class EpisodeMasteryConfig
        {
            public List<EpisodeMasteryMapping> episodeMasteryMappings = new List<EpisodeMasteryMapping>();
            public List<MasteryScoreRequirement> masteryScoreRequirements = new List<MasteryScoreRequirement>();
        }

        public class EpisodeMasteryMapping
        {
            /// <summary>
            /// Ignored in both directions, so JSON never sets or writes this field.
            /// </summary>
            [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
            public string name;
            public List<string> episodes = new List<string>();
            public Dictionary<string, int> masteryScoreRequirementsIndicesPerScene = new Dictionary<string, int>();
        }

        public class MasteryScoreRequirement
        {
            public int[] scores;
        }

        private const string DEFAULT_MAPPING_ID = "_default";

        private EpisodeMasteryConfig _config;

        public void UpdateConfig(string json)
        {
            _config = Json.Deserialize<EpisodeMasteryConfig>(json);
        }

        public Dictionary<string, int[]> GetMasteryScoreRequirementsEntryForEpisode(string episodeId)
        {
            // If several mappings list the same episode, the first in list order wins.
            var mapping = _config.episodeMasteryMappings.Find(e => e.episodes.Contains(episodeId));
            if (mapping == null)
            {
                // Only consulted when no mapping names the episode itself.
                mapping = _config.episodeMasteryMappings.Find(e => e.episodes.Contains(DEFAULT_MAPPING_ID));
            }

            // Each scene value indexes masteryScoreRequirements, so {"scene1": 2} maps scene1 to
            // the third entry's scores array, and that array itself is returned, not a copy.
            return mapping.masteryScoreRequirementsIndicesPerScene.ToDictionary(kvp => kvp.Key, kvp => _config.masteryScoreRequirements[kvp.Value].scores);
        }
    }
}
