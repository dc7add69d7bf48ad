/*
 * Exception for a failed network request, carrying only the given message.
 */
using System;

namespace Alsanor.Services.Core.Exceptions
{
    public class SbsNetworkingRequestFailedException : Exception {
        public SbsNetworkingRequestFailedException(string errorMessage) : base(errorMessage) {
        }
    }
}
