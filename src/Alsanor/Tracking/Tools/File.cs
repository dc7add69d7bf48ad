/*
 * Replaces a file by first writing the data to a temporary path beside it, then deleting the
 * target and moving the temporary file into place. A failure while writing therefore leaves the
 * old file untouched, and the temporary file is cleaned up before the exception is rethrown.
 */
using Alsanor.Services.Utilities;

namespace Alsanor.Tracking.Tools
{
    public static class File
    {
        public static void SafeWriteAllText(string path, string data, string tmpExtension = ".tmp")
        {
            string tmpPath = path + tmpExtension;

            // Clears a leftover temporary file so the write starts on an empty path.
            SafeDelete(tmpPath);

            try
            {
                RetryIO.WriteAllText(tmpPath, data);

                SafeDelete(path);

                RetryIO.MoveFile(tmpPath, path);
            }
            catch
            {
                SafeDelete(tmpPath);
                throw;
            }
        }

        public static void SafeDelete(string path)
        {
            if (RetryIO.FileExists(path))
            {
                RetryIO.DeleteFile(path);
            }
        }
    }
}
