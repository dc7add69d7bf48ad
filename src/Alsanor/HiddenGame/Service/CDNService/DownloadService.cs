/*
 * Loads an episode's manifest and downloads the files it lists, caching both on disk. The manifest
 * comes either from the remote server or from the cached local copy, which is also the fallback
 * when the fetch fails. GetFileAsync reads the manifest, so FetchManifest or the local-manifest
 * constructor option has to run first. File requests go into a queue that runs at most four at a
 * time. A JSON map from file name to remote URL lets a cached file be reused only while its
 * recorded URL still matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Promises;
using UnityEngine;
using Alsanor.HiddenGame.Util.Versioning;
using Alsanor.Services.Core.Data;
using Version = Alsanor.HiddenGame.Util.Versioning.Version;

namespace Alsanor.HiddenGame.Service.CDNService
{
	/// <summary>
	/// Downloads and manages cached file access
	/// </summary>
	public class DownloadService
	{
		public const string HOST_SERVER_MANIFEST	= "https://cdn-sbs-manifest.example/assets/{0}";
		public const string HOST_SERVER_ASSETS = "http://cdn-sbs.example/99/assets";

		public const string CACHE_FOLDER_NAME = "assets";
		public const string MANIFEST_FILE_NAME = "manifest.json";
		public const string LOCAL_TO_REMOTE_PATH_FILE_NAME = "localToRemote.json";

		public const string MANIFEST_FILE_PATH_FORMAT = "{0}/Episodes/{1}/{2}/{3}";

		/// <summary>
		/// One queued request; callback receives the local path, or null when the download comes
		/// back empty.
		/// </summary>
		public struct PendingDownload
		{
			public string relativePath;
			public string remotePath;
			public int timeoutInSeconds;
			public Action<string> callback;

			public PendingDownload(string relativePath, string remotePath, int timeoutInSeconds, Action<string> callback)
			{
				this.relativePath = relativePath;
				this.remotePath = remotePath;
				this.timeoutInSeconds = timeoutInSeconds;
				this.callback = callback;
			}
		}

		/// <summary>
		/// Next starts queued requests only while activeDownloads is below this cap.
		/// </summary>
		const int MAX_CONCURRENT_DOWNLOADS = 4;
		int activeDownloads = 0;

		List<PendingDownload> queue = new List<PendingDownload>();

		Manifest _manifest;

		WWWLoader loader;
		string sbsEnvironmentId;

		string assetFormat = null;

		Version version;

		Dictionary<string, string> _localToRemotePathDictionary = null; // the current on disk version of the localToRemote dictionary

		public string EpisodeId { get; set; }

		public Manifest Manifest { get { return _manifest; } }

		public bool UseLocalManifest { get; set; }

		/// <summary>
		/// Both paths are built from LocalRoot, EpisodeId and assetFormat, so changing any of these
		/// points them at a different folder.
		/// </summary>
		private string localManifestPath { get { return string.Format(MANIFEST_FILE_PATH_FORMAT, LocalRoot, EpisodeId, assetFormat, MANIFEST_FILE_NAME); } }
		private string localToRemotePathDictionaryPath { get { return string.Format(MANIFEST_FILE_PATH_FORMAT, LocalRoot, EpisodeId, assetFormat, LOCAL_TO_REMOTE_PATH_FILE_NAME); } }

        string _localRoot = DefaultLocalRoot;

	    public static string DefaultLocalRoot
	    {
	        get { return Application.persistentDataPath + "/" + CACHE_FOLDER_NAME; }
	    }

        public string LocalRoot
        {
            get { return _localRoot; }
            set { _localRoot = value; }
        }

        public DownloadService(string sbsEnvironmentId, string assetFormat, string episodeId, bool useLocalManifest = false)
		{
			this.sbsEnvironmentId = sbsEnvironmentId;
			this.assetFormat = assetFormat;

			loader = new WWWLoader(false);

			UseLocalManifest = useLocalManifest;

			version = Version.Load();
			EpisodeId = episodeId;
			// EpisodeId is set on the line before this one because the map's path depends on it.
			// The map is read from the LocalRoot in effect at construction.
			_localToRemotePathDictionary = LoadLocalToRemotePathDictionary();

			if (useLocalManifest)
			{
				_manifest = GetLocalManifest();
			}
		}

		public static string GetManifestPath(string episodeId, string sbsEnvironmentId, string assetFormat)
		{
			// The environment id is inserted into the manifest host format, and the manifest path
			// is then built under it.
			string hostServerManifest = string.Format(HOST_SERVER_MANIFEST, sbsEnvironmentId); // sbs staging or sbs production
			return string.Format(MANIFEST_FILE_PATH_FORMAT, hostServerManifest, episodeId, assetFormat, MANIFEST_FILE_NAME);
		}

		public Promise<bool> FetchManifest(int timeoutInSeconds)
		{
			return Promise.WithCoroutine<bool>(() => {
				return FetchManifestRoutine(timeoutInSeconds);
			});
		}

		/// <summary>
		/// Polls each frame until the request finishes or timeoutInSeconds of game time passes. The
		/// routine yields true whatever the outcome, so callers must check Manifest for null.
		/// </summary>
		System.Collections.IEnumerator FetchManifestRoutine(int timeoutInSeconds)
		{
			AlsanorDebug.Log("fetching manifest...", EpisodeId);

			if (UseLocalManifest == false)
			{
				string manifestPath = GetManifestPath(EpisodeId, sbsEnvironmentId, assetFormat);

				WWW www = new WWW(manifestPath);

				float startTime = Time.time;

				while (!www.isDone && (Time.time - startTime) < timeoutInSeconds)
				{
					yield return null;
				}

				// A request that timed out is not done, so it takes the same fallback as a request
				// that failed.
				if (www.isDone && www.error == null)
				{
					AlsanorDebug.Log("Manifest fetched.", EpisodeId);

					var json = www.text;
					_manifest = Json.Deserialize<Manifest>(json);
					// Each successful fetch also overwrites the cached copy, so later local loads
					// get this version.
					WriteFileToCache(localManifestPath, Encoding.UTF8.GetBytes(json));
				}
				else
				{
					AlsanorDebug.Log("Couldn't get " + manifestPath);
					_manifest = GetLocalManifest();
				}

				// Errors from disposal are only logged, so the manifest result stands.
				try
				{
					WWWDisposerService.Instance.Dispose(www);
				}
				catch(System.Exception e)
				{
					AlsanorDebug.LogError(e);
				}
			}
			else if (_manifest == null)
			{
				_manifest = GetLocalManifest();
			}

			yield return(true);
		}

		public Manifest GetLocalManifest()
		{
			if (File.Exists(localManifestPath))
			{
				var localJson = File.ReadAllText(localManifestPath);
				AlsanorDebug.Log("Loaded local manifest " + localManifestPath);
				return Json.Deserialize<Manifest>(localJson);
			}
			else
			{
				AlsanorDebug.LogWarning("didn't find " + localManifestPath);
				return null;
			}
		}

		public void GetFileAsync(string relativePath, int timeoutInSeconds, Action<string> callback)
		{
			// The remote URL depends on the app's version number as well as the path.
			string remotePath = Manifest.GetRemoteUrl(relativePath, version.VersionAsNumber);
			queue.Add(new PendingDownload(relativePath, remotePath, timeoutInSeconds, callback));
			Next();
		}

		void GetFromCacheOrDownloadFile(string relativePath, string remotePath, Action<string> callback, int timeoutInSeconds, int numRetries)
		{
			string localPath = GetLocalPath(relativePath);

			string filename = Path.GetFileName(relativePath);

			// Downloads again unless the file exists and its recorded URL matches remotePath,
			// ignoring case. Entries are keyed by file name alone, not by the full relative path.
			if (!_localToRemotePathDictionary.ContainsKey(filename) ||
				!_localToRemotePathDictionary[filename].EqualsIgnoreCase(remotePath) ||
				!File.Exists(localPath))
			{
				loader.LoadBytesAsync(remotePath, timeoutInSeconds, delegate(byte[] bytes)
				{
					if (bytes.Length > 0)
					{
						// The file is written to disk and the map is updated before callback runs.
						WriteVersionedFileToCacheAsync(localPath, remotePath, bytes, callback);
					}
					else
					{
						// An empty download fails every queued request; each of their callbacks
						// and this request's callback get null.
						var dropped = new List<PendingDownload>(queue);
						queue.Clear();
						foreach (var pending in dropped)
						{
							pending.callback(null);
						}
						callback(null);
					}
				});
			}
			else
			{
				// Cache hit: the callback runs at once, with no network request.
				callback(localPath);
			}
		}

		void Next()
		{
			// With the cap of 4 and 6 requests queued, four start now; each completion frees a
			// slot and starts the next one.
			while (queue.Count > 0 && activeDownloads < MAX_CONCURRENT_DOWNLOADS)
			{
				activeDownloads++;
				var download = queue[0];
				queue.RemoveAt(0);
				GetFromCacheOrDownloadFile(download.relativePath, download.remotePath, delegate(string localPath)
				{
					// The slot is freed and the next download started before the caller's callback
					// runs.
					activeDownloads --;
					Next();
					download.callback(localPath);
				}, download.timeoutInSeconds, 0); // directly return if first file fails
			}
		}

		void WriteFileToCache(string path, byte[] bytes)
		{
			var directory = Path.GetDirectoryName(path);
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
			File.WriteAllBytes(path, bytes);
		}

		/// <summary>
		/// The bytes are written inside Promise.WithAction. The map update and callback are queued
		/// on the main thread afterwards, so a map entry is only recorded after its file has been
		/// written.
		/// </summary>
		void WriteVersionedFileToCacheAsync(string path, string remotePath, byte[] bytes, Action<string> callback)
		{
			Promise.WithAction(delegate
			{
				WriteFileToCache (path, bytes);
				return new object ();
			}).QueueOnMainThread(delegate(object result)
			{
				// on complete localToRemote
				UpdateLocalToRemotePathDictionary(path, remotePath);

				if (callback != null)
				{
					callback(path);
				}
			});
		}

		#region versioning

		/// <summary>
		/// The whole map is rewritten to disk on every change. Failures are only logged, which
		/// leaves the in-memory entry in place.
		/// </summary>
		void UpdateLocalToRemotePathDictionary(string localPath, string remotePath)
		{
			try
			{
				_localToRemotePathDictionary[Path.GetFileName(localPath)] = remotePath;
				File.WriteAllText(localToRemotePathDictionaryPath, Json.Serialize(_localToRemotePathDictionary));
			}
			catch(Exception e)
			{
				AlsanorDebug.LogError(e.Message);
			}
		}

		Dictionary<string, string> LoadLocalToRemotePathDictionary()
		{
			// A missing map file gives an empty map, so every file downloads again.
			if (File.Exists(localToRemotePathDictionaryPath))
			{
				return Json.Deserialize<Dictionary<string, string>> (File.ReadAllText(localToRemotePathDictionaryPath));
			}
			else
			{
				return new Dictionary<string, string>();
			}
		}

		#endregion

		#region helpers

		public static string GetRemotePath(string relativePath)
		{
			// Joins the fixed asset host and relativePath with "/", without using the manifest or
			// the version.
			return string.Format("{0}/{1}", HOST_SERVER_ASSETS, relativePath);
		}

		public string GetLocalPath(string relativePath)
		{
			// Plain concatenation with "/", so relativePath should not start with a slash.
			return LocalRoot + "/" + relativePath;
		}

		#endregion
	}
}
