/*
 * Keeps a thread-safe in-memory map from request path to ETag, backed by a JSON file named
 * STORAGE_NAME. SetEtagForPath and RemoveEtag change only memory until Save writes the whole map.
 * Load replaces the map from storage; the constructor does not load, so the map is empty until
 * Load runs.
 */
using System.Collections.Generic;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Storage;
using Alsanor.Services.Core.Utilities;
using Alsanor.Services.Extensions;
using Alsanor.Threadsafe;

namespace Alsanor.Services.Core
{
    public class SbsEtags
    {
        public const string STORAGE_NAME = "Alsanor.Services.ETags.json";

        private ISbsStorage _storage;
        private Dictionary<string, string> _eTags = new Dictionary<string, string>();
        private object _etagLock = new object();
        
        public SbsEtags(ISbsStorage storage)
        {
            Assert.That(storage != null, "SbsEtags constructor - storage cannot be null");
            _storage = storage;
        }

        public string GetEtagForPath(string path)
        {
            lock(_etagLock)
            {
                return _eTags.ContainsKey(path) ? _eTags[path] : null;
            }
        }

        public void SetEtagForPath(string path, string eTag)
        {
            lock(_etagLock)
            {
                _eTags[path] = eTag;
            }
        }

        public void RemoveEtag(string path)
        {
            lock(_etagLock)
            {
                if(_eTags.ContainsKey(path))
                {
                    _eTags.Remove(path);
                }
            }
        }

        public void Save()
        {
            lock(_etagLock)
            {
                _storage.Save(STORAGE_NAME, Json.Serialize(_eTags), SbsDataHelper.FORMAT_VERSION_NOT_SET);
            }
        }

        public void Load()
        {
            lock(_etagLock)
            {
                SbsRichData data = _storage.Load(STORAGE_NAME);
                if (data != null)
                {
                    // Replaces the map object instead of merging into it, so in-memory entries
                    // that are not in the file are dropped.
                    _eTags = Json.Deserialize<Dictionary<string, string>>(data.Data);
                }
                else
                {
                    // A missing file resets the map to empty and writes it back. Clear takes the
                    // same lock again through Save, which works because a C# lock is reentrant on
                    // the thread that holds it.
                    Clear();
                }
            }
        }
        
        public void Delete()
        {
            lock(_etagLock)
            {
                _storage.Delete(STORAGE_NAME);
                // Clear then writes an empty map, so after Delete the file exists again with no
                // entries.
                Clear();
            }
        }

        private void Clear()
        {
            _eTags = new Dictionary<string, string>();
            Save();
        }
    }
}
