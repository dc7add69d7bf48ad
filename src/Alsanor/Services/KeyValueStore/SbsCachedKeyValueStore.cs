/*
 * Keeps a local file copy of each bucket in front of an SbsKeyValueStore. Reads come only from
 * that local copy. Writes save locally first, then push to the remote store only when forced or
 * when at least syncInterval seconds have passed since the last push. The remote merge callback
 * writes the merged result back into the local copy. The Async methods wrap the synchronous ones
 * in a Promise.
 */
using System;
using System.IO;
using Alsanor.Services.Core.Storage;
using Alsanor.Services.Core.Data;
using Promises;

namespace Alsanor.Services.KeyValueStore
{

    public class SbsCachedKeyValueStore : ISbsKeyValueStore
    {
        const string PERSISTENT_DATA_PATH = "KeyValueStore";
        /// <summary>
        /// One timestamp covers all buckets. With a 60 second interval, a write to A at 30s stays
        /// local; a write to B at 65s is pushed and restarts the timer, and A is not pushed until A
        /// itself is written later.
        /// </summary>
        DateTime lastSyncTime;

        SbsKeyValueStore _kvs;
        ISbsStorage _cache;

        // seconds between sync to server
        // default to one minute
        int syncInterval = 60;

        public SbsCachedKeyValueStore(SbsKeyValueStore kvs, string applicationDataPath)
        {
            _kvs = kvs;
            lastSyncTime = DateTime.Now;
            var path = Path.Combine(applicationDataPath, PERSISTENT_DATA_PATH);
            Directory.CreateDirectory(path);
            // CreateStorage is virtual and called here, so an override runs before the subclass
            // constructor body.
            _cache = CreateStorage(path);
        }

        protected virtual ISbsStorage CreateStorage(string path)
        {
            return new SbsFileStorage(path);
        }

        /// <summary>
        /// Sets the interval in seconds between syncs to server
        /// </summary>
        /// <value>The sync interval.</value>
        public int SyncInterval
        {
            set { syncInterval = value; }
        }

        public ISbsData ReadFromBucket(string bucket, string sbsUserId = null)
        {
            // The remote store is never consulted here, and sbsUserId is not used.
            return _cache.Load(bucket);
        }

        public Promise<ISbsData> ReadFromBucketAsync(string bucket, string sbsUserId = null)
        {
            return Promise.WithAction<ISbsData>(() => ReadFromBucket(bucket, sbsUserId));
        }

        public bool WriteJsonToBucket(string bucket, string json, int formatVersion, SbsMergeHandler mergeHandler)
        {
            return WriteJsonToBucket(bucket, json, formatVersion, mergeHandler, false);
        }

        public bool WriteJsonToBucket(string bucket, string json, int formatVersion, SbsMergeHandler mergeHandler, bool forceSync)
        {
            return WriteSbsDataToBucket(bucket, new SbsRichData(json, formatVersion), mergeHandler, forceSync);
        }

        public bool WriteToBucket(string bucket, string data, int formatVersion, SbsMergeHandler mergeHandler)
        {
            return WriteToBucket(bucket, data, formatVersion, mergeHandler, false);
        }

        public bool WriteToBucket(string bucket, string data, int formatVersion, SbsMergeHandler mergeHandler, bool forceSync)
        {
            return WriteSbsDataToBucket(bucket, new SbsRichData(SbsDataHelper.ConvertStringToLiteral(data), formatVersion), mergeHandler, forceSync);
        }

        bool WriteSbsDataToBucket(string bucket, SbsRichData data, SbsMergeHandler mergeHandler, bool forceSync = false)
        {
            // The local copy is updated even when Sync then skips the remote write.
            _cache.Save(bucket, data);
            return Sync(bucket, data, mergeHandler, forceSync);
        }

        public Promise<bool> WriteJsonToBucketAsync(string bucket, string json, int formatVersion, SbsMergeHandler mergeHandler)
        {
            return Promise.WithAction<bool>(() => WriteJsonToBucket(bucket, json, formatVersion, mergeHandler));
        }

        public Promise<bool> WriteToBucketAsync(string bucket, string data, int formatVersion, SbsMergeHandler mergeHandler)
        {
            return Promise.WithAction<bool>(() => WriteToBucket(bucket, data, formatVersion, mergeHandler));
        }

        public Promise<bool> WriteJsonToBucketAsync(string bucket, Func<string> convertToJson, int formatVersion, SbsMergeHandler mergeHandler)
        {
            return Promise.WithAction<bool>(() => WriteJsonToBucket(bucket, convertToJson(), formatVersion, mergeHandler));
        }

        bool Sync(string bucket, SbsRichData data, SbsMergeHandler mergeHandler, bool forceSync)
        {
            double secondsSinceLastSync = DateTime.Now.Subtract(lastSyncTime).TotalSeconds;
            if(forceSync || secondsSinceLastSync >= syncInterval)
            {
                // The timer restarts before the remote call, whatever that call returns.
                lastSyncTime = DateTime.Now;
                return _kvs.WriteJsonToBucket(bucket, data.Data, data.FormatVersion, (mine, theirs) => {
                    // The handler's result is cast with as, so a value that is not SbsRichData
                    // becomes null, and the Save assertion on data then fails.
                    var result = mergeHandler(mine, theirs) as SbsRichData;
                    _cache.Save(bucket, result);
                    return result;
                });
            }
            // A skipped sync counts as success.
            return true;
        }
    }
}
