/*
 * Cached store whose local copy is an SbsSignedStorage wrapping file storage. The signed storage
 * is built during the base constructor while _hashingKey is still unset, so the key is applied
 * afterwards.
 */
using Alsanor.Services.Core.Storage;

namespace Alsanor.Services.KeyValueStore
{
    public class SbsSignedCachedKeyValueStore : SbsCachedKeyValueStore
    {
        string _hashingKey;
        SbsSignedStorage _signedStorage;

        public SbsSignedCachedKeyValueStore(SbsKeyValueStore kvs, string applicationDataPath, string hashingKey) : base(kvs, applicationDataPath)
        {
            _hashingKey = hashingKey;
            // The base constructor made the storage before the key was set here.
            _signedStorage.hashingKey = hashingKey;
        }

        protected override ISbsStorage CreateStorage(string path)
        {
            // The field is kept so the constructor can set the key on this same instance.
            return _signedStorage = new SbsSignedStorage(new SbsFileStorage(path), _hashingKey);
        }
    }
}
