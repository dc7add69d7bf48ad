/*
 * Release levels with implicit values 0 to 3. Final is 0, so it is the default.
 */
namespace FENRIREL.UnityPods
{
    public enum VersionReleaseType
    {
        Final,
        ReleaseCandidate,
        Beta,
        Alpha
    }
}
