/*
 * Which app store is in use; the zero default is UnknownStore.
 */
using System.Security;
using System.Runtime.CompilerServices;

namespace Alsanor.InAppPurchase
{
    public enum StoreId
    {
        UnknownStore,
        AppleStore,
        GooglePlayStore
    }
}
