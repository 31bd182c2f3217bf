using System.Windows;
using Galrador.UI;
using PrideZa.DAL;

namespace PrideZa
{
    /// <summary>
    /// Asks for the password of another database and keys its provider with it.
    /// </summary>
    public partial class WinPromptPassword : Window
    {
        /// <summary>
        /// The provider, keyed with the password once the dialog has returned true.
        /// </summary>
        public IDbProvider DatabaseProvider { get; private set; }

        public WinPromptPassword(IDbProvider provider)
        {
            InitializeComponent();
            DatabaseProvider = provider;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DatabaseProvider.Encryption.EncryptionKey = txtPassword.Password;
            if (!DatabaseProvider.CheckPassword())
            {
                // A wrong password keeps the dialog open for another try.
                DialogBox.ShowAlert(this, I18nUtils.GetString("Errors", "IncorrectPassword"), I18nUtils.GetString("Errors", "Error"));
                txtPassword.SelectAll();
                txtPassword.Focus();
                return;
            }
            DialogResult = true;
        }
    }
}
