namespace Alsanor.Services.Core.Json2Sharp
{
    /// <summary>
    /// Answer to the device registration: the credentials the device signs its requests with.
    /// </summary>
    public class SbsDeviceRegistration
    {
        public string device_id { get; set; }
        public string user_id { get; set; }
        public string password { get; set; }
    }
}
