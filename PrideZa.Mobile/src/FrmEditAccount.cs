/*
 * Edits one account's name, group, template, field values, notes and icon, either as a new account
 * under a given parent group or as an existing account. The private constructor loads groups and
 * templates from the data provider into the two dropdowns and wires the menus. Each public
 * constructor then calls InitializeFields, which loads Account into the controls, and ShowFields,
 * which rebuilds the General tab with a label, option button and text box for each field.
 * SaveFields copies the controls back into Account before any field-list change and whenever the
 * form saves or closes without Cancel. Picking another template replaces Account's fields with
 * that template's fields.
 */
using System.Collections.Generic;
using System.Linq;
using PrideZa.Core;
using PrideZa.DAL;
using Galrador;
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

namespace PrideZa.Mobile
{
    public partial class FrmEditAccount : Form
    {
        /// <summary>
        /// Edited in place: SaveFields writes the controls' contents straight into this object.
        /// </summary>
        public IAccount Account { get; set; }

        /// <summary>
        /// Rebuilt on every ShowFields, keyed by field name; SaveFields looks each key up in
        /// Account.Fields, so a field with the same name as an earlier one shares its entry and
        /// only the later box is kept.
        /// </summary>
        Dictionary<string, TextBox> textBoxMap = new Dictionary<string, TextBox>();
        /// <summary>
        /// Name-to-value pairs that SaveFields writes over the matching fields after the text
        /// boxes; ShowFields clears it on each rebuild.
        /// </summary>
        Dictionary<string, string> hiddenMap = new Dictionary<string, string>();

        /// <summary>
        /// Width 24 and the name box's height; set in the constructor and used for every field's
        /// option button.
        /// </summary>
        Size btnOptionsSize;
        Font fieldNameFont = WMConstants.FieldNameFont;
        Font fieldValueFont = WMConstants.FieldValueFont;
        TextBox txtNotes;

        IList<IGroup> groups;
        List<ITemplate> templates;

        BindingSource bsGroups, bsTemplates;
        bool cancelDialog, editing;

        /// <summary>
        /// Layout values: fieldSpacingY and labelWidth come from the designer positions, and
        /// fontHeight is measured anew in each ShowFields.
        /// </summary>
        int fontHeight, fieldSpacingY, btnOptionsX, labelWidth;

        private FrmEditAccount()
        {
            InitializeComponent();
            Account = new AccountBase();

            lblName.Font = fieldNameFont;
            lblGroup.Font = fieldNameFont;
            lblType.Font = fieldNameFont;

            // Gap between rows, taken from the designer layout: with lblName at Top 4, Height 20
            // and lblGroup at Top 30, rows are spaced 6 apart.
            fieldSpacingY = lblGroup.Top - (lblName.Top + lblName.Height);
            // With lblName 100 wide, labelWidth is 100 - 24 - 1 = 75 and the button starts 76
            // pixels right of the label's left edge.
            btnOptionsSize = new Size(24, txtName.Height);

            // labelWidth is defined as: label width - space taken by button - 1px spacing
            labelWidth = lblName.Width - btnOptionsSize.Width - 1;
            // specify left-most point for field options button
            btnOptionsX = lblName.Left + labelWidth + 1;

            // A blank name shows the error and leaves DialogResult unset, so the form stays open.
            itmSave.Click += (s, e) =>
            {
                if (ValidateAccount())
                {
                    SaveFields();
                    this.DialogResult = DialogResult.OK;
                }
            };

            // cancelDialog is set before DialogResult so the Closing handler skips validation and
            // SaveFields; without it, cancelling with a blank name would be blocked and the form's
            // edits would be written into Account.
            itmCancel.Click += (s, e) =>
            {
                cancelDialog = true;
                this.DialogResult = DialogResult.Cancel;
            };

            // Unless Cancel was chosen, the form can only close with a valid name, and closing
            // stores what the form shows in Account, as Save does. An invalid name keeps it open.
            // Save also passes through here, since setting DialogResult closes the form.
            Closing += (sender, e) =>
            {
                if (!cancelDialog)
                {
                    if (ValidateAccount())
                    {
                        SaveFields();
                        this.DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            };

            itmAddField.Click += (s, e) =>
            {
                // The new field is added with no value; SortIndex equals the count before adding,
                // so with 3 fields it gets 3.
                using (FrmEditField editField = new FrmEditField(this, Account.Fields))
                {
                    if (editField.ShowDialog() == DialogResult.OK)
                    {
                        IField f = new FieldBase()
                        {
                            Name = editField.FieldName,
                            SortIndex = Account.Fields.Count
                        };

                        Account.Fields.Add(f);
                        ShowFields();
                    }
                }
            };

            // A "None" entry with a null ID goes first, so index 0 means no group; SaveFields
            // turns its empty value into a null ParentID.
            groups = DalConfigurationManager.Provider.GetGroups();
            groups.Insert(0, new GroupBase() { Name = I18nUtils.GetString("Strings", "None"), ID = null, ParentID = null });
            bsGroups = new BindingSource() { DataMember = "ID" };

            foreach (IGroup group in groups)
            {
                bsGroups.Add(group);
            }

            ddGroup.DisplayMember = "Name";
            ddGroup.ValueMember = "ID";
            ddGroup.DataSource = bsGroups;
            ddGroup.SelectedIndex = 0;
            ddGroup.ValueMember = "ID";

            // Kept as a List so InitializeFields can append a derived template and the type
            // handler can look templates up by ID.
            templates = DalConfigurationManager.Provider.GetTemplates();
            bsTemplates = new BindingSource() { DataMember = "ID" };

            foreach (ITemplate template in templates)
            {
                bsTemplates.Add(template);
            }

            ddType.DisplayMember = "Name";
            ddType.ValueMember = "ID";
            ddType.DataSource = bsTemplates;
        }

        /// <summary>
        /// For a new account; parentId becomes the initial group selection in InitializeFields.
        /// </summary>
        public FrmEditAccount(string parentId)
            : this()
        {
            // This is a new account, so select the Blank template
            Text = I18nUtils.GetString("Strings", "AddAccount");
            itmSave.Text = I18nUtils.GetString("Strings", "Add");

            string blankName = I18nUtils.GetString("Strings", "Blank");
            // Matched by the localized name text exactly; if no stored template has it, a new
            // TemplateBase with that name is used.
            ITemplate blankTemplate = templates.FirstOrDefault(g => g.Name == blankName);

            if (blankTemplate == null)
            {
                blankTemplate = new TemplateBase()
                {
                    Name = blankName
                };
            }

            Account.Template = blankTemplate;
            Account.ParentID = parentId;

            InitializeFields();
        }

        /// <summary>
        /// For an existing account; editing changes how InitializeFields selects the template.
        /// </summary>
        public FrmEditAccount(IAccount account)
            : this()
        {
            this.Account = account;
            editing = true;

            InitializeFields();
        }

        /// <summary>
        /// Loads Account into the controls; each public constructor calls it once, after the
        /// private constructor has filled the dropdowns.
        /// </summary>
        private void InitializeFields()
        {
            txtName.Text = Account.Name;

            // A null or empty ParentID selects the "None" row.
            if (String.IsNullOrEmpty(Account.ParentID))
            {
                ddGroup.SelectedIndex = 0;
            }
            else
            {
                ddGroup.SelectedValue = Account.ParentID;
            }

            // The order matters: when editing, the account's template is selected before the
            // handler is attached, so its stored field values are kept; for a new account the
            // handler is attached first, so a change of selection loads the template's fields into
            // Account.
            if (editing)
            {
                bool exists = false;

                foreach (ITemplate template in templates)
                {
                    if (template.ID == Account.Template.ID)
                    {
                        exists = true;
                        break;
                    }
                }

                // The account's template is not among the stored templates, so a derived one that
                // keeps the account's template ID is added to give the dropdown an entry it can
                // select.
                if (!exists)
                {
                    ITemplate derived = Account.DeriveTemplate();
                    // The derived template keeps the old ID so selecting by ID and later lookups
                    // in templates still find it.
                    derived.ID = Account.Template.ID;
                    Account.Template = derived;
                    templates.Add(derived);
                    bsTemplates.Add(derived);
                }

                ddType.SelectedValue = Account.Template.ID;
                ddType.SelectedIndexChanged += new EventHandler(ddType_SelectedIndexChanged);
            }
            else
            {
                ddType.SelectedIndexChanged += new EventHandler(ddType_SelectedIndexChanged);
                ddType.SelectedValue = Account.Template.ID;
            }

            ShowFields();

            lstIcons.SmallImageList = WinMobileUtils.TemplateImages;
            lstIcons.LargeImageList = WinMobileUtils.TemplateImages;

            foreach (KeyValuePair<string, int> entry in WinMobileUtils.IconMap)
            {
                // Entries mapped to image index 0 or 1 are not listed; each item's Tag holds the
                // key that SaveFields writes into Account.Icon.
                if (entry.Value > 1)
                {
                    ListViewItem item = new ListViewItem(string.Empty);
                    item.Tag = entry.Key;
                    item.ImageIndex = entry.Value;
                    lstIcons.Items.Add(item);

                    // Icon keys are the plain icon names that Account.Icon holds.
                    if (entry.Key == Account.Icon)
                    {
                        item.Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// An empty selected value does nothing; otherwise First needs a template with that ID in
        /// templates, and Account.Template and Account.Fields are replaced by that template's, so
        /// the rebuilt tab shows the template's fields.
        /// </summary>
        private void ddType_SelectedIndexChanged(object sender, EventArgs e)
        {
            string templateId = Convert.ToString(ddType.SelectedValue);

            if (!String.IsNullOrEmpty(templateId))
            {
                ITemplate template = templates.First(t => t.ID == templateId);
                Account.Template = template;
                Account.Fields = template.Fields;
                ShowFields();
            }
        }

        /// <summary>
        /// Rebuilds the General tab: the six fixed controls are re-added, then one row per field is
        /// laid out downward from below the type dropdown, each row taking two tab indices (button,
        /// then text box) after ddType's.
        /// </summary>
        private void ShowFields()
        {
            // The handler is detached during the rebuild and reattached after the final
            // SelectedValue reset, so restoring the selection cannot reload the template and
            // re-enter ShowFields.
            ddType.SelectedIndexChanged -= new EventHandler(ddType_SelectedIndexChanged);

            textBoxMap.Clear();
            hiddenMap.Clear();

            // Clearing drops every earlier row; the fixed controls are added back below.
            tbcAccount.TabPages[0].Controls.Clear();
            SuspendLayout();

            tbcAccount.TabPages[0].Controls.Add(ddType);
            tbcAccount.TabPages[0].Controls.Add(ddGroup);
            tbcAccount.TabPages[0].Controls.Add(txtName);
            tbcAccount.TabPages[0].Controls.Add(lblType);
            tbcAccount.TabPages[0].Controls.Add(lblGroup);
            tbcAccount.TabPages[0].Controls.Add(lblName);

            int tabIndex = ddType.TabIndex + 1;
            int y = lblType.Top + lblType.Height + fieldSpacingY;

            using (Graphics gfx = this.CreateGraphics())
            {
                // Height of one line in the name font, rounded up, passed to
                // Utils.EnlargeLabelToText to size each label.
                fontHeight = (int)Math.Ceiling(gfx.MeasureString("y", fieldNameFont).Height);

                foreach (IField field in Account.Fields)
                {
                    string fieldName = field.Name;
                    string fieldValue = field.Value;
                    ContextButton btnContext = null;

                    Label lblFieldName = new Label()
                    {
                        Width = labelWidth,
                        Location = new Point(lblName.Left, y),
                        Font = fieldNameFont,
                        Text = fieldName
                    };

                    tbcAccount.TabPages[0].Controls.Add(lblFieldName);

                    TextBox fieldValueBox = new TextBox();

                    // The checks run in order None, Password, Phone, Url and each match replaces
                    // btnContext, so a field with several flags gets the kind of the last one that
                    // matches, and Phone's blue overrides Password's salmon.
                    if (FieldBase.GetMetaState(field.Meta, FieldMetaData.None))
                    {
                        lblFieldName.Text = fieldName;
                        btnContext = new ContextButton(FieldMetaData.None) { Tag = field };
                    }

                    if (FieldBase.GetMetaState(field.Meta, FieldMetaData.Password))
                    {
                        btnContext = new ContextButton(FieldMetaData.Password) { Tag = field };
                        fieldValueBox.BackColor = Color.LightSalmon;
                    }

                    if (FieldBase.GetMetaState(field.Meta, FieldMetaData.Phone))
                    {
                        btnContext = new ContextButton(FieldMetaData.Phone) { Tag = field };
                        fieldValueBox.BackColor = Color.LightSkyBlue;
                    }

                    if (FieldBase.GetMetaState(field.Meta, FieldMetaData.Url))
                    {
                        btnContext = new ContextButton(FieldMetaData.Url) { Tag = field };
                    }

                    lblFieldName.Height = Utils.EnlargeLabelToText(gfx, lblFieldName, fontHeight);
                    btnContext.Location = new Point(btnOptionsX, y);
                    btnContext.Size = btnOptionsSize;

                    // SaveFields runs first so values typed into the current boxes reach Account
                    // before ShowFields discards them; f is the field carried in the button's Tag.
                    btnContext.ContextItemChecked += new ContextButton.ContextItemDelegate(e =>
                    {
                        SaveFields();
                        var f = btnContext.Tag as IField;

                        if (e.PhoneNumber)
                        {
                            PrideZaBLL.ToggleMetaFlag(f, FieldMetaData.Phone);
                        }
                        else if (e.ObfuscateField)
                        {
                            PrideZaBLL.ToggleMetaFlag(f, FieldMetaData.Password);
                        }
                        else if (e.IsUrl)
                        {
                            PrideZaBLL.ToggleMetaFlag(f, FieldMetaData.Url);
                        }
                        else if (e.RenameField)
                        {
                            // The rename dialog gets the field list and the current name; on OK
                            // the field is removed and added back under its new name.
                            using (FrmEditField editField = new FrmEditField(this, Account.Fields, lblFieldName.Text))
                            {
                                if (editField.ShowDialog() == DialogResult.OK)
                                {
                                    Account.Fields.Remove(f);
                                    f.Name = editField.FieldName;
                                    Account.Fields.Add(f);
                                }
                            }
                        }
                        else if (e.DeleteField)
                        {
                            Account.Fields.Remove(f);
                            // ShowFields clears the whole map right after, so this only matters
                            // until that rebuild.
                            textBoxMap.Remove(f.Name);
                        }

                        ShowFields();
                    });

                    btnContext.TabIndex = tabIndex;
                    ++tabIndex;
                    tbcAccount.TabPages[0].Controls.Add(btnContext);

                    fieldValueBox.Text = fieldValue;
                    fieldValueBox.Location = new Point(txtName.Left, y);
                    fieldValueBox.Size = txtName.Size;
                    fieldValueBox.TabIndex = tabIndex;
                    ++tabIndex;

                    textBoxMap[field.Name] = fieldValueBox;
                    tbcAccount.TabPages[0].Controls.Add(fieldValueBox);

                    // The row height is the taller of label and box: a 32-high label beside a
                    // 22-high box with spacing 6 moves y down 38.
                    y += ((lblFieldName.Height > fieldValueBox.Height) ? lblFieldName.Height : fieldValueBox.Height) + fieldSpacingY;
                }

                Label lblNotes = new Label();
                lblNotes.Size = new Size(labelWidth, txtName.Height);
                lblNotes.Text = I18nUtils.GetString("Strings", "Notes");
                lblNotes.Location = new Point(lblName.Left, y);
                lblNotes.Font = fieldNameFont;

                // The notes box is created on every rebuild, even when hidden, so SaveFields
                // always has a box to read; it is twice the name box's height.
                txtNotes = new TextBox();
                txtNotes.Text = Account.Notes;
                txtNotes.Multiline = true;
                txtNotes.Size = new Size(txtName.Width, txtName.Height * 2);
                txtNotes.Location = new Point(txtName.Left, y);

                if (Account.Template.ShowNotes)
                {
                    tbcAccount.TabPages[0].Controls.Add(lblNotes);
                    tbcAccount.TabPages[0].Controls.Add(txtNotes);
                    y += txtNotes.Height + fieldSpacingY;
                }
            }

            ResumeLayout();

            // The template is reselected while the handler is still detached, then the handler is
            // reattached.
            ddType.SelectedValue = Account.Template.ID;
            ddType.SelectedIndexChanged += new EventHandler(ddType_SelectedIndexChanged);
        }

        /// <summary>
        /// Copies the controls into Account; called before field edits in the option handler and
        /// from Save and Closing.
        /// </summary>
        private void SaveFields()
        {
            Account.Name = txtName.Text;

            string groupId = Convert.ToString(ddGroup.SelectedValue);
            Account.ParentID = string.IsNullOrEmpty(groupId) ? null : groupId;

            foreach (KeyValuePair<string, TextBox> entry in textBoxMap)
            {
                // First throws if no field has the key's name, so textBoxMap must stay in step
                // with Account.Fields.
                Account.Fields.First(f => f.Name == entry.Key).Value = entry.Value.Text;
            }

            foreach (KeyValuePair<string, string> entry in hiddenMap)
            {
                Account.Fields.First(f => f.Name == entry.Key).Value = entry.Value;
            }

            // Hidden notes are not read, so the account keeps its stored notes.
            if (Account.Template.ShowNotes)
            {
                Account.Notes = txtNotes.Text;
            }

            // With no icon selected, Account.Icon keeps its previous value.
            if (lstIcons.SelectedIndices.Count > 0)
            {
                Account.Icon = lstIcons.Items[lstIcons.SelectedIndices[0]].Tag.ToString();
            }
        }

        /// <summary>
        /// Only an empty name fails; a name of spaces passes. On failure the error is shown and the
        /// name box is selected and focused.
        /// </summary>
        private bool ValidateAccount()
        {
            if (String.IsNullOrEmpty(txtName.Text))
            {
                MessageBox.Show(I18nUtils.GetString("Errors", "AccountNameRequired"), I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                txtName.SelectAll();
                txtName.Focus();
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
