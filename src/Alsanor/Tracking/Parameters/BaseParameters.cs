using System.Collections.Generic;
using Alsanor.DeviceInfo;
using UnityEngine;

namespace Alsanor.Tracking.Parameters
{
    /// <summary>
    /// Fields of every call: device, user, app version, platform and the client time. The device values are read once,
    /// on the main thread, so AddParameters may run on any thread.
    /// </summary>
    public class BaseParameters : IParameterProvider
    {
        private readonly string _deviceId;
        private readonly string _appVersion;
        private readonly string _operatingSystem;
        private readonly string _deviceModel;
        private readonly string _platform;

        public BaseParameters()
        {
            _deviceId = DeviceId.uniqueIdentifier;
            _appVersion = Application.version;
            _operatingSystem = SystemInfo.operatingSystem;
            _deviceModel = SystemInfo.deviceModel;
            _platform = Application.platform.ToString();
        }

        public void AddParameters(Dictionary<string, object> data)
        {
            data["uid"] = _deviceId;
            data["sbsid"] = Tracking.sbsUserId;
            data["v"] = string.IsNullOrEmpty(BuildVersion.version) ? _appVersion : BuildVersion.version;
            data["pf"] = _platform;
            data["os"] = _operatingSystem;
            data["dev"] = _deviceModel;
            data["ts"] = Alsanor.Threadsafe.Time.EpochTime();
        }
    }
}
