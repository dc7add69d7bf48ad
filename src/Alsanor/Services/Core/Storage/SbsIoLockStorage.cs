/*
 * Makes storage operations per name run one at a time. Each public method checks its arguments
 * with Assert.That, takes a lock object for the name (or for the pattern) and calls the matching
 * abstract method that a subclass implements. The lock table is static, so every instance of every
 * subclass shares it, and two storages that use the same name wait on each other. DeleteAll locks
 * on the pattern string itself, which is a different key from any single name it may match.
 */
using Alsanor.Services.Extensions;
using Alsanor.Services.Core.Data;
using Alsanor.Threadsafe;

namespace Alsanor.Services.Core.Storage
{
    public abstract class SbsIoLockStorage: ISbsStorage
    {
        /// <summary>
        /// Holds one lock object per distinct name or pattern. Entries are added through
        /// GetOrCreate, and nothing in this class removes them.
        /// </summary>
        static readonly ConcurrentDictionary<string, object> ioLocks = new ConcurrentDictionary<string, object>();

        public void Save(string name, SbsRichData data)
        {
            Assert.That(!string.IsNullOrEmpty(name), "Provided null or empty string as file name");
            Assert.That(data != null, "Provided null SbsData object");
            Assert.That(data.Data != null, "Provided null Data in SbsData object");

            lock(GetLock(name))
            {
                SaveContents (name, data);
            }
        }

        public void Save(string name, string contents, int formatVersion)
        {
            Assert.That(!string.IsNullOrEmpty(name), "Provided null or empty string as file name");
            Assert.That(contents != null, "Provided null content object");

            lock(GetLock(name))
            {
                SaveContents (name, contents, formatVersion);
            }
        }

        public SbsRichData Load(string name)
        {
            Assert.That(!string.IsNullOrEmpty(name), "Provided null or empty string as file name");

            lock(GetLock(name))
            {
                return LoadContents (name);
            }
        }

        public void Delete(string name)
        {
            Assert.That(!string.IsNullOrEmpty(name), "Provided null or empty string as file name");

            // Keeps a null name from reaching GetLock. An empty name still gets through here.
            if (name != null)
            {
                lock(GetLock(name))
                {
                    DeleteContents (name);
                }
            }
        }

        /// <summary>
        /// Unlike the other methods, this one has no assertion, so the pattern is passed on
        /// unchecked.
        /// </summary>
        public void DeleteAll(string pattern)
        {
            lock(GetLock(pattern))
            {
                DeleteAllContents(pattern);
            }
        }

        protected abstract void SaveContents(string name, SbsRichData data);
        protected abstract void SaveContents(string name, string content, int formatVersion);
        protected abstract SbsRichData LoadContents(string name);
        protected abstract void DeleteContents(string name);
        protected abstract void DeleteAllContents(string pattern);

        private object GetLock(string name)
        {
            return ioLocks.GetOrCreate(name);
        }
    }
}
