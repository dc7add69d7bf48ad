using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Utilities.Extensions;
using Alsanor.Threadsafe;

namespace Alsanor.Services.Core
{
    /// <summary>
    /// Signs requests and checks answers with HMAC-SHA256 keyed by the account password. A signed
    /// request carries the device, user and date it was signed for; the answer's signature covers
    /// the request signature, so an answer cannot be replayed for another request.
    /// </summary>
    public class SbsSigningHandler
    {
        public const string HEADER_SBS_ID = "X-SBS-ID";
        public const string HEADER_DEVICE_ID = "X-SBS-DEVICE-ID";
        public const string HEADER_USER_ID = "X-SBS-USER-ID";
        public const string HEADER_DATE = "X-SBS-DATE";
        public const string HEADER_SIGNATURE = "X-SBS-SIGNATURE";

        public void SignRequest(SbsRequest request, SbsCredentials credentials)
        {
            if (credentials == null || string.IsNullOrEmpty(credentials.password) || string.IsNullOrEmpty(credentials.device_id))
            {
                throw new InvalidOperationException("Cannot sign " + request.Path + " without credentials, authenticate first");
            }

            string date = Time.UtcNow().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            request.Headers[HEADER_DEVICE_ID] = credentials.device_id;
            if (credentials.user_id != null)
            {
                request.Headers[HEADER_USER_ID] = credentials.user_id;
            }
            request.Headers[HEADER_DATE] = date;

            request.Signature = BuildSignature(credentials.password, BuildSignedRequestString(request));
            request.Headers[HEADER_SIGNATURE] = request.Signature;
        }

        /// <summary>
        /// Method, path with query, X-SBS-ID, X-SBS-DEVICE-ID, X-SBS-USER-ID, X-SBS-DATE and the
        /// body, one per line; a missing value is an empty line.
        /// </summary>
        public static string BuildSignedRequestString(SbsRequest request)
        {
            return string.Join("\n", new string[] {
                request.Method.ToString(),
                request.Path ?? string.Empty,
                GetHeader(request, HEADER_SBS_ID),
                GetHeader(request, HEADER_DEVICE_ID),
                GetHeader(request, HEADER_USER_ID),
                GetHeader(request, HEADER_DATE),
                request.Body ?? string.Empty
            });
        }

        /// <summary>
        /// Request signature, status code as a number, ETag, X-SBS-DATE and the body, one per line.
        /// </summary>
        public static string BuildSignedResponseString(SbsResponse response, string requestSignature)
        {
            return string.Join("\n", new string[] {
                requestSignature ?? string.Empty,
                ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture),
                response.ETag ?? string.Empty,
                response.Timestamp ?? string.Empty,
                response.BodyString ?? string.Empty
            });
        }

        /// <summary>
        /// HMAC-SHA256 of the UTF-8 data with the UTF-8 key, as lower-case hex.
        /// </summary>
        public static string BuildSignature(string key, string data)
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? string.Empty)))
            {
                return hmac.ComputeHash(Encoding.UTF8.GetBytes(data ?? string.Empty)).ToHexString();
            }
        }

        private static string GetHeader(SbsRequest request, string name)
        {
            string value;
            return request.Headers.TryGetValue(name, out value) && value != null ? value : string.Empty;
        }
    }
}
