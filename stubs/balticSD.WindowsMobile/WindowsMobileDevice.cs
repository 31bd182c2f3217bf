// Stand-in for the balticSD.WindowsMobile device link (a Windows Mobile phone over ActiveSync): a
// plain device with an empty registry. No device link exists on this machine, so the manager lists
// no device.
using System;
using System.Collections.Generic;

namespace balticSD.WindowsMobile
{
    public class WindowsMobileDevice
    {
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
