using System;
using Promises;
using Alsanor.Services.Core.Data;

namespace Alsanor.Services.KeyValueStore
{
    /// <summary>
    /// Buckets of JSON data per user. Writes call the merge handler when the server holds data the
    /// writer has not seen.
    /// </summary>
    public interface ISbsKeyValueStore
    {
        ISbsData ReadFromBucket(string bucket, string sbsUserId = null);
        Promise<ISbsData> ReadFromBucketAsync(string bucket, string sbsUserId = null);

        bool WriteJsonToBucket(string bucket, string json, int formatVersion, SbsMergeHandler mergeHandler);
        bool WriteToBucket(string bucket, string data, int formatVersion, SbsMergeHandler mergeHandler);

        Promise<bool> WriteJsonToBucketAsync(string bucket, string json, int formatVersion, SbsMergeHandler mergeHandler);
        Promise<bool> WriteToBucketAsync(string bucket, string data, int formatVersion, SbsMergeHandler mergeHandler);
        Promise<bool> WriteJsonToBucketAsync(string bucket, Func<string> convertToJson, int formatVersion, SbsMergeHandler mergeHandler);
    }
}
