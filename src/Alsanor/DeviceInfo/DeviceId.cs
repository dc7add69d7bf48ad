using System;
using UnityEngine;

namespace Alsanor.DeviceInfo
{
    /// <summary>
    /// An id of this installation: made once, kept in PlayerPrefs and the same on every later
    /// start until the app data is cleared.
    /// </summary>
    public static class DeviceId
    {
        private const string PREFS_KEY = "Alsanor.DeviceInfo.DeviceId";

        private static readonly object _lock = new object();
        private static string _uniqueIdentifier;

        public static string uniqueIdentifier
        {
            get
            {
                lock (_lock)
                {
                    if (_uniqueIdentifier == null)
                    {
                        _uniqueIdentifier = PlayerPrefs.GetString(PREFS_KEY, string.Empty);
                        if (_uniqueIdentifier.Length == 0)
                        {
                            _uniqueIdentifier = Guid.NewGuid().ToString("N");
                            PlayerPrefs.SetString(PREFS_KEY, _uniqueIdentifier);
                            PlayerPrefs.Save();
                        }
                    }
                    return _uniqueIdentifier;
                }
            }
        }
    }
}
