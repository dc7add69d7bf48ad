/*
 * Keeps key-value buckets as local files under a data directory and syncs them with a cloud
 * key-value store. Each bucket maps to one file name through GetFileName, and Save and Load pass
 * straight to the storage under that name. Sync hands the JSON to the remote write with a callback
 * that merges the local and server data through the caller's handler. The callback saves the
 * merged result locally before giving it back to the remote store.
 */
using System.IO;
using Promises;
using Alsanor.Services.Core.Data;
using Alsanor.Services.KeyValueStore;
using Alsanor.Services.Core.Storage;

namespace Alsanor.Services.LocalKeyValueStore
{
    public class SbsLocalKeyValueStore
    {
        public const string DATA_DIRECTORY = "kvstr";

        ISbsStorage _storage;
        ISbsKeyValueStore _keyValueStore;
        private readonly string _dataDirectory;
       
        public SbsLocalKeyValueStore(ISbsStorage storage, ISbsKeyValueStore keyValueStore, string dataDirectory = DATA_DIRECTORY)
        {
            _storage = storage;
            _keyValueStore = keyValueStore;
            _dataDirectory = dataDirectory;
        }

        public void Save(string bucketName, string jsonData, int formatVersion)
        {
            _storage.Save(GetFileName(bucketName), jsonData, formatVersion);
        }

        public ISbsData Load(string bucketName)
        {
            return _storage.Load(GetFileName(bucketName));
        }

        /// <summary>
        /// Writes the data of a bucket to the cloud store.
        /// The merge handler is given the local and the server data; its result is saved locally and returned.
        /// </summary>
        /// <returns>The promise of the cloud write.</returns>
        public Promise<bool> Sync(string bucketName, string json, int formatVersion, SbsMergeHandler mergeHandler)
        {
            // Copied into locals so the callback uses the storage and file name fixed when Sync
            // was called.
            var storage_ = _storage;
            var filename = GetFileName(bucketName);

            return _keyValueStore.WriteJsonToBucketAsync(bucketName, json, formatVersion, (myData, serverData) =>
            {
                var mergedData = mergeHandler(myData, serverData);

                // Written locally first, so the local file holds the same merged data the callback
                // returns.
                storage_.Save(filename, mergedData.Data, mergedData.FormatVersion);
                return mergedData;
            });
        }

        public string GetFileName(string bucketName)
        {
            // For example, bucket "progress" with the default directory gives
            // "kvstr/progress.json", using the platform's path separator.
            return Path.Combine(_dataDirectory, string.Format("{0}.json", bucketName));
        }
    }
}
