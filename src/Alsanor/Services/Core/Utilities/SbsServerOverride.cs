using System;
using Alsanor.HiddenGame.Constants;

namespace Alsanor.Services.Core.Utilities
{
    /// <summary>
    /// When SbsConstants.HIDDEN_SERVER names a server (e.g. "http://127.0.0.1:5080"), every SBS
    /// request goes there, with its path unchanged; otherwise requests keep their own host.
    /// </summary>
    public static class SbsServerOverride
    {
        private static readonly Uri _server = Parse(SbsConstants.HIDDEN_SERVER);

        public static string Host(string host)
        {
            return _server != null ? _server.Authority : host;
        }

        public static string Protocol(string protocol)
        {
            return _server != null ? _server.Scheme : protocol;
        }

        private static Uri Parse(string server)
        {
            Uri uri;
            if (string.IsNullOrEmpty(server) || !Uri.TryCreate(server, UriKind.Absolute, out uri))
            {
                return null;
            }
            return uri;
        }
    }
}
