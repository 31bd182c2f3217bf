/*
 * Lets the user change the database file path, the display language and the database password,
 * starting from the current DAL and core configuration. The constructor fills the controls and
 * wires the Browse, Cancel, Save and Closing handlers. Save runs ValidateSettings, then updates
 * the shared provider, re-keys the database if the password changed, and writes the configuration.
 * The closeAllowed flag connects the handlers: unless Cancel or a successful save has set it,
 * closing the form first asks whether to save.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using Galrador;
using PrideZa.Core;
using PrideZa.DAL;

namespace PrideZa.Mobile
{
    /// <summary>
    /// Options form.
    /// </summary>
    public partial class FrmOptions : Form
    {
        /// <summary>
        /// Set by Cancel and by a save that passes validation, so the Closing handler skips the
        /// unsaved-changes prompt. Any other way of closing triggers the prompt.
        /// </summary>
        private bool closeAllowed = false;

        public FrmOptions()
        {
            InitializeComponent();

            // The path box starts from the provider's current file, not from the configuration
            // that is written on save.
            txtDBLocation.Text = DalConfigurationManager.Provider.FileName;

            foreach (var language in Constants.Languages)
            {
                // The combo holds only display names (the dictionary values); SavePreferences maps
                // the selection back to its key by matching that name.
                ddLanguage.Items.Add(language.Value);
            }

            string languageName;
            // If the stored language is null or missing from the table, languageName stays null,
            // nothing is selected, and the check below falls back to the first entry.
            Constants.Languages.TryGetValue(CoreConfigurationManager.Language ?? string.Empty, out languageName);
            ddLanguage.SelectedItem = languageName;

            if (ddLanguage.SelectedIndex < 0)
            {
                ddLanguage.SelectedIndex = 0;
            }

            // Only the password box is prefilled. Validation compares it with the current key, so
            // an untouched password needs no confirmation.
            txtPassword.Text = DalConfigurationManager.Provider.Encryption.EncryptionKey;

            btnBrowse.Click += (s, e) =>
            {
                // The dialog opens in the folder of the provider's current file, whatever has been
                // typed into the path box.
                FileInfo fi = new FileInfo(DalConfigurationManager.Provider.FileName);

                Galrador.OpenFileDialog ofd = new Galrador.OpenFileDialog(fi.DirectoryName, fi.Name);
                ofd.Filter = "*.lce";
                ofd.ShowDirectory(fi.DirectoryName);

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    txtDBLocation.Text = ofd.SelectedFile;
                }
            };

            itmCancel.Click += (s, e) =>
            {
                closeAllowed = true;
                // The flag must be set before DialogResult, because setting DialogResult closes
                // the modal form and raises Closing.
                DialogResult = DialogResult.Cancel;
            };

            itmSave.Click += (s, e) =>
            {
                SavePreferences();
            };

            Closing += (sender, e) =>
            {
                if (!closeAllowed)
                {
                    DialogResult result = MessageBox.Show(I18nUtils.GetString("Strings", "PromptSaveSettingsDesc"), I18nUtils.GetString("Strings", "SaveChanges"),
                                                            MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                    // Cancel keeps the form open, Yes saves (a save that fails validation keeps it
                    // open too), and No closes without saving.
                    switch (result)
                    {
                        case DialogResult.Cancel:
                            e.Cancel = true;
                            break;
                        case DialogResult.Yes:
                            SavePreferences();
                            // SavePreferences sets closeAllowed only when it succeeds, so a failed
                            // validation or re-key cancels the close.
                            e.Cancel = !closeAllowed;
                            break;
                        default:
                            // do nothing.
                            break;
                    }
                }
            };
        }

        /// <summary>
        /// Save user preferences.
        /// </summary>
        private void SavePreferences()
        {
            if (ValidateSettings())
            {
                IDbProvider provider = DalConfigurationManager.Provider;
                string oldFileName = provider.FileName;
                // The new path is assigned before ChangePassword, so the re-key applies to the
                // file the user chose.
                provider.FileName = txtDBLocation.Text;

                // The password is changed only when it differs, and after FileName has already
                // been set to the new path. A file that cannot be re-keyed is reported; the
                // provider keeps its old path and the form stays open.
                if (provider.Encryption.EncryptionKey != txtPassword.Text)
                {
                    try
                    {
                        provider.ChangePassword(txtPassword.Text);
                    }
                    catch (Exception ex)
                    {
                        provider.FileName = oldFileName;
                        MessageBox.Show(ex.Message, I18nUtils.GetString("Errors", "ErrorSaving"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        return;
                    }
                }

                // The stored language is the key whose display name matches the selection; First
                // returns the first such key if several share a name.
                WinMobileConfigurationManager config = new WinMobileConfigurationManager
                {
                    Language = Constants.Languages.First(l => l.Value == ddLanguage.SelectedItem.ToString()).Key, 
                    Provider = provider
                };

                // The configuration is written only after any re-key has succeeded, so a failed
                // re-key saves nothing.
                WinMobileConfigurationManager.SaveConfiguration(config);

                closeAllowed = true;
                DialogResult = DialogResult.OK;
            }
        }

        private bool ValidateSettings()
        {
            if (string.IsNullOrEmpty(txtDBLocation.Text))
            {
                MessageBox.Show(I18nUtils.GetString("Errors", "FilenameRequired"), I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                txtDBLocation.SelectAll();
                txtDBLocation.Focus();
                return false;
            }

            // The password rules apply only when the text differs from the current key. For
            // example, with key "abc" and both boxes "abc", nothing is checked; with a new "xyz"
            // and an empty confirmation, the mismatch below is reported.
            if (DalConfigurationManager.Provider.Encryption.EncryptionKey != txtPassword.Text)
            {
                if (string.IsNullOrEmpty(txtPassword.Text) && string.IsNullOrEmpty(txtConfirmPassword.Text))
                {
                    // With both boxes empty, answering Yes accepts a blank password and No rejects
                    // the save.
                    if (MessageBox.Show(I18nUtils.GetString("Errors", "PassBlankDesc"), I18nUtils.GetString("Errors", "PasswordBlank"), MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        return true;
                    }

                    return false;
                }

                if (txtPassword.Text != txtConfirmPassword.Text)
                {
                    MessageBox.Show(I18nUtils.GetString("Errors", "PasswordsDontMatch"), I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    txtPassword.SelectAll();
                    txtPassword.Focus();
                    return false;
                }
            }

            return true;
        }
    }
}
