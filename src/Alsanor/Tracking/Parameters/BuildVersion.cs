namespace Alsanor.Tracking.Parameters
{
    /// <summary>
    /// The build version tracking reports; empty until the build sets it.
    /// </summary>
    public static class BuildVersion
    {
        public static string version;
    }
}
