/*
 * Creates and connects the client's services: credentials, two signed storages, the ETag cache,
 * the request signer and networking. It also installs the process-wide TLS certificate check.
 * ETags use a storage signed with HASHING_KEY, while credentials use a second storage keyed by the
 * sbsId.
 */
using Alsanor.Services.Core.Storage;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Core.Network.SSL;
using UnityEngine;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Alsanor.Services.Core
{
    public class SbsCore
    {
        public const string HASHING_KEY = "HASHING_KEY_PLACEHOLDER";

        public SbsCredentials Credentials { get; set; }
        public ISbsNetworking Networking { get; set; }
        public ISbsStorage SignedStorage { get; set; }
        public SbsCredentialsStorage CredentialsStorage { get; set; }
        public SbsEtags ETags { get; set; }
        public SbsSigningHandler SigningHandler { get; set; }
        public ISbsCertificateValidator CertificateValidator { get; set; }
        
        public string UniqueDeviceId { get; set; }
        
        public SbsCore(string sbsId, ISbsStorage storage, ISbsCertificateValidator certificateValidator)
        {
            SignedStorage = new SbsSignedStorage(storage, HASHING_KEY);
            CertificateValidator = certificateValidator;
            Credentials = new SbsCredentials(sbsId);
            SigningHandler = new SbsSigningHandler();
            ETags = new SbsEtags(SignedStorage);
            CredentialsStorage = new SbsCredentialsStorage(new SbsSignedStorage(storage, sbsId));
            // Networking is created last because it receives this instance and reaches
            // Credentials, ETags and SigningHandler through it.
            Networking = new SbsNetworking(this);
            // ServicePointManager's callback is static, so this replaces any earlier callback and
            // applies to every HTTPS request in the process, using the validator passed here.
            ServicePointManager.ServerCertificateValidationCallback =
                delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
                {
                    return certificateValidator.IsCertificateValid(certificate);
                };
        }

        /// <summary>
        /// Uses a null sbsId and file storage under Application.persistentDataPath.
        /// </summary>
        public SbsCore() : this(null, new SbsBasePathStorage(Application.persistentDataPath, new SbsFileStorage()), new SbsCertificateValidator())
        {

        }

        public void UpdateUserId(string userId)
        {
            Credentials.user_id = userId;
            CredentialsStorage.SaveCredentials(Credentials);
        }
                
        public bool AreCredentialsSet()
        {
            // facebook_id is not required, and empty strings count as set.
            return !(Credentials == null || Credentials.sbs_id == null || Credentials.device_id == null || Credentials.password == null || Credentials.user_id == null);
        }
    }
}
