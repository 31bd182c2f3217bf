/*
 * A WPF user control that lets the user pick one file, either by typing a path or by using a
 * browse button that opens a Windows file dialog. The chosen path is held in the SelectedPath
 * dependency property, and any change to it raises PathChanged. When PathHistoryKey is set, a
 * combo box replaces the text box. The combo box lists previously chosen paths that are stored as
 * one '|'-separated string in application settings. The browse handler preselects the newest entry
 * in that list and appends each new choice to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Linq;
using PrideZa.Core;
using PrideZa.Converters;
using PrideZa.Properties;
using Microsoft.Win32;

namespace Galrador.UI
{
    /// <summary>
    /// Interaction logic for FilePicker.xaml
    /// </summary>
    public partial class FilePicker : UserControl
    {
        /// <summary>
        /// Dialog shared by the browse button and the filter, title and extension properties; it is
        /// replaced whenever IsSaveDialog changes.
        /// </summary>
        private FileDialog _dlg;
        public event EventHandler PathChanged;

        /// <summary>
        /// The path location of the currently selected file
        /// </summary>
        public static DependencyProperty SelectedPathProperty = DependencyProperty.Register("SelectedPath", typeof(string),
            typeof(FilePicker), new PropertyMetadata(string.Empty, new PropertyChangedCallback(SelectedPath_Changed)));
        private static void SelectedPath_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilePicker fp = d as FilePicker;
            if (fp.PathChanged != null)
                fp.PathChanged(fp, EventArgs.Empty);
        }
        public string SelectedPath
        {
            // Convert.ToString turns a null value into an empty string, so callers never get null
            // here.
            get { return Convert.ToString(GetValue(SelectedPathProperty)); }
            set { SetValue(SelectedPathProperty, value); }
        }

        public static DependencyProperty PathHistoryKeyProperty = DependencyProperty.Register("PathHistoryKey", typeof(string),
            typeof(FilePicker), new PropertyMetadata(string.Empty, new PropertyChangedCallback(PathHistoryKey_Changed)));
        private static void PathHistoryKey_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilePicker fp = d as FilePicker;
            // An empty key means there is no history, so the plain text box is shown and gets
            // focus.
            if (string.IsNullOrEmpty(fp.PathHistoryKey))
            {
                fp.txtPath.Visibility = Visibility.Visible;
                fp.cboPath.Visibility = Visibility.Collapsed;

                FocusManager.SetFocusedElement(fp, fp.txtPath);
            }
            else
            {
                fp.txtPath.Visibility = Visibility.Collapsed;
                fp.cboPath.Visibility = Visibility.Visible;

                FocusManager.SetFocusedElement(fp, fp.cboPath);

                // Binds the combo box items to the settings entry named by the key, through an
                // indexer path such as "[RecentFiles]", with "|" passed as the converter
                // parameter.
                Binding b = new Binding
                {
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Mode = BindingMode.TwoWay,
                    Converter = new StringToListConverter(),
                    ConverterParameter = "|",
                    Source = Settings.Default,
                    Path = new PropertyPath(string.Format("[{0}]", fp.PathHistoryKey))
                };
                fp.cboPath.SetBinding(ComboBox.ItemsSourceProperty, b);
            }
        }
        public string PathHistoryKey
        {
            get { return Convert.ToString(GetValue(PathHistoryKeyProperty)); }
            set { SetValue(PathHistoryKeyProperty, value); }
        }

        /// <summary>
        /// Whether this FilePicker is a Save Dialog (false for Open)
        /// </summary>
        public static DependencyProperty IsSaveDialogProperty = DependencyProperty.Register("IsSaveDialog", typeof(bool),
            typeof(FilePicker), new PropertyMetadata(true, new PropertyChangedCallback(IsSaveDialog_Changed)));
        private static void IsSaveDialog_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilePicker fp = d as FilePicker;
            FileDialog dlg;
            // IsSaveDialog defaults to true and the constructor already creates a SaveFileDialog,
            // so this callback only runs when the value actually changes.
            if (fp.IsSaveDialog) // Save File UI
            {
                dlg = new SaveFileDialog
                {
                    OverwritePrompt = true,
                    AddExtension = true
                };
            }
            else
            {
                dlg = new OpenFileDialog
                {
                    CheckPathExists = true,
                    Multiselect = false
                };
            }

            // Copies the settings from the old dialog, which the getters still read, so a title or
            // filter set earlier survives the swap; all four are read before _dlg is reassigned on
            // the last line.
            dlg.Title = fp.DialogTitle;
            dlg.Filter = fp.FilterString;
            dlg.FilterIndex = fp.FilterIndex;
            dlg.DefaultExt = fp.DefaultExtension;
            fp._dlg = dlg;
        }
        public bool IsSaveDialog
        {
            get { return Convert.ToBoolean(GetValue(IsSaveDialogProperty)); }
            set { SetValue(IsSaveDialogProperty, value); }
        }

        /// <summary>
        /// These four properties are plain CLR wrappers that read and write the current dialog
        /// directly, so they cannot be bound.
        /// </summary>
        public string FilterString
        {
            get { return _dlg.Filter; }
            set { _dlg.Filter = value; }
        }

        public int FilterIndex
        {
            get { return _dlg.FilterIndex; }
            set { _dlg.FilterIndex = value; }
        }

        public string DefaultExtension
        {
            get { return _dlg.DefaultExt; }
            set { _dlg.DefaultExt = value; }
        }

        public string DialogTitle
        {
            get { return _dlg.Title; }
            set { _dlg.Title = value; }
        }

        public static DependencyProperty LabelTextProperty = DependencyProperty.Register("LabelText", typeof(string),
            typeof(FilePicker), new PropertyMetadata(string.Empty));
        public string LabelText
        {
            get { return Convert.ToString(GetValue(LabelTextProperty)); }
            set { SetValue(LabelTextProperty, value); }
        }

        public FilePicker()
        {
            // Must run before InitializeComponent, because XAML attribute values for FilterString
            // and the others write straight into _dlg.
            _dlg = new SaveFileDialog();
            InitializeComponent();
        }

        /// <summary>
        /// Displays the FilePicker when the browse button is pressed
        /// </summary>
        private void BrowseForDBFile(object sender, RoutedEventArgs e)
        {
            string[] paths = { };
            string potentialPath = string.Empty;

            // If a path history key is specified, get the last item in the history list
            // and display it in the file picker
            if (!string.IsNullOrEmpty(PathHistoryKey))
            {
                // A history entry that is missing or not a string makes the browse button return
                // without opening the dialog.
                potentialPath = Settings.Default[PathHistoryKey] as string;

                if (potentialPath == null)
                    return;

                // For example, "a.db||b.db" splits into two entries, and "b.db" is preselected
                // only if that file exists.
                paths = potentialPath.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                try
                {
                    if (paths.Length > 0)
                    {
                        string last = paths.Last();
                        if (System.IO.File.Exists(last))
                            _dlg.FileName = last;
                    }
                }
                catch { }
            }

            // overwrite FileName again if SelectedPath was passed to us
            if (!string.IsNullOrEmpty(SelectedPath))
            {
                // Path.GetDirectoryName can throw on a malformed path, so such failures are
                // swallowed and the dialog still opens.
                try
                {
                    _dlg.FileName = SelectedPath;
                    _dlg.InitialDirectory = System.IO.Path.GetDirectoryName(SelectedPath);
                }
                catch { }
            }

            if (_dlg.ShowDialog() == true)
            {
                // A file that is already in the history is not added again.
                if (!string.IsNullOrEmpty(PathHistoryKey) &&
                    !string.IsNullOrEmpty(_dlg.FileName) &&
                    !paths.Contains(_dlg.FileName))
                {
                    // Appends the new choice, for example "a.db|b.db" plus c.db gives
                    // "a.db|b.db|c.db". An empty starting value gives "|c.db", and the leading
                    // empty entry is dropped on the next split.
                    Settings.Default[PathHistoryKey] = string.Format("{0}|{1}", potentialPath, _dlg.FileName);
                    Settings.Default.Save();

                    // Re-reads the settings value so the combo box list shows the entry just
                    // added.
                    cboPath.GetBindingExpression(ComboBox.ItemsSourceProperty).UpdateTarget();
                }
                // Setting this raises PathChanged through SelectedPath_Changed.
                SelectedPath = _dlg.FileName;
            }
        }

        private void cboPath_Changed(object sender, RoutedEventArgs e)
        {
            // Raises PathChanged for the combo box event too, so listeners are notified even when
            // the selection does not change SelectedPath.
            if (PathChanged != null)
                PathChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Ensures the filename is not malformed
        /// </summary>
        public bool ValidatePath()
        {
            bool valid = true;
            try
            {
                // Only the exception matters; the file name itself is not used.
                string fn = System.IO.Path.GetFileName(SelectedPath);
            }
            catch
            {
                DialogBox.ShowAlert(Window.GetWindow(this),
                    I18nUtils.GetString("Errors", "InvalidFilename"),
                    I18nUtils.GetString("Errors", "Error"));

                // Moves focus to whichever input is visible so the user can correct the path.
                if (string.IsNullOrEmpty(PathHistoryKey))
                    txtPath.Focus();
                else
                    cboPath.Focus();
                valid = false;
            }
            return valid;
        }
    }
}
