/*
 * Holds challenge settings parsed from a JSON config. These are the per-episode first and second
 * challenge file-part counts with their defaults, a drop-chances array and a flat array of drop
 * amounts. UpdateConfig must run before the per-episode lookups or the drop getters, because the
 * list and the arrays stay null until then. The per-episode lookups fall back to the defaults for
 * any index beyond the configured episodes.
 */
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.Services.Core.Data;

namespace Alsanor.HiddenGame.Service.Configuration
{
	public class ChallengeConfigManager : IConfigHolder
	{
		private class ChallengeConfigTemplate
		{
			public int defaultFirstChallengeFileParts;
			public int defaultSecondChallengeFileParts;
			public int[] filePartsDropChances;
			public int[] dropAmountChance;
			public ChallengeEpisodeConfig[] episodes;
		}

		private class ChallengeEpisodeConfig
		{
			public int firstChallengeFileParts;
			public int secondChallengeFileParts;
		}

		private List<ChallengeEpisodeConfig> _challengeConfig;

		private int _defaultFirstChallengeFileParts;
		public int DefaultFirstChallengeFileParts{
			get{ return _defaultFirstChallengeFileParts; }
		}
		private int _defaultSecondChallengeFileParts;
		public int DefaultSecondChallengeFileParts{
			get{ return _defaultSecondChallengeFileParts; }
		}

		public int GetFirstChallengeFileParts(int episode)
		{
			// Example: with three configured episodes, index 2 reads the third entry, while index
			// 3 returns the default.
			if (_challengeConfig.Count > episode) {
				return _challengeConfig[episode].firstChallengeFileParts;
			} else {
				return _defaultFirstChallengeFileParts;
			}
		}

		public int GetSecondChallengeFileParts(int episode)
		{
			if (_challengeConfig.Count > episode) {
				return _challengeConfig[episode].secondChallengeFileParts;
			} else {
				return _defaultSecondChallengeFileParts;
			}
		}

		private int[] _filePartsDropChances;
		public int[] FilePartsDropChances{
			get{ return _filePartsDropChances; }
		}

		private int[] _dropAmountChance;
		public List<KeyValuePair<int,Reward>> DropAmountChance{
			get{ 
				var list = new List<KeyValuePair<int, Reward>>();
				// The flat array is read in pairs: the first value becomes the key and the second
				// the FilePart reward amount. For example, [10, 1, 5, 3] gives (10, 1 FilePart)
				// and (5, 3 FilePart). A new list is built on every read.
				for (var i = 0; i < _dropAmountChance.Length; i += 2) {
					var item = new KeyValuePair<int, Reward>(_dropAmountChance[i], new Reward(PlayerItem.FilePart,_dropAmountChance[i+1]));
					list.Add(item);
				}
				return list;
			}
		}

		public void UpdateConfig(string json)
		{
			var config = Json.Deserialize<ChallengeConfigTemplate>(json);
			_defaultFirstChallengeFileParts = config.defaultFirstChallengeFileParts;
			_defaultSecondChallengeFileParts = config.defaultSecondChallengeFileParts;
			_filePartsDropChances = config.filePartsDropChances;
			_dropAmountChance = config.dropAmountChance;

			// The list is replaced as a whole, so no entries from an earlier config survive an
			// update.
			_challengeConfig = new List<ChallengeEpisodeConfig>();
			for (var i = 0; i < config.episodes.Length; i++) {
				_challengeConfig.Add(config.episodes[i]);
			}
		}
	}
}
