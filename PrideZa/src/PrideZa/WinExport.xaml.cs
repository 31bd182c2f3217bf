/*
 * Export dialog that gathers a target format, encryption algorithm, password and file path, which
 * the caller reads from its properties once DialogResult is true. The constructor fills the format
 * list and the encryption box and builds a six-entry file filter. Choosing a format either enables
 * the encryption choice or forces a value, and every format or encryption change recomputes the
 * file chooser's default extension and filter index and rewrites the extension of the chosen path.
 * The export is accepted only after the path passes validation, at which point the application
 * settings are saved and the dialog closes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Controls;
using PrideZa.Core;
using static PrideZa.Core.Constants;

namespace PrideZa
{
    /// <summary>
    /// Interaction logic for WinExport.xaml
    /// </summary>
    public partial class WinExport : Window
    {

        /// <summary>
        /// Default is XML, so an export dialog opened without arguments starts on XML with
        /// encryption enabled.
        /// </summary>
        public static DependencyProperty FileTypeProperty = DependencyProperty.Register("FileType", typeof(Constants.DataType), typeof(WinExport), new PropertyMetadata(Constants.DataType.XML));

        /// <summary>
        /// Read by lstType_SelectionChanged and UpdateFileExtension to pick the encryption rule,
        /// extension and filter entry.
        /// </summary>
        public Constants.DataType FileType
        {
            get { return (Constants.DataType)GetValue(FileTypeProperty); }
            set { SetValue(FileTypeProperty, value); }
        }

        public static DependencyProperty SelectedFileProperty = DependencyProperty.Register("SelectedFile", typeof(string), typeof(WinExport), new PropertyMetadata(string.Empty));

        public string SelectedFile
        {
            // Convert.ToString returns an empty string for a null value, so the Length check in
            // UpdateFileExtension never sees null.
            get { return Convert.ToString(GetValue(SelectedFileProperty)); }
            set { SetValue(SelectedFileProperty, value); }
        }

        /// <summary>
        /// Defaults to None; lstType_SelectionChanged overwrites it for every format except XML and
        /// SQLite.
        /// </summary>
        public static DependencyProperty EncryptionAlgorithmProperty = DependencyProperty.Register("EncryptionAlgorithm", typeof(EncryptionProviders), typeof(WinExport), new PropertyMetadata(EncryptionProviders.None));

        public EncryptionProviders EncryptionAlgorithm
        {
            get { return (EncryptionProviders)GetValue(EncryptionAlgorithmProperty); }
            set { SetValue(EncryptionAlgorithmProperty, value); }
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property, so the value is forwarded to and from
        /// the control.
        /// </summary>
        public string Password
        {
            get { return this.txtPassword.Password; }
            set { this.txtPassword.Password = value; }
        }

        public WinExport()
        {
            InitializeComponent();
            this.cboEncryption.ItemsSource = EnumBinder.EnumHelper.ToList<string>(typeof(EncryptionProviders));

            // Keys are the enum values and values are the localized labels shown in lstType.
            var types = new Dictionary<Constants.DataType, string>()
            {
                { Constants.DataType.XML, I18nUtils.GetString("Strings", "XmlFile") },
                { Constants.DataType.SQLite, I18nUtils.GetString("Strings", "SQLiteDatabase") },
                { Constants.DataType.Legacy, I18nUtils.GetString("Strings", "LegacyDatabase") },
                { Constants.DataType.CsvFile, I18nUtils.GetString("Strings", "CsvFile") },
                { Constants.DataType.HtmlFile, I18nUtils.GetString("Strings", "HtmlFile") }
            };
            this.lstType.ItemsSource = types;

            // The filter has six label/pattern pairs; UpdateFileExtension selects indices 2 to 6
            // for the second through sixth pairs, so the all-files entry is index 1 and this order
            // must not change.
            this.filenameChooser.FilterString = string.Format("{0}|*.*|{1} (*.xml)|*.lce;*.xml|{2} (*.lce)|*.lce;*.db3|{3} (*.lce)|*.lce|{4} (*.csv)|*.csv|{5} (*.html)|*.html;*.htm",
                I18nUtils.GetString("Strings", "AllFiles"),
                I18nUtils.GetString("Strings", "PrideZaDatabases"),
                I18nUtils.GetString("Strings", "SQLiteDatabases"),
                I18nUtils.GetString("Strings", "LegacyDatabase"),
                I18nUtils.GetString("Strings", "CsvFiles"),
                I18nUtils.GetString("Strings", "HtmlFiles"));
        }

        /// <summary>
        /// UpdateFileExtension does nothing before the window is loaded, so the Loaded handler is
        /// what applies the preset type's extension and filter.
        /// </summary>
        public WinExport(Constants.DataType type, EncryptionProviders encryption) : this()
        {
            this.FileType = type;
            this.EncryptionAlgorithm = encryption;
            this.Loaded += (s, e) => UpdateFileExtension();
        }

        private void StartExport(object sender, ExecutedRoutedEventArgs e)
        {
            // Settings are saved only when validation passes; setting DialogResult closes the
            // modal dialog.
            if (ValidateFilename())
            {
                Properties.Settings.Default.Save();
                this.DialogResult = true;
            }
        }

        private void CloseWindow(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private bool ValidateFilename()
        {
            bool result = true;

            // An empty path alerts and fails. An existing file prompts Yes/No with No as the
            // default, and any answer but Yes fails; the prompt appears only when the file exists.
            if (string.IsNullOrEmpty(this.SelectedFile))
            {
                Galrador.UI.DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "FilenameRequired"), I18nUtils.GetString("Errors", "Error"));
                result = false;
            }
            else if (System.IO.File.Exists(this.SelectedFile)
                && Galrador.UI.DialogBox.Show(this, I18nUtils.GetString("Strings", "FileExistsOverwritePrompt"), I18nUtils.GetString("Strings", "FileExists"), Galrador.UI.DialogBox.DialogBoxType.YesNo, Galrador.UI.DialogBox.DialogBoxIcon.Warning, Galrador.UI.DialogBox.DialogBoxButton.No) != Galrador.UI.DialogBox.DialogBoxButton.Yes)
            {
                result = false;
            }

            return result;
        }

        #region Events

        private void lstType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only XML and the SQLite database let the user choose encryption. CSV and HTML are
            // forced to None, and legacy databases are forced to Aes256. Any unlisted type also
            // gets Aes256.
            switch (FileType)
            {
                case Constants.DataType.XML:
                case Constants.DataType.SQLite:
                    this.cboEncryption.IsEnabled = true;
                    break;
                case Constants.DataType.HtmlFile:
                case Constants.DataType.CsvFile:
                    this.EncryptionAlgorithm = EncryptionProviders.None;
                    this.cboEncryption.IsEnabled = false;
                    break;
                case Constants.DataType.Legacy:
                    this.EncryptionAlgorithm = EncryptionProviders.Aes256;
                    this.cboEncryption.IsEnabled = false;
                    break;
                default:
                    this.EncryptionAlgorithm = EncryptionProviders.Aes256;
                    this.cboEncryption.IsEnabled = false;
                    break;
            }

            // For an unlisted type the forced Aes256 reaches the default branch below, giving
            // ".lce" with filter index 2.
            UpdateFileExtension();
        }

        private void cboEncryption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The algorithm only matters for XML and unlisted types, where it switches between
            // ".xml" and ".lce".
            UpdateFileExtension();
        }

        #endregion

        private void UpdateFileExtension()
        {
            // Changes made before loading, such as those from the two-argument constructor, are
            // applied by the Loaded handler instead.
            if (this.IsLoaded == false)
            {
                return;
            }

            switch (FileType)
            {
                case Constants.DataType.SQLite:
                    this.filenameChooser.DefaultExtension = ".lce";
                    this.filenameChooser.FilterIndex = 3;
                    break;
                case Constants.DataType.Legacy:
                    this.filenameChooser.DefaultExtension = ".lce";
                    this.filenameChooser.FilterIndex = 4;
                    break;
                case Constants.DataType.CsvFile:
                    this.filenameChooser.DefaultExtension = ".csv";
                    this.filenameChooser.FilterIndex = 5;
                    break;
                case Constants.DataType.HtmlFile:
                    this.filenameChooser.DefaultExtension = ".html";
                    this.filenameChooser.FilterIndex = 6;
                    break;
                case Constants.DataType.XML:
                default:
                    this.filenameChooser.FilterIndex = 2;
                    // Filter 2 accepts both .xml and .lce, so only the default extension depends
                    // on encryption.
                    if (this.EncryptionAlgorithm == EncryptionProviders.None)
                    {
                        this.filenameChooser.DefaultExtension = ".xml";
                    }
                    else
                    {
                        this.filenameChooser.DefaultExtension = ".lce";
                    }
                    break;
            }

            // Update selected filename
            try
            {
                // An empty path stays empty rather than becoming a bare extension.
                if (this.SelectedFile.Length == 0)
                {
                    return;
                }

                // Example: "C:\out\data.xml" switched to CSV gives extension ".xml", base
                // "C:\out\data" and result "C:\out\data.csv"; a path with no extension just gets
                // one appended. Any exception here is swallowed and leaves SelectedFile as it was.
                string extension = System.IO.Path.GetExtension(this.SelectedFile);
                string filename = this.SelectedFile.Substring(0, this.SelectedFile.Length - extension.Length);
                this.SelectedFile = filename + this.filenameChooser.DefaultExtension;
            }
            catch { }
        }
    }
}
