using System;
using System.Security.Cryptography;
using System.Text;

namespace Alsanor.Services.ConfigService {
    /// <summary>
    /// Checks the signature the config server puts on a config file: RSA (PKCS#1 v1.5) over the
    /// UTF-8 body, with the public key the game was built with (base64 SubjectPublicKeyInfo).
    /// </summary>
    public static class SbsConfigValidation {

        /// <param name="signature">Base64 signature (header X-SBS-Config-Signature).</param>
        /// <param name="algo">Digest, e.g. "SHA256withRSA" or "RSA-SHA1" (header
        /// X-SBS-Config-Signature-Algo); SHA-256 when none is given.</param>
        /// <returns>False for a wrong signature and for anything that cannot be checked.</returns>
        public static bool VerifySBSResponse (string body, string signature, string algo, string publicKey) {
            HashAlgorithmName hashAlgorithm;
            if (body == null || string.IsNullOrEmpty(signature) || string.IsNullOrEmpty(publicKey) || !TryGetHashAlgorithm(algo, out hashAlgorithm)) {
                return false;
            }
            try {
                using (RSA rsa = RSA.Create()) {
                    int bytesRead;
                    rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out bytesRead);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(body), Convert.FromBase64String(signature), hashAlgorithm, RSASignaturePadding.Pkcs1);
                }
            } catch (FormatException) {
                return false;
            } catch (CryptographicException) {
                return false;
            }
        }

        private static bool TryGetHashAlgorithm (string algo, out HashAlgorithmName hashAlgorithm) {
            string name = (algo ?? string.Empty).ToUpperInvariant().Replace("-", string.Empty).Replace("_", string.Empty);
            hashAlgorithm = HashAlgorithmName.SHA256;
            if (name.Length == 0 || name.Contains("SHA256")) {
                return true;
            }
            if (name.Contains("SHA512")) {
                hashAlgorithm = HashAlgorithmName.SHA512;
                return true;
            }
            if (name.Contains("SHA384")) {
                hashAlgorithm = HashAlgorithmName.SHA384;
                return true;
            }
            if (name.Contains("SHA1")) {
                hashAlgorithm = HashAlgorithmName.SHA1;
                return true;
            }
            return false;
        }
    }
}
