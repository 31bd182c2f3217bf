// Stand-in for the balticSD.WindowsMobile.IO file access of the device link (a device): device
// paths ("\My Documents\x") map into the stand-in device's local folder.
using System;
using System.IO;
using System.Linq;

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
        protected readonly WindowsMobileDevice _device;

        /// <summary>
        /// The device path.
        /// </summary>
        public string FullName { get; private set; }

        protected CEFileSystemInfo(WindowsMobileDevice device, string path)
        {
            _device = device;
            FullName = path;
        }

        internal string LocalPath
        {
            get { return _device.ToLocalPath(FullName); }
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
        public CEDirectoryInfo(WindowsMobileDevice device, string path) : base(device, path)
        {
        }

        public CEFileInfo[] GetFiles(string searchPattern)
        {
            if (!Directory.Exists(LocalPath))
            {
                return new CEFileInfo[0];
            }
            return Directory.GetFiles(LocalPath, searchPattern)
                .Select(f => new CEFileInfo(_device, FullName.TrimEnd('\\') + "\\" + Path.GetFileName(f)))
                .ToArray();
        }
    }

    public class CEFileInfo : CEFileSystemInfo
    {
        public CEFileInfo(WindowsMobileDevice device, string path) : base(device, path)
        {
        }

        public bool Exists
        {
            get { return File.Exists(LocalPath); }
        }

        public string Name
        {
            get { return FullName.Substring(FullName.LastIndexOf('\\') + 1); }
        }

        public CEFileStream Open(CEFileAccess access, CEFileMode mode, CEFileShare share)
        {
            return new CEFileStream(new FileStream(LocalPath, FileMode.Open, FileAccess.Read, FileShare.None));
        }

        /// <summary>
        /// Creates the file (and its folder), emptying an existing one when overwrite is set.
        /// </summary>
        public CEFileStream Create(bool overwrite)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LocalPath));
            return new CEFileStream(new FileStream(LocalPath, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write));
        }
    }

    public class CEFileStream : IDisposable
    {
        private readonly Stream _stream;

        internal CEFileStream(Stream stream)
        {
            _stream = stream;
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        /// <summary>
        /// Copies the whole of the source stream to the device file.
        /// </summary>
        public void Write(Stream source)
        {
            source.CopyTo(_stream);
        }

        public void Close()
        {
            _stream.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
