// Stand-in for the balticSD.WindowsMobile.IO file access of the device link: no device
// is ever connected here, so these members hold no storage and are never reached with a device.
using System;
using System.IO;

namespace balticSD.WindowsMobile.IO
{
    public enum CESpecialFolder
    {
        Documents,
        Personal
    }

    public enum CEFileAccess
    {
        Read
    }

    public enum CEFileMode
    {
        OpenExisting
    }

    public enum CEFileShare
    {
        None
    }

    public class CEFileSystemInfo
    {
        /// <summary>
        /// The device path.
        /// </summary>
        public string FullName { get; private set; }

        protected CEFileSystemInfo(string path)
        {
            FullName = path;
        }

        /// <summary>
        /// Both folders are "\My Documents" on Windows Mobile.
        /// </summary>
        public static CEFileSystemInfo GetSpecialFolder(CESpecialFolder folder, WindowsMobileDevice device)
        {
            return new CEDirectoryInfo(device, "\\My Documents");
        }
    }

    public class CEDirectoryInfo : CEFileSystemInfo
    {
        public CEDirectoryInfo(WindowsMobileDevice device, string path) : base(path)
        {
        }

        public CEFileInfo[] GetFiles(string searchPattern)
        {
            return new CEFileInfo[0];
        }
    }

    public class CEFileInfo : CEFileSystemInfo
    {
        public CEFileInfo(WindowsMobileDevice device, string path) : base(path)
        {
        }

        public bool Exists
        {
            get { return false; }
        }

        public string Name
        {
            get { return FullName.Substring(FullName.LastIndexOf('\\') + 1); }
        }

        public CEFileStream Open(CEFileAccess access, CEFileMode mode, CEFileShare share)
        {
            throw new NotSupportedException();
        }

        public CEFileStream Create(bool overwrite)
        {
            throw new NotSupportedException();
        }
    }

    public class CEFileStream : IDisposable
    {
        public int Read(byte[] buffer, int offset, int count)
        {
            return 0;
        }

        public void Write(Stream source)
        {
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
