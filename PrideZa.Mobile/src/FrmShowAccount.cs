using System;
using System.Drawing;
using System.Windows.Forms;
using Galrador;
using PrideZa.Core;
using PrideZa.DAL;
using PrideZa.Mobile.Properties;
using System.Runtime.InteropServices;

namespace PrideZa.Mobile
{
    /// <summary>
    /// Displays the details about a given account/library in a form, with links for common operations (such as placing a call if a field contains a phone number, etc.).
    /// </summary>
    public partial class FrmShowAccount : Form
    {
        /// <summary>
        /// Struct used to pass call data to the Windows Mobile API.
        /// </summary>
        private struct PhoneMakeCallInfo
        {
            /// <summary>
            /// Field order and pointer-sized types are the layout the native call reads, and cbSize
            /// is taken from this layout, so fields must not be reordered or retyped.
            /// </summary>
            public IntPtr cbSize;
            public IntPtr dwFlags;
            public IntPtr pszDestAddress;
            public IntPtr pszAppName;
            public IntPtr pszCalledParty;
            public IntPtr pszComment;
        }

        [DllImport("phone.dll")]
        private static extern IntPtr PhoneMakeCall(ref PhoneMakeCallInfo ppmci);

        /// <summary>
        /// Initiates a phone call.
        /// </summary>
        /// <param name="PhoneNumber">Number to call.</param>
        /// <param name="PromptBeforeCall">Specifies whether to prompt before making the call.</param>
        private static void MakeCall(string PhoneNumber, bool PromptBeforeCall)
        {
            // the native API expects a null-terminated string
            PhoneNumber += "\0";

            // The array is pinned only inside the fixed block, so the pointer in the struct is
            // valid only until the block ends; PhoneMakeCall must run inside it.
            char[] charArray = PhoneNumber.ToCharArray();
            unsafe
            {
                fixed (char* ptrPhoneNumber = charArray)
                {
                    // Exactly one of these two flags is ever passed.
                    long PMCF_DEFAULT = 0x00000001;
                    long PMCF_PROMPTBEFORECALLING = 0x00000002;

                    // set the structure State to defaults
                    PhoneMakeCallInfo State = new PhoneMakeCallInfo();

                    // set the size, in bytes, of the structure
                    State.cbSize = (IntPtr)Marshal.SizeOf(State);

                    // set address
                    State.pszDestAddress = (IntPtr)ptrPhoneNumber;

                    // specify whether to prompt before calling. 
                    if (PromptBeforeCall)
                    {
                        State.dwFlags = (IntPtr)PMCF_PROMPTBEFORECALLING;
                    }
                    else
                    {
                        State.dwFlags = (IntPtr)PMCF_DEFAULT;
                    }

                    PhoneMakeCall(ref State);
                }
            }
        }

        private Font fieldNameFont = WMConstants.FieldNameFont;
        private Font fieldValueFont = WMConstants.FieldValueFont;
        private int fontHeight;
        private int fieldSpacingY = WMConstants.FieldSpacingY;

        private IAccount account;

        /// <summary>
        /// The template lookup below replaces Template on the caller's account object, not on a
        /// copy.
        /// </summary>
        public FrmShowAccount(IAccount account)
        {
            InitializeComponent();

            this.account = account;

            // ensure we have the template associated with this account.  if not, replace it with a generic template
            // so we can at least display values and still let the user edit
            ITemplate template = DalConfigurationManager.Provider.GetTemplateByID(account.Template.ID);

            if (template == null)
            {
                // The fallback keeps the original template ID so an edit saves the account under
                // the same template, and ShowNotes is true so notes are still shown.
                account.Template = new TemplateBase { Name = I18nUtils.GetString("Errors", "Error"), ID = account.Template.ID, ShowNotes = true };
            }
            else
            {
                account.Template = template;
            }

            itmBack.Click += (s, e) =>
            {
                DialogResult = DialogResult.OK;
            };

            itmEdit.Click += (s, e) =>
            {
                // On OK the form switches to the account returned by the editor.
                using (FrmEditAccount frm = new FrmEditAccount(this.account))
                {
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        // update the account with new account changes
                        this.account = frm.Account;

                        // If saving fails, only a warning is shown; the edited values stay in
                        // this.account and are displayed anyway.
                        try
                        {
                            DalConfigurationManager.Provider.EditAccount(this.account);
                        }
                        catch (Exception exc)
                        {
                            MessageBox.Show(exc.Message, I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        }

                        // recalculate layout to adjust for new size of name label
                        ShowFields();
                    }
                }
            };

            ShowFields();
        }

        /// <summary>
        /// Rebuilds every dynamic row. The four designer controls are re-added after Clear, so
        /// repeated calls do not stack duplicate rows.
        /// </summary>
        private void ShowFields()
        {
            lblName.Text = account.Name;

            SuspendLayout();
            Controls.Clear();
            Controls.Add(lblTypeValue);
            Controls.Add(lblTypeName);
            Controls.Add(lblName);
            Controls.Add(pctIcon);

            // Field rows start one spacing gap below the type row.
            int newTop = lblTypeName.Top + lblTypeName.Height + fieldSpacingY;

            using (Graphics gAccount = CreateGraphics())
            {
                // calculate only once per page (assuming font does not change)
                fontHeight = (int)Math.Ceiling(gAccount.MeasureString("y", fieldNameFont).Height);

                Utils.FitFontSizeToLabel(gAccount, lblName);
                pctIcon.Image = WinMobileUtils.GetSizedImage(account.Icon, 32);
                lblTypeName.Font = fieldNameFont;
                lblTypeName.Height = fontHeight;
                lblTypeValue.Text = account.Template.Name;
                lblTypeValue.Font = fieldValueFont;
                lblTypeValue.Height = Utils.EnlargeLabelToText(gAccount, lblTypeValue, fontHeight);

                foreach (IField field in account.Fields)
                {
                    string fieldName = field.Name;
                    // fieldValue must not be null, because its Length is read next.
                    string fieldValue = field.Value;

                    // don't display empty fields
                    if (fieldValue.Length > 0)
                    {
                        Label lblFieldName = new Label { Location = new Point(lblTypeName.Left, newTop), Font = fieldNameFont, Width = lblTypeName.Width, Text = fieldName };
                        Controls.Add(lblFieldName);

                        Label lblFieldValue = new Label { Location = new Point(lblTypeValue.Left, newTop), Font = fieldValueFont, Text = fieldValue, Width = lblTypeValue.Width };

                        if (FieldBase.GetMetaState(field.Meta, FieldMetaData.Password))
                        {
                            // Always six asterisks, so the mask does not reveal the value's
                            // length.
                            lblFieldValue.Text = "******";
                            // The 18 px taken off leaves room for the 18x18 button, placed 2 px
                            // past the label. With a 150 px type column, the label is 132 px and
                            // the button sits at Left + 134.
                            lblFieldValue.Width = lblTypeValue.Width - 18;

                            ImageButton btnShowHide = new ImageButton(Resources.peek_16x16) { Size = new Size(18, 18), Location = new Point(lblFieldValue.Left + lblFieldValue.Width + 2, newTop) };
                            // Each button's handler captures this row's own local copy, so it
                            // reveals that row's value.
                            string hiddenText = fieldValue;
                            btnShowHide.Click += (sender, e) => { RevealField(lblFieldName.Text, hiddenText); };
                            Controls.Add(btnShowHide);
                        }

                        if (FieldBase.GetMetaState(field.Meta, FieldMetaData.Phone))
                        {
                            lblFieldValue.Width = lblTypeValue.Width - 18;

                            ImageButton btnCall = new ImageButton(Resources.phone_16x16) { Size = new Size(18, 18), Location = new Point(lblFieldValue.Left + lblFieldValue.Width + 2, newTop) };
                            string numberToCall = fieldValue;
                            btnCall.Click += (sender, e) => { MakeCall(numberToCall); };
                            Controls.Add(btnCall);
                        }

                        Controls.Add(lblFieldValue);

                        lblFieldValue.Height = Utils.EnlargeLabelToText(gAccount, lblFieldValue, fontHeight);
                        lblFieldName.Height = Utils.EnlargeLabelToText(gAccount, lblFieldName, fontHeight);

                        // Advances by the taller label plus spacing. With a 13 px name, a 26 px
                        // value and 4 px spacing, newTop grows by 30.
                        newTop += lblFieldName.Height > lblFieldValue.Height ? lblFieldName.Height + fieldSpacingY : lblFieldValue.Height + fieldSpacingY;
                    }
                }

                // Notes appear only when the template allows them and they are not blank after
                // trimming.
                if (account.Template.ShowNotes && (account.Notes.Trim().Length > 0)) 
                {
                    Label lblNotesName = new Label() { Text = "Notes", Location = new Point(lblTypeName.Left, newTop), Font = fieldNameFont, Size = new Size(lblTypeName.Width, lblTypeName.Height)  };
                    Controls.Add(lblNotesName);

                    Label lblNotesValue = new Label() { Text = account.Notes, Font = fieldValueFont, Location = new Point(lblTypeValue.Left, newTop), Width = lblTypeValue.Width };
                    lblNotesValue.Height = Utils.EnlargeLabelToText(gAccount, lblNotesValue, fontHeight);
                    Controls.Add(lblNotesValue);

                    newTop += lblNotesName.Height + fieldSpacingY;

                }
            }

            ResumeLayout();
        }

        /// <summary>
        /// Reveals a field that is normally hidden.
        /// </summary>
        /// <param name="fieldName">Name of the field, used as the caption.</param>
        /// <param name="hiddenValue">Value to display.</param>
        private static void RevealField(string fieldName, string hiddenValue)
        {
            MessageBox.Show(hiddenValue, fieldName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Dials without the prompt flag.
        /// </summary>
        private static void MakeCall(string number)
        {
            MakeCall(number, false);
        }
    }
}
