/*
 * Holds the bonus-task settings parsed from a JSON string and answers queries about them.
 * UpdateConfig has to run before any getter, because every getter reads the parsed template.
 * Episode ids are turned into one-based positions through EpisodeManager (index + 1). Both the
 * availability window and the per-episode drop chances are compared against that position. The
 * puzzle getters clamp the task index into the configured puzzle array, so an index past either
 * end reads the first or last entry.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.Services.Core.Data;

namespace Alsanor.HiddenGame.Service.Configuration
{
    public class BonusTasksConfigManager : IConfigHolder
    {
        [Inject]
        public IEpisodeManager EpisodeManager { get; set; }

        /// <summary>
        /// Null until UpdateConfig runs; every getter below dereferences it.
        /// </summary>
        private BonusTasksConfigTemplate _config;

        public BonusTasksConfigManager()
        {
        }

        public void UpdateConfig(string json)
        {
            _config = Json.Deserialize<BonusTasksConfigTemplate>(json);
        }

        public bool AvailableForEpisodeId(string episodeId)
        {
            // Adds one to turn the zero-based list index into the one-based position that
            // firstAvailable and lastAvailable are written in.
            int episodeIndex = EpisodeManager.GetEpisodeIndex(episodeId) + 1;
            // A lastAvailable of -1 leaves the window open-ended. Example: firstAvailable 2 and
            // lastAvailable -1 give false for index 0 (position 1) and true for index 3 (position
            // 4).
            return episodeIndex >= _config.firstAvailable && (episodeIndex <= _config.lastAvailable || _config.lastAvailable == -1);
        }

        public PlayerItem GetTradeItemForBadgeTrade()
        {
            return _config.tradeBadgeConfig.tradeItem;
        }

        public int GetTradeAmountForBadgeTrade()
        {
            return _config.tradeBadgeConfig.tradeAmount;
        }

        public int GetPuzzleTasksCount()
        {
            return _config.findPuzzlePiecesConfig.puzzleConfigs.Length;
        }

        public int GetPuzzlePiecesForFindPuzzlePieceTask(int findPuzzlePiecesTaskIndex)
        {
            var tasks = _config.findPuzzlePiecesConfig.puzzleConfigs;
            // Out-of-range indices map to the nearest end: with 3 entries, 5 reads entry 2 and -1
            // reads entry 0. The two getters below use the same clamp.
            var realIndex = UnityEngine.Mathf.Clamp(findPuzzlePiecesTaskIndex, 0, tasks.Length - 1);
            return tasks[realIndex].pieces;
        }

        public int GetPuzzleTimeLimit(int puzzleTaskIndex)
        {
            var tasks = _config.findPuzzlePiecesConfig.puzzleConfigs;
            var realIndex = UnityEngine.Mathf.Clamp(puzzleTaskIndex, 0, tasks.Length - 1);
            return tasks[realIndex].timeLimit;
        }

        public int GetPuzzleReward(int puzzleTaskIndex)
        {
            var tasks = _config.findPuzzlePiecesConfig.puzzleConfigs;
            var realIndex = UnityEngine.Mathf.Clamp(puzzleTaskIndex, 0, tasks.Length - 1);
            return tasks[realIndex].reward;
        }

        public int[] GetDefaultDropChances()
        {
            return _config.findPuzzlePiecesConfig.defaultDropChances;
        }

        public int[] GetDropChancesForEpisodeId(string episodeId)
        {
            // Converts to the one-based position that GetDropChancesForEpisodeIndex expects.
            return GetDropChancesForEpisodeIndex(EpisodeManager.GetEpisodeIndex(episodeId) + 1);
        }

        public int[] GetDropChancesForEpisodeIndex(int episodeIndex)
        {
            AlsanorDebug.Trace(_config.findPuzzlePiecesConfig, _config.findPuzzlePiecesConfig.dropPerEpisode);

            DropChances[] dropChancesArray = _config.findPuzzlePiecesConfig.dropPerEpisode;
            // dropPerEpisode element i belongs to position i + 1. Example: with 3 entries,
            // position 4 gives arrayIndex 3, which falls back to the defaults.
            var arrayIndex = episodeIndex-1;
            if (arrayIndex >= dropChancesArray.Length)
            {
                return GetDefaultDropChances();
            }
            return dropChancesArray[arrayIndex].chances;
        }

        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, Reward>> GetDropAmountChancesForEpisodeId(string episodeId)
        {
            return GetDropAmountChancesForEpisodeIndex(EpisodeManager.GetEpisodeIndex(episodeId));
        }

        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, Reward>> GetDropAmountChancesForEpisodeIndex(int episodeIndex)
        {
            // The result is always this single entry, pairing 1 with one puzzle piece, whatever
            // episodeIndex is passed.
            return new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, Reward>>()
            {
                new System.Collections.Generic.KeyValuePair<int, Reward>(1, new Reward(PlayerItem.PuzzlePiece, 1)),
            };
        }

        /// <summary>
        /// Field names must match the JSON keys, since UpdateConfig fills them by deserialization.
        /// </summary>
        private class BonusTasksConfigTemplate
        {
            public int firstAvailable;
            public int lastAvailable;
            public TradeBadgesConfig tradeBadgeConfig;
            public FindPuzzlePiecesConfig findPuzzlePiecesConfig;
        }

        private class TradeBadgesConfig
        {
            public PlayerItem tradeItem;
            public int tradeAmount;
        }

        private class FindPuzzlePiecesConfig
        {
            public BonusAssemblePuzzleConfig[] puzzleConfigs;
            public int[] defaultDropChances;
            public DropChances[] dropPerEpisode; //dropForEpisodeWithIndex
        }

        private class BonusAssemblePuzzleConfig
        {
            public int pieces;
            public int timeLimit;
            public int reward;
        }

        private class DropChances
        {
            public int[] chances;
        }
    }
}
