/*
 * Exception for a failed payment validation, with the given message.
 */
using System;

namespace Alsanor.Services.Core.Exceptions
{
    public class SbsPaymentValidationException : Exception {
        public SbsPaymentValidationException(string errorMessage) : base(errorMessage) {
        }
    }
}
