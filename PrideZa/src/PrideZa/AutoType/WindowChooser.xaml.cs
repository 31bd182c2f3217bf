using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using Galrador.UI;

namespace PrideZa.AutoType
{
    /// <summary>
    /// Interaction logic for WindowChooser.xaml
    /// </summary>
    public partial class WindowChooser
    {
        /// <summary>
        /// The collection of names of available application windows
        /// </summary>
        public IEnumerable<string> AvailableWindows
        {
            // Reads back null rather than throwing when the stored value is not a string sequence,
            // so callers must allow for null.
            get { return GetValue(AvailableWindowsProperty) as IEnumerable<string>; }
            set
            {
                SetValue(AvailableWindowsProperty, value);
                // A list set through the CLR setter is static, so the refresh button is collapsed.
                // RefreshWindows stores the live list with SetValue, which keeps the button shown
                // even when no windows are found.
                btnRefreshWindows.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Contains the name of the selected window
        /// </summary>
        public string SelectedWindow
        {
            // Convert.ToString turns a null stored value into an empty string, so readers never
            // get null.
            get { return Convert.ToString(GetValue(SelectedWindowProperty)); }
            set { SetValue(SelectedWindowProperty, value); }
        }

        /// <summary>
        /// Creates a WindowChooser with a dynamically-updated list of active application windows
        /// </summary>
        public WindowChooser()
        {
            InitializeComponent();
            // Filling the list now runs RefreshWindows through the command binding declared in the
            // XAML, so InitializeComponent must come first.
            NavigationCommands.Refresh.Execute(null, this);
        }

        /// <summary>
        /// Creates a WindowChooser with a static list of specified windows
        /// </summary>
        /// <param name="availableWindows">The collection of window names to display</param>
        public WindowChooser(IEnumerable<string> availableWindows)
        {
            InitializeComponent();

            // The static list is never refreshed, so the setter hides the refresh button.
            AvailableWindows = availableWindows;
        }

        /// <summary>
        /// Selects the first item in the window chooser if nothing else is selected
        /// </summary>
        public void WindowChooser_Loaded(object sender, RoutedEventArgs e)
        {
            // Selects the first window only when nothing has been typed or bound into the editable
            // text. An existing selection is kept.
            if (AvailableWindows != null && string.IsNullOrEmpty(cboAutoTypeTargetWindow.Text) && AvailableWindows.Any())
            {
                cboAutoTypeTargetWindow.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Executes when the Refresh command is executed
        /// </summary>
        private void RefreshWindows(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Any failure while listing windows is shown to the user as an alert, and the
                // previous list stays in place.
                SetValue(AvailableWindowsProperty, AutoTypeRecorder.GetWindows());
            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(Window.GetWindow(this), ex.Message, I18nUtils.GetString("Errors", "Error"));
            }
        }

        /// <summary>
        /// A dependency property to register a collection of available window names
        /// </summary>
        public static readonly DependencyProperty AvailableWindowsProperty =
            DependencyProperty.Register("AvailableWindows", typeof(IEnumerable<string>), typeof(WindowChooser), new PropertyMetadata(Enumerable.Empty<string>()));

        /// <summary>
        /// A dependency property to register the selected window
        /// </summary>
        public static readonly DependencyProperty SelectedWindowProperty =
            DependencyProperty.Register("SelectedWindow", typeof(string), typeof(WindowChooser), new PropertyMetadata(string.Empty));
    }
}
