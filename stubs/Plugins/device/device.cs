// Stand-in for the "device" plug-in namespace (not its code). ThankyouPopupMediator imports it but uses none of
// its members, so nothing is declared in it.
namespace device
{
}
