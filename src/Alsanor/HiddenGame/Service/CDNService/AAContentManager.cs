/*
 * Downloads and deletes per-episode content files under DownloadHelper.LocalRoot. UpdateEpisode
 * fetches an episode's manifest, keeps the files the caller wants and the helper still needs, and
 * downloads each one. pendingFiles records the bytes received per file, and pendingCallbacks holds
 * everyone waiting on that episode. The progress, success and failure handlers update those
 * counts, raise ProgressUpdated with the bytes left and call CheckForDownloadCompletion. That
 * method invokes and clears all waiting callbacks once nothing is left or any step fails. The
 * delete methods remove chosen files or whole episode folders and prune directories left empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Service.CDNService;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Util;
using Alsanor.HiddenGame.Util.Versioning;
using Alsanor.Services.ErrorAnalytics;
using Alsanor.Services.Utilities;
using Promises;
using UnityEngine;

namespace Alsanor.HiddenGame.Service.CDNService
{
	public class AAContentManager
	{
		/// <summary>
		/// Maps each episode's files to the bytes counted as received so far. An entry lives from
		/// the manifest step until the callbacks fire.
		/// </summary>
		private Dictionary<string, Dictionary<VersionEntry, int>> pendingFiles = new Dictionary<string, Dictionary<VersionEntry, int>>();
		/// <summary>
		/// Holds the callbacks waiting on each episode. More than one entry means a download for
		/// that episode is already running.
		/// </summary>
		private Dictionary<string, List<Action<string, bool>>> pendingCallbacks = new Dictionary<string, List<Action<string, bool>>>();

		public event Action<string, int> ProgressUpdated;

		private string sbsEnvironmentId;
		private string assetFormat;
		private int versionAsNumber;

		[Inject]
		public GenericConfigurationManager GenericConfigurationManager { get; set; }

		[Inject]
		public GameSettings GameSettings { get; set; }

		[Inject]
		public ShowDiskErrorPopUpSignal ShowDiskErrorPopUpSignal { get; set; }

		/// <summary>
		/// Wifi alone is enough, while any other connection also needs AllowMobileDownloads;
		/// &amp;&amp; binds before ||.
		/// </summary>
		public bool CanDownload {
			get {
				return HasWifi || HasConnection && GameSettings.AllowMobileDownloads;
			}
		}

		public bool HasWifi {
			get {
				return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
			}
		}

		public static bool HasConnection {
			get {
				return Application.internetReachability != NetworkReachability.NotReachable;
			}
		}

		public AAContentManager (string sbsEnvironmentId, string assetFormat)
		{
			this.assetFormat = assetFormat;

			this.sbsEnvironmentId = sbsEnvironmentId;
			versionAsNumber = Alsanor.HiddenGame.Util.Versioning.Version.Load ().VersionAsNumber;
		}

		public bool IsCutsceneAvailable (string episodeId, string cutsceneId)
		{

			// Bundled episodes count as available without checking the file system.
			if (GameConstants.IsBundledEpisode (episodeId)) {
				return true;
			}

			string checkPath = GetCutscenePath (episodeId, cutsceneId);
			checkPath = checkPath.Replace ("file://", string.Empty);
			return RetryIO.FileExists (checkPath);
		}

		public string GetCutscenePath (string episodeId, string cutsceneId)
		{
			string path = DataConstants.GetCutsceneFile (episodeId, cutsceneId);
			bool isBundled = GameConstants.IsBundledEpisode (episodeId);
			// Only bundled episodes on Android resolve under streaming assets. Bundled episodes on
			// other platforms, and every downloaded episode, resolve under the local download
			// root.
			if (isBundled && Application.platform == RuntimePlatform.Android) {
				path = Application.streamingAssetsPath + "/" + path;
			} else {
				path = DownloadHelper.LocalRoot + "/" + path;
			}
			return path;
		}

		public void UpdateEpisode (string episodeId, bool foreground, Func<string, string, bool> shouldDownload, Action<string, bool> callback)
		{
			AlsanorDebug.Trace ("UpdateEpisode", episodeId);
			AddCallback (episodeId, callback);
			// The callback is registered first, so a count above one means an earlier call started
			// this download. This call only waits and reports current progress.
			if (pendingCallbacks [episodeId].Count > 1) {
				ErrorAnalytics.AddBreadcrumb (string.Format ("Waiting on already running download of episode {0}. Needs to still download: {1}. Total bytes: {2}", episodeId, AlsanorDebug.EnumerableToString (GetFilesLeftForEpisode (episodeId)), GetBytesLeftForEpisode (episodeId)));
				SendProgressUpdated (episodeId);
				return;
			}

			ErrorAnalytics.AddBreadcrumb ("Initiated new download of episode " + episodeId);

			var dls = new DownloadHelper (sbsEnvironmentId,assetFormat, episodeId, GenericConfigurationManager.Cdn);
			// Passes true when downloading is not currently allowed by connection and settings.
			Promise<Manifest> promise = dls.FetchManifest (!CanDownload);
			promise.QueueOnMainThread ((manifest) => {
				// Keeps files the caller accepts and the helper still needs. The Where is lazy, so
				// both filters run again when the foreach below enumerates it.
				var filesToDownload = manifest.GetAvailableFiles (versionAsNumber)
				.Where (f => shouldDownload (episodeId, f.path) && dls.NeedToDownloadFile (f.path));
				AddPendingFiles (episodeId, filesToDownload);

				SendProgressUpdated (episodeId);
				// Runs before any download starts. With zero bytes left, for example when nothing
				// is needed, the waiters are told of success at once and the loop is skipped.
				bool aborted = CheckForDownloadCompletion (episodeId, true, dls);
				if (!aborted) {
					foreach (var currentFile in filesToDownload) {
						VersionEntry fn = currentFile;
						// Foreground requests use the front progress timeout and background
						// requests the background one.
						dls.DownloadFileAsync (currentFile.path, foreground
							? GenericConfigurationManager.Cdn.progressTimeoutFront
							: GenericConfigurationManager.Cdn.progressTimeoutBackground, 
							(float normalizedProgress) => {
								HandleProgressUpdate (episodeId, fn, normalizedProgress, dls);
							}, (string savePath) => {
								HandleDownloadSuccess (episodeId, fn, dls);
							}, (Exception ex) => {
								HandleDownloadFailed (ex, episodeId, fn.path, dls);
							});
					}
				}
			}, error => {
				// A failed manifest fetch aborts the episode and reports failure to every waiter.
				CheckForDownloadCompletion (episodeId, false, dls, "manifest for " + episodeId);
			}, null);
		}

		private void AddPendingFiles (string episodeId, IEnumerable<VersionEntry> files)
		{
			// Replaces any earlier record for the episode, so every count restarts at zero.
			pendingFiles [episodeId] = new Dictionary<VersionEntry, int> ();
			foreach (var file in files) {
				pendingFiles [episodeId] [file] = 0;
			}
		}

		private void HandleProgressUpdate (string episodeId, VersionEntry file, float normalizedProgress, DownloadHelper dls)
		{
			// Bytes received is estimated from the file size; e.g. a 2000-byte file at 0.25 counts
			// 500. Nothing is recorded if the episode entry was already removed by a finished or
			// aborted download.
			if (pendingFiles.ContainsKey (episodeId)) {
				pendingFiles [episodeId] [file] = (int)(file.fileSize * normalizedProgress);
			}
			// No event is raised once the helper reports it has stopped.
			if (!dls.IsStopped) {
				SendProgressUpdated (episodeId);
			}
		}

		private void HandleDownloadSuccess (string episodeId, VersionEntry file, DownloadHelper dls)
		{
			if (pendingFiles.ContainsKey (episodeId)) {
				// Counts the file as fully received, so it adds nothing to the bytes left.
				pendingFiles [episodeId] [file] = file.fileSize;
			}

			SendProgressUpdated (episodeId);
			CheckForDownloadCompletion (episodeId, true, dls);
		}

		void HandleDownloadFailed (Exception ex, string episodeId, string file, DownloadHelper dls)
		{
			// One failed file aborts the whole episode. An IOException also triggers the disk
			// error popup.
			CheckForDownloadCompletion (episodeId, false, dls, file);
			if (ex is IOException) {
				ShowDiskErrorPopUpSignal.Dispatch (ex);
			}
		}

		private void AddCallback (string episodeId, Action<string, bool> callback)
		{
			if (!pendingCallbacks.ContainsKey (episodeId)) {
				pendingCallbacks.Add (episodeId, new List<Action<string, bool>> ());
			}

			// A null callback is replaced by a no-op, so it still counts as a waiter and can be
			// invoked without a null check.
			if (callback != null) {
				pendingCallbacks [episodeId].Add (callback);
			} else {
				pendingCallbacks [episodeId].Add ((s, b) => {
				});
			}
		}

		private void CallPendingCallbacks (string episodeId, bool success)
		{
			if (!pendingCallbacks.ContainsKey (episodeId)) {
				return;
			}
			var callbacks = pendingCallbacks [episodeId].ToList (); //Copy the original list to be able to loop through while item are removed
			// Clears the list and drops the file records before invoking anything. A callback that
			// calls UpdateEpisode again therefore starts a fresh download instead of joining this
			// finished one.
			pendingCallbacks [episodeId].Clear ();
			pendingFiles.Remove (episodeId);
			for (int i = 0; i < callbacks.Count; i++) {
				var cb = callbacks [i];
				cb (episodeId, success);
			}
		}

		/// <summary>
		/// Checks for download completion for given episode in the queue.
		/// If all downloads for this episode are complete, it sends the callbacks and deletes the object from the queue.
		/// <returns><c>true</c>, if the download was aborted, <c>false</c> otherwise.</returns>
		/// </summary>
		private bool CheckForDownloadCompletion (string episodeId, bool success, DownloadHelper dls, string fileRequested = null)
		{
			// A failure disposes the helper before the waiters are told.
			if (!success) {
				AlsanorDebug.LogWarningFormatted ("Couldn't download file {0}. Will abort download process.", fileRequested);
				dls.Dispose ();
			}
			// Zero or fewer bytes left counts as complete, including when the episode has no
			// pendingFiles record.
			bool requestedFileIsNotNeeded = GetBytesLeftForEpisode (episodeId) <= 0; 
			if (requestedFileIsNotNeeded || !success) {
				CallPendingCallbacks (episodeId, success);
				return true;
			}
			return false;
		}

		private void SendProgressUpdated (string episodeId)
		{
			if (ProgressUpdated != null) {
				ProgressUpdated (episodeId, GetBytesLeftForEpisode (episodeId));
			}
		}

		private int GetBytesLeftForEpisode (string episodeId)
		{
			var bytesLeft = 0;
			if (pendingFiles.ContainsKey (episodeId)) {
				var pendingTasksForEpisode = pendingFiles [episodeId];
				foreach (var kvp in pendingTasksForEpisode) {
					// Sums the bytes still missing; e.g. files of 300 and 200 bytes with 300 and
					// 50 received leave 0 + 150 = 150.
					bytesLeft += kvp.Key.fileSize - kvp.Value;
				}
			}
			return bytesLeft;
		}

		private IEnumerable<string> GetFilesLeftForEpisode (string episodeId)
		{
			if (pendingFiles.ContainsKey (episodeId)) {				
				// Lists only files that still have bytes outstanding, by file name without a
				// directory.
				return pendingFiles [episodeId].Where (kvp => kvp.Key.fileSize > kvp.Value)				
				.Select (kvp => Path.GetFileName (kvp.Key.path));
			}
			return new string[0];
		}


		public void DeleteAssetsForEpisode (string episodeId, Func<string, string, bool> deleteFile)
		{
			// Only the episode's LaterFormat folder is scanned.
			var directory = FileUtility.Combine (DownloadHelper.LocalRoot, "Episodes", episodeId, AssetFormats.LaterFormat.ToString ());
			if (!RetryIO.DirectoryExists (directory)) {
				return;
			}
			var filesToCheck = FileUtility.GetAllFiles (directory, true, "*.unity3d", "*.mp4");
			var directoriesPossibleToDelete = new List<string> ();
			foreach (var file in filesToCheck) {
				if (deleteFile (episodeId, file)) {
					RetryIO.DeleteFile (file);
					// Each directory that lost a file is recorded once. Afterwards it is deleted
					// only if it has no files and no subdirectories left; parent directories are
					// not checked.
					directoriesPossibleToDelete.AddIfNotAlreadyPresent (Path.GetDirectoryName (file), false);
				}
			}
			foreach (var dir in directoriesPossibleToDelete) {
				if (RetryIO.GetFiles (dir).IsNullOrEmptyCollection () && RetryIO.GetDirectories (dir).IsNullOrEmptyCollection ()) {
					RetryIO.DeleteDirectory (dir, false);
				}
			}
		}

		public void DeleteUnusedEpisodesData (string[] episodesToIgnore, string[] episodesToPurgeCompletely)
		{
			var localEpisodesDirectory = Path.Combine (DownloadHelper.LocalRoot, "Episodes");
			if (!Directory.Exists (localEpisodesDirectory)) {
				return;
			}
			// Cleans every episode folder not named in episodesToIgnore. Names in
			// episodesToPurgeCompletely are removed entirely; the others lose only certain
			// subfolders of their LaterFormat folder.
			var inferiorEpisodesLeftovers = Directory.GetDirectories (localEpisodesDirectory)
			.Where (d => !episodesToIgnore.Contains (Path.GetFileName (d)));

			foreach (var inferiorEpisodeDir in inferiorEpisodesLeftovers) {
				if (episodesToPurgeCompletely.Contains (Path.GetFileName (inferiorEpisodeDir))) {
					FileUtility.DeleteDirectoryIfExists (inferiorEpisodeDir, true);
				} else {
					var episodeAssetFormatDir = Path.Combine (inferiorEpisodeDir, AssetFormats.LaterFormat.ToString ());
					PurgeCompletedEpisodeAssets (episodeAssetFormatDir);
				}
			}
		}

		/// <summary>
		/// Deletes just the puzzles, cutscenes and characters folders; other files and folders in
		/// the format directory stay.
		/// </summary>
		private void PurgeCompletedEpisodeAssets (string episodeAssetFormatDir)
		{
			string puzzlesDir = Path.Combine (episodeAssetFormatDir, "puzzles");
			string cutscenesDir = Path.Combine (episodeAssetFormatDir, "cutscenes");
			string charactersDir = Path.Combine (episodeAssetFormatDir, "characters");
			FileUtility.DeleteDirectoryIfExists (puzzlesDir, true);
			FileUtility.DeleteDirectoryIfExists (cutscenesDir, true);
			FileUtility.DeleteDirectoryIfExists (charactersDir, true);
		}
	}
}
