using System;
using System.Collections.Generic;
using System.Globalization;

namespace Alsanor.HiddenGame.Util {
	public static class CurrencyTools {

		/// Dictionaries for solving issues where currency code is not standard and amount is to be displayed in a different format.

		private static readonly Dictionary<string, Func<float, string>> REPLACEMENTS = new Dictionary<string, Func<float, string>>(StringComparer.OrdinalIgnoreCase) {
			{
				"INR"
				,
				(amount) => string.Format("Rs {0}", amount.ToString("0.00"))

			}
		};

		/// <summary>
		/// A null or unmatched code falls back to two decimals with no symbol, e.g. 4.5 gives
		/// "4.50" using the current culture's separator.
		/// </summary>
		public static string FormatCurrency(this float amount, string currencyCode) {
			// General case
			if (currencyCode != null) {
				// Currency code has a custom function to display better value.
				if (REPLACEMENTS.ContainsKey(currencyCode))
					return REPLACEMENTS[currencyCode](amount);

				// Use system's language key to set a format.
				CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);

				// The first specific culture whose region uses this currency wins, so currencies
				// shared by several regions take the first listed culture's format.
				for (int i = 0; i < cultures.Length; ++i)
					try {
						// Cultures whose LCID cannot build a RegionInfo throw and are skipped by
						// the empty catch.
						RegionInfo regionInfo = new RegionInfo(cultures[i].LCID);

						if (regionInfo.ISOCurrencySymbol.ToUpper() == currencyCode.ToUpper()) {
							AlsanorDebug.LogWarning(String.Format(cultures[i], "{0:C}", amount));
							return String.Format(cultures[i], "{0:C}", amount);
						}
					} catch {
					}
			}

			// Ultimate fall back.
			return amount.ToString("0.00");
		}

	}

}
