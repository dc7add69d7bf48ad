/*
 * Reads a stored envelope of the form {"data": ..., "format_version": n} into an SbsRichData, and
 * escapes strings into quoted literals. The reader accepts either key order and an optional empty
 * "Dictionary" member. TryCreateFromJson tries the data-first pattern, then the version-first one,
 * and returns null when neither matches. Extracted data is unescaped and stripped of its outer
 * quotes, so a data value stored as a JSON string comes back as raw text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Alsanor.Services.Core.Data
{
    public static class SbsDataHelper
    {
        /// <summary>
        /// Marks an unknown format version.
        /// </summary>
        public const int FORMAT_VERSION_NOT_SET = -1;

        /// <summary>
        /// Character class of the control characters, backslash and double quote that StringLiteral
        /// rewrites.
        /// </summary>
        private const string ms_regexEscapes = "[\\a\\b\\f\\n\\r\\t\\v\\\\\"]";

        private static IDictionary<string, string> _stringLiteralConversionMap;

        /// <summary>
        /// The greedy data group runs to the last comma before format_version, so commas inside
        /// nested data stay in data. Empty version digits are allowed.
        /// </summary>
        private static Regex parseJsonRegex = new Regex(
            @"\A\s*{\s*(?:\""Dictionary\""\s*:\s*{\s*}\s*,\s*)?""data""\s*:(?<data>.*),\s*""format_version""\s*:\s*(?<format_version>\d*)\s*(?:\""Dictionary\""\s*:\s*{\s*}\s*,\s*)?}\s*\Z"
        );

        private static Regex parseJsonReverseRegex = new Regex(
            @"\A\s*{\s*(?:\""Dictionary\""\s*:\s*{\s*}\s*,\s*)?""format_version""\s*:(?<format_version>\d*),\s*""data""\s*:\s*(?<data>.*)\s*(?:\""Dictionary\""\s*:\s*{\s*}\s*,\s*)?}\s*\Z"
        );

        private static Regex doubleQuoteBeginning = new Regex(
            @"\A\s*""" 
        );

        private static Regex doubleQuoteEnd = new Regex(
            @"""\s*\Z"
        );

        public static ISbsData TryCreateFromJson(string json)
        {
            ISbsData result = null;
            string parsedData = null;
            int formatVersion = FORMAT_VERSION_NOT_SET;

            var matches = parseJsonRegex.Matches(json);
            // Named groups are numbered in order of appearance, so here data is group 1 and
            // format_version is group 2. The reverse pattern swaps them.
            if (matches.Count == 1 && matches[0].Groups.Count == 3)
            {
                parsedData = NormalizeParsedData(matches[0].Groups[1].Value);
                // On failure TryParse sets formatVersion to 0, so an envelope with empty version
                // digits yields 0 rather than FORMAT_VERSION_NOT_SET.
                int.TryParse(matches[0].Groups[2].Value, out formatVersion);
            }
            else
            {
                matches = parseJsonReverseRegex.Matches(json);
                if (matches.Count == 1 && matches[0].Groups.Count == 3)
                {
                    parsedData = NormalizeParsedData(matches[0].Groups[2].Value);
                    int.TryParse(matches[0].Groups[1].Value, out formatVersion);
                }
            }

            // parsedData is null only when neither pattern matched.
            if (parsedData != null)
            {
                result = new SbsRichData(parsedData, formatVersion);
            }

            return result;
        }

        public static string NormalizeParsedData(string data)
        {
            // Matched text such as "ab\"c" (with quotes) is unescaped to "ab"c" and then loses its
            // outer quotes, giving ab"c. A data object like {"k":1} has no outer quotes and is
            // left as is.
            string result = Regex.Unescape(data);
            result = doubleQuoteBeginning.Replace(result, string.Empty);
            result = doubleQuoteEnd.Replace(result, string.Empty);

            return result;
        }

        public static string ConvertStringToLiteral(string input)
        {
            // The input a"b becomes "a\"b", including the surrounding quotes.
            return string.Format("\"{0}\"", StringLiteral(input));
        }

        private static IDictionary<string, string> StringLiteralConversionMap {
            get {
                // Built on the first lookup.
                if (_stringLiteralConversionMap == null) {
                    CreateStringLiteralConversionMap();
                }
                return _stringLiteralConversionMap;
            }
        }

        public static string StringLiteral(string i_string) {
            // Each matched character is replaced through MatchStringLiteral; a tab becomes a
            // backslash followed by t.
            return Regex.Replace(i_string, ms_regexEscapes, MatchStringLiteral);
        }

        private static string MatchStringLiteral(Match m) {
            string toReturn = m.ToString();
            // A matched character without a map entry is returned unchanged.
            if (StringLiteralConversionMap.ContainsKey(toReturn)) {
                toReturn = StringLiteralConversionMap[toReturn];
            }
            return toReturn;
        }

        private static void CreateStringLiteralConversionMap() {
            _stringLiteralConversionMap = new Dictionary<string, string>();
            _stringLiteralConversionMap.Add("\a", "\\a");
            _stringLiteralConversionMap.Add("\b", "\\b");
            _stringLiteralConversionMap.Add("\f", "\\f");
            _stringLiteralConversionMap.Add("\n", "\\n");
            _stringLiteralConversionMap.Add("\r", "\\r");
            _stringLiteralConversionMap.Add("\t", "\\t");
            _stringLiteralConversionMap.Add("\v", "\\v");
            _stringLiteralConversionMap.Add("\\", "\\\\");
            _stringLiteralConversionMap.Add("\0", "\\0");
            _stringLiteralConversionMap.Add("\"", "\\\"");
        }
    }
}
