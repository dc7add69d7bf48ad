/*
 * Purchase failure reasons, numbered from 1, so zero matches no member.
 */
using System.Security;
using System.Runtime.CompilerServices;

namespace Alsanor.InAppPurchase
{
    public enum TransactionErrorCode
    {
        ProductNotAvailable = 1,
        PaymentNotAllowed,
        ValidationError,
        Unknown
    }
}
