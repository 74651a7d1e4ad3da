// Stand-in for Unity's XR settings (UnityEngine.XR): records the loaded device; there is no
// headset. Not Unity.
namespace UnityEngine.XR
{
    /// <summary>The XR device; a device asked for is loaded at the end of the frame.</summary>
    public static class XRSettings
    {
        private static string _requestedDevice;

        public static string loadedDeviceName { get; private set; }

        public static bool enabled { get; set; }

        public static bool isDeviceActive => enabled && loadedDeviceName != "";

        public static void LoadDeviceByName(string deviceName) => _requestedDevice = deviceName;

        internal static void EndFrame()
        {
            loadedDeviceName = _requestedDevice ?? loadedDeviceName;
            _requestedDevice = null;
        }

        internal static void Reset()
        {
            _requestedDevice = null;
            loadedDeviceName = "";
            enabled = false;
        }
    }
}
