/*
 * Lets the user pick a target window by name through the embedded windowChooser control, which
 * holds the list and the selection; OK closes the dialog only once a window is selected.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Galrador.UI;

namespace PrideZa
{
    /// <summary>
    /// WindowChooser dialog box
    /// </summary>
    public partial class WinChooseWindow : Window
    {
        public WinChooseWindow()
        {
            InitializeComponent();
        }

        public WinChooseWindow(IEnumerable<string> availableWindows)
            : this()
        {
            // Chains to the parameterless constructor first, so windowChooser exists before the
            // list is assigned.
            this.windowChooser.AvailableWindows = availableWindows;
        }

        public string SelectedWindow
        {
            get { return windowChooser.SelectedWindow; }
            set { windowChooser.SelectedWindow = value; }
        }

        #region Event Handlers
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // ensure a window is selected
            if (string.IsNullOrEmpty(this.SelectedWindow))
            {
                // An empty or null selection shows a localized alert and leaves the dialog open.
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "TargetWindowRequired"), I18nUtils.GetString("Errors", "Error"));
                return;
            }

            // In a dialog shown with ShowDialog, this closes it and returns true to the caller.
            this.DialogResult = true;
        }
        #endregion
    }
}
