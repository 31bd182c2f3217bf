/*
 * Lets the user list, add, edit and delete templates loaded from DalConfigurationManager.Provider.
 * The list box is bound through bsTypes to the same Templates list, so each change is written to
 * the provider first and then mirrored in that list before the bindings are reset. Because changes
 * are saved as they happen, Save only closes the dialog. The main-menu and context-menu items
 * share the same three handlers, and UpdateEnabledState keeps the main-menu Edit and Delete items
 * in step with whether any template remains.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using PrideZa.Core;
using PrideZa.DAL;

namespace PrideZa.Mobile
{
    public partial class FrmManageTypes : Form
    {
        /// <summary>
        /// Set only by Cancel, so the Closing handler can tell a cancel apart from any other close
        /// and leave DialogResult as Cancel.
        /// </summary>
        private bool cancelDialog;
        /// <summary>
        /// Wraps Templates, so removing through it also removes from Templates, and ResetBindings
        /// makes the list box show items added directly to Templates.
        /// </summary>
        private BindingSource bsTypes = new BindingSource();

        private List<ITemplate> Templates { get; set; }

        public FrmManageTypes()
        {
            InitializeComponent();

            // Loaded once here; later changes keep this list in step with the provider rather than
            // reloading it.
            Templates = DalConfigurationManager.Provider.GetTemplates();
            bsTypes.DataSource = Templates;
            lstTypes.DataSource = bsTypes;
            // Shows each template's Name property in the list.
            lstTypes.DisplayMember = "Name";


            itmSave.Click += (s, e) =>
            {
                DialogResult = DialogResult.OK;
            };

            itmCancel.Click += (s, e) =>
            {
                cancelDialog = true;
                DialogResult = DialogResult.Cancel;
            };

            // Any close other than Cancel, including closing the form directly, reports OK, just
            // as Save does.
            this.Closing += (sender, e) =>
            {
                if (!cancelDialog)
                {
                    DialogResult = DialogResult.OK;
                }
            };

            // The context menu enables Edit and Delete per selection, while the main menu only
            // checks whether any template exists.
            mnuCtxTypeList.Popup += (s, e) =>
                {
                    if (lstTypes.SelectedItem == null)
                    {
                        itmCtxEditType.Enabled = false;
                        itmCtxDeleteType.Enabled = false;
                    }
                    else
                    {
                        itmCtxEditType.Enabled = true;
                        itmCtxDeleteType.Enabled = true;
                    }
                };



            itmNewType.Click += new EventHandler(itmNewType_Click);
            itmEditType.Click += new EventHandler(itmEditType_Click);
            itmDeleteType.Click += new EventHandler(itmDeleteType_Click);

            itmCtxNewType.Click += new EventHandler(itmNewType_Click);
            itmCtxEditType.Click += new EventHandler(itmEditType_Click);
            itmCtxDeleteType.Click += new EventHandler(itmDeleteType_Click);
            // Sets the initial main-menu state, so an empty list starts with Edit and Delete
            // disabled.
            UpdateEnabledState();
        }

        void itmNewType_Click(object sender, EventArgs e)
        {
            using (FrmEditType ft = new FrmEditType(Templates))
            {
                if (ft.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // The provider is called before the list changes, so if it throws, the
                        // list stays as it was and only the message is shown.
                        DalConfigurationManager.Provider.AddTemplates(new ITemplate[] { ft.SelectedTemplate }, null);
                        Templates.Add(ft.SelectedTemplate);
                        bsTypes.ResetBindings(false);

                        UpdateEnabledState();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                }
            }
        }

        private void itmEditType_Click(object sender, EventArgs e)
        {
            // Nothing happens when the list is empty.
            if (bsTypes.Count > 0)
            {
                // With no ValueMember set, SelectedValue is the template object itself.
                ITemplate template = lstTypes.SelectedValue as ITemplate;
                // Templates with CanUserEdit false are refused before any dialog opens.
                if (!template.CanUserEdit)
                {
                    MessageBox.Show(I18nUtils.GetString("Errors", "TemplateProtected"), I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    return;
                }

                using (FrmEditType ft = new FrmEditType(Templates, template))
                {
                    if (ft.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            DalConfigurationManager.Provider.EditTemplate(ft.SelectedTemplate);
                            // The old entry is removed and the edited one appended, so an edited
                            // template moves to the end of the list.
                            bsTypes.Remove(lstTypes.SelectedValue);
                            Templates.Add(ft.SelectedTemplate);
                            bsTypes.ResetBindings(false);
                            UpdateEnabledState();
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, I18nUtils.GetString("Errors", "ErrorSaving"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                        }
                    }
                }
            }
        }

        private void itmDeleteType_Click(object sender, EventArgs e)
        {
            if (bsTypes.Count > 0)
            {
                ITemplate template = lstTypes.SelectedValue as ITemplate;
                if (!template.CanUserEdit)
                {
                    MessageBox.Show(I18nUtils.GetString("Errors", "TemplateProtected"), I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    return;
                }


                // Button2 makes No the default, so accepting the default keeps the template.
                if (MessageBox.Show(I18nUtils.GetString("Strings", "DeleteTemplateDesc"), I18nUtils.GetString("Strings", "ConfirmDeletion"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    try
                    {
                        // The provider deletes by ID, then the selected object is removed from the
                        // bound list.
                        DalConfigurationManager.Provider.DeleteTemplate(template.ID);
                        bsTypes.Remove(lstTypes.SelectedValue);
                        bsTypes.ResetBindings(false);

                        UpdateEnabledState();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    }
                }
            }
        }

        /// <summary>
        /// Enables main-menu Edit and Delete only while at least one template is bound; called
        /// after each change to the list.
        /// </summary>
        void UpdateEnabledState()
        {
            if (bsTypes.Count > 0)
            {
                itmEditType.Enabled = true;
                itmDeleteType.Enabled = true;
            }
            else
            {
                itmEditType.Enabled = false;
                itmDeleteType.Enabled = false;
            }
        }
    }
}
