/*
 * Sends each SbsRequest over HTTP and returns an SbsResponse. SendRequest calls Send in a loop.
 * Each Send adds the X-SBS-ID header, signs the request when asked, fills in the ETag stored for
 * the path and runs the call through SbsToHttpAdapter. It then checks the response signature and
 * stores any returned ETag in Core.ETags. HTTP error responses still come back as SbsResponse
 * objects, while failures with no response at all become SbsNetworkingRequestFailedException. The
 * newest server timestamp seen is kept together with the device time at which it arrived.
 */
using System;
using System.Net;
using System.IO;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.Core.Network;
using Alsanor.DeviceInfo;
using Alsanor.Services.Core.Data;
using Alsanor.Threadsafe;
using Alsanor.Services.Extensions;
using Alsanor.Services.Core.Utilities;
using System.Security.Cryptography;

namespace Alsanor.Services.Core.Network
{
    public class SbsNetworking : ISbsNetworking
    {   
        public const int MAX_RETRIES = 3;
        public const int RETRY_REQUEST_TIMEOUT = 1;
        public const int REQUEST_TIMEOUT_DEFAULT = 60;

        public static string REQUEST_HOST_DEFAULT = "api.sbs.example";
        public static string REQUEST_PROTOCOL_DEFAULT = "https";

        public SbsCore Core{ get; private set; }

        public SbsToHttpAdapter HttpAdapter {get; private set;}

        /// <summary>
        /// Newest server time seen so far, in UTC, and DateTime.MinValue until a response carries a
        /// timestamp; LastResponseDeviceTimeUtc is the device clock at the moment this value was
        /// recorded.
        /// </summary>
        public DateTime LastResponseTimestamp{get; private set;}
        public DateTime LastResponseDeviceTimeUtc{get; private set;}
        
        public SbsNetworking(SbsCore core)
        {
            Core = core;
            HttpAdapter = new SbsToHttpAdapter();
            LastResponseTimestamp = DateTime.MinValue;
            LastResponseDeviceTimeUtc = DateTime.MinValue;
            
            #pragma warning disable CS0618
            Proxy.SetGlobalDefaultProxy();
            #pragma warning restore CS0618
        }
        
        /// <summary>
        /// Sends once, then sends again while ShouldRetry allows it. The counter passed in is 0, 1,
        /// 2, 3 and then 4, and the check is numberRetries &lt;= MAX_RETRIES, so a request that
        /// keeps getting a matching server error is sent at most five times. The last response is
        /// returned whatever its status.
        /// </summary>
        public virtual SbsResponse SendRequest(SbsRequest sbsRequest)
        {
            SbsResponse sbsResponse = null;
            int numberRetries = 0;

            do
            {
                sbsResponse = Send(sbsRequest);
            }
            while(ShouldRetry(sbsResponse, numberRetries++));

            if(sbsResponse == null)
            {
                throw new SbsNetworkingRequestFailedException("Could not create SbsResponse");
            }

            ProcessResponseTimestamp(sbsResponse);
            
            return sbsResponse;
        }

        /// <summary>
        /// DateTime.Parse throws on text it cannot read, and that exception propagates out of
        /// SendRequest. The stored time only moves forward: an older or equal timestamp leaves both
        /// properties unchanged.
        /// </summary>
        protected virtual void ProcessResponseTimestamp(SbsResponse response)
        {
            if(!string.IsNullOrEmpty(response.Timestamp))
            {
                DateTime responseTimestamp = DateTime.Parse(response.Timestamp).ToUniversalTime();
                if(LastResponseTimestamp < responseTimestamp)
                {
                    LastResponseTimestamp = responseTimestamp;
                    LastResponseDeviceTimeUtc = Time.UtcNow();
                }
            }
        }

        /// <summary>
        /// Writes the whole ETag map to storage each time a new ETag arrives; a response without
        /// one leaves the stored ETag for that path as it was.
        /// </summary>
        public void PersistEtag(string path, SbsResponse sbsResponse)
        {
            if(sbsResponse.ETag != null)
            {
                Core.ETags.SetEtagForPath(path, sbsResponse.ETag);
                Core.ETags.Save();
            }
        }

        public virtual string GetEtagForPath(string path)
        {
            return Core.ETags.GetEtagForPath(path);
        }

        // Success  - 200
        // Not Modified  - 304
        // Failure  - 400
        // Unauthorised  - 401
        // Forbidden  - 403
        // Precondition Failed  - 412
        // Precondition Required - 428
        private bool ShouldRetry(SbsResponse sbsResponse, int numberRetries)
        {
            return sbsResponse != null &&
                sbsResponse.StatusCode.In(500, 503) &&
                numberRetries <= MAX_RETRIES;
        }

        /// <summary>
        /// Normalizing and adding the ETag happen on every call, so each retry is signed again and
        /// carries the latest stored ETag.
        /// </summary>
        private SbsResponse Send(SbsRequest sbsRequest)
        {
            HttpWebRequest httpRequest = null;
            HttpWebResponse httpResponse = null;
            SbsResponse sbsResponse = null;
            
            try
            {
                NormalizeRequest(sbsRequest);
                AddETag(sbsRequest);

                httpRequest = HttpAdapter.BuildHttpRequest(sbsRequest);

                // GetResponse throws WebException for error statuses; those responses are handled
                // in the catch below and skip the signature check.
                httpResponse = httpRequest.GetResponse() as HttpWebResponse;
                sbsResponse = HttpAdapter.BuildSbsResponse(httpResponse);
    
                // The expected signature is built from the response and this request's own
                // signature, keyed by the account password. A missing or different X-SBS-SIGNATURE
                // value throws.
                if (sbsRequest.UseSignature && !string.IsNullOrEmpty(sbsRequest.Signature))
                {
                    string signedResponseString = SbsSigningHandler.BuildSignedResponseString(sbsResponse, sbsRequest.Signature);
                    string signatureMatch = SbsSigningHandler.BuildSignature(Core.Credentials.password, signedResponseString);
                    
                    if (string.IsNullOrEmpty(sbsResponse.Signature) || sbsResponse.Signature != signatureMatch)
                    {
                        throw new SbsInvalidSignatureException(httpRequest.RequestUri.AbsoluteUri, sbsRequest.Body, sbsRequest.Signature);
                    }
                }

                PersistEtag(sbsRequest.Path, sbsResponse);
            }
            catch (WebException ex)
            {
                var webResponse = ex.Response as HttpWebResponse;
                if(webResponse != null)
                {
                    sbsResponse = HttpAdapter.BuildSbsResponse(webResponse);
                    
                    // For 428 and 412 the server's ETag is stored, so the next request for this
                    // path sends it in its conditional header.
                    if (webResponse.StatusCode.Is(428) || 
                        webResponse.StatusCode.Is(412))
                    {
                        PersistEtag(sbsRequest.Path, sbsResponse);
                    }
                }
                else
                {
                    // No HTTP response at all, such as a timeout or a connection failure, ends the
                    // call here instead of producing an SbsResponse.
                    throw new SbsNetworkingRequestFailedException(ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw new SbsNetworkingRequestFailedException(ex.Message);
            }

            return sbsResponse;
        }

        private SbsRequest NormalizeRequest(SbsRequest sbsRequest)
        {
            // The key check keeps a retried or caller-supplied ID from being added twice.
            if(!sbsRequest.Headers.ContainsKey("X-SBS-ID"))
            {
                sbsRequest.Headers.Add("X-SBS-ID", Core.Credentials.sbs_id);
            }

            if (sbsRequest.UseSignature)
            {
                Core.SigningHandler.SignRequest(sbsRequest, Core.Credentials);
            }

            return sbsRequest;
        }

        private void AddETag(SbsRequest sbsRequest)
        {
            string etag = GetEtagForPath(sbsRequest.Path);
            if (etag != null)
            {
                sbsRequest.ETag = etag;
            }
        }
    }
}
