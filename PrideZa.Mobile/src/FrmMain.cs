/*
 * Main window of the mobile app: it browses a tree of groups and accounts one level at a time in a
 * single list and routes menu commands to add, edit, delete and open dialogs. currentGroupId holds
 * the level on view and is shared by every handler; ShowGroup is the only method that changes it
 * and fills the list, and RefreshView reloads the same level after each change. Every list row
 * keeps its IGroup or IAccount in Tag, and the edit, delete, activate and popup handlers read the
 * object back from the first selected row. Each load first makes sure the data file exists and the
 * password is accepted.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using PrideZa.Core;
using PrideZa.DAL;
using System.Collections.Generic;

namespace PrideZa.Mobile
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Id of the group whose children are listed; null means the top level, where Back exits
        /// instead of going up.
        /// </summary>
        private string currentGroupId;
        public FrmMain()
        {
            InitializeComponent();
            try
            {
                itmAbout.Click += (s, e) => ShowAbout();
                itmOptions.Click += (s, e) => ShowOptions();
                // Opens prideza.htm from the folder holding this assembly, using the shell's
                // default handler for the file.
                itmHelp.Click += (s, e) => Process.Start(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "prideza.htm"), null);

                // Back walks one level up: from group B under A, ShowGroup(B, true) looks up B's
                // ParentID and lists A; once the level is null, the next press closes the app.
                itmBack.Click += (s, e) =>
                    {
                        if (currentGroupId == null)
                            Application.Exit();
                        else
                            ShowGroup(currentGroupId, true);
                    };

                itmAddAccount.Click += itmAddAccount_Click;
                itmAddGroup.Click += itmAddGroup_Click;
                // The context Add Account shares the main menu's handler, but each Add Group menu
                // has its own handler because they pick the parent differently.
                itmCtxAddAccount.Click += itmAddAccount_Click;
                itmCtxAddGroup.Click += itmCtxAddGroup_Click;
                // One popup handler serves both menus, so it updates the labels and enabled state
                // of both item sets every time.
                itmMenu.Popup += itmMenu_Popup;
                mnuCtxAccountList.Popup += itmMenu_Popup;
                itmEdit.Click += itmEdit_Click;
                itmCtxEdit.Click += itmEdit_Click;
                itmDelete.Click += itmDelete_Click;
                itmCtxDelete.Click += itmDelete_Click;

                // No list reload follows this dialog.
                itmManageTypes.Click += (s, e) => { using (FrmManageTypes f = new FrmManageTypes()) f.ShowDialog(); };

                lstAccounts.Activation = ItemActivation.OneClick;
                lstAccounts.ItemActivate += lstAccounts_ItemActivate;
                lstAccounts.SmallImageList = WinMobileUtils.TemplateImages;
                // Only one column is added, as wide as the form, and headers are hidden in the
                // designer, so each row shows just a name.
                lstAccounts.Columns.Add(I18nUtils.GetString("Strings", "Name"), Width, HorizontalAlignment.Left);

                // First load of the top level, which also runs the setup wizard and password
                // prompt when needed.
                ShowGroup(null, false);
            }
            catch (Exception ex)
            {
                // A failure while wiring or on the first load shows error #5 and closes the app.
                MessageBox.Show(I18nUtils.GetString("Errors", "Error") + " #5: " + ex.Message, I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                Application.Exit();
            }
        }

        void itmAddAccount_Click(object sender, EventArgs e)
        {
            // The new account is created inside the group on view.
            using (FrmEditAccount f = new FrmEditAccount(currentGroupId))
            {
                if (f.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Passed as a one-item array; the list is reloaded after OK even when
                        // saving failed.
                        DalConfigurationManager.Provider.AddAccounts(new IAccount[] { f.Account }, null);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, I18nUtils.GetString("Errors", "ErrorSaving"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                    RefreshView();
                }
            }
        }

        /// <summary>
        /// The new group's parent is the first selected row when that row is a group. Otherwise it
        /// is the group being viewed.
        /// </summary>
        void itmCtxAddGroup_Click(object sender, EventArgs e)
        {
            // Starts from the group on view and only moves down when the first selected row holds
            // a group; an account row leaves the parent unchanged.
            string parentId = currentGroupId;
            if (lstAccounts.SelectedIndices.Count > 0)
            {
                ListViewItem lvi = lstAccounts.Items[lstAccounts.SelectedIndices[0]];
                if (lvi.Tag is IGroup)
                    parentId = (lvi.Tag as IGroup).ID;
            }

            using (FrmEditGroup f = new FrmEditGroup(parentId))
            {
                if (f.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        DalConfigurationManager.Provider.AddGroups(new IGroup[] { f.Group }, null);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, I18nUtils.GetString("Errors", "ErrorSaving"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                    RefreshView();
                }
            }
        }

        /// <summary>
        /// Unlike the context-menu version, this ignores the selected row and always nests the new
        /// group under the group being viewed.
        /// </summary>
        void itmAddGroup_Click(object sender, EventArgs e)
        {
            // The dialog is handed the id of the group on view, null at the top level.
            using (FrmEditGroup f = new FrmEditGroup(currentGroupId))
            {
                if (f.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        DalConfigurationManager.Provider.AddGroups(new IGroup[] { f.Group }, null);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, I18nUtils.GetString("Errors", "ErrorSaving"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                    RefreshView();
                }
            }
        }

        void itmMenu_Popup(object sender, EventArgs e)
        {
            // With nothing selected the items keep the state and text left by the previous popup.
            if (lstAccounts.SelectedIndices.Count > 0)
            {
                itmEdit.Enabled = true;
                itmDelete.Enabled = true;
                itmCtxEdit.Enabled = true;
                itmCtxDelete.Enabled = true;

                // Only the first selected row decides the labels.
                ListViewItem lvi = lstAccounts.Items[lstAccounts.SelectedIndices[0]];
                INestable nst = lvi.Tag as INestable;
                if (nst is IAccount)
                {
                    itmCtxEdit.Text = I18nUtils.GetString("Strings", "EditAccount");
                    itmCtxDelete.Text = I18nUtils.GetString("Strings", "DeleteAccount");
                    itmEdit.Text = I18nUtils.GetString("Strings", "EditAccount");
                    itmDelete.Text = I18nUtils.GetString("Strings", "DeleteAccount");
                }
                else if (nst is IGroup)
                {
                    itmCtxEdit.Text = I18nUtils.GetString("Strings", "EditGroup");
                    itmCtxDelete.Text = I18nUtils.GetString("Strings", "DeleteGroup");
                    itmEdit.Text = I18nUtils.GetString("Strings", "EditGroup");
                    itmDelete.Text = I18nUtils.GetString("Strings", "DeleteGroup");
                }
                else
                {
                    // A row whose Tag is neither type, such as the empty-group placeholder with no
                    // Tag, gets generic labels and all four items disabled.
                    string edit = I18nUtils.GetString("Strings", "Edit");
                    string del = I18nUtils.GetString("Strings", "Delete");
                    itmCtxEdit.Text = edit;
                    itmCtxDelete.Text = del;
                    itmEdit.Text = edit;
                    itmDelete.Text = del;
                    itmEdit.Enabled = false;
                    itmDelete.Enabled = false;
                    itmCtxEdit.Enabled = false;
                    itmCtxDelete.Enabled = false;
                }
            }
        }

        void itmEdit_Click(object sender, EventArgs e)
        {
            // Does nothing when no row is selected.
            if (lstAccounts.SelectedIndices.Count > 0)
            {
                ListViewItem lvi = lstAccounts.Items[lstAccounts.SelectedIndices[0]];
                INestable nst = lvi.Tag as INestable;
                if (nst is IAccount)
                {
                    IAccount account = nst as IAccount;
                    using (FrmEditAccount f = new FrmEditAccount(account))
                    {
                        if (f.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                // The edited account comes back from the dialog's Account property
                                // rather than from the object held in Tag.
                                DalConfigurationManager.Provider.EditAccount(f.Account);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message, I18nUtils.GetString("Errors", "ErrorSaving"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                            }
                        }
                    }
                }
                else if (nst is IGroup)
                {
                    using (FrmEditGroup f = new FrmEditGroup(nst as IGroup))
                    {
                        if (f.ShowDialog() == DialogResult.OK)
                        {
                            try
                            {
                                DalConfigurationManager.Provider.EditGroup(f.Group);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message, I18nUtils.GetString("Errors", "ErrorSaving"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                            }
                        }
                    }
                }

                // Reloads after any edit attempt, whether the dialog was cancelled or the save
                // failed.
                RefreshView();
            }
        }

        void itmDelete_Click(object sender, EventArgs e)
        {
            if (lstAccounts.SelectedIndices.Count > 0)
            {
                ListViewItem lvi = lstAccounts.Items[lstAccounts.SelectedIndices[0]];
                INestable nst = lvi.Tag as INestable;
                if (nst is IAccount)
                {
                    // The account's name is inserted into the prompt, and No is the default button
                    // so a stray key press does not delete.
                    if (MessageBox.Show(I18nUtils.GetString("Strings", "ConfirmDeleteAccountFmt", nst.Name),
                        I18nUtils.GetString("Strings", "ConfirmDeletion"),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        try
                        {
                            DalConfigurationManager.Provider.DeleteAccount(nst.ID);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, I18nUtils.GetString("Errors", "ErrorSaving"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        }
                    }
                }
                else if (nst is IGroup)
                {
                    // The group prompt is a fixed text without the group's name; No is again the
                    // default.
                    if (MessageBox.Show(I18nUtils.GetString("Strings", "DeleteGroupDesc"),
                        I18nUtils.GetString("Strings", "ConfirmDeletion"),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        try
                        {
                            // Groups are deleted by passing the whole object, accounts only by ID.
                            DalConfigurationManager.Provider.DeleteGroup(nst as IGroup);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, I18nUtils.GetString("Errors", "ErrorSaving"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        }
                    }
                }

                RefreshView();
            }
        }

        /// <summary>
        /// One tap activates a row: an account opens its detail dialog and a group becomes the new
        /// level on view.
        /// </summary>
        void lstAccounts_ItemActivate(object sender, EventArgs e)
        {
            if (lstAccounts.SelectedIndices.Count > 0)
            {
                ListViewItem lvi = lstAccounts.Items[lstAccounts.SelectedIndices[0]];
                INestable nst = lvi.Tag as INestable;
                if (nst is IAccount)
                {
                    ShowAccount(nst as IAccount);
                }
                else if (nst is IGroup)
                {
                    ShowGroup((nst as IGroup).ID, false);
                }
            }
        }

        /// <summary>
        /// Loads a level into the list. With showParent false it lists groupId's children; with
        /// showParent true it lists the children of groupId's parent.
        /// </summary>
        private void ShowGroup(string groupId, bool showParent)
        {
            try
            {
                // With no data file the setup wizard must finish; cancelling it closes the app and
                // leaves the list untouched.
                if (!File.Exists(DalConfigurationManager.Provider.FileName))
                {
                    using (FrmSetupWizard f = new FrmSetupWizard())
                        if (f.ShowDialog() != DialogResult.OK)
                        {
                            Application.Exit();
                            return;
                        }
                }

                // A rejected password needs the prompt to succeed; cancelling returns without
                // touching the list or currentGroupId.
                if (!DalConfigurationManager.Provider.CheckPassword())
                {
                    using (FrmPromptPass f = new FrmPromptPass())
                        if (f.ShowDialog() != DialogResult.OK)
                            return;
                }
            }
            catch (Exception ex)
            {
                // Any failure in these checks is shown and the level is left as it was.
                MessageBox.Show(ex.Message, I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            // An empty or null id with showParent set falls through to the else branch, so the top
            // level is listed.
            if (showParent && !string.IsNullOrEmpty(groupId)) // Show parent of the current group
            {
                IGroup g = DalConfigurationManager.Provider.GetGroupByID(groupId);
                // The group is looked up by id here and its ParentID becomes the new level.
                currentGroupId = g.ParentID;
            }
            else
                currentGroupId = groupId;

            // Key holds the child groups and Value the child accounts of the level.
            KeyValuePair<IEnumerable<IGroup>, IEnumerable<IAccount>> children = DalConfigurationManager.Provider.GetItemsByParent(currentGroupId);

            // The Back key reads Exit at the top level, matching the Back handler, which exits
            // when the level is null.
            if (string.IsNullOrEmpty(currentGroupId))
                itmBack.Text = I18nUtils.GetString("Strings", "Exit");
            else
                itmBack.Text = I18nUtils.GetString("Strings", "Back");

            // Groups are added before accounts, so folders are listed first.
            lstAccounts.Items.Clear();
            foreach (IGroup g in children.Key)
            {
                ListViewItem lvi = new ListViewItem(new string[] { g.Name });
                // Image 0 of the shared image list is used for every group; accounts pick theirs
                // from their own icon.
                lvi.ImageIndex = 0;
                lvi.Tag = g;
                lstAccounts.Items.Add(lvi);
            }
            foreach (IAccount a in children.Value)
            {
                ListViewItem lvi = new ListViewItem(new string[] { a.Name });
                lvi.ImageIndex = WinMobileUtils.GetImagePosition(a.Icon);
                lvi.Tag = a;
                lstAccounts.Items.Add(lvi);
            }

            // An empty level shows one placeholder row without a Tag and disables the list so it
            // cannot be tapped.
            if (lstAccounts.Items.Count == 0)
            {
                lstAccounts.Items.Add(new ListViewItem(I18nUtils.GetString("Strings", "EmptyGroup")));
                lstAccounts.Enabled = false;
            }
            else
                lstAccounts.Enabled = true;

            // Focus returns to the list so the keypad can move through the rows at once.
            lstAccounts.Focus();
        }

        /// <summary>
        /// The list reloads however the login dialog is closed, so it shows what an edit made
        /// there stored.
        /// </summary>
        private void ShowAccount(IAccount account)
        {
            using (FrmShowAccount f = new FrmShowAccount(account))
            {
                f.ShowDialog();
                RefreshView();
            }
        }

        private void RefreshView()
        {
            // Reloads the same level with its setup and password checks, keeping the user where
            // they are.
            ShowGroup(currentGroupId, false);
        }

        private void ShowOptions()
        {
            using (FrmOptions f = new FrmOptions())
            {
                if (f.ShowDialog() == DialogResult.OK)
                {
                    // After the options are accepted the view goes back to the top level and the
                    // data file and password checks run again.
                    ShowGroup(null, false);
                }
            }
        }

        private void ShowAbout()
        {
            using (FrmAbout f = new FrmAbout())
            {
                // The About dialog is modal and changes nothing in the list.
                f.ShowDialog();
            }
        }
    }
}
