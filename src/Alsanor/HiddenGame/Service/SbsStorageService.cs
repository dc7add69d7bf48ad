/*
 * Stores game data such as player state, settings and global progress as JSON buckets in a signed
 * local key-value store under the persistent data directory, and pushes saved buckets to a remote
 * sync. The constructor wraps one file storage in signed storage for the store, runs a one-time
 * move of the old store directory, and then makes sure the new directory exists. Saving serializes
 * with LitJson, writes through the store, and records a first-save mark in PlayerPrefs on the main
 * thread. Loading reads the store and treats a missing bucket that has such a mark as a storage
 * error. Syncs are throttled per bucket through lastSyncs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using Promises;
using Alsanor.Services.ErrorAnalytics;
using Log = Alsanor.Services.ErrorAnalytics.Log;
using UnityEngine;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.Core.Storage;
using Alsanor.Services.KeyValueStore;
using Alsanor.Services.LocalKeyValueStore;
using Alsanor.Services.Utilities;
using Alsanor.Threadsafe;

namespace Alsanor.HiddenGame.Service
{
	public class SbsStorageService : IStorageService
	{
		/// <summary>
		/// IsMigrationDone and SetMigrationDone append the migration number, so migration 1 uses
		/// ".kvs_v1" both as a PlayerPrefs key and as a file name in the persistent data directory.
		/// </summary>
		const string KVS_MIGRATION_PREFIX = ".kvs_v";

		/// <summary>
		/// Thrown by CheckForStorageError; the two flags record what it could see on disk, and both
		/// stay false if probing the disk threw first.
		/// </summary>
		public class StorageException : Exception
		{
			public readonly string bucket;
			public readonly bool directoryExists;
			public readonly bool fileExists;

			public StorageException(string message, string bucket, bool directoryExists, bool fileExists) : base(message)
			{
				this.bucket = bucket;
				this.directoryExists = directoryExists;
				this.fileExists = fileExists;
			}
		}

		[Inject]
		public ISbsCoreService SbsCoreService { get; set; }

		[Inject]
		public ShowDiskErrorPopUpSignal ShowDiskErrorPopUpSignal { get; set; }

		/// <summary>
		/// Passed to the store on every save and sync from this class; migrated files keep their
		/// own format version instead.
		/// </summary>
		const int STORAGE_FORMAT_VERSION = 2;

		/// <summary>
		/// Appended to a bucket name to form its PlayerPrefs creation-mark key, e.g. "playerstate"
		/// gives "playerstate_created".
		/// </summary>
		const string CREATED_SUFFIX = "_created";
		/// <summary>
		/// These two suffixes only build key names for the diagnostic extras logged by
		/// CheckForStorageError.
		/// </summary>
		const string CREATION_DATE_SUFFIX = " creation_date";
		const string LAST_ACCESS_DATE_SUFFIX = " last_access_date";

		//Dictionary of bucketName.
		const int SYNC_INTERVAL = 120;
		/// <summary>
		/// Holds the UTC time of each bucket's last fulfilled sync; failed syncs leave it
		/// unchanged, so the next save tries again.
		/// </summary>
		Dictionary<string,DateTime> lastSyncs = new Dictionary<string,DateTime>();

		SbsLocalKeyValueStore _kvs;
		SbsFileStorage _internalFileStorage;

		public SbsStorageService()
		{
			_internalFileStorage = new SbsFileStorage();
			// The same file storage instance is kept in _internalFileStorage so Load can read a
			// bucket's raw content for diagnostics without going through the signature check.
			_kvs = new SbsLocalKeyValueStore(new SbsSignedStorage(_internalFileStorage, "CLIENT_SECRET_PLACEHOLDER"), Alsanor.Services.SBS.KeyValueStore, FullPathToKvsDir);
			// Errors from migration or directory creation are logged and swallowed, so the service
			// is still constructed and later store calls report their own failures.
			try {
				CheckForMigration();
				CreateSaveDir();
			} catch (Exception ex) {
                Log.Error(ex);
			}
		}

		public bool CanSync
		{
			get
			{
				// All three checks must pass: authenticated, tracked network status connected, and
				// Unity reporting some reachability.
				return SbsCoreService.state == AuthState.Authenticated &&
					Alsanor.Tracking.Parameters.NetworkStatus.status == Alsanor.Tracking.Parameters.NetworkStatus.Type.connected &&
					Application.internetReachability != NetworkReachability.NotReachable;
			}
		}

		public static string FullPathToKvsDir
		{
			get
			{
				return Path.Combine(AppConstants.PERSISTENT_DATA_DIR, "kvstr");
			}
		}

		void CreateSaveDir()
		{
			if (!RetryIO.DirectoryExists(FullPathToKvsDir))
			{
				RetryIO.CreateDirectory(FullPathToKvsDir);
			}
		}

		public void StorePlayerInPlayerPrefs()
		{
			// Switches the player state's store file to PlayerPrefs-backed storage; TrySync
			// flushes PlayerPrefs before syncing such files.
			SbsFileStorage.UsePlayerPrefsFor(_kvs.GetFileName("playerstate")); //Will be overwritten by Syncing but so what.
		}

		public void SavePlayerStateAsync(Model.Player.Progress.Player player, bool forceSync)
		{
			// SaveAsync serializes right away on the calling thread, and the sync runs only when
			// the write promise fulfills, using the JSON string it returns.
			Promise<string> p = SaveAsync("playerstate", player);
			p.OnFulfilled += (string result) => {
				TrySync("playerstate", result, forceSync);
			};
		}

		public void SavePlayerState(Model.Player.Progress.Player player, bool forceSync)
		{
			string result = Save("playerstate", player);
			TrySync("playerstate", result, forceSync);
		}

		public Model.Player.Progress.Player LoadPlayerState()
		{
			return Load<Model.Player.Progress.Player> ("playerstate");
		}

		public void SaveSettingsAsync(Model.Player.GameSettings gameSettings)
		{
			SaveAsync("settings", gameSettings);
		}

		public Model.Player.GameSettings LoadSettings()
		{
			return Load<Model.Player.GameSettings>("settings");
		}

		public Dictionary<string, GlobalEpisodeProgress> LoadGlobalProgress()
		{
			return Load<Dictionary<string, GlobalEpisodeProgress>>("global_progress");
		}

		/// <summary>
		/// Returns the raw data wrapped in an SbsDictionary, or null for a missing bucket, without
		/// the creation-mark check done by the generic Load.
		/// </summary>
		public SbsDictionary Load(string fileName)
		{
			ISbsData file = _kvs.Load(fileName);
			return file != null ? new SbsDictionary(file.Data) : null;
		}

		/// <summary>
		/// A missing bucket goes to CheckForStorageError. That call throws if the bucket was saved
		/// before, and the catch below logs it again and rethrows it. Otherwise default(T) is
		/// returned. Signature failures are logged as warnings with the failed signature, other
		/// errors as errors with the raw stored content, and all are rethrown.
		/// </summary>
		public T Load<T>(string fileName, bool usingTypeInfo = false)
		{
			ISbsData file = null;
			try 
			{
				file = _kvs.Load(fileName);

				if (file == null)
				{
					CheckForStorageError(fileName);
				}

			} 
			catch (Exception e) 
			{
				if (e is SbsInvalidSignatureException)
				{
					SbsInvalidSignatureException sie = (SbsInvalidSignatureException) e;
					AlsanorDebug.LogWarning(sie.Message,sie.fileName,sie.content, sie.failedSignature);
					Dictionary<string,object> extras = new Dictionary<string,object>{
						{"file", sie.fileName},
						{"content", sie.content},
						{"failedSignature", sie.failedSignature}
					};
					Log.Warning(sie.Message, extras:extras);
				}
				else
				{
					AlsanorDebug.LogWarning(e.Message);
					string message = "SbsStorageService.Load: Could not load " + fileName;
					Dictionary<string,object> extras = new Dictionary<string,object> {
						{"file", fileName},
						{"fileContent", _internalFileStorage.Load(_kvs.GetFileName(fileName)).Serialize()},
						{"ex.Name", e.GetType().Name},
						{"ex.Message", e.Message},
						{"ex.StackTrace", e.StackTrace}
					};

					Log.Error(message, extras:extras); 
				}
				throw e;
			}


			// Reached only when no creation mark exists, meaning the bucket was never saved, so a
			// first run gets default(T), which is null for classes.
			if (file == null) 
			{
				return default(T);
			}

			try {
				// Deserialization failures are logged with the full stored JSON and then rethrown
				// to the caller.
				return JsonMapper.ToObject<T>(file.Data, usingTypeInfo);
			} 
			catch (Exception e) {
				string message = "SbsStorageService.Load: Could not deserialize " + fileName;
				Dictionary<string,object> extras = new Dictionary<string,object>{
					{"file", fileName},
					{"content", file.Data},
					{"ex.Name", e.GetType().Name},
					{"ex.Message", e.Message},
					{"ex.StackTrace", e.StackTrace}
				};
				Log.Error(message, extras:extras);
				throw e;
			}
		}

		public Promise<string> SaveAsync<T>(string fileName, T data, bool usingTypeInfo = false)
		{
			// Serializing before the promise captures the data as it is at call time, even if the
			// object changes while the write is pending.
			string json = JsonMapper.ToJson(data, usingTypeInfo);
			return Promise.WithAction<string> (() => {
				return Save(fileName, json);
			});
		}

		string Save<T>(string fileName, T data, bool usingTypeInfo = false)
		{
			string serializedData = JsonMapper.ToJson(data, usingTypeInfo);
			return Save(fileName, serializedData);
		}

		/// <summary>
		/// Save the specified bucketName, json and version.
		/// </summary>
		/// <param name="bucketName">Bucket name.</param>
		/// <param name="json">JSON to save.</param>
		/// <param name="version"> Not used at the moment. </param>
		string Save(string bucketName, string json, int version = STORAGE_FORMAT_VERSION)
		{
			try {
				_kvs.Save(bucketName, json, version);
				// Save may run inside SaveAsync's promise action, so the PlayerPrefs update is
				// dispatched to the main thread.
				MainThreadDispatcher.Dispatch(() => {SaveCreationMark(bucketName);});
			} catch (Exception ex){
				string message = string.Format("Saving of {0} failed", bucketName);
				Dictionary<string, object> extras = new Dictionary<string, object>() {
					{"ex.Name", ex.GetType().Name},
					{"ex.Message", ex.Message},
					{"ex.StackTrace", ex.StackTrace}
				};
				Log.Warning(message, extras:extras);
				MainThreadDispatcher.Dispatch(() => {ShowDiskErrorPopUpSignal.Dispatch(ex);} );
			}
			return json;
		}

		void CheckForMigration()
		{
			// The marker is set after the migration method returns, whether or not any files were
			// actually copied.
			if (!IsMigrationDone(1))
			{
				MigrateKeyValueStoreV1();
				SetMigrationDone(1);
			}
		}

		bool IsMigrationDone(int migration)
		{
			string migrationFileName = KVS_MIGRATION_PREFIX + migration;
			string migrationFilePath = Path.Combine(AppConstants.PERSISTENT_DATA_DIR, migrationFileName);
			// Either marker counts as done; SetMigrationDone writes both the marker file and the
			// PlayerPrefs key.
			return PlayerPrefs.HasKey(migrationFileName) || RetryIO.FileExists(migrationFilePath);
		}

		void SetMigrationDone(int migration)
		{
			string migrationFileName = KVS_MIGRATION_PREFIX + migration;
			RetryIO.CreateFile(Path.Combine(AppConstants.PERSISTENT_DATA_DIR, migrationFileName));
			PlayerPrefs.SetInt(migrationFileName, 0);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Each old .json file is copied only if the MD5 of its content equals the signature in its
		/// ".sbsmeta" sibling; files that fail the check are skipped. The bucket name is the file
		/// name without its extension, with "player" renamed to "playerstate".
		/// </summary>
		void MigrateKeyValueStoreV1()
		{
			string oldKvsDir = Path.Combine(Application.persistentDataPath, "KeyValueStore");
			string newKvsDir = FullPathToKvsDir;
			// Copying happens only when the old directory exists and the new one does not; the
			// constructor checks for migration before it creates the new directory.
			if (RetryIO.DirectoryExists(oldKvsDir) && !RetryIO.DirectoryExists(newKvsDir))
			{
				RetryIO.CreateDirectory(newKvsDir);
				IEnumerable<string> oldJsonFiles = RetryIO.GetFiles(oldKvsDir).Where((f) => {return f.EndsWith(".json");});
				foreach (string kvsFilePath in oldJsonFiles)
				{
					string kvsContent = RetryIO.ReadAllText(kvsFilePath);
					SbsMetaData kvsMetaData = SbsMetaData.TryCreateFromString(RetryIO.ReadAllText(kvsFilePath + ".sbsmeta"));
					string sig = CryptoUtils.GetMD5String(kvsContent);
					if (sig == kvsMetaData.Signature)
					{
						string bucketName = Path.GetFileNameWithoutExtension(kvsFilePath);
						if (bucketName == "player") {
							bucketName = "playerstate";
						}
						_kvs.Save(bucketName, kvsContent, kvsMetaData.FormatVersion);
					}
				}
			}
		}

		void TrySync(string fileName, string json, bool forceSync)
		{
			// Example: after a sync at time t, an unforced save at t+60 s skips syncing, while one
			// at t+121 s syncs.
			if (!CheckSync(forceSync, fileName)) 
			{
				return;
			}

			// Buckets kept in PlayerPrefs are flushed to disk first, so local data is persisted
			// before it is synced.
			if (SbsFileStorage.ShouldUsePlayerPrefs(_kvs.GetFileName(fileName)))
			{
				PlayerPrefs.Save();
			}

			Promise<bool> promise = _kvs.Sync(fileName, json, STORAGE_FORMAT_VERSION, MergeHandler);
			promise.OnFailed += HandleSyncError;
			promise.OnFulfilled += delegate(bool result) {
				lastSyncs[fileName] = Alsanor.Threadsafe.Time.UtcNow();
			};
		}

		void HandleSyncError(Exception ex)
		{
			AlsanorDebug.LogWarning(ex);
			// Failed network requests go only to the debug log; every other sync error is also
			// reported to error analytics.
			if (!(ex is SbsNetworkingRequestFailedException))
			{
				Log.Warning(ex);
			}
		}


		bool CheckSync(bool forceSync, string bucket)
		{
			// Without a stored password nothing syncs, not even a forced sync.
			if (Alsanor.Services.SBS.Credentials.password == null)
				return false;

			return forceSync || !lastSyncs.ContainsKey(bucket) || Alsanor.Threadsafe.Time.UtcNow().Subtract(lastSyncs[bucket]).TotalSeconds > SYNC_INTERVAL;
		}

		ISbsData MergeHandler(ISbsData mine, ISbsData theirs)
		{
			// Conflicts are always resolved in favour of the local data; the remote copy is
			// dropped.
			return(mine);
		}

		void MigrateOldPlayerCreatedMark()
		{
			// Moves the legacy "player_created" mark to the key of the renamed "playerstate"
			// bucket, overwriting any value already there.
			if (PlayerPrefs.HasKey("player_created"))
			{
				PlayerPrefs.SetString("playerstate_created", PlayerPrefs.GetString("player_created"));
				PlayerPrefs.DeleteKey("player_created");
			}
		}

		void SaveCreationMark(string bucketName)
		{
			MigrateOldPlayerCreatedMark();
			string key = bucketName + CREATED_SUFFIX;
			// Only the first save sets the mark, so it keeps the bucket's first-save time.
			if (!PlayerPrefs.HasKey(key)) {
				PlayerPrefs.SetString(key, System.DateTime.UtcNow.ToString());
			}	
		}

		void CheckForStorageError(string bucketName)
		{
			string creationMarkKey = bucketName + CREATED_SUFFIX;
			// We save the playerstate when the first action is performed, so it always exists after startup.
			// if there's no kvs dir or no playerstate.json, but the playerstate_created mark is there, something is wrong.
			if (PlayerPrefs.HasKey(creationMarkKey)) {
				Dictionary<string,object> extraInfo = new Dictionary<string, object>();
				extraInfo[bucketName + CREATION_DATE_SUFFIX] = PlayerPrefs.GetString(creationMarkKey);
				bool directoryExists = false;
				bool theFileExists = false;
				try {
					directoryExists = RetryIO.DirectoryExists(FullPathToKvsDir);
					extraInfo[FullPathToKvsDir + CREATION_DATE_SUFFIX] = RetryIO.GetCreationTimeUtc(FullPathToKvsDir);
					theFileExists = RetryIO.FileExists(Path.Combine(FullPathToKvsDir, bucketName + ".json"));
					string[] existingSaveFiles = RetryIO.GetFiles(FullPathToKvsDir, "*.json");
					foreach (string path in existingSaveFiles) {
						string fileName = Path.GetFileName(path);
						string fileContent = RetryIO.ReadAllText(path);
						// Example: an 800-character file is logged as its first 500 characters
						// followed by " [...]".
						if (fileContent.Length > 500) {
							fileContent = fileContent.Substring(0, 500) + " [...]";
						}
						extraInfo[fileName] = fileContent;
						extraInfo[fileName + CREATION_DATE_SUFFIX] = RetryIO.GetCreationTimeUtc(path);
						extraInfo[fileName + LAST_ACCESS_DATE_SUFFIX] = RetryIO.GetLastAccessTimeUtc(path);
					}
				} catch (Exception storageException) {
					extraInfo["innerEx.Name"] = storageException.GetType().Name;
					extraInfo["innerEx.Message"] = storageException.Message;
					extraInfo["innerEx.Stacktrace"] = storageException.StackTrace;
				}

				StorageException wex = new StorageException("SbsStorageService.Load: Could not load " + bucketName + 
				                                            ", but existed beforehand" ,
				                                            bucketName, directoryExists, theFileExists);
				Log.Error(wex, extras:extraInfo);
				throw wex;
			}
		}
	}
}
