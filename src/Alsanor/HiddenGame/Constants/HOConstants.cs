using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.HiddenGame.Model.Player.Setting;

namespace Alsanor.HiddenGame.Constants
{
	/// <summary>
	/// Balancing of a hidden-object round by scene mastery (0 to 8).
	/// </summary>
	public static class HOConstants
	{
		/// <summary>
		/// Objects to find per round, clues included, indexed by mastery.
		/// </summary>
		public static readonly int[] HO_ITEMS_TO_FIND_PER_MASTERY = { 8, 9, 10, 11, 12, 13, 14, 15, 16 };

		/// <summary>
		/// Seconds a score multiplier lasts, indexed by multiplier - 1; higher multipliers run out
		/// faster.
		/// </summary>
		public static readonly float[] DEFAULT_MULTIPLIER_DURATIONS = { 6f, 5f, 4.5f, 4f, 3.5f, 3f };

		/// <summary>
		/// Spot sets of a scene layout; set n takes part from mastery n * maxMastery / HO_SPOT_SETS on.
		/// </summary>
		public const int HO_SPOT_SETS = 3;

		/// <summary>
		/// Containers a spot offers at most; higher indices are harder variants of the same spot.
		/// </summary>
		public const int HO_CONTAINER_VARIANTS = 3;

		/// <summary>
		/// For each spot set in play at this mastery, the container indices a spot of that set may
		/// show. At mastery 0 only set 0 with its easiest variant plays; at full mastery all sets
		/// with all variants do.
		/// </summary>
		public static Dictionary<int, IEnumerable<int>> GetHOItemSetsForMastery(int mastery, int maxMastery)
		{
			maxMastery = Math.Max(1, maxMastery);
			mastery = Math.Max(0, Math.Min(mastery, maxMastery));
			int variants = 1 + mastery * (HO_CONTAINER_VARIANTS - 1) / maxMastery;

			var sets = new Dictionary<int, IEnumerable<int>>();
			for (int set = 0; set < HO_SPOT_SETS; set++)
			{
				if (mastery >= set * maxMastery / HO_SPOT_SETS)
				{
					sets[set] = Enumerable.Range(0, variants).ToArray();
				}
			}
			return sets;
		}

		/// <summary>
		/// A clue container names its effect after its last '_', e.g. "photo_cardboard3dflip";
		/// ids without a known effect get the default one.
		/// </summary>
		public static Clue.ClueAnimationType GetClueAnimationType(string hoId)
		{
			Clue.ClueAnimationType animationType;
			string suffix = hoId == null ? string.Empty : hoId.Substring(hoId.LastIndexOf('_') + 1);
			if (suffix.Length > 0 && char.IsLetter(suffix[0]) && Enum.TryParse(suffix, true, out animationType))
			{
				return animationType;
			}
			return default(Clue.ClueAnimationType);
		}
	}
}
