/*
 * Reads the device proxy settings through a Java helper object and turns them into a .NET
 * WebProxy. The helper is built from the current Unity activity on first access to proxySettings
 * and cached in _proxySettings, so every getter reuses it; because it relies on AndroidJavaObject
 * it only works in the Android player. SetGlobalDefaultProxy installs the result of getWebProxy as
 * the process-wide default when one exists.
 */
using UnityEngine;
using System.Net;

namespace Alsanor.Services.Core.Network
{
    public class SbsNativeProxy
    {
        private static AndroidJavaObject _proxySettings = null;

        private static AndroidJavaObject proxySettings
        {
            get
            {
                if (_proxySettings == null)
                {
                    AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    _proxySettings = new AndroidJavaObject("com.alsanor.sbs.unity.device.utils.ProxySettings", up.GetStatic<AndroidJavaObject>("currentActivity"));
                }

                return _proxySettings;
            }
        }

        public static string getHost()
        {
            return proxySettings.Call<string>("getHost");
        }

        public static int getPort()
        {
            return proxySettings.Call<int>("getPort");
        }

        public static string getExclusionList()
        {
            return proxySettings.Call<string>("getExclusionList");
        }

        public static WebProxy getWebProxy()
        {
            string host = getHost();
            int port = getPort();
            if (host == string.Empty || port == 0 || port == -1)
            {
                return null;
            }
            return new WebProxy()
            {
                Address = new System.Uri("http://" + host + ":" + port)
            };
        }

        public static void SetGlobalDefaultProxy()
        {
            WebProxy proxy = getWebProxy();

            if (proxy != null)
            {
                Debug.Log("Using proxy:" + proxy.Address);
                GlobalProxySelection.Select = proxy; // every call using WebRequest.Create(...) will use the proxy.
            }
        }
    }
}
