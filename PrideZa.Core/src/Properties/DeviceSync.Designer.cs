namespace PrideZa.Core.Properties {
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class DeviceSync {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;
        internal DeviceSync() {
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("PrideZa.Core.Properties.DeviceSync", typeof(DeviceSync).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static string CopiedDeviceToLocalFmt {
            get {
                return ResourceManager.GetString("CopiedDeviceToLocalFmt", resourceCulture);
            }
        }
        internal static string CopiedFromDeviceFmt {
            get {
                return ResourceManager.GetString("CopiedFromDeviceFmt", resourceCulture);
            }
        }
        internal static string CopiedLocalToDeviceFmt {
            get {
                return ResourceManager.GetString("CopiedLocalToDeviceFmt", resourceCulture);
            }
        }
        internal static string CopiedRemoteDbTempFmt {
            get {
                return ResourceManager.GetString("CopiedRemoteDbTempFmt", resourceCulture);
            }
        }
        internal static string DBPathDeviceRequired {
            get {
                return ResourceManager.GetString("DBPathDeviceRequired", resourceCulture);
            }
        }
        internal static string DeviceConnected {
            get {
                return ResourceManager.GetString("DeviceConnected", resourceCulture);
            }
        }
        internal static string DeviceDisconnected {
            get {
                return ResourceManager.GetString("DeviceDisconnected", resourceCulture);
            }
        }
        internal static string FileOnDeviceDoesNotExist {
            get {
                return ResourceManager.GetString("FileOnDeviceDoesNotExist", resourceCulture);
            }
        }
        internal static string IconPathOnDevice {
            get {
                return ResourceManager.GetString("IconPathOnDevice", resourceCulture);
            }
        }
        internal static string LCMobileVersionTooLow {
            get {
                return ResourceManager.GetString("LCMobileVersionTooLow", resourceCulture);
            }
        }
        internal static string LocalFileDoesNotExist {
            get {
                return ResourceManager.GetString("LocalFileDoesNotExist", resourceCulture);
            }
        }
        internal static string MergedLocalDb {
            get {
                return ResourceManager.GetString("MergedLocalDb", resourceCulture);
            }
        }
        internal static string MergedRemoteDb {
            get {
                return ResourceManager.GetString("MergedRemoteDb", resourceCulture);
            }
        }
        internal static string ReadDatabase {
            get {
                return ResourceManager.GetString("ReadDatabase", resourceCulture);
            }
        }
        internal static string ReadDBPathDevice {
            get {
                return ResourceManager.GetString("ReadDBPathDevice", resourceCulture);
            }
        }
        internal static string ReadPathFromDeviceFmt {
            get {
                return ResourceManager.GetString("ReadPathFromDeviceFmt", resourceCulture);
            }
        }
        internal static string UsingDefaultIconPath {
            get {
                return ResourceManager.GetString("UsingDefaultIconPath", resourceCulture);
            }
        }
        internal static string UsingDefaultPath {
            get {
                return ResourceManager.GetString("UsingDefaultPath", resourceCulture);
            }
        }
        internal static string WaitingForConn {
            get {
                return ResourceManager.GetString("WaitingForConn", resourceCulture);
            }
        }
    }
}
