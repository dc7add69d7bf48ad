/*
 * Internal static class that holds one compile-time version string.
 */
namespace System
{
    internal static class AssemblyVersionInformation
    {
        internal const string Version = "4.2.0";
    }
}
