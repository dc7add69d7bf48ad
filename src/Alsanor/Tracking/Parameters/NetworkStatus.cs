namespace Alsanor.Tracking.Parameters
{
    /// <summary>
    /// Whether the last tracking request reached the server; set by the sender thread. The nested
    /// classes are the names the callers use for the same states.
    /// </summary>
    public static class NetworkStatus
    {
        public enum NetworkStatusId
        {
            Unknown,
            NotReachable,
            Connected,
            WiFi
        }

        public const int STATUS_SUCCESS = (int) NetworkStatusId.Connected;
        public const int STATUS_FAILED = (int) NetworkStatusId.NotReachable;

        public static volatile NetworkStatusId status = NetworkStatusId.Unknown;

        public static class Type
        {
            public const NetworkStatusId connected = NetworkStatusId.Connected;
        }

        public static class Status
        {
            public const NetworkStatusId WiFi = NetworkStatusId.WiFi;
        }

        public static class Method
        {
            public const NetworkStatusId NotReachable = NetworkStatusId.NotReachable;
        }

        public static class NETWORK_STATUS
        {
            public const NetworkStatusId ONLINE = NetworkStatusId.Connected;
        }
    }
}
