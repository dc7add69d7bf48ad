/*
 * Assigns a user to one group per A/B test and patches the game config to match. For each test, a
 * bucket comes from the MD5 of the test key joined with the unique id, reduced modulo the test's
 * divider, then matched against each group's remainder ranges; the chosen group name is stored at
 * the test's position. After loading, each test's group name selects the first group entry
 * carrying patches, which SbsABConfigPatcher applies. The changed flag links the two steps: a
 * manual group change sets it, so the next load keeps the override instead of recomputing.
 */
namespace Alsanor.Services.ConfigService.ABTesting {

using SimpleJSON;
using System.Collections.Generic;
using Alsanor.Services.Utilities;

public class SbsABGroups {
    public SbsABGroups(string uniqueId)
    {
        _uniqueId = uniqueId;
    }

    public const int AB_GROUPS_MAX = 255;

    public const string AB_GROUPS_TEST_GROUPS_KEY = "groups";

    public const string AB_GROUPS_TEST_NAME_KEY = "name";

    public const string AB_GROUPS_TEST_KEY_KEY = "key";

    public const string AB_GROUPS_TEST_POSITION_KEY = "position";

    public const string AB_GROUPS_PATCHES_KEY = "patches";

    public const string AB_GROUPS_KEY_KEY = "key";

    public const string AB_GROUPS_BUCKETS_KEY = "remainders";

    public const string AB_GROUPS_DIVIDER_KEY = "modulo";

    public const string AB_GROUPS_DEFAULT_GROUP = "0";

    public const string AB_GROUPS_EMPTY_GROUP = "-";

    /// <summary>
    /// One group name per test position; positions no test filled hold "-" after loading.
    /// </summary>
    protected string[] _abGroups;

    /// <summary>
    /// Filled during loading; a later test with the same key or name overwrites the earlier
    /// position.
    /// </summary>
    protected Dictionary<int, int> _groupKeyToPositionMap = new Dictionary<int, int>();

    protected Dictionary<string, int> _groupNameToPositionMap = new Dictionary<string, int>();

    private string _uniqueId;

    /// <summary>
    /// True after a load or a manual change; patching clears it.
    /// </summary>
    public bool changed = false;

    public string[] abGroups {
        get {
            return _abGroups;
        }
    }

    /// <summary>
    /// When changed is false, groups are rebuilt from scratch; when a manual change set it, the
    /// current groups are kept. Patching then clears the flag, so an override lasts for one load
    /// and the next load recomputes from the hash.
    /// </summary>
    public virtual void loadGroupsAndPatchConfig(JSONArray abConfig, JSONNode gameConfig)
    {
        if (!changed || _abGroups == null) {
            // Scratch array of 255 slots, so test positions must fall within 0..254 while loading;
            // it is trimmed afterwards.
            _abGroups = new string[AB_GROUPS_MAX];
            loadGroupsForABConfig(abConfig);
            changed = true;
        }
        patchGameConfig(abConfig, gameConfig);
    }

    private void loadGroupsForABConfig(JSONArray abConfig)
    {
        int maxTestPosition = loadGroupsAndGetMaxTestPosition(abConfig);
        // Trims to the highest position plus one; with no tests the length is 0 and patching is
        // skipped.
        resizeAndRefillAbGroups(maxTestPosition + 1);
    }

    private int loadGroupsAndGetMaxTestPosition(JSONArray abConfig)
    {
        int maxPosition = -1;
        
        for (int index = 0; index < abConfig.Count; index++) {
            int testPosition = loadGroupAndGetTestPosition(abConfig[index], index);
            maxPosition = getAdjustedMaxPosition(maxPosition, testPosition);
        }
        return maxPosition;
    }

    int loadGroupAndGetTestPosition(JSONNode abTest, int defaultPosition)
    {
        JSONArray groups = abTest[AB_GROUPS_TEST_GROUPS_KEY].AsArray;
        string testName = (string)abTest[AB_GROUPS_TEST_NAME_KEY];
        // Uses the "position" field when it parses as an int, otherwise the test's index in the
        // config array.
        int testPosition = getTestPosition(defaultPosition, abTest);
        setGroupForABTest(abTest, groups, testName, testPosition);
        return testPosition;
    }

    void setGroupForABTest(JSONNode abTest, JSONArray groups, string testName, int testPosition)
    {
        int testKey = getTestKey(abTest);
        setGroupBucketForABTest(abTest, groups, testKey, testPosition);
        setTestPositionToMaps(testName, testKey, testPosition);
    }

    void setGroupBucketForABTest(JSONNode abTest, JSONArray groups, int testKey, int testPosition)
    {
        // The divider comes from "modulo" and bounds the bucket to 0..divider-1.
        uint group = getGroupBucketForABTest(testKey, abTest[AB_GROUPS_DIVIDER_KEY].AsInt);
        _abGroups[testPosition] = getGroupNameForGroupBucket(groups, group);
    }

    private static int getTestKey(JSONNode abTest)
    {
        int testKeyAsInt;
        // A missing or non-numeric key counts as 0.
        if (!int.TryParse((string)abTest[AB_GROUPS_TEST_KEY_KEY], out testKeyAsInt)) {
            testKeyAsInt = 0;
        }
        return testKeyAsInt;
    }

    private static int getTestPosition(int defaultPosition, JSONNode abTest)
    {
        int testPositionAsInt;
         if(!int.TryParse((string)abTest[AB_GROUPS_TEST_POSITION_KEY], out testPositionAsInt)) {
            testPositionAsInt = defaultPosition;
        }
        return testPositionAsInt;
    }

    string getGroupNameForGroupBucket(JSONArray groups, uint groupBucket)
    {
        foreach (JSONNode group in groups) {
            string groupName = this.abGroupNameWhenGroupBucketInside(group, groupBucket);
            if (groupName != null) {
                return groupName;
            }
        }
        // No group's ranges contain the bucket, so the user lands in group "0".
        return AB_GROUPS_DEFAULT_GROUP;
    }

    void setTestPositionToMaps(string testName, int testKey, int testPosition)
    {
        _groupNameToPositionMap[testName] = testPosition;
        _groupKeyToPositionMap[testKey] = testPosition;
    }

    private int getAdjustedMaxPosition(int maxPosition, int testPosition)
    {
        if (testPosition > maxPosition) {
            return testPosition;
        }
        return maxPosition;
    }

    void resizeAndRefillAbGroups(int maxLength)
    {
        string[] newAbGroups = new string[maxLength];
        for (int i = 0; i < maxLength; i++) {
            if (_abGroups[i] != null) {
                newAbGroups[i] = _abGroups[i];
            } else {
                newAbGroups[i] = AB_GROUPS_EMPTY_GROUP;
            }
        }
        _abGroups = newAbGroups;
    }

    string abGroupNameWhenGroupBucketInside(JSONNode group, uint groupBucket)
    {
        if (group[AB_GROUPS_BUCKETS_KEY] != null) {
            // Remainders are comma-separated, e.g. "0-4,7" covers buckets 0 through 4 and bucket
            // 7; the first group containing the bucket wins.
            string[] buckets = group[AB_GROUPS_BUCKETS_KEY].Value.Split(',');
            if (buckets != null) {
                return abGroupNameForGroupBucket(group, buckets, groupBucket);
            }
        }
        return null;
    }

    string abGroupNameForGroupBucket(JSONNode group, string[] buckets, uint groupBucket)
    {
        for (int index = 0; index < buckets.Length; index++) {
            if (this.isGroupBucketInGroupBucketRange(groupBucket, buckets[index])) {
                return (string)group[AB_GROUPS_KEY_KEY];
            }
        }
        return null;
    }

    bool isGroupBucketInGroupBucketRange(uint group, string groupBucketRange)
    {
        int bucketStart;
        int bucketEnd;
        abTestBucketLimits(groupBucketRange, out bucketStart, out bucketEnd);
        // Comparing int with uint widens both to long, so the -1 limits from an empty or
        // multi-dash range never match.
        if (bucketStart <= group && group <= bucketEnd) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A dash marks a range only when it is not the first character; text that splits into more
    /// than two parts leaves both limits at -1, and non-numeric parts make Int32.Parse throw.
    /// </summary>
    void abTestBucketLimits(string bucketString, out int bucketStart, out int bucketEnd)
    {
        bucketStart = -1;
        bucketEnd = -1;
        if (bucketString.IndexOf('-') > 0) {
            string[] borders = bucketString.Split('-');
            if (borders.Length == 2) {
                bucketStart = System.Int32.Parse(borders[0]);
                bucketEnd = System.Int32.Parse(borders[1]);
            }
        } else if (bucketString.Length > 0) {
            bucketStart = bucketEnd = System.Int32.Parse(bucketString);
        }
    }

    private void patchGameConfig(JSONArray abConfig, JSONNode gameConfig)
    {
        if (changed && _abGroups.Length > 0) {
            for (int index = 0; index < abConfig.Count; index++) {
                JSONNode abTest = abConfig[index];
                JSONArray groups = abTest[AB_GROUPS_TEST_GROUPS_KEY].AsArray;
                // Uses the same position rule as loading, so each test reads back the slot it was
                // assigned.
                string groupName = _abGroups[getTestPosition(index, abTest)];
                patchGameConfigForGroupName(gameConfig, groups, groupName);
            }
        }
        changed = false;
    }

    private static void patchGameConfigForGroupName(JSONNode gameConfig, JSONArray groups, string groupName)
    {
        foreach (JSONNode group in groups) {
            if (shouldPatchGroup(group, groupName)) {
                SbsABConfigPatcher.RewriteConfig(gameConfig, group[AB_GROUPS_PATCHES_KEY]);
                // Only the first group whose key matches and has patches is applied.
                break;
            }
        }
    }

    private static bool shouldPatchGroup(JSONNode group, string groupName)
    {
        if (groupName.Equals((string)group[AB_GROUPS_KEY_KEY]) && group[AB_GROUPS_PATCHES_KEY] != null) {
            return true;
        }
        return false;
    }

    public void changeGroupForABTest(string abTestName, string group)
    {
        changeGroupForABTestAtPosition(groupPositionFromName(abTestName), group);
    }

    public void changeGroupForABTestAtPosition(int position, string group)
    {
        // Only one-character group names are accepted, and only at a position inside the trimmed
        // array that already holds a name.
        if (group.Length == 1 && groupForABTestAtPosition(position) != null) {
            _abGroups[position] = group;
            changed = true;
        }
    }

    /// <summary>
    /// Returns -1 for an unknown test, which groupForABTestAtPosition turns into null.
    /// </summary>
    public int groupPositionFromName(string abTestName)
    {
        if (_groupNameToPositionMap.ContainsKey(abTestName)) {
            return _groupNameToPositionMap[abTestName];
        }
        return -1;
    }

    public string groupForABTestAtPosition(int position)
    {
        if (position >= 0 && position < _abGroups.Length) {
            return _abGroups[position];
        }
        return null;
    }

    public string groupForABTest(string abTestName)
    {
        return groupForABTestAtPosition(groupPositionFromName(abTestName));
    }

    protected virtual uint getGroupBucketForABTest(int testKey, int divider)
    {
        // testKey + _uniqueId is string concatenation: key 7 and id "abc" hash the text "7abc".
        char[] md5 = CryptoUtils.GetMD5Chars(testKey + _uniqueId);
        return bucketForDigest(md5, divider);
    }

    /// <summary>
    /// Reads digest[0..31] as one 128-bit hex number and takes it modulo divider, reducing after
    /// each digit to keep the running value small. Example with divider 10 and leading digits "1f":
    /// 1 % 10 = 1, then (1*16 + 15) % 10 = 1.
    /// </summary>
    protected virtual uint bucketForDigest(char[] digest, int divider)
    {
        uint bucket = 0;
        for (int idx = 0; idx < 32; idx++) {
            bucket = (bucket * 16 + (uint)CryptoUtils.HexCharToHexInt(digest[idx])) % (uint)divider;
        }
        return bucket;
    }
}
}
