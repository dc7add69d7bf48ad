/*
 * Converts between SbsRequest/SbsResponse and HttpWebRequest/HttpWebResponse, either directly to
 * the request's own host or wrapped in a JSON envelope posted to a fixed proxy URL.
 * BuildHttpRequest attaches the conditional ETag header, the request's headers and its JSON body.
 * BuildSbsResponse reads back the body, the status and the signing and date headers. The proxy
 * pair does the same through JSON fields, packing path, method, headers and payload into one POST
 * body and unpacking status, body and headers from the reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.IO;
using Alsanor.Services.Core.Data;

namespace Alsanor.Services.Core.Network
{
    // This class builds a HttpRequest from an SbsRequest and
    // builds an SbsResponse from a HttpReponse.
    //
    public class SbsToHttpAdapter
    {
        private const string PROXY_URL = "http://sbs.example/proxy";
        private const string PROXY_METHOD = "POST";
        private const string HEADER_SIGNATURE_CONFIG = "X-SBS-Config-Signature";
        private const string HEADER_SIGNATURE_ALGO = "X-SBS-Config-Signature-Algo";
        private const string HEADER_TIMESTAMP = "X-SBS-DATE";
        private const string HEADER_SIGNATURE = "X-SBS-SIGNATURE";

        // Generates an HttpRequest for the SbsRequest provided
        // using the correct headers and data.
        //
        // @return [HttpRequest] the HttpRequest generated
        // @param [SbsRequest] sbs_request the request from which the
        //                                 HttpRequest is generated.
        //
        public HttpWebRequest BuildHttpRequest(SbsRequest sbsRequest)
        {
            string url = BuildRequestUrl(sbsRequest);
            
            HttpWebRequest httpRequest = WebRequest.Create (url) as HttpWebRequest;
            httpRequest.Method = sbsRequest.Method.ToString();
            // Expect100Continue is set on the shared ServicePoint, so it also applies to later
            // requests to the same host; bodies are sent without waiting for a 100 Continue reply.
            httpRequest.ServicePoint.Expect100Continue = false;
            // Timeout is in milliseconds; for example, a TimeoutInSeconds of 60 gives 60000.
            httpRequest.Timeout = sbsRequest.TimeoutInSeconds * 1000;
            httpRequest = AddEtag(sbsRequest, httpRequest);
            httpRequest = AddHeaders(sbsRequest, httpRequest);
            // The body goes last because GetRequestStream starts sending the request, after which
            // headers can no longer be changed.
            httpRequest = AddBody(sbsRequest, httpRequest);
            
            return httpRequest;
        }

        /// <summary>
        /// Changes the SbsRequest itself: the ETag is written into its Headers as If-None-Match for
        /// GET or If-Match for PUT, and a null Body becomes "{}". Protocol and Host are not sent,
        /// so the proxy receives only the path.
        /// </summary>
        public HttpWebRequest BuildProxyRequest(SbsRequest sbsRequest)
        {
            Dictionary<string, object> requestForProxy = new Dictionary<string, object>();
            string etag = sbsRequest.ETag;
            if (etag != null)
            {
                switch (sbsRequest.Method)
                {
                    case HttpMethod.GET:
                        sbsRequest.Headers["If-None-Match"] = etag;
                        break;
                    case HttpMethod.PUT:
                        sbsRequest.Headers["If-Match"] = etag;
                        break;
                }
            }
            sbsRequest.Body = sbsRequest.Body ?? "{}";

            requestForProxy["path"] = sbsRequest.Path;
            requestForProxy["method"] = sbsRequest.Method.ToString();
            requestForProxy["headers"] = sbsRequest.Headers;
            requestForProxy["payload"] = sbsRequest.Body;
            string body = Json.Serialize(requestForProxy);

            HttpWebRequest httpRequest = WebRequest.Create (PROXY_URL) as HttpWebRequest;
            httpRequest.Method = PROXY_METHOD;
            httpRequest.ServicePoint.Expect100Continue = false;
            httpRequest.Timeout = sbsRequest.TimeoutInSeconds * 1000;
            httpRequest.ContentType = "application/json";
            
            // The envelope is written here, so the returned request only needs GetResponse.
            using (StreamWriter streamWriter = new StreamWriter(httpRequest.GetRequestStream()))
            {
                streamWriter.Write(body);
            }
            
            return httpRequest;
        }
        
        // Generates an SbsResponse for the HttpResponse provided.
        // The underlying body is parsed and the SbsResponse is initialized
        // with the properly formatted data.
        //
        // @return [SbsResponse] the SbsReponse generated
        // @param [HTTPResponse] the HTTP response
        public SbsResponse BuildSbsResponse(HttpWebResponse httpResponse)
        {
            string body = GetBody(httpResponse);
            HttpStatusCode httpStatusCode = httpResponse.StatusCode;

            // The header collection returns null for headers the response lacks, so a response
            // without X-SBS-SIGNATURE has a null Signature. Timestamp holds the raw X-SBS-DATE
            // text that the networking layer later parses.
            return new SbsResponse(body, httpStatusCode) {
                ETag = httpResponse.Headers[HttpResponseHeader.ETag],
                Signature = httpResponse.Headers[HEADER_SIGNATURE],
                SignatureConfig = httpResponse.Headers[HEADER_SIGNATURE_CONFIG],
                SignatureAlgo = httpResponse.Headers[HEADER_SIGNATURE_ALGO],
                Timestamp = httpResponse.Headers[HEADER_TIMESTAMP]
            };
        }
        
        /// <summary>
        /// Expects a JSON object with a "status" field and optional "body" and "headers" fields.
        /// The status text is parsed as an int, and if parsing fails TryParse leaves 0, which
        /// becomes HttpStatusCode 0. The body object is serialized back to a JSON string. Only ETag
        /// and the two signature config headers are copied, so Signature and Timestamp are not set
        /// here.
        /// </summary>
        public SbsResponse BuildProxyResponse(HttpWebResponse httpResponse)
        {
            SbsResponse sbsResponse = null;
            string body = null;
            string jsonObject = GetBody(httpResponse);
            IDictionary deserializedObject = Json.Deserialize(jsonObject);
            int httpStatusCode = 0;

            Int32.TryParse(deserializedObject["status"].ToString(), out httpStatusCode);
            if(deserializedObject.Contains("body"))
            {
                body = Json.Serialize(deserializedObject["body"]);
            }

            sbsResponse = new SbsResponse(body, (HttpStatusCode)httpStatusCode);
            if(deserializedObject.Contains("headers"))
            {
                IDictionary headers = (IDictionary)deserializedObject["headers"];
                if(headers.Contains("ETag"))
                {
                    sbsResponse.ETag = headers["ETag"].ToString();
                }
                if(headers.Contains(HEADER_SIGNATURE_CONFIG))
                {
                    sbsResponse.SignatureConfig = headers[HEADER_SIGNATURE_CONFIG].ToString();
                }
                if(headers.Contains(HEADER_SIGNATURE_ALGO))
                {
                    sbsResponse.SignatureAlgo = headers[HEADER_SIGNATURE_ALGO].ToString();
                }
            }

            return sbsResponse;
        }

        /// <summary>
        /// Only GET (If-None-Match, which allows a 304 for unchanged data) and PUT (If-Match, which
        /// allows a 412 for a conflicting update) send the ETag; other methods ignore it.
        /// </summary>
        private HttpWebRequest AddEtag(SbsRequest sbsRequest, HttpWebRequest httpRequest)
        {
            string etag = sbsRequest.ETag;
            if (etag != null)
            {
                if (httpRequest.Method == HttpMethod.GET.ToString())
                    httpRequest.Headers.Add(HttpRequestHeader.IfNoneMatch, etag);
                else if (httpRequest.Method == HttpMethod.PUT.ToString())
                    httpRequest.Headers.Add(HttpRequestHeader.IfMatch, etag);
            }

            return httpRequest;
        }
                
        private HttpWebRequest AddHeaders(SbsRequest sbsRequest, HttpWebRequest httpRequest)
        {
            foreach (var header in sbsRequest.Headers) {
                // Each header is added as a "Name:Value" string, which the header collection
                // splits at the first colon.
                httpRequest.Headers.Add(String.Format("{0}:{1}", header.Key, header.Value));
            }

            return httpRequest;
        }
        
        private HttpWebRequest AddBody(SbsRequest sbsRequest, HttpWebRequest httpRequest)
        {
            // A null or empty body sends no content and no Content-Type.
            if (!string.IsNullOrEmpty(sbsRequest.Body)) {
                httpRequest.ContentType = "application/json";
                
                using (StreamWriter streamWriter = new StreamWriter(httpRequest.GetRequestStream()))
                {
                    streamWriter.Write(sbsRequest.Body);
                }
            }
            return httpRequest;
        }
        
        private string GetBody(HttpWebResponse httpResponse)
        {
            string body = null;
            // Disposing the reader also closes the response stream.
            using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
            {
                body = streamReader.ReadToEnd();
            }
            
            return body;
        }
        
        private string BuildRequestUrl(SbsRequest request)
        {
            return String.Format ("{0}://{1}{2}",
                                   request.Protocol,
                                   request.Host,
                                   request.Path);
        }
    }
}
