using System.Collections;
using System.Net;
using Alsanor.Services.Core.Data;

namespace Alsanor.Services.Core.Network
{
    /// <summary>
    /// Status, body and the SBS headers of one answer. A failure without any HTTP answer is kept
    /// as Error, with status 0.
    /// </summary>
    public class SbsResponse
    {
        public SbsResponse(string body, HttpStatusCode statusCode)
        {
            BodyString = body;
            StatusCode = statusCode;
        }

        public SbsResponse(WebException error)
        {
            Error = error;
            BodyString = error.Message;
            StatusCode = (HttpStatusCode)0;
        }

        public HttpStatusCode StatusCode { get; private set; }
        public string BodyString { get; private set; }
        public WebException Error { get; private set; }

        public string ETag { get; set; }
        public string Signature { get; set; }
        public string SignatureConfig { get; set; }
        public string SignatureAlgo { get; set; }
        public string Timestamp { get; set; }

        /// <summary>
        /// The JSON body as a dictionary, or null for an empty body.
        /// </summary>
        public IDictionary ParseBody()
        {
            if (string.IsNullOrEmpty(BodyString))
            {
                return null;
            }
            return Json.Deserialize(BodyString);
        }

        public bool HasError()
        {
            int status = (int)StatusCode;
            return Error != null || status < 200 || status >= 400;
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", (int)StatusCode, BodyString);
        }
    }
}
