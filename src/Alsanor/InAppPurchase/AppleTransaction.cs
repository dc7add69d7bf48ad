/*
 * Plain data for one Apple transaction: its id, product id and receipt in base64.
 */
using System.Security;
using System.Runtime.CompilerServices;

namespace Alsanor.InAppPurchase
{
    public struct AppleTransaction
    {
        public string transactionId;
        public string productId;
        public string receiptInBase64;
    }
}
