/*
 * Writes and reads the small JSON object kept beside stored data. Serialize builds the text by
 * hand with invariant formatting and leaves out the signature key while Signature is null.
 * TryCreateFromString parses the text through SbsDictionary and returns null instead of throwing.
 */
using System;
using System.Globalization;

namespace Alsanor.Services.Core.Data
{
    /// <summary>
    /// What is stored beside the data: its format version and, in signed storage, its signature.
    /// Serialized as {"format_version":2,"signature":"..."}.
    /// </summary>
    public class SbsMetaData
    {
        private const string KEY_FORMAT_VERSION = "format_version";
        private const string KEY_SIGNATURE = "signature";

        public SbsMetaData(int formatVersion)
        {
            FormatVersion = formatVersion;
        }

        public int FormatVersion { get; set; }
        public string Signature { get; set; }

        public string Serialize()
        {
            if (Signature == null)
            {
                // Doubled braces are literal braces in string.Format: version 2 with no signature
                // gives {"format_version":2}.
                return string.Format(CultureInfo.InvariantCulture, "{{\"{0}\":{1}}}", KEY_FORMAT_VERSION, FormatVersion);
            }
            // The version is written as a bare number, while the signature passes through
            // SbsDataHelper.ConvertStringToLiteral.
            return string.Format(CultureInfo.InvariantCulture, "{{\"{0}\":{1},\"{2}\":{3}}}",
                KEY_FORMAT_VERSION, FormatVersion, KEY_SIGNATURE, SbsDataHelper.ConvertStringToLiteral(Signature));
        }

        /// <summary>
        /// Null when the text is not a meta data object.
        /// </summary>
        public static SbsMetaData TryCreateFromString(string serialized)
        {
            if (string.IsNullOrEmpty(serialized))
            {
                return null;
            }
            try
            {
                SbsDictionary dictionary = new SbsDictionary(serialized);
                // format_version is the only required key; signature is optional.
                if (!dictionary.HasKey(KEY_FORMAT_VERSION))
                {
                    return null;
                }
                SbsMetaData metaData = new SbsMetaData(dictionary.GetInt(KEY_FORMAT_VERSION));
                if (dictionary.HasKey(KEY_SIGNATURE))
                {
                    metaData.Signature = dictionary.GetString(KEY_SIGNATURE);
                }
                return metaData;
            }
            catch (Exception)
            {
                // Any exception while parsing the text or reading the keys also gives null.
                return null;
            }
        }
    }
}
