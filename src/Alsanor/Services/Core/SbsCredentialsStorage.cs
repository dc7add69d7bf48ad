using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Storage;
using Alsanor.Services.Extensions;

namespace Alsanor.Services.Core
{
    /// <summary>
    /// Keeps the credentials as JSON in one file of the given (signed) storage, so a changed file
    /// fails to load with SbsInvalidSignatureException.
    /// </summary>
    public class SbsCredentialsStorage
    {
        public const string STORAGE_NAME = "Alsanor.Services.Credentials.json";

        private ISbsStorage _storage;

        public SbsCredentialsStorage(ISbsStorage storage)
        {
            Assert.That(storage != null, "SbsCredentialsStorage constructor - storage cannot be null");
            _storage = storage;
        }

        /// <summary>
        /// Null when no credentials were saved.
        /// </summary>
        public SbsCredentials LoadCredentials()
        {
            SbsRichData data = _storage.Load(STORAGE_NAME);
            if (data == null || string.IsNullOrEmpty(data.Data))
            {
                return null;
            }
            return Json.Deserialize<SbsCredentials>(data.Data);
        }

        public void SaveCredentials(SbsCredentials credentials)
        {
            Assert.That(credentials != null, "SaveCredentials - credentials cannot be null");
            _storage.Save(STORAGE_NAME, Json.Serialize(credentials), SbsDataHelper.FORMAT_VERSION_NOT_SET);
        }

        /// <summary>
        /// Deletes the file only; the credentials in memory stay until the next authentication.
        /// </summary>
        public void ClearCredentials()
        {
            _storage.Delete(STORAGE_NAME);
        }
    }
}
