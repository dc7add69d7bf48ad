/*
 * Keeps one episode's asset files on disk in step with a remote manifest and downloads the files
 * that are stale. A manifest must be fetched or read from disk first, because DownloadFileAsync
 * and NeedToDownloadFile call methods on it. Each file is checked against a saved map from file
 * name to the remote URL it was last fetched from, and against the manifest's file size. Stale
 * files are queued, and Next runs at most three transfers at once. Each transfer may retry on the
 * fallback host, then writes the bytes to the cache and records the URL. Dispose stops new
 * transfers from starting.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Utilities;
using Alsanor.Services.ErrorAnalytics;
using Log = Alsanor.Services.ErrorAnalytics.Log;
using Alsanor.HiddenGame.Service.Configuration;
using Version = Alsanor.HiddenGame.Util.Versioning.Version;

namespace Alsanor.HiddenGame.Service.CDNService
{
    public class DownloadHelper
    {
        /// <summary>
        /// One queued request. It holds the resolved remote URL and timeout, the progress callback
        /// passed to the loader, and the completion and error callbacks that Next invokes once the
        /// transfer settles.
        /// </summary>
        public struct PendingDownload
        {
            public string relativePath;
            public string remotePath;
            public int timeoutInSeconds;

            public Action<string> callback;
            public Action<float> progress;
            public Action<Exception> error;

            public PendingDownload(
                string relativePath, string remotePath, int timeoutInSeconds, Action<float> progress, Action<string> callback,
                Action<Exception> error)
            {
                this.relativePath = relativePath;
                this.remotePath = remotePath;
                this.timeoutInSeconds = timeoutInSeconds;
                this.callback = callback;
                this.progress = progress;
                this.error = error;
            }
        }

        /// <summary>
        /// Format string whose {0} GetManifestPath fills with the environment id, after it has been
        /// passed through Constants.SbsConstants.Server.
        /// </summary>
        private static readonly string HOST_SERVER_MANIFEST = Constants.SbsConstants.Server("https://cdn-manifest.example/assets/{0}");
        /// <summary>
        /// Only the host of this URI can change (in the constructor); its scheme and path are
        /// always kept.
        /// </summary>
        private static readonly Uri DEFAULT_ASSETS_URI = new Uri("http://cdn-assets.example/99/assets");
        
        /// <summary>
        /// CACHE_FOLDER_NAME is a const, so it already has its value when this static initializer
        /// runs, even though it is declared below.
        /// </summary>
        public static readonly string LocalRoot = Application.persistentDataPath + "/" + CACHE_FOLDER_NAME;

        private const string CACHE_FOLDER_NAME = "assets";
        private const string MANIFEST_FILE_NAME = "manifest.json";
        private const string LOCAL_TO_REMOTE_PATH_FILE_NAME = "localToRemote.json";
        /// <summary>
        /// Layout root/Episodes/episode/format/file, shared by the local manifest, the
        /// local-to-remote map and the remote manifest URL; for example root "R/assets", episode
        /// "E1" and format "F" give "R/assets/Episodes/E1/F/manifest.json".
        /// </summary>
        private const string MANIFEST_FILE_PATH_FORMAT = "{0}/Episodes/{1}/{2}/{3}";
        /// <summary>
        /// Requests beyond this many wait in the queue in arrival order.
        /// </summary>
        private const int MAX_CONCURRENT_DOWNLOADS = 3;

        private string EpisodeId { get; set; }

        private Uri serverAssetsUri;
        private GenericConfigurationManager.CdnConfig cdnConfig;
        
        private WWWLoader loader;
        /// <summary>
        /// Null until FetchManifest or GetLocalManifest succeeds; the download methods dereference
        /// it without a check.
        /// </summary>
        private Manifest manifest;

        private string sbsEnvironmentId;
        private string assetFormat;
        
        private Version version;

        /// <summary>
        /// Incremented in Next when a transfer starts and decremented in its completion handlers,
        /// which QueueOnMainThread runs on the main thread.
        /// </summary>
        private int activeDownloads;
        private List<PendingDownload> queue = new List<PendingDownload>();

        public bool IsStopped { get; private set; }
        
        public DownloadHelper(string sbsEnvironmentId, string assetFormat, string episodeId, GenericConfigurationManager.CdnConfig cdnConfig)
        {
            this.sbsEnvironmentId = sbsEnvironmentId;
            this.assetFormat = assetFormat;

            loader = new WWWLoader(false);
            version = Version.Load();

            EpisodeId = episodeId;
            // When alwaysFallbackCdn is false the host stays the same, so serverAssetsUri equals
            // the default URI; GetRemotePath is its only reader.
            serverAssetsUri = new UriBuilder(DEFAULT_ASSETS_URI)
            {
                Host = cdnConfig.alwaysFallbackCdn ? cdnConfig.fallbackHost : DEFAULT_ASSETS_URI.Host
            }.Uri;
            
            this.cdnConfig = cdnConfig;
            // A missing or unreadable map file gives an empty map, so every file then counts as
            // needing a download.
            _localToRemotePathDictionary = LoadLocalToRemotePathDictionary();
        }

        /// <summary>
        /// Unstarted requests are dropped without calling their callbacks; transfers already
        /// running still finish and report, but Next then starts nothing more.
        /// </summary>
        public void Dispose()
        {
            IsStopped = true;
            queue.Clear();
        }

        private string LocalManifestPath
        {
            get { return string.Format(MANIFEST_FILE_PATH_FORMAT, LocalRoot, EpisodeId, assetFormat, MANIFEST_FILE_NAME); }
        }

        /// <summary>
        /// Static, so the remote manifest URL can be built without an instance.
        /// </summary>
        public static string GetManifestPath(string episodeId, string sbsEnvironmentId, string assetFormat)
        {
            var hostUrl = string.Format(HOST_SERVER_MANIFEST, sbsEnvironmentId);
            return string.Format(MANIFEST_FILE_PATH_FORMAT, hostUrl, episodeId, assetFormat, MANIFEST_FILE_NAME);
        }

        /// <summary>
        /// Fetches the manifest from the server and falls back to the local manifest on failure,
        /// or reads the local manifest directly.
        /// </summary>
        /// <param name="useLocalManifest">Whether to skip the download and read the local manifest.</param>
        /// <returns>A promise of a manifest</returns>
        public Promises.Promise<Manifest> FetchManifest(bool useLocalManifest = false)
        {
            // Any failure in the download, the parsing or the write is rescued by reading the
            // local copy, which itself throws if there is no usable copy.
            if (!useLocalManifest)
            {
                string remotePath = GetManifestPath(EpisodeId, sbsEnvironmentId, assetFormat);
                // The timeout is chosen by whether a non-empty local manifest exists to fall back
                // on.
                float timeoutInSeconds = LocalManifestAvailable ? cdnConfig.manifestTimeoutIfLocallyAvailable : cdnConfig.manifestTimeout;
                return Promises.Promise.WithCoroutine<byte[]>(() => loader.LoadBytesCoroutine(remotePath, timeoutInSeconds))
                .Then(WriteAndSetManifest)
                    .Rescue((ex) => {
                        return GetLocalManifest();
                    });
            }
            else
            {
                // No network access: the promise resolves with the cached or on-disk manifest, or
                // rejects with GetLocalManifest's exception.
                return Promises.Promise.WithAction(GetLocalManifest);
            }
        }

        /// <summary>
        /// The field is set before the file write. If the write throws, the Rescue in FetchManifest
        /// calls GetLocalManifest, which returns this already-set field, so the fresh manifest is
        /// still delivered.
        /// </summary>
        private Manifest WriteAndSetManifest(byte[] bytes)
        {
            var jsonStr = System.Text.Encoding.UTF8.GetString(bytes);
            manifest = Json.Deserialize<Manifest>(jsonStr);
            // The raw server bytes are stored rather than re-serialized, so the disk copy matches
            // the download exactly.
            WriteBytesToFile(LocalManifestPath, bytes);
            return manifest;
        }

        /// <summary>
        /// Returns the in-memory manifest once one is loaded. A missing or zero-length file throws
        /// LocalManifestMissingException with the episode id as its message. A file that fails to
        /// read or parse is deleted before the rethrow, so the next call reports it as missing.
        /// </summary>
        public Manifest GetLocalManifest()
        {
            if (manifest == null)
            {
                if (!LocalManifestAvailable)
                {
                    throw new LocalManifestMissingException(EpisodeId);
                }

                try
                {
                    var file = RetryIO.ReadAllText(LocalManifestPath);
                    manifest = Json.Deserialize<Manifest>(file);
                } catch (Exception ex)
                {
                    RetryIO.DeleteFile(LocalManifestPath);
                    throw ex;
                }
            }
            return manifest;
        }

        public class LocalManifestMissingException : Exception
        {
            public LocalManifestMissingException(string message) : base(message) { }
        }

        private bool LocalManifestAvailable
        {
            get { return RetryIO.FileExists(LocalManifestPath) && RetryIO.LengthOfFile(LocalManifestPath) > 0; }
        }

        /// <summary>
        /// When the file is current, completion runs at once with the local path and progress is
        /// never called; otherwise the request is queued and its callbacks run later from Next.
        /// </summary>
        public void DownloadFileAsync(string relativePath, int timeoutInSeconds, Action<float> progress, Action<string> completion, Action<Exception> error)
        {
            string remotePath = manifest.GetRemoteUrl(relativePath, this.version.VersionAsNumber);

            if (NeedToDownloadFile(relativePath))
            {
                queue.Add(new PendingDownload(relativePath, remotePath, timeoutInSeconds, progress, completion, error));
                Next();
            }
            else
            {
                completion(GetLocalPath(relativePath));
            }
        }

        /// <summary>
        /// Loads the bytes with progress reporting, may retry on the fallback host, then writes the
        /// file and records the manifest URL. After Dispose a write error becomes an empty path.
        /// The last step clears Unity's cache for the file. The recorded URL is the manifest's even
        /// after a fallback retry, because RescueLoadOperation changes only its own copy of
        /// remotePath.
        /// </summary>
        private Promises.Promise<string> DownloadFile(string relativePath, string remotePath, int timeoutInSeconds, Action<float> progress)
        {
            return Promises.Promise.WithCoroutine<byte[]>(() => loader.LoadBytesCoroutine(remotePath, timeoutInSeconds, progress))
                .RescueCoroutine((ex) =>
                    RescueLoadOperation(ex, remotePath, timeoutInSeconds))
                .Then((bytes) => WriteVersionedFileToCacheAsync(GetLocalPath(relativePath), remotePath, bytes))
                .Rescue(RescueWriteOperation)
                .ThenCoroutine<string>(CheckCachingAndBackupFlag);
        }
        
        /// <summary>
        /// True when the file name has no record, its recorded URL differs ignoring case, the local
        /// file is missing, or the manifest's size is known and differs. For example, a manifest
        /// now naming "..._v2" while the map holds "..._v1" gives true. Records are keyed by file
        /// name alone, so equal names in different folders share one entry.
        /// </summary>
        public bool NeedToDownloadFile(string relativePath)
        {
            string remotePath = manifest.GetRemoteUrl(relativePath, this.version.VersionAsNumber);
            VersionEntry versionEntry = GetVersionEntry(relativePath, remotePath);

            string localPath = GetLocalPath(relativePath);
            string filename = Path.GetFileName(relativePath);
            bool shouldUpdate = (!_localToRemotePathDictionary.ContainsKey(filename) ||
                    !_localToRemotePathDictionary[filename].EqualsIgnoreCase(remotePath)
                 || !RetryIO.FileExists(localPath)
                 || SizeDiffers(localPath, versionEntry));

            return shouldUpdate;
        }

        /// <summary>
        /// A retry happens only for a WWWException with fallbackWhenTimeout set and a host other
        /// than the fallback host. It uses the fallback host and has no progress callback. Any
        /// other failure is rethrown to the request's error callback.
        /// </summary>
        private System.Collections.IEnumerator RescueLoadOperation(Exception ex, string remotePath, int timeoutInSeconds) {
            if (ex is WWWException) {
                Uri parsedUri = new Uri(remotePath);
                if (parsedUri.Host != cdnConfig.fallbackHost && cdnConfig.fallbackWhenTimeout) {
                    remotePath = new UriBuilder(remotePath) { Host = cdnConfig.fallbackHost }.Uri.ToString();
                    return loader.LoadBytesCoroutine(remotePath, timeoutInSeconds);
                }
            }
            throw ex;
        }

        private bool SizeDiffers(string localPath, VersionEntry versionEntry)
        {
            // With no matching entry, or a size of zero, the size check is skipped.
            if (versionEntry != null && versionEntry.fileSize > 0)
            {
                long localSize = RetryIO.LengthOfFile(localPath);
                if (localSize != versionEntry.fileSize)
                {
                    Log.Warning("[DownloadHelper] FileSize differs.", null,
                        new Dictionary<string, object>() {{"Expected Size", versionEntry.fileSize}, {"Local Size", localSize}});
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches url by exact, case-sensitive equality, unlike the case-insensitive map
        /// comparison in NeedToDownloadFile.
        /// </summary>
        private VersionEntry GetVersionEntry(string relativePath, string remotePath)
        {
            List<VersionEntry> l = manifest[relativePath];
            for (int i = 0; i < l.Count; i++)
	        {
	            if (l[i].url == remotePath)
	            {
	                return l[i];
	            }
	        }
	        return null;
        }

        /// <summary>
        /// Starts queued requests first-in first-out until the cap is reached. Each completion
        /// frees a slot and calls Next again, so the queue drains without any polling.
        /// </summary>
        private void Next()
        {
            while (queue.Count > 0 && activeDownloads < MAX_CONCURRENT_DOWNLOADS && !IsStopped)
            {
                this.activeDownloads++;

                // A fresh local in each loop pass, so each pair of handlers captures its own
                // request.
                PendingDownload current = queue[0];
                queue.RemoveAt(0);
                
                DownloadFile(current.relativePath, current.remotePath, current.timeoutInSeconds, current.progress)
                    .QueueOnMainThread(
                        (file) => {
                            // The slot is freed before the callback runs, so a DownloadFileAsync
                            // call made inside the callback can start at once.
                            activeDownloads--;
                            current.callback(file);
                            Next();
                        },
                        (error) => {
                            activeDownloads--;
                            current.error(error);
                            Next();
                        }
                    );
            }
        }

        /// <summary>
        /// On the main thread a failure is logged with the path, the partial file is deleted and
        /// the error is rethrown. Off the main thread the whole write is redone on the main thread
        /// and awaited, so a failing write is attempted twice before its error surfaces.
        /// </summary>
        private void WriteBytesToFile(string path, byte[] bytes)
        {
            var directoryPath = Path.GetDirectoryName(path);
            try
            {
                RetryIO.CreateDirectory(directoryPath);
                RetryIO.WriteAllBytes(path, bytes);
            }
            catch (Exception ex)
            {
                if (Promises.MainThreadDispatcher.OnMainThread)
                {
                    Log.Error(ex, null, new Dictionary<string, object>()
                    {
                        {"path", path}
                    });
                    RetryIO.DeleteFile(path);
                    throw ex;
                }
                else
                {
                    Promises.MainThreadDispatcher.Dispatch(() => WriteBytesToFile(path, bytes)).AwaitAndThrowErrorIfHappened();
                }
            }
        }

        /// <summary>
        /// The URL is recorded only after the write succeeds, so a failed write leaves the file
        /// counted as stale.
        /// </summary>
        private string WriteVersionedFileToCacheAsync(string path, string remotePath, byte[] bytes)
        {
            WriteBytesToFile(path, bytes);
            UpdateLocalToRemotePathDictionary(path, remotePath);
            
            return path;
        }

        /// <summary>
        /// Only after Dispose is a write error turned into an empty path; otherwise it propagates
        /// to the error callback.
        /// </summary>
        private string RescueWriteOperation(Exception ex)
        {
            if (IsStopped)
            {
                return string.Empty;
            }

            throw ex;
        }

        /// <summary>
        /// Clears Unity's whole cache when it holds this file's URL at version 0, then yields the
        /// path so the promise resolves with it.
        /// </summary>
        private System.Collections.IEnumerator CheckCachingAndBackupFlag(string path)
        {
            if (RetryIO.FileExists(path) && Caching.IsVersionCached("file://" + path, 0))
            {
                Caching.CleanCache();
            }

            yield return path;
        }

        private string LocalToRemotePathDictionaryPath
        {
            get { return string.Format(MANIFEST_FILE_PATH_FORMAT, LocalRoot, EpisodeId, assetFormat, LOCAL_TO_REMOTE_PATH_FILE_NAME); }
        }
        
        /// <summary>
        /// Locked because the write chain may run off the main thread. The whole map is rewritten
        /// to disk on every update.
        /// </summary>
        private void UpdateLocalToRemotePathDictionary(string localPath, string remotePath)
        {
            lock (_localToRemotePathDictionary)
            {
                _localToRemotePathDictionary[Path.GetFileName(localPath)] = remotePath;
                var str = Json.Serialize(_localToRemotePathDictionary);
                WriteBytesToFile(LocalToRemotePathDictionaryPath, System.Text.Encoding.Default.GetBytes(str));
            }
        }

        private Dictionary<string, string> _localToRemotePathDictionary;

        /// <summary>
        /// Read errors are logged and give an empty map rather than a failure.
        /// </summary>
        private Dictionary<string, string> LoadLocalToRemotePathDictionary()
        {
            Dictionary<string, string> localToRemotePath = null;

            if (RetryIO.FileExists(LocalToRemotePathDictionaryPath))
            {
                try
                {
                    var file = RetryIO.ReadAllText(LocalToRemotePathDictionaryPath);
                    localToRemotePath = Json.Deserialize<Dictionary<string, string>>(file);
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                }
            }
            return localToRemotePath ?? new Dictionary<string, string>();
        }

        // PUBLIC HELPERS
        public string GetRemotePath(string relativePath)
        {
            // Built from serverAssetsUri rather than the manifest, so it can differ from the URL
            // that downloads actually use.
            return string.Format("{0}/{1}", serverAssetsUri.ToString(), relativePath);
        }

        public string GetLocalPath(string relativePath)
        {
            return LocalRoot + "/" + relativePath;
        }
    }
}
