using System.Windows;

namespace Galrador.UI
{
    /// <summary>
    /// Message boxes shown over an owner window (or over none when the owner is null).
    /// </summary>
    public static class DialogBox
    {
        // The values match those of MessageBoxButton, MessageBoxImage and MessageBoxResult.
        public enum DialogBoxType
        {
            OK = 0,
            OKCancel = 1,
            YesNoCancel = 3,
            YesNo = 4
        }

        public enum DialogBoxIcon
        {
            None = 0,
            Error = 16,
            Question = 32,
            Warning = 48,
            Information = 64
        }

        public enum DialogBoxButton
        {
            None = 0,
            OK = 1,
            Cancel = 2,
            Yes = 6,
            No = 7
        }

        /// <summary>
        /// Shows a message with an OK button.
        /// </summary>
        public static void ShowAlert(Window owner, string message, string title)
        {
            Show(owner, message, title, DialogBoxType.OK, DialogBoxIcon.Warning, DialogBoxButton.OK);
        }

        /// <summary>
        /// Shows a message with the given buttons and returns the one pressed; closing the box
        /// counts as Cancel, or as No where there is no Cancel.
        /// </summary>
        public static DialogBoxButton Show(Window owner, string message, string title, DialogBoxType type, DialogBoxIcon icon, DialogBoxButton defaultButton)
        {
            MessageBoxResult result = owner == null
                ? MessageBox.Show(message, title, (MessageBoxButton)type, (MessageBoxImage)icon, (MessageBoxResult)defaultButton)
                : MessageBox.Show(owner, message, title, (MessageBoxButton)type, (MessageBoxImage)icon, (MessageBoxResult)defaultButton);
            return (DialogBoxButton)result;
        }
    }
}
