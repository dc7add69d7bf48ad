/*
 * Exception for a failed signature check. It keeps the file name, the checked content and the
 * failed signature for callers to inspect, while its message is fixed.
 */
using System;

namespace Alsanor.Services.Core.Exceptions
{
    public class SbsInvalidSignatureException : Exception {
        public string fileName;
        public string content;
        public string failedSignature;

        public SbsInvalidSignatureException(string fileName, string content, string failedSignature) : base(
            "The expected signature was invalid"
        ) {
            this.fileName = fileName;
            this.content = content;
            this.failedSignature = failedSignature;
        }
    }
}
