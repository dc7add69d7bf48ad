/*
 * Wraps another ISbsStorage and forwards every Load, Save and Delete call with the filename joined
 * onto a fixed base path, so callers pass bare names such as STORAGE_NAME.
 */
using System.IO;
using Alsanor.Services.Core.Data;

namespace Alsanor.Services.Core.Storage
{
    public class SbsBasePathStorage : ISbsStorage
    {
        private readonly string _basePath;
        private readonly ISbsStorage _storage;

        /// <summary>
        /// Neither argument is checked: a null base path makes Path.Combine throw on the first
        /// call, and a null inner storage fails at the first forwarded call.
        /// </summary>
        public SbsBasePathStorage(string basePath, ISbsStorage storage)
        {
            _basePath = basePath;
            _storage = storage;
        }

        public SbsRichData Load(string filename)
        {
            return _storage.Load(GetFullPath(filename));
        }

        public void Save(string filename, string data, int formatVersion)
        {
            _storage.Save(GetFullPath(filename), data, formatVersion);
        }

        public void Save(string filename, SbsRichData data)
        {
            _storage.Save(GetFullPath(filename), data);
        }

        public void Delete(string filename)
        {
            _storage.Delete(GetFullPath(filename));
        }

        private string GetFullPath(string filename)
        {
            // For example, "/data" and "Alsanor.Services.ETags.json" give
            // "/data/Alsanor.Services.ETags.json". A rooted filename makes Path.Combine ignore
            // the base path.
            return Path.Combine(_basePath, filename);
        }
    }
}
