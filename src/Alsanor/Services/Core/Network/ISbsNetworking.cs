using System;

namespace Alsanor.Services.Core.Network
{
    /// <summary>
    /// GET is 0, the default for an unset method.
    /// </summary>
    public enum HttpMethod
    {
        GET,
        POST,
        PUT,
        HEAD,
        DELETE
    }

    /// <summary>
    /// The network communication interface for the platform. Basically an abstraction of a subset of the standard C#
    /// HTTP communication layer.
    /// </summary>
    public interface ISbsNetworking
    {
        /// <summary>
        /// Synchronous: returns the response directly, with no promise or callback.
        /// </summary>
        SbsResponse SendRequest( SbsRequest sbsRequest );

        /// <summary>
        /// The timestamp of the last response (as per server clock) received in a request (e.g. from the server Login call)
        /// </summary>
        DateTime LastResponseTimestamp { get; }
        DateTime LastResponseDeviceTimeUtc { get; }
    }
}
