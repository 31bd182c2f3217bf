/*
 * A window that keeps the local database and a Windows Mobile device's database in step, and
 * optionally copies the PNG icon files between the two. Window_Loaded starts the device manager;
 * man_DeviceConnected reads the device's paths and version from its registry and fills the text
 * boxes. IsDeviceConnected uses that version check to enable or disable the sync command.
 * Synchronize then merges both databases, pushes the local one, or pulls the device one, depending
 * on which button raised the command. A device database is always read through a temporary local
 * copy opened as an encrypted XmlProvider, and uploads go through a temporary XmlProvider file
 * that is deleted afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

using Image = System.Drawing.Image;

using balticSD.WindowsMobile;
using balticSD.WindowsMobile.IO;
using PrideZa.Core;
using PrideZa.DAL;

using Galrador.UI;

namespace PrideZa
{
    /// <summary>
    /// Interaction logic for WinSynchronize.xaml
    /// </summary>
    public partial class WinSynchronize : Window
    {
        #region Fields

        private Style _styError, _stySuccess, _styStatus;
        /// <summary>
        /// Created in Window_Loaded, so it is null until the window has loaded; every other member
        /// uses only Devices[0] as the connected device.
        /// </summary>
        private WindowsMobileDeviceManager _man;
        private ILogProvider _logger;
        /// <summary>
        /// Stays false until a connected device reports a version of at least 1.6.1, and the sync
        /// command is disabled while it is false.
        /// </summary>
        private bool _versionValid;

        #endregion


        #region Constructors

        public WinSynchronize()
        {
            InitializeComponent();
            // Progress and error messages from every step, including the per-record output of
            // ImportDatabase, are written into the txtProgress box.
            _logger = new RichTextBoxLogger(txtProgress);
            txtLocalPath.Text = DalConfigurationManager.Provider.FormattedName;
            _styError = FindResource("ErrorStyle") as Style;
            _stySuccess = FindResource("SuccessStyle") as Style;
            _styStatus = FindResource("StatusStyle") as Style;
        }

        #endregion


        #region Event Handlers

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _logger.Log(I18nUtils.GetString("DeviceSync", "WaitingForConn") + "...", StatusMessage.StatusMessageType.Status);
            // instantiate the device manager
            _man = new WindowsMobileDeviceManager();
            // register listeners for connection and disconnection events
            _man.DeviceConnected += new EventHandler<DeviceConnectionChangedEventArgs>(man_DeviceConnected);
            // A disconnect only logs a message; the paths and _versionValid keep the values from
            // the last connected device.
            _man.DeviceDisconnected += (s, dce) => _logger.Log(I18nUtils.GetString("DeviceSync", "DeviceDisconnected"), StatusMessage.StatusMessageType.Status);
            // if a device is already connected, get its file paths
            if (_man.Devices.Count > 0)
            {
                // The handler is called directly for a device that was already attached before the
                // window loaded, because DeviceConnected would not be raised for it.
                man_DeviceConnected(null, new DeviceConnectionChangedEventArgs(_man.Devices[0]));
            }
        }
        /// <summary>
        /// Fills txtDevicePath and txtIconsDevice from the device's "PrideZa" key under the
        /// current-user registry hive, and falls back to the device's special folders when a value
        /// is missing or empty.
        /// </summary>
        private void man_DeviceConnected(object sender, DeviceConnectionChangedEventArgs e)
        {
            _logger.Log(I18nUtils.GetString("DeviceSync", "DeviceConnected"), StatusMessage.StatusMessageType.Success);
            string deviceDatabasePath = string.Empty, deviceIconPath = string.Empty;
            // Kept as 1.0 when the registry key is missing, so a device without the key always
            // fails the version check below.
            Version lcMobileVersion = new Version(1, 0);
            WindowsMobileDevice device = e.Device;
            CERegistry reg = new CERegistry(device);
            CERegistryKey lcKey = reg.DeviceRegistryCurrentUser.OpenSubkey("PrideZa");
            if (lcKey != null)
            {
                // Failures are swallowed, so any values read before the failure are kept; for
                // example, a malformed LCMobileVersion string leaves both paths set and the
                // version at 1.0.
                try
                {
                    deviceDatabasePath = lcKey.GetValue("DBLocation", string.Empty).ToString();
                    _logger.Log(I18nUtils.GetString("DeviceSync", "ReadDBPathDevice"), StatusMessage.StatusMessageType.Success);
                    deviceIconPath = lcKey.GetValue("IconLocation", string.Empty).ToString();
                    _logger.Log(I18nUtils.GetString("DeviceSync", "ReadPathFromDeviceFmt", deviceIconPath), StatusMessage.StatusMessageType.Success);
                    lcMobileVersion = new Version(lcKey.GetValue("LCMobileVersion", "1.0.0.0").ToString());
                }
                catch { }
            }
            // An empty database path, whether from a missing key or a failed read, is replaced by
            // the device's Documents folder.
            if (deviceDatabasePath.Length == 0)
            {
                CEFileSystemInfo documents = CEFileSystemInfo.GetSpecialFolder(CESpecialFolder.Documents, device);
                deviceDatabasePath = documents.FullName;
                _logger.Log(I18nUtils.GetString("DeviceSync", "UsingDefaultPath"), StatusMessage.StatusMessageType.Status);
            }
            // The default icon directory is an "Icons" folder inside the device's Personal folder.
            if (deviceIconPath.Length == 0)
            {
                CEFileSystemInfo personal = CEFileSystemInfo.GetSpecialFolder(CESpecialFolder.Personal, device);
                string dir = personal.FullName;
                deviceIconPath = System.IO.Path.Combine(dir, "Icons");
                _logger.Log(I18nUtils.GetString("DeviceSync", "UsingDefaultIconPath"), StatusMessage.StatusMessageType.Status);
            }
            Version minVersion = new Version(1, 6, 1);
            // The text boxes and _versionValid are set through the application dispatcher, so they
            // are updated on the UI thread whichever thread raised the event.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                // update GUI
                txtDevicePath.Text = deviceDatabasePath;
                txtIconsDevice.Text = deviceIconPath;
                // check PPC application version
                if (lcMobileVersion < minVersion)
                {
                    _logger.Log(I18nUtils.GetString("DeviceSync", "LCMobileVersionTooLow", minVersion.ToString(3)), StatusMessage.StatusMessageType.Error);
                    _versionValid = false;
                }
                else _versionValid = true;
            }));
        }

        private void IsDeviceConnected(object sender, CanExecuteRoutedEventArgs e)
        {
            // IsLoaded is checked first so that _man, which is null before Window_Loaded, is never
            // dereferenced while the command is queried early.
            e.CanExecute = IsLoaded && _man.Devices.Count > 0 && _versionValid;
        }

        /// <summary>
        /// A single command handler serves three buttons, and e.OriginalSource chooses the mode:
        /// btnSync merges, btnToDevice overwrites the device, and btnFromDevice overwrites local
        /// data. Any exception ends the run and is logged rather than thrown, so a failure partway
        /// through can leave one side already rewritten.
        /// </summary>
        private void Synchronize(object sender, ExecutedRoutedEventArgs e)
        {
            // check for connected device
            if (_man.Devices.Count == 0) return;
            // check for remote path
            if (txtDevicePath.Text.Trim().Length == 0)
            {
                DialogBox.ShowAlert(this, I18nUtils.GetString("DeviceSync", "DBPathDeviceRequired"), I18nUtils.GetString("Errors", "Error"));
                return;
            }
            CEFileInfo remoteInfo;
            try
            {
                // get synchronization options
                bool includeIcons = chkIncludeIcons.IsChecked == true;
                // The local icon folder is always "Icons" under the application path, while the
                // device folder is whatever the user left in txtIconsDevice.
                string localIconPath = System.IO.Path.Combine(Utils.GetApplicationPath(), "Icons"), deviceIconPath = txtIconsDevice.Text,
                    devicePath = txtDevicePath.Text;
                WindowsMobileDevice device = _man.Devices[0];
                // read local database
                IDbProvider localProvider = DalConfigurationManager.Provider;
                XmlProvider remoteProvider = null;
                // Error code 232 is reported both for a missing local database and, below, for a
                // missing database file on the device.
                if (!localProvider.CanAttemptConnection)
                {
                    throw new PrideZaException(I18nUtils.GetString("DeviceSync", "LocalFileDoesNotExist"), 232);
                }
                remoteInfo = new CEFileInfo(device, devicePath);
                CEDirectoryInfo remoteIconDirectory = new CEDirectoryInfo(device, deviceIconPath);
                if (e.OriginalSource == btnSync)
                {
                    // intelligent synchronization (treat this side as primary)
                    // check if database file exists
                    if (remoteInfo.Exists)
                    {
                        // copy to local file
                        string tempPath = CopyToLocal(remoteInfo.FullName);
                        // The downloaded copy is first opened with an Aes256EncryptionService
                        // built without a key; CheckPassword decides whether the user must be
                        // asked for the device database's password.
                        remoteProvider = new XmlProvider(tempPath, new Aes256EncryptionService());
                        // check password
                        if (!remoteProvider.CheckPassword())
                        {
                            // database encrypted with different key
                            WinPromptPassword frmPassword = new WinPromptPassword(remoteProvider);
                            frmPassword.Owner = this;
                            // If the dialog returns false or null, the temporary copy is deleted
                            // and the handler returns without changing either database.
                            if (!frmPassword.ShowDialog() ?? true) { File.Delete(tempPath); return; }
                            // load database
                            remoteProvider = (XmlProvider)frmPassword.DatabaseProvider;
                        }
                        DatabaseContents localContents = localProvider.ReadDatabase();
                        DatabaseContents remoteContents = remoteProvider.ReadDatabase();
                        _logger.Log(I18nUtils.GetString("DeviceSync", "ReadDatabase"), StatusMessage.StatusMessageType.Success);
                        // synchronize
                        DatabaseContents syncResult = DatabaseContents.SynchronizeDatabases(localContents, remoteContents);
                        localProvider.ClearDatabase();
                        localProvider.ImportDatabase(syncResult, _logger);
                        _logger.Log(I18nUtils.GetString("DeviceSync", "MergedLocalDb"), StatusMessage.StatusMessageType.Success);
                        remoteProvider.ClearDatabase();
                        remoteProvider.ImportDatabase(syncResult, _logger);
                        _logger.Log(I18nUtils.GetString("DeviceSync", "MergedRemoteDb"), StatusMessage.StatusMessageType.Success);
                        // delete temp file and upload to device
                        FileInfo info = new FileInfo(tempPath);
                        // The merged remote provider is written to a fresh temporary file under
                        // the local provider's key and uploaded; after that, the downloaded copy
                        // is deleted.
                        CopyLocalToDevice(remoteProvider, remoteInfo);
                        info.Delete();
                    }
                    else
                    {
                        // device does not have a copy of the database
                        // copy local database to mobile device
                        CopyLocalToDevice(localProvider, remoteInfo);
                        _logger.Log(I18nUtils.GetString("DeviceSync", "CopiedLocalToDeviceFmt", localProvider.FileName, remoteInfo.FullName), StatusMessage.StatusMessageType.Success);
                    }
                    // synchronize icons
                    if (includeIcons)
                    {
                        SynchronizeIcons(device, localIconPath, remoteIconDirectory);
                    }
                }
                else if (e.OriginalSource == btnToDevice)
                {
                    // copy local database to mobile device
                    CopyLocalToDevice(localProvider, remoteInfo);
                    // A push needs no download or password check, because the device file is
                    // recreated from the local data.
                    _logger.Log(I18nUtils.GetString("DeviceSync", "CopiedLocalToDeviceFmt", localProvider.FormattedName, remoteInfo.FullName), StatusMessage.StatusMessageType.Success);
                    if (includeIcons)
                    {
                        CopyLocalIconsToDevice(device, localIconPath, remoteIconDirectory);
                    }
                }
                else if (e.OriginalSource == btnFromDevice)
                {
                    // data on device overwrites local data
                    // check if database file exists
                    if (!remoteInfo.Exists)
                    {
                        // Unlike a merge, a pull needs an existing device file and cannot fall
                        // back to uploading the local data.
                        throw new PrideZaException(I18nUtils.GetString("DeviceSync", "FileOnDeviceDoesNotExist"), 232);
                    }
                    // copy to local file
                    string tempPath = CopyToLocal(devicePath);
                    // This branch passes devicePath as typed, where the merge branch passes
                    // remoteInfo.FullName; both name the same device file.
                    remoteProvider = new XmlProvider(tempPath, new Aes256EncryptionService());
                    // check password
                    if (!remoteProvider.CheckPassword())
                    {
                        // database encrypted with different key
                        WinPromptPassword frmPassword = new WinPromptPassword(remoteProvider);
                        frmPassword.Owner = this;
                        // A false result cancels the pull and deletes the temporary copy before
                        // anything local is cleared.
                        if (!frmPassword.ShowDialog() ?? false) { File.Delete(tempPath); return; }
                        // load database
                        remoteProvider = (XmlProvider)frmPassword.DatabaseProvider;

                    }
                    // read new database
                    DatabaseContents contents = remoteProvider.ReadDatabase();
                    _logger.Log(I18nUtils.GetString("DeviceSync", "ReadDatabase"), StatusMessage.StatusMessageType.Success);
                    // copy database into local
                    localProvider.ClearDatabase();
                    // Local data is cleared before the import, so a failure during ReadDatabase
                    // above leaves it untouched, while a failure during the import leaves it
                    // partly filled.
                    localProvider.ImportDatabase(contents, _logger);
                    _logger.Log(I18nUtils.GetString("DeviceSync", "CopiedDeviceToLocalFmt", remoteProvider.FileName, localProvider.FormattedName), StatusMessage.StatusMessageType.Success);
                    // delete temp file
                    File.Delete(tempPath);
                    if (includeIcons)
                    {
                        CopyRemoteIconsToLocal(localIconPath, remoteIconDirectory);
                    }
                }
            }
            catch (PrideZaException lex)
            {
                // Errors this code raises on purpose carry a numeric code, shown together with the
                // message; other exceptions show only their message.
                _logger.Log(I18nUtils.GetString("Errors", "ErrorCodeFmt", lex.ErrorCode.ToString(), lex.Message), StatusMessage.StatusMessageType.Error);
            }
            catch (Exception ex)
            {
                _logger.Log(I18nUtils.GetString("Errors", "Error") + ": " + ex.Message, StatusMessage.StatusMessageType.Error);
            }
        }

        /// <summary>
        /// Downloads a device file into a new temporary file and returns its path; the caller owns
        /// that file and is responsible for deleting it.
        /// </summary>
        private string CopyToLocal(string remotePath)
        {
            // GetTempFileName already creates an empty file, which is why the stream below can use
            // FileMode.Open instead of creating the file.
            FileInfo info = new FileInfo(System.IO.Path.GetTempFileName());
            CEFileInfo remoteInfo = new CEFileInfo(_man.Devices[0], remotePath);
            FileStream localStream = null;
            CEFileStream remoteStream = null;
            try
            {
                localStream = info.Open(FileMode.Open, FileAccess.ReadWrite);
                remoteStream = remoteInfo.Open(CEFileAccess.Read, CEFileMode.OpenExisting, CEFileShare.None);
                byte[] buffer = new byte[2048];
                int bytesRead = 0;
                // The file is copied in 2048-byte blocks until Read returns 0; only bytesRead
                // bytes are written, so a short last block adds no stray bytes.
                while ((bytesRead = remoteStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    localStream.Write(buffer, 0, bytesRead);
                }
                _logger.Log(I18nUtils.GetString("DeviceSync", "CopiedRemoteDbTempFmt", info.FullName), StatusMessage.StatusMessageType.Status);
            }
            finally
            {
                // Errors while closing are swallowed so that one failed Close does not stop the
                // other stream from being closed or replace an exception from the copy.
                try
                {
                    if (localStream != null) localStream.Close();
                }
                catch { }
                try
                {
                    if (remoteStream != null) remoteStream.Close();
                }
                catch { }
            }
            return info.FullName;
        }

        /// <summary>
        /// Exports any local provider into a temporary XmlProvider encrypted with the local
        /// provider's key, uploads that file to remoteInfo, and then deletes it. The device copy
        /// therefore always uses the local password.
        /// </summary>
        private void CopyLocalToDevice(IDbProvider localProvider, CEFileInfo remoteInfo)
        {
            // create a temporary XML provider
            XmlProvider xml = new XmlProvider(System.IO.Path.GetTempFileName(), new Aes256EncryptionService(localProvider.Encryption.EncryptionKey));
            // copy contents from database provider to XML provider
            DatabaseContents local = localProvider.ReadDatabase();
            _logger.Log(I18nUtils.GetString("DeviceSync", "ReadDatabase"), StatusMessage.StatusMessageType.Success);
            xml.ImportDatabase(local, _logger);
            // upload XML provider
            FileInfo localInfo = new FileInfo(xml.FileName);
            FileStream localStream = null;
            CEFileStream remoteStream = null;
            try
            {
                localStream = File.OpenRead(localInfo.FullName);
                // The device file is created, or replaced if it already exists, and the whole
                // local stream is written in one Write call.
                remoteStream = remoteInfo.Create(true);
                remoteStream.Write(localStream);
            }
            finally
            {
                try
                {
                    if (localStream != null) localStream.Close();
                }
                catch { }
                try
                {
                    if (remoteStream != null) remoteStream.Close();
                }
                catch { }
            }
            File.Delete(xml.FileName);
        }

        /// <summary>
        /// The order matters: pulling first means the push in step 2 sees the icons that were just
        /// downloaded in the local folder and skips them on the device, where they already exist.
        /// </summary>
        private void SynchronizeIcons(WindowsMobileDevice device, string localDirectory, CEDirectoryInfo remoteDirectory)
        {
            // step 1: copy device files into local directory
            CopyRemoteIconsToLocal(localDirectory, remoteDirectory);
            // step 2: copy files back to device
            CopyLocalIconsToDevice(device, localDirectory, remoteDirectory);
        }

        /// <summary>
        /// Copies each device PNG whose name is not in the local folder; files that exist on both
        /// sides are never overwritten, whatever their contents.
        /// </summary>
        private void CopyRemoteIconsToLocal(string localDirectory, CEDirectoryInfo remoteDirectory)
        {
            string[] localFileNames = Directory.GetFiles(localDirectory, "*.png");
            CEFileInfo[] remoteFiles = remoteDirectory.GetFiles("*.png");
            foreach (CEFileInfo remote in remoteFiles)
            {
                try
                {
                    // only copy if the file doesn't exist locally
                    if (!localFileNames.Contains(System.IO.Path.Combine(localDirectory, remote.Name), StringComparer.OrdinalIgnoreCase))
                    {
                        // Each file has its own try block, so one unreadable icon is logged with
                        // code 238 and the loop moves on to the next.
                        using (CEFileStream source = remote.Open(CEFileAccess.Read, CEFileMode.OpenExisting, CEFileShare.None))
                        {
                            FileInfo local = new FileInfo(System.IO.Path.Combine(localDirectory, remote.Name));
                            using (FileStream dest = local.Create())
                            {
                                _logger.Log(I18nUtils.GetString("DeviceSync", "CopiedFromDeviceFmt", remote.Name, local.FullName), StatusMessage.StatusMessageType.Success);
                                // copy file contents
                                byte[] buffer = new byte[2048];
                                int bytesRead = 0;
                                while ((bytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    dest.Write(buffer, 0, bytesRead);
                                }
                                source.Close();
                                dest.Close();
                            }
                        }
                    }
                }
                catch (Exception iex)
                {
                    // Icon failures are logged with the Status type, not Error, because they do
                    // not stop the synchronization.
                    _logger.Log(I18nUtils.GetString("Errors", "ErrorCodeFmt", "238", iex.Message), StatusMessage.StatusMessageType.Status);
                }
            }
        }

        /// <summary>
        /// Uploads each local PNG that is missing from the device folder; existing device files are
        /// left alone, and each failure is logged with code 237 while the loop continues.
        /// </summary>
        private void CopyLocalIconsToDevice(WindowsMobileDevice device, string localDirectory, CEDirectoryInfo remoteDirectory)
        {
            string[] localFileNames = Directory.GetFiles(localDirectory, "*.png");
            string remoteDevicePath = remoteDirectory.FullName;
            foreach (string localFileName in localFileNames)
            {
                try
                {
                    // check for large icons
                    using (Image img = Image.FromFile(localFileName))
                    {
                        // An icon is skipped only when both width and height exceed 32 pixels; for
                        // example, 48x48 is skipped, while 48x16 and 32x32 are uploaded.
                        if (img.Width > 32 && img.Height > 32)
                        {
                            // icon too large
                            continue;
                        }
                        else img.Dispose();
                    }
                    // The device file keeps the local file name, placed in the device icon folder.
                    string remoteFileName = System.IO.Path.GetFileName(localFileName);
                    // see if the file exists remotely
                    CEFileInfo remote = new CEFileInfo(device, System.IO.Path.Combine(remoteDevicePath, remoteFileName));
                    // only copy if the file doesn't exist remotely
                    if (!remote.Exists)
                    {
                        using (CEFileStream dest = remote.Create(true))
                        {
                            using (FileStream source = File.OpenRead(localFileName))
                            {
                                _logger.Log(I18nUtils.GetString("DeviceSync", "CopiedLocalToDeviceFmt", source.Name, remote.FullName), StatusMessage.StatusMessageType.Success);
                                dest.Write(source);
                            }
                        }
                    }
                }
                catch (Exception iex)
                {
                    _logger.Log(I18nUtils.GetString("Errors", "ErrorCodeFmt", "237", iex.Message), StatusMessage.StatusMessageType.Status);
                }
            }
        }

        private void WaitForWorker(System.ComponentModel.BackgroundWorker worker)
        {
            while (worker.IsBusy)
            {
                // Invoking an empty delegate at Background priority makes the UI thread first
                // process everything queued at a higher priority, so the window keeps redrawing
                // while this loop waits for the worker to finish.
                Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(() => { }));
            }
        }

        #endregion
    }
}
