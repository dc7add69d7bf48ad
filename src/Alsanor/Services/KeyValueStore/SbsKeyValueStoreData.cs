namespace Alsanor.Services.KeyValueStore
{
    /// <summary>
    /// A bucket as the server keeps it: {"format_version":N,"data":...}.
    /// </summary>
    public class SbsKeyValueStoreData
    {
        public int format_version;
        public string data;
    }
}
