using System.Windows.Forms;
using PrideZa.Core;

namespace PrideZa.Mobile
{
    /// <summary>
    /// Names a new group or renames an existing one. The caller saves Group when the form
    /// returns OK.
    /// </summary>
    public partial class FrmEditGroup : Form
    {
        public IGroup Group { get; set; }

        /// <summary>
        /// A new group under the given parent; null puts it at the top level.
        /// </summary>
        public FrmEditGroup(string parentId)
            : this(new GroupBase() { ParentID = parentId })
        {
        }

        /// <summary>
        /// Edits the given group in place; its ID and ParentID are kept.
        /// </summary>
        public FrmEditGroup(IGroup group)
        {
            InitializeComponent();
            Group = group;
            txtName.Text = group.Name;

            if (!string.IsNullOrEmpty(group.Name))
            {
                Text = I18nUtils.GetString("Strings", "EditGroup");
            }

            itmCancel.Click += (s, e) =>
            {
                DialogResult = DialogResult.Cancel;
            };

            itmSave.Click += (s, e) =>
            {
                // A name is required; the form stays open until one is given.
                if (string.IsNullOrEmpty(txtName.Text.Trim()))
                {
                    MessageBox.Show(I18nUtils.GetString("Errors", "GroupNameInvalid"), I18nUtils.GetString("Errors", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    txtName.Focus();
                    return;
                }

                Group.Name = txtName.Text;
                DialogResult = DialogResult.OK;
            };
        }
    }
}
