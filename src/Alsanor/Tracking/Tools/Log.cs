/*
 * Tags messages with a severity and forwards them to one optional global receiver. WriteToConsole
 * has an empty body, so when no receiver is set, messages go nowhere.
 */
namespace Alsanor.Tracking.Tools
{
    public static class Log
    {
        /// <summary>
        /// Null disables forwarding. Both the main thread and the SenderWorker thread log through
        /// here, so a receiver gets calls from either thread.
        /// </summary>
        public static ILogReceiver logReceiver;

        public static void Error(string message)
        {
            HandleLog(message, SeverityId.Error);
        }

        public static void Warning(string message)
        {
            HandleLog(message, SeverityId.Warning);
        }

        public static void Info(string message)
        {
            HandleLog(message, SeverityId.Info);
        }

        public static void Debug(string message)
        {
            HandleLog(message, SeverityId.Debug);
        }

        private static void HandleLog(string message, SeverityId severity)
        {
            WriteToConsole(message);
            HandleLogReceiver(message, severity);
        }

        private static void WriteToConsole (string message)
        {
        }

        private static void HandleLogReceiver(string message, SeverityId severity)
        {
            if (logReceiver != null)
            {
                logReceiver.Log(message, severity);
            }
        }

        public enum SeverityId
        {
            /// <summary>
            /// Declared from lowest to highest severity.
            /// </summary>
            Debug,
            Info,
            Warning,
            Error,
        }

        public interface ILogReceiver
        {
            void Log(string message, SeverityId severity);
        }
    }
}
