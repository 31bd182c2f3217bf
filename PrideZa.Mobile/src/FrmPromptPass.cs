using System.Windows.Forms;
using PrideZa.Core;
using PrideZa.DAL;

namespace PrideZa.Mobile
{
    /// <summary>
    /// Asks for the master password of the open database. It closes with OK only once the
    /// provider accepts the password; Cancel leaves the password unchecked.
    /// </summary>
    public partial class FrmPromptPass : Form
    {
        public FrmPromptPass()
        {
            InitializeComponent();

            itmCancel.Click += (s, e) =>
            {
                DialogResult = DialogResult.Cancel;
            };

            itmOK.Click += (s, e) =>
            {
                DalConfigurationManager.Provider.Encryption.EncryptionKey = txtPassword.Text;

                if (DalConfigurationManager.Provider.CheckPassword())
                {
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    MessageBox.Show(I18nUtils.GetString("Errors", "IncorrectPassword"), I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    txtPassword.SelectAll();
                    txtPassword.Focus();
                }
            };
        }
    }
}
