using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Service.CDNService;

namespace Alsanor.HiddenGame.Model.Localization
{
    /// <summary>
    /// Texts of the current language: the general ones shipped in Resources and those of the
    /// current episode, which come with the episode's content. Each file is one JSON object of
    /// key to text; keys are matched ignoring case, and episode keys start with the episode id.
    /// </summary>
    public static class Localization
    {
        private static readonly StringComparer KeyComparer = StringComparer.OrdinalIgnoreCase;

        private static AlsanorSystemLanguage _language = AlsanorSystemLanguage.English;
        private static Dictionary<string, string> _generalDict;
        private static Dictionary<string, string> _episodeDict = new Dictionary<string, string>(KeyComparer);
        private static string _episodeId;

        /// <summary>
        /// Setting another language reloads the general texts and those of the loaded episode.
        /// </summary>
        public static AlsanorSystemLanguage Language
        {
            get { return _language; }
            set
            {
                if (_language == value && _generalDict != null)
                {
                    return;
                }
                _language = value;
                LoadGeneral();
                if (_episodeId != null)
                {
                    LoadEpisode(_episodeId);
                }
            }
        }

        /// <summary>
        /// The text of the key, or the key itself when no text exists for it. Keys built from ids
        /// of mixed case are lower-cased first when forceLowerCase is set.
        /// </summary>
        public static string GetText(string key, bool forceLowerCase = false)
        {
            if (key == null)
            {
                return null;
            }
            if (forceLowerCase)
            {
                key = key.ToLowerInvariant();
            }
            string text;
            if (_episodeDict.TryGetValue(key, out text) || GeneralDict.TryGetValue(key, out text))
            {
                return text;
            }
            return key;
        }

        /// <summary>
        /// The text of the key with {0}, {1}, ... filled in the current language's culture. A text
        /// that does not fit the arguments is returned unformatted.
        /// </summary>
        public static string GetFormattedText(string key, params object[] args)
        {
            string text = GetText(key);
            if (args == null || args.Length == 0)
            {
                return text;
            }
            try
            {
                return string.Format(GetCultureInfo(), text, args);
            }
            catch (FormatException)
            {
                AlsanorDebug.LogWarning("Localization does not fit its arguments", key, text);
                return text;
            }
        }

        /// <summary>
        /// Dialogue lines carry their highlighting as rich-text color tags, so they are returned as
        /// stored.
        /// </summary>
        public static string GetColoredText(string key)
        {
            return GetText(key);
        }

        public static CultureInfo GetCultureInfo()
        {
            string name;
            switch (_language)
            {
                case AlsanorSystemLanguage.Chinese:
                    name = "zh-TW";
                    break;
                case AlsanorSystemLanguage.SimplifiedChinese:
                    name = "zh-CN";
                    break;
                case AlsanorSystemLanguage.Japanese:
                    name = "ja";
                    break;
                case AlsanorSystemLanguage.Norwegian:
                    name = "nb";
                    break;
                default:
                    name = _language.ToIsoCode();
                    break;
            }
            try
            {
                return CultureInfo.GetCultureInfo(name);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.InvariantCulture;
            }
        }

        public static IEnumerable<string> GetKeys()
        {
            return GeneralDict.Keys.Concat(_episodeDict.Keys).Distinct(KeyComparer).ToList();
        }

        /// <summary>
        /// Reads Resources/Localization/Localization_{language}, English when the language has no file.
        /// </summary>
        public static void LoadGeneral()
        {
            var textAsset = Resources.Load<TextAsset>(DataConstants.GetGeneralLocalizationResourceUrl(_language.ToIsoCode()));
            if (textAsset == null)
            {
                AlsanorDebug.LogWarning("No general localization for " + _language);
                textAsset = Resources.Load<TextAsset>(DataConstants.GetGeneralLocalizationResourceUrl(AlsanorSystemLanguage.English.ToIsoCode()));
            }
            SetGeneralDict(textAsset != null ? Parse(textAsset.text) : null);
        }

        /// <summary>
        /// Reads the episode's localization file of the current language from the streaming assets
        /// for a bundled episode, otherwise from the downloaded content. Without a file the episode
        /// has no texts of its own.
        /// </summary>
        public static void LoadEpisode(string episodeId)
        {
            _episodeId = episodeId;
            string root = GameConstants.IsBundledEpisode(episodeId) ? Application.streamingAssetsPath : DownloadHelper.LocalRoot;
            string path = Path.Combine(root, DataConstants.GetEpisodeLocalizationUrl(episodeId, _language.ToIsoCode()));
            Dictionary<string, string> dict = null;
            try
            {
                dict = Parse(File.ReadAllText(path));
            }
            catch (Exception e)
            {
                AlsanorDebug.LogWarning("No episode localization", path, e.Message);
            }
            SetEpisodeDict(dict);
        }

        public static void SetGeneralDict(Dictionary<string, string> dict)
        {
            _generalDict = new Dictionary<string, string>(dict ?? new Dictionary<string, string>(), KeyComparer);
        }

        public static void SetEpisodeDict(Dictionary<string, string> dict)
        {
            _episodeDict = new Dictionary<string, string>(dict ?? new Dictionary<string, string>(), KeyComparer);
        }

        /// <summary>
        /// Loaded on first use, so texts are there even before anything set the language.
        /// </summary>
        private static Dictionary<string, string> GeneralDict
        {
            get
            {
                if (_generalDict == null)
                {
                    LoadGeneral();
                }
                return _generalDict;
            }
        }

        private static Dictionary<string, string> Parse(string json)
        {
            return JsonMapper.ToObject<Dictionary<string, string>>(json);
        }
    }
}
