/*
 * Bridges Android memory signals to Unity. Get lazily calls Initialize, which on Android only
 * creates one persistent monitor object, starts the Java LowMemoryWarningService for the current
 * activity and logs the device's RAM class. LowRamDevice asks the Java side once and caches the
 * answer, falling back to memory size and graphics version when Java reports an error.
 * OnTrimMemory only logs the parsed level. OnLowMemory forwards a fixed message to
 * OnLowMemoryEvent subscribers on the main thread. Off Android, Get returns null and LowRamDevice
 * returns false.
 */
using UnityEngine;

using System;


namespace Alsanor.HiddenGame.Android
{
    public class AndroidMemoryMonitor : MonoBehaviour
    {
        /// <summary>
        /// Called on the main thread with the text "AndroidMemoryMonitor.OnLowMemory!" whenever
        /// OnLowMemory runs; the string argument OnLowMemory receives is not passed on.
        /// </summary>
        public System.Action<string> OnLowMemoryEvent;

        /// <summary>
        /// Used only to turn a parsed trim level into a readable log name; a level not listed here
        /// prints as its plain number.
        /// </summary>
        private enum TrimMemorySignal
        {
            TRIM_MEMORY_BACKGROUND		    = 40,
            TRIM_MEMORY_COMPLETE		    = 80,
            TRIM_MEMORY_MODERATE		    = 60,
            TRIM_MEMORY_RUNNING_CRITICAL	= 15,
            TRIM_MEMORY_RUNNING_LOW		    = 10,
            TRIM_MEMORY_RUNNING_MODERATE	= 5,
            TRIM_MEMORY_UI_HIDDEN		    = 20
        }

        /// <summary>
        /// Declaration order maps the int from Java's isLowRamDevice: 0 is FALSE, 1 is TRUE, 2 is
        /// ERROR.
        /// </summary>
        private enum LowMemoryDevice
        {
            FALSE,
            TRUE,
            ERROR
        }

        private static AndroidMemoryMonitor _instance = null;
        private static bool _initialized = false;
        private static bool? _lowRamDevice;
        public static bool LowRamDevice
        {
            get
            {
                // When Get returns null, false is returned without caching, so a later call on
                // Android still queries Java.
                if (_lowRamDevice.HasValue == false)
                {
                    var instance = AndroidMemoryMonitor.Get();
                    if (instance == null)
                    {
                        return false;
                    }
                    _lowRamDevice = instance.IsLowRamDevice();
                }
                return _lowRamDevice.GetValueOrDefault();
            }
        }

        public static AndroidMemoryMonitor Get()
        {
            if (!_initialized)
                Initialize();

            return _instance;
        }

        public static void Initialize()
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            // The _initialized check keeps a second call from creating another monitor object and
            // restarting the service.
            if (!_initialized)
            {
                GameObject gameObject = new GameObject(typeof(AndroidMemoryMonitor).Name);
                DontDestroyOnLoad(gameObject);

                _instance = gameObject.AddComponent<AndroidMemoryMonitor>();
                DontDestroyOnLoad(_instance);

                // Set before the trace below, because LowRamDevice calls Get. If the flag were
                // still false there, Get would call Initialize again and recurse.
                _initialized = true;

                StartMemoryMonitorService();
                AlsanorDebug.Trace("LowMemoryWarningService - " + (AndroidMemoryMonitor.LowRamDevice ? "LOW RAM DEVICE" : "STANDARD RAM DEVICE"));
            }
        }

        private static void StartMemoryMonitorService()
        {
            if (Application.platform != RuntimePlatform.Android)
                return;

            using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaClass lowMemoryWarningServiceClass = new AndroidJavaClass("net.alsanor.android.LowMemoryWarningService"))
            {
                // The Java service is handed the current activity through its static start method.
                lowMemoryWarningServiceClass.CallStatic("start", activity);
            }
        }

        bool IsLowRamDevice()
        {
            if (Application.platform != RuntimePlatform.Android)
                return false;

            int lowRamResult;
            using (AndroidJavaClass lowMemoryWarningServiceClass = new AndroidJavaClass("net.alsanor.android.LowMemoryWarningService"))
            {
                lowRamResult = lowMemoryWarningServiceClass.CallStatic<int>("isLowRamDevice");
            }

            LowMemoryDevice lowMemoryDevice = (LowMemoryDevice)lowRamResult;
            AlsanorDebug.Trace(lowMemoryDevice, SystemInfo.systemMemorySize, SystemInfo.graphicsDeviceVersion);

            if (lowMemoryDevice == LowMemoryDevice.TRUE)
                return true;

            if (lowMemoryDevice == LowMemoryDevice.FALSE)
                return false;

            // Reached only on ERROR (or an unexpected code). For example, 2048 MB is not low RAM.
            // With 1024 MB and "OpenGL ES 2.0" the device is low RAM, but with "OpenGL ES 3.0" it
            // is not.
            if (SystemInfo.systemMemorySize > 1024)
                return false;

            string graphicsDeviceVersion = SystemInfo.graphicsDeviceVersion;
            return !(graphicsDeviceVersion.Contains("3.0") || graphicsDeviceVersion.Contains("3.1"));
        }

        private void OnTrimMemory(string memorySignalString)
        {
            int memorySignal;
            // Non-numeric input is only logged. Trim levels never raise OnLowMemoryEvent.
            bool success = int.TryParse(memorySignalString, out memorySignal);
            if (success)
            {
                TrimMemorySignal signal = (TrimMemorySignal)memorySignal;
                AlsanorDebug.Trace("LowMemoryWarningService - OnTrimMemory ", signal.ToString());
            }
            else
            {
                AlsanorDebug.Trace("LowMemoryWarningService - Value cannot be parsed ", memorySignalString);
            }
        }

        private void OnLowMemory(string emptyString)
        {
            AlsanorDebug.Trace("LowMemoryWarningService - OnLowMemory");

            // Copying to a local captures the subscribers present now, so the dispatched lambda
            // does not read the field later.
            System.Action<string> onLowMemoryEvent = OnLowMemoryEvent;
            if (onLowMemoryEvent != null)
            {
                Promises.MainThreadDispatcher.Dispatch(() => onLowMemoryEvent("AndroidMemoryMonitor.OnLowMemory!"));
            }
        }
    }
}
