/*
 * Outcome of a product query, including partial results and disabled payments.
 */
using System.Security;
using System.Runtime.CompilerServices;

namespace Alsanor.InAppPurchase
{
    public enum ProductQueryState
    {
        InProgress,
        Success,
        LessThanExpected,
        PaymentIsDisabled,
        Failed
    }
}
