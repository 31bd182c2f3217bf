/*
 * First-run wizard that steps through a password page and a database location page, then sets up
 * the data provider, creates the database if its file is absent and saves a configuration marked
 * as no longer first run. currentPage drives the flow: Next validates the current page through
 * ValidatePage and then advances, while the left menu item steps back. Each page is a panel
 * brought to the front, and both menu items are relabelled to match it. Stepping back below page 1
 * exits the application, and reaching page 3 performs the setup; a failure there drops back to
 * page 2.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using PrideZa.DAL;
using System.IO;
using PrideZa.Core;
using Galrador;

namespace PrideZa.Mobile
{
    public partial class FrmSetupWizard : Form
    {
        /// <summary>
        /// Page index: 1 is the password panel, 2 the location panel, 3 the finishing step, and 0
        /// means the user backed out.
        /// </summary>
        private int currentPage = 1;  // WELCOME PAGE

        public FrmSetupWizard()
        {
            InitializeComponent();
            
            // With no configured file, the wizard offers PrideZa.lce in My Documents.
            if (string.IsNullOrEmpty(DalConfigurationManager.Provider.FileName))
            {
                txtDBLocation.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "PrideZa.lce");
            }
            else
            {
                txtDBLocation.Text = DalConfigurationManager.Provider.FileName;
            }

            
            // WIRE UP EVENTS
            this.itmExit.Click += (s, e) =>
            {
                // Decrementing first means the branches below test the page being returned to;
                // from page 1 that is 0, and the application exits.
                currentPage--;

                if (currentPage == 0)
                {
                    Application.Exit();
                }
                else if (currentPage == 1)
                {
                    itmExit.Text = I18nUtils.GetString("Strings", "Exit");
                    itmNext.Text = I18nUtils.GetString("Strings", "Next");
                    pnlPassword.BringToFront();
                }
                else if (currentPage == 2)
                {
                    itmExit.Text = I18nUtils.GetString("Strings", "Back");
                    itmNext.Text = I18nUtils.GetString("Strings", "Finish");
                    pnlDBLocation.BringToFront();
                }
            };

            this.itmNext.Click += (s, e) =>
            {
                if (ValidatePage())
                {
                    // Advancing only after ValidatePage passes keeps the index on a page whose
                    // input was accepted.
                    currentPage++;

                    switch (currentPage)
                    {
                        case 1:
                            pnlPassword.BringToFront();
                            break;

                        case 2:
                            itmExit.Text = I18nUtils.GetString("Strings", "Back");
                            itmNext.Text = I18nUtils.GetString("Strings", "Finish");
                            pnlDBLocation.BringToFront();
                            break;

                        case 3:
                            try
                            {
                                // UPDATE CONFIG
                                DalConfigurationManager.Provider.FileName = txtDBLocation.Text;
                                // Both settings are applied to the provider before CreateDatabase,
                                // so a new database is created at the chosen path with this key.
                                DalConfigurationManager.Provider.Encryption.EncryptionKey = txtPassword.Text;

                                // CREATE DB
                                if (!File.Exists(txtDBLocation.Text))
                                {
                                    DalConfigurationManager.Provider.CreateDatabase();
                                    DataCreator.AddDummyData(true);
                                }

                                // SAVE CONFIG
                                WinMobileConfigurationManager oldConfig = WinMobileConfigurationManager.LoadConfiguration(false);
                                // The new configuration takes Language, Provider and
                                // LastImportPath from the stored one and changes only FirstRun to
                                // false.
                                WinMobileConfigurationManager config = new WinMobileConfigurationManager()
                                {
                                    FirstRun = false,
                                    Language = oldConfig.Language,
                                    Provider = oldConfig.Provider,
                                    LastImportPath = oldConfig.LastImportPath
                                };
                                WinMobileConfigurationManager.SaveConfiguration(config);

                                // Setting DialogResult closes the modal wizard with OK.
                                DialogResult = DialogResult.OK;
                            }
                            catch (Exception ex)
                            {
                                // Stepping back to 2 leaves the location page showing, so Finish
                                // can be pressed again after the error.
                                currentPage--;
                                MessageBox.Show(I18nUtils.GetString("Errors", "ErrorCreatingDBFmt", ex.Message), I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                            }

                            break;
                    }
                }
            };

            this.btnBrowse.Click += (s, e) =>
            {
                FileInfo file = null;

                // An empty location falls back to the default file, so the dialog still has a
                // directory and a file name to start from.
                if (string.IsNullOrEmpty(txtDBLocation.Text))
                {
                    file = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "PrideZa.lce"));
                }
                else
                {
                    file = new FileInfo(txtDBLocation.Text);
                }

                Galrador.OpenFileDialog ofd = new Galrador.OpenFileDialog(file.DirectoryName, file.Name);
                // The picker lists only .lce files and opens in the folder of the current or
                // default path; only an OK result replaces the text.
                ofd.Filter = "*.lce";
                ofd.ShowDirectory(file.DirectoryName);

                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    txtDBLocation.Text = ofd.SelectedFile;
                }
            };
        }

        /// <summary>
        /// Checks the input of the page currently shown, and returns false after showing an error
        /// and bringing that page's panel forward; pages without checks pass.
        /// </summary>
        private bool ValidatePage()
        {
            switch (currentPage)
            {
                case 1:   // PASSWORD SCREEN

                    // Both boxes empty is the only case in which a blank password is allowed, and
                    // only after the user answers Yes; one filled box and one empty box fail the
                    // match check below.
                    if (string.IsNullOrEmpty(txtPassword.Text) && string.IsNullOrEmpty(txtConfirmPassword.Text))
                    {
                        // ASK USER IF THEY WANT A BLANK PASSWORD 
                        if (MessageBox.Show(I18nUtils.GetString("Errors", "PassBlankDesc"), I18nUtils.GetString("Errors", "PasswordBlank"), MessageBoxButtons.YesNo, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                        {
                            return true;
                        }
                        else
                        {
                            pnlPassword.BringToFront();
                            return false;
                        }
                    }
                    else if (txtPassword.Text != txtConfirmPassword.Text)
                    {
                        MessageBox.Show(I18nUtils.GetString("Errors", "PasswordsDontMatch"), I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                        txtPassword.SelectAll();
                        txtPassword.Focus();
                        pnlPassword.BringToFront();
                        return false;
                    }

                    break;

                case 2:  // DATABASE LOCATION
                    // Only emptiness is checked here; whether the path is usable shows up when the
                    // database is created on page 3.
                    if (string.IsNullOrEmpty(txtDBLocation.Text))
                    {
                        MessageBox.Show(I18nUtils.GetString("Errors", "FilenameRequired"), I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                        txtDBLocation.SelectAll();
                        txtDBLocation.Focus();
                        pnlDBLocation.BringToFront();
                        return false;
                    }
                    break;
            }

            return true;
        }

    }
}
