/*
 * Holds the client's identity: sbs_id is sent as the X-SBS-ID header, password keys the response
 * signature checks, and SbsCore.AreCredentialsSet needs every field except facebook_id to be
 * non-null. ToString lists all five fields.
 */
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Utilities;

namespace Alsanor.Services.Core
{
    public class SbsCredentials
    {
        public string sbs_id { get; set; }
        public string user_id { get; set; }
        public string device_id { get; set; }
        public string password { get; set; }
        public string facebook_id { get; set; }

        public SbsCredentials ()
        {
        }
        
        public SbsCredentials (string sbsId)
        {
            sbs_id = sbsId;
        }

        public override string ToString ()
        {
            return string.Format("sbs_id: {0}, user_id: {1}, device_id: {2}, password: {3}, facebook_id: {4}", sbs_id, user_id, device_id, password, facebook_id); 
        }
    }
}
