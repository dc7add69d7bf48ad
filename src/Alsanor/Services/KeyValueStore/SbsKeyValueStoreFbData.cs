/*
 * Plain record pairing a Facebook id and user id with key-value store data.
 */
namespace Alsanor.Services.KeyValueStore
{
    public class SbsKeyValueStoreFbData
    {
        public string fb_id;
        public string user_id;
        public SbsKeyValueStoreData data;
    }
}
