/*
 * A/B test membership: lists the groups, reads or changes the group for a named test, and exposes
 * tracking data.
 */
namespace Alsanor.Services.ConfigService.ABTesting
{
    public interface ISbsABTesting
    {
        string trackingData { get; }

        string[] GetAllGroups();
        string GetAllGroupsAsString();

        string GetGroupForABTest(string abTestname);
        void ChangeGroupForABTest(string abTestName, string toGroup);
    }
}
