/*
 * Shows a small dialog, built in code, with one text box for a field name. OK closes the dialog
 * only when ValidateField accepts the text, while Cancel closes it without any check. The caller
 * reads FieldName after an OK result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrideZa.Core;

namespace PrideZa.Mobile
{
    /// <summary>
    /// Asks for the name of a new field, or a new name for an existing one. The name must not be
    /// empty and must differ from the names of the other fields.
    /// </summary>
    public class FrmEditField : Form
    {
        private IList<IField> fields;
        private string originalName;
        private TextBox txtName;

        public string FieldName
        {
            get { return txtName.Text; }
        }

        public FrmEditField(Form owner, IList<IField> fields)
            : this(owner, fields, null)
        {
        }

        public FrmEditField(Form owner, IList<IField> fields, string fieldName)
        {
            this.Owner = owner;
            this.fields = fields;
            // This is null when adding a field, so the duplicate check then applies to every
            // existing name.
            this.originalName = fieldName;

            Text = I18nUtils.GetString("Strings", "Name");
            MinimizeBox = false;
            ClientSize = new Size(240, 60);

            Label lblName = new Label() { Text = I18nUtils.GetString("Strings", "Name"), Location = new Point(4, 4), Size = new Size(232, 18) };
            txtName = new TextBox() { Text = fieldName, Location = new Point(4, 24), Size = new Size(232, 22) };
            Controls.Add(lblName);
            Controls.Add(txtName);

            MenuItem itmCancel = new MenuItem("Cancel");
            MenuItem itmSave = new MenuItem("OK");
            Menu = new MainMenu(new MenuItem[] { itmCancel, itmSave });

            itmCancel.Click += (s, e) => DialogResult = DialogResult.Cancel;
            itmSave.Click += (s, e) =>
            {
                if (ValidateField())
                {
                    // Setting DialogResult closes the form when it was shown with ShowDialog.
                    DialogResult = DialogResult.OK;
                }
            };
        }

        private bool ValidateField()
        {
            string error = null;

            // Only empty text fails this check; a name made of spaces passes.
            if (String.IsNullOrEmpty(txtName.Text))
            {
                error = "FieldNameInvalid";
            }
            // Keeping the name being renamed is allowed.
            else if (txtName.Text != originalName && fields.Any(f => f.Name == txtName.Text))
            {
                // Names are compared case-sensitively, so Email and email can both exist. Renaming
                // User to User passes because the text equals originalName.
                error = "FieldExists";
            }

            if (error != null)
            {
                MessageBox.Show(I18nUtils.GetString("Errors", error), I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                // Selecting the text lets the user type over the rejected name, and returning
                // false keeps the dialog open.
                txtName.SelectAll();
                txtName.Focus();
                return false;
            }

            return true;
        }
    }
}
