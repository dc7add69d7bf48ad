/*
 * Wraps another ISbsStorage so that every save stamps the metadata with an MD5 hash of the
 * contents plus hashingKey, and every load recomputes that hash and throws if it differs. Reading,
 * writing and deleting files are left to the wrapped storage, so the signature lives beside the
 * data wherever that storage puts it.
 */
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.Utilities;

namespace Alsanor.Services.Core.Storage
{
    public class SbsSignedStorage : ISbsStorage
    {
        public string hashingKey;
        protected ISbsStorage _storage;

        public SbsSignedStorage(ISbsStorage storage, string hashingKey)
        {
            _storage = storage;
            this.hashingKey = hashingKey;
        }

        public SbsRichData Load(string filename)
        {
            SbsRichData data = _storage.Load(filename);

            // A missing file comes back as null and is returned unchecked.
            if (data != null)
            {
                string signature = data.MetaData.Signature;

                // An empty or absent signature is rejected too, so data saved without this wrapper
                // cannot be loaded through it.
                if (string.IsNullOrEmpty(signature) || !IsSignatureValid(signature, data.Data))
                {
                    throw new SbsInvalidSignatureException(filename, data.Data, signature);
                }
            }

            return data;
        }

        public void Save(string filename, string contents, int formatVersion)
        {
            SbsRichData data = new SbsRichData(contents, formatVersion);
            Save(filename, data);
        }

        public void Save(string filename, SbsRichData data)
        {
            // This overwrites any signature already on the caller's object before handing it on.
            data.MetaData.Signature = GetSignature(data);
            _storage.Save(filename, data);
        }

        public void Delete(string name)
        {
            _storage.Delete(name);
        }

        /// <summary>
        /// IsSignatureValid recomputes the hash with its own copy of this formula, so an override
        /// must keep both in agreement or every load will throw.
        /// </summary>
        protected virtual string GetSignature(SbsRichData data)
        {
            return CryptoUtils.GetMD5String(data.Data + hashingKey);
        }

        private bool IsSignatureValid(string signature, string contents)
        {
            string hash = CryptoUtils.GetMD5String(contents + hashingKey);
            return (hash == signature);
        }
    }
}
