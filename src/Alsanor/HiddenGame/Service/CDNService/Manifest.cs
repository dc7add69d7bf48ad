using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using LitJson;


namespace Alsanor.HiddenGame.Service.CDNService
{
    /// <summary>
    /// Provides a static URI format for the remote content
    /// and a dictionary of files to version entries
    /// </summary>
    public class Manifest: Dictionary<string, List<VersionEntry>>
    {
        /// <summary>
        /// Set at runtime only. It is never read from or written to JSON.
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public string path;

        public Manifest()
        {
        }
        
        /// <summary>
        /// Gets the remote URI for a given file.
        /// The result may be null, if there is no matching entry
        /// </summary>
        /// <param name="path">Path of the file to retrive</param>
        /// <returns>The URI to download the file</returns>
        /// <param name="appVersion">Application version</param>
        public string GetRemoteUrl(string path, int appVersion)
        {
            VersionEntry entry = GetLatestFittingEntry(path, appVersion);
            return entry != null ? entry.url : null;
        }

        /// <summary>
        /// Gets all files available in the manifest
        /// </summary>
        /// <returns>The all files.</returns>
        /// <param name="appVersion">Application version.</param>
        public IEnumerable<VersionEntry> GetAvailableFiles(int appVersion)
        {
            // Lazy: the entries are selected again, and their path set, each time the result is
            // enumerated.
            return Keys.Select(file => GetLatestFittingEntry(file, appVersion)).Where(entry => entry != null);
        }

        /// <summary>
        /// Gets all file names and their URL available in the manifest
        /// </summary>
        /// <returns>The all files.</returns>
        /// <param name="appVersion">Application version.</param>
        public Dictionary<string, string> GetAvailableFilesToRemoteUrls(int appVersion)
        {
            var filesToRemoteUrls = new Dictionary<string, string>();
            foreach (var file in Keys)
            {
                VersionEntry entry = GetLatestFittingEntry(file, appVersion);
                if (entry != null)
                {
                    filesToRemoteUrls[file] = entry.url;
                }
            }

            return filesToRemoteUrls;
        }

        /// <summary>
        /// Gets all remote urls of files available in the manifest
        /// </summary>
        /// <returns>The remote urls</returns>
        /// <param name="appVersion">Application version.</param>
        public IEnumerable<string> GetRemoteUrls(int appVersion)
        {
            return Keys.Select(file => GetRemoteUrl(file, appVersion)).Where(url => url != null);
        }

        /// <summary>
        /// Retrieves the entry for the file that has the highest lowMin entry withing the MinAppVersion
        /// </summary>
        /// <param name="path">Path of the file to retrive</param>
        /// <param name="appVersion">Application version</param>
        /// <returns>A matching Version entry or null</returns>
        public VersionEntry GetLatestFittingEntry(string path, int appVersion)
        {
            if (ContainsKey(path))
            {
                VersionEntry currentEntry = null;
                foreach (var entry in this[path])
                {
                    // Entries needing a newer app are skipped. Among the rest, the highest
                    // MinAppVersion wins and ties go to the higher fileVersion. If both are equal,
                    // the earlier entry stays. e.g. entries (min 0, v3), (min 10, v1), (min 20,
                    // v1) with appVersion 15 give (min 10, v1).
                    if (entry.MinAppVersion <= appVersion)
                    {
                        // Every fitting entry gets the path, not only the one chosen.
                        entry.path = path;
                        if (currentEntry == null)
                        {
                            currentEntry = entry;
                        }
                        else if (currentEntry.MinAppVersion < entry.MinAppVersion ||
                                 (currentEntry.MinAppVersion == entry.MinAppVersion && currentEntry.fileVersion < entry.fileVersion))
                        {
                            currentEntry = entry;
                        }
                    }
                }
                // Can be null even though the key exists. The warning below is only for a missing
                // key.
                return currentEntry;
            }
            AlsanorDebug.LogWarning("couldn't find "+ path +" in the manifest");
            return null;
        }
    }

    public class VersionEntry
    {
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public string path;

        public int fileSize;
        public int fileVersion;
        public string url;
        public Dictionary<string, string> metadata = new Dictionary<string, string>();
        
        private const string MIN_APP_VERSION = "min-app-version";
        /// <summary>
        /// -1 means not read yet. A metadata value of -1 is parsed again on every access.
        /// </summary>
        private int _minAppVersion = -1; //read from metadata at first access

        public VersionEntry()
        {
        }
        
        public string Md5
        {
            get
            {
                var name = Path.GetFileNameWithoutExtension(url);
                // Takes the part of the file name after its last underscore. A name without an
                // underscore is returned whole.
                return name.Substring(name.LastIndexOf("_") + 1);
            }
        }

        public int MinAppVersion
        {
            get
            {
                if (_minAppVersion == -1)
                {
                    if (metadata.ContainsKey(MIN_APP_VERSION))
                    {
                        // A non-numeric value makes int.Parse throw on every access, because the
                        // cached value stays -1.
                        _minAppVersion = int.Parse(metadata[MIN_APP_VERSION]);
                    }
                    else
                    {
                        _minAppVersion = 0;
                    }
                }
                return _minAppVersion;
            }
        }

        public override string ToString()
        {
            // The placeholders are indexed, so url is {2} even though it is the third argument.
            return
                string.Format(
                        "[VersionEntry: url={2}, fileSize={0}, fileVersion={1}, MinAppVersion={3}]",
                        fileSize,
                        fileVersion,
                        url,
                        MinAppVersion
                    );
        }
    }
}
