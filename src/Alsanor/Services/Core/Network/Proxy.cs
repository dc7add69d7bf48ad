using System;
using UnityEngine;

namespace Alsanor.Services.Core.Network
{
    public static class Proxy
    {
        /// <summary>
        /// Uses the proxy configured on the device for every later WebRequest. Only Android can
        /// tell, elsewhere the setting is left as it is.
        /// </summary>
        [Obsolete("Use SbsNativeProxy.SetGlobalDefaultProxy on Android")]
        public static void SetGlobalDefaultProxy()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }
            try
            {
                SbsNativeProxy.SetGlobalDefaultProxy();
            }
            catch (Exception ex)
            {
                Debug.LogWarning("Could not read the proxy settings: " + ex.Message);
            }
        }
    }
}
