/*
 * Dialog that creates a new template or edits an existing one from a name, a notes flag and a list
 * of field names. Save and form closing both run ValidateType, which rejects an empty name or one
 * already used in the list passed in. Cancel sets a flag so that closing skips the check. The
 * Closing handler copies the entered values onto SelectedTemplate, which is a fresh TemplateBase
 * for a new template or the caller's own object when editing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PrideZa.Core;

namespace PrideZa.Mobile
{
    public partial class FrmEditType : Form
    {
        /// <summary>
        /// When true, the duplicate name check runs only once the name is changed, so the
        /// template being edited is not taken for a duplicate of itself.
        /// </summary>
        private bool editing = false;
        /// <summary>
        /// Set only by Cancel, so the Closing handler lets the form close without validating or
        /// writing anything back.
        /// </summary>
        private bool cancelDialog = false;
        private List<ITemplate> templates = null;

        public ITemplate SelectedTemplate { get; set; }

        public FrmEditType(List<ITemplate> templates)
        {
            InitializeComponent();
            this.templates = templates;
            this.Text = I18nUtils.GetString("Strings", "NewTemplate");

            this.itmCancel.Click += (s, e) =>
            {
                cancelDialog = true;
                DialogResult = DialogResult.Cancel;
            };

            // Save sets DialogResult only when the input is valid, which closes the form; the
            // Closing handler then validates again and copies the values.
            this.itmSave.Click += (s, e) =>
            {
                if (ValidateType())
                {
                    DialogResult = DialogResult.OK;
                }
            };
            
            this.Closing += (sender, e) =>
            {
                if (!cancelDialog)
                {
                    if (!ValidateType())
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        SelectedTemplate.Name = txtName.Text;
                        SelectedTemplate.ShowNotes = chkShowNotes.Checked;
                        // Each newline character and each comma is a separator, so "a\r\nb,c"
                        // gives "a", "", "b", "c"; the empty piece is skipped below but still uses
                        // an index, so the SortIndex values are 0, 2 and 3.
                        char[] delimiters = Environment.NewLine.ToCharArray().Concat(new char[] { ',' }).ToArray();
                        string[] fields = txtFields.Text.Split(delimiters);
                        // Clearing first means the field list is replaced, not merged, including
                        // on an edited template.
                        SelectedTemplate.Fields.Clear();

                        for (int i = 0; i < fields.Length; i++)
                        {
                            if (fields[i].Trim().Length > 0)
                            {
                                SelectedTemplate.Fields.Add(new FieldBase()
                                {
                                    Name = fields[i],
                                    SortIndex = i
                                });
                            }
                        }

                        DialogResult = DialogResult.OK;
                    }
                }
            };


            SelectedTemplate = new TemplateBase();
        }

        /// <summary>
        /// Runs the base constructor first so the event handlers are attached, then swaps in the
        /// template being edited and loads its values, one field name per line.
        /// </summary>
        public FrmEditType(List<ITemplate> templates, ITemplate templateToEdit)
            : this(templates)
        {
            editing = true;
            SelectedTemplate = templateToEdit;
            txtName.Text = templateToEdit.Name;
            txtFields.Text = templateToEdit.Fields.Aggregate("", (items, item) => items + item.Name + Environment.NewLine);
            chkShowNotes.Checked = templateToEdit.ShowNotes;
        }

        private bool ValidateType()
        {
            if (string.IsNullOrEmpty(txtName.Text))
            {
                MessageBox.Show(I18nUtils.GetString("Errors", "TemplateNameRequired"), I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                txtName.SelectAll();
                txtName.Focus();
                return false;
            }

            // The name comparison is exact and case-sensitive, so "Car" and "car" count as
            // different names.
            if (!editing || txtName.Text != SelectedTemplate.Name)
            {
                foreach (ITemplate template in templates)
                {
                    if (template.Name == txtName.Text)
                    {
                        MessageBox.Show(I18nUtils.GetString("Errors", "TemplateNameExists"), I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        txtName.SelectAll();
                        txtName.Focus();
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
