/*
 * Validates a certificate by building an X509 chain with revocation checking turned off. A null
 * certificate is invalid; otherwise the result is whether the chain builds.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Alsanor.Services.Core.Network.SSL {
    public class SbsCertificateValidator : ISbsCertificateValidator {
        public SbsCertificateValidator() {
        }

        public bool IsCertificateValid(X509Certificate certificate) {
            if (certificate == null) {
                return false;
            }
            var chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            return chain.Build(new X509Certificate2(certificate));
        }
    }
}
