namespace PrideZa.Mobile
{
    partial class FrmEditAccount
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem itmMenu;
        private System.Windows.Forms.MenuItem itmSave;
        private System.Windows.Forms.MenuItem itmAddField;
        private System.Windows.Forms.MenuItem itmCancel;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblGroup;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.ComboBox ddGroup;
        private System.Windows.Forms.ComboBox ddType;
        private System.Windows.Forms.TabControl tbcAccount;
        private System.Windows.Forms.TabPage tabGeneral;
        private System.Windows.Forms.TabPage tabIcon;
        private System.Windows.Forms.ListView lstIcons;
        private System.Windows.Forms.ColumnHeader col1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmEditAccount));
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.itmMenu = new System.Windows.Forms.MenuItem();
            this.itmAddField = new System.Windows.Forms.MenuItem();
            this.itmCancel = new System.Windows.Forms.MenuItem();
            this.itmSave = new System.Windows.Forms.MenuItem();
            this.lblName = new System.Windows.Forms.Label();
            this.lblGroup = new System.Windows.Forms.Label();
            this.lblType = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.ddGroup = new System.Windows.Forms.ComboBox();
            this.ddType = new System.Windows.Forms.ComboBox();
            this.tbcAccount = new System.Windows.Forms.TabControl();
            this.tabGeneral = new System.Windows.Forms.TabPage();
            this.tabIcon = new System.Windows.Forms.TabPage();
            this.lstIcons = new System.Windows.Forms.ListView();
            this.col1 = new System.Windows.Forms.ColumnHeader();
            this.tbcAccount.SuspendLayout();
            this.tabGeneral.SuspendLayout();
            this.tabIcon.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.itmMenu);
            this.mainMenu.MenuItems.Add(this.itmSave);
            // 
            // itmMenu
            // 
            this.itmMenu.MenuItems.Add(this.itmAddField);
            this.itmMenu.MenuItems.Add(this.itmCancel);
            resources.ApplyResources(this.itmMenu, "itmMenu");
            // 
            // itmAddField
            // 
            resources.ApplyResources(this.itmAddField, "itmAddField");
            // 
            // itmCancel
            // 
            resources.ApplyResources(this.itmCancel, "itmCancel");
            // 
            // itmSave
            // 
            resources.ApplyResources(this.itmSave, "itmSave");
            // 
            // lblName
            // 
            resources.ApplyResources(this.lblName, "lblName");
            this.lblName.Name = "lblName";
            // 
            // lblGroup
            // 
            resources.ApplyResources(this.lblGroup, "lblGroup");
            this.lblGroup.Name = "lblGroup";
            // 
            // lblType
            // 
            resources.ApplyResources(this.lblType, "lblType");
            this.lblType.Name = "lblType";
            // 
            // txtName
            // 
            resources.ApplyResources(this.txtName, "txtName");
            this.txtName.Name = "txtName";
            // 
            // ddGroup
            // 
            resources.ApplyResources(this.ddGroup, "ddGroup");
            this.ddGroup.Name = "ddGroup";
            // 
            // ddType
            // 
            resources.ApplyResources(this.ddType, "ddType");
            this.ddType.Name = "ddType";
            // 
            // tbcAccount
            // 
            this.tbcAccount.Controls.Add(this.tabGeneral);
            this.tbcAccount.Controls.Add(this.tabIcon);
            resources.ApplyResources(this.tbcAccount, "tbcAccount");
            this.tbcAccount.Name = "tbcAccount";
            this.tbcAccount.SelectedIndex = 0;
            // 
            // tabGeneral
            // 
            resources.ApplyResources(this.tabGeneral, "tabGeneral");
            this.tabGeneral.Controls.Add(this.lblName);
            this.tabGeneral.Controls.Add(this.ddType);
            this.tabGeneral.Controls.Add(this.lblGroup);
            this.tabGeneral.Controls.Add(this.ddGroup);
            this.tabGeneral.Controls.Add(this.lblType);
            this.tabGeneral.Controls.Add(this.txtName);
            this.tabGeneral.Name = "tabGeneral";
            // 
            // tabIcon
            // 
            this.tabIcon.Controls.Add(this.lstIcons);
            resources.ApplyResources(this.tabIcon, "tabIcon");
            this.tabIcon.Name = "tabIcon";
            // 
            // lstIcons
            // 
            this.lstIcons.Columns.Add(this.col1);
            this.lstIcons.FullRowSelect = true;
            this.lstIcons.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            resources.ApplyResources(this.lstIcons, "lstIcons");
            this.lstIcons.Name = "lstIcons";
            // 
            // col1
            // 
            resources.ApplyResources(this.col1, "col1");
            // 
            // FrmEditAccount
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tbcAccount);
            this.Menu = this.mainMenu;
            this.MinimizeBox = false;
            this.Name = "FrmEditAccount";
            this.tbcAccount.ResumeLayout(false);
            this.tabGeneral.ResumeLayout(false);
            this.tabIcon.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
