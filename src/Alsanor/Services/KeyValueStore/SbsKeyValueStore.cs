using System;
using Promises;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Extensions;

namespace Alsanor.Services.KeyValueStore
{
    /// <summary>
    /// Server buckets at "/&lt;bucket&gt;/&lt;user id&gt;", read and written with signed requests. The body
    /// of a bucket is {"format_version":N,"data":...}. Reads send the last ETag of the path, so an
    /// unchanged bucket answers 304 and comes back with null Data. Writes send it as If-Match; when
    /// the server holds other data (409, 412 or 428, with the server's bucket as body) the merge
    /// handler picks what to write and the write is tried again.
    /// </summary>
    public class SbsKeyValueStore : ISbsKeyValueStore
    {
        public const string BUCKET_PATH_FORMAT = "/{0}/{1}";
        public const int MAX_MERGES = 3;

        private SbsCore _core;

        public SbsKeyValueStore(SbsCore core)
        {
            Assert.That(core != null, "SbsKeyValueStore constructor - core cannot be null");
            _core = core;
        }

        /// <summary>
        /// Null when the bucket does not exist. Without a user id the current user's bucket is read.
        /// </summary>
        public ISbsData ReadFromBucket(string bucket, string sbsUserId = null)
        {
            return ReadFromBucket(bucket, sbsUserId, SbsNetworking.REQUEST_TIMEOUT_DEFAULT);
        }

        public ISbsData ReadFromBucket(string bucket, string sbsUserId, int timeoutSeconds)
        {
            SbsRequest request = new SbsRequest {
                Method = HttpMethod.GET,
                Path = GetPath(bucket, sbsUserId),
                UseSignature = true,
                TimeoutInSeconds = timeoutSeconds
            };
            SbsResponse response = _core.Networking.SendRequest(request);

            if (response.StatusCode.Is(304))
            {
                // Unchanged since the ETag we hold; the caller already has this data.
                return new SbsRichData(null, SbsDataHelper.FORMAT_VERSION_NOT_SET);
            }
            if (response.StatusCode.Is(404))
            {
                return null;
            }
            if (response.StatusCode.Is(200))
            {
                return ParseBucket(response.BodyString);
            }
            throw new SbsNetworkingRequestFailedException(string.Format("Reading bucket {0} failed: {1}", bucket, response));
        }

        public Promise<ISbsData> ReadFromBucketAsync(string bucket, string sbsUserId = null)
        {
            return Promise.WithAction<ISbsData>(() => ReadFromBucket(bucket, sbsUserId));
        }

        public bool WriteJsonToBucket(string bucket, string json, int formatVersion, SbsMergeHandler mergeHandler)
        {
            return WriteSbsDataToBucket(bucket, new SbsRichData(json, formatVersion), mergeHandler);
        }

        /// <summary>
        /// Stores a plain string as a JSON string literal.
        /// </summary>
        public bool WriteToBucket(string bucket, string data, int formatVersion, SbsMergeHandler mergeHandler)
        {
            return WriteSbsDataToBucket(bucket, new SbsRichData(SbsDataHelper.ConvertStringToLiteral(data), formatVersion), mergeHandler);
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

        /// <summary>
        /// True once the server took the data. False when it refused it, or when the conflict was
        /// not resolved: no merge handler, a null merge result, or still conflicting after
        /// MAX_MERGES merges.
        /// </summary>
        private bool WriteSbsDataToBucket(string bucket, ISbsData data, SbsMergeHandler mergeHandler)
        {
            string path = GetPath(bucket, null);

            for (int merges = 0; ; merges++)
            {
                SbsRequest request = new SbsRequest {
                    Method = HttpMethod.PUT,
                    Path = path,
                    UseSignature = true,
                    Body = SerializeBucket(data)
                };
                SbsResponse response = _core.Networking.SendRequest(request);

                if (response.StatusCode.In(200, 201, 204))
                {
                    return true;
                }
                if (!response.StatusCode.In(409, 412, 428) || mergeHandler == null || merges >= MAX_MERGES)
                {
                    return false;
                }

                // The next write must name the server's version. Networking keeps the ETag of 412
                // and 428 itself; this covers 409 and an answer without one.
                if (response.ETag != null)
                {
                    _core.ETags.SetEtagForPath(path, response.ETag);
                }
                else
                {
                    _core.ETags.RemoveEtag(path);
                }
                _core.ETags.Save();

                data = mergeHandler(data, string.IsNullOrEmpty(response.BodyString) ? null : ParseBucket(response.BodyString));
                if (data == null)
                {
                    return false;
                }
            }
        }

        private string GetPath(string bucket, string sbsUserId)
        {
            Assert.That(!string.IsNullOrEmpty(bucket), "bucket cannot be null or empty");
            return string.Format(BUCKET_PATH_FORMAT, bucket, sbsUserId ?? _core.Credentials.user_id);
        }

        private static string SerializeBucket(ISbsData data)
        {
            return new SbsRichData(string.IsNullOrEmpty(data.Data) ? "null" : data.Data, data.FormatVersion).ToString();
        }

        private static ISbsData ParseBucket(string body)
        {
            ISbsData data = SbsDataHelper.TryCreateFromJson(body);
            return data ?? new SbsRichData(body, SbsDataHelper.FORMAT_VERSION_NOT_SET);
        }
    }
}
