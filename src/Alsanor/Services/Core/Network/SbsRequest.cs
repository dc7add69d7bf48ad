using System.Collections.Generic;
using Alsanor.Services.Core.Utilities;

namespace Alsanor.Services.Core.Network
{
    /// <summary>
    /// One call to the back end. Host and protocol default to the SBS API; Signature is filled in
    /// by SbsSigningHandler when UseSignature is set.
    /// </summary>
    public class SbsRequest
    {
        private string _host;
        private string _protocol;

        public SbsRequest()
        {
            Method = HttpMethod.GET;
            Headers = new Dictionary<string, string>();
            TimeoutInSeconds = SbsNetworking.REQUEST_TIMEOUT_DEFAULT;
            _host = SbsNetworking.REQUEST_HOST_DEFAULT;
            _protocol = SbsNetworking.REQUEST_PROTOCOL_DEFAULT;
        }

        public HttpMethod Method { get; set; }

        /// <summary>
        /// Path and query, starting with a slash, e.g. "/playerstate/42". ETags are kept per path.
        /// </summary>
        public string Path { get; set; }

        public string Host
        {
            get { return SbsServerOverride.Host(_host); }
            set { _host = value; }
        }

        public string Protocol
        {
            get { return SbsServerOverride.Protocol(_protocol); }
            set { _protocol = value; }
        }

        public Dictionary<string, string> Headers { get; set; }
        public string Body { get; set; }
        public bool UseSignature { get; set; }
        public string Signature { get; set; }
        public string ETag { get; set; }
        public int TimeoutInSeconds { get; set; }
        public int Retries { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1}://{2}{3}", Method, Protocol, Host, Path);
        }
    }
}
