// Stand-in for the balticSD.WindowsMobile device link (a Windows Mobile phone over ActiveSync): a
// plain device whose storage is a local folder and whose registry is empty. No device link exists
// on this machine, so the manager lists no device.
using System;
using System.Collections.Generic;
using System.IO;

namespace balticSD.WindowsMobile
{
    public class WindowsMobileDevice
    {
        /// <summary>
        /// Local folder holding the device's file system ("\My Documents\x" lies at RootPath/My Documents/x).
        /// </summary>
        public string RootPath { get; private set; }

        public WindowsMobileDevice(string rootPath)
        {
            RootPath = rootPath;
        }

        internal string ToLocalPath(string devicePath)
        {
            return Path.Combine(RootPath, devicePath.Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar));
        }
    }

    public class DeviceConnectionChangedEventArgs : EventArgs
    {
        public WindowsMobileDevice Device { get; private set; }

        public DeviceConnectionChangedEventArgs(WindowsMobileDevice device)
        {
            Device = device;
        }
    }

    public class WindowsMobileDeviceManager
    {
        public event EventHandler<DeviceConnectionChangedEventArgs> DeviceConnected;
        public event EventHandler<DeviceConnectionChangedEventArgs> DeviceDisconnected;

        private readonly List<WindowsMobileDevice> _devices = new List<WindowsMobileDevice>();

        /// <summary>
        /// The connected devices: none, as this machine has no device link.
        /// </summary>
        public IList<WindowsMobileDevice> Devices
        {
            get { return _devices; }
        }
    }

    public class CERegistry
    {
        public CERegistry(WindowsMobileDevice device)
        {
        }

        public CERegistryKey DeviceRegistryCurrentUser
        {
            get { return new CERegistryKey(); }
        }
    }

    /// <summary>
    /// A key of the stand-in device's registry, which holds no subkeys and no values.
    /// </summary>
    public class CERegistryKey
    {
        internal CERegistryKey()
        {
        }

        /// <summary>
        /// The named subkey, or null when the device has none.
        /// </summary>
        public CERegistryKey OpenSubkey(string name)
        {
            return null;
        }

        public object GetValue(string name, object defaultValue)
        {
            return defaultValue;
        }
    }
}
