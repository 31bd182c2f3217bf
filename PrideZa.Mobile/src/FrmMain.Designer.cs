namespace PrideZa.Mobile
{
    partial class FrmMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.mnuMain = new System.Windows.Forms.MainMenu();
            this.itmBack = new System.Windows.Forms.MenuItem();
            this.itmMenu = new System.Windows.Forms.MenuItem();
            this.itmAbout = new System.Windows.Forms.MenuItem();
            this.itmOptions = new System.Windows.Forms.MenuItem();
            this.itmHelp = new System.Windows.Forms.MenuItem();
            this.itmMenuSepTop = new System.Windows.Forms.MenuItem();
            this.itmAddAccount = new System.Windows.Forms.MenuItem();
            this.itmAddGroup = new System.Windows.Forms.MenuItem();
            this.itmEdit = new System.Windows.Forms.MenuItem();
            this.itmDelete = new System.Windows.Forms.MenuItem();
            this.itmManageTypes = new System.Windows.Forms.MenuItem();
            this.lstAccounts = new System.Windows.Forms.ListView();
            this.mnuCtxAccountList = new System.Windows.Forms.ContextMenu();
            this.itmCtxAddAccount = new System.Windows.Forms.MenuItem();
            this.itmCtxAddGroup = new System.Windows.Forms.MenuItem();
            this.itmCtxSepTop = new System.Windows.Forms.MenuItem();
            this.itmCtxEdit = new System.Windows.Forms.MenuItem();
            this.itmCtxDelete = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.mnuMain.MenuItems.Add(this.itmBack);
            this.mnuMain.MenuItems.Add(this.itmMenu);
            // 
            // itmBack
            // 
            resources.ApplyResources(this.itmBack, "itmBack");
            // 
            // itmMenu
            // 
            this.itmMenu.MenuItems.Add(this.itmAbout);
            this.itmMenu.MenuItems.Add(this.itmOptions);
            this.itmMenu.MenuItems.Add(this.itmHelp);
            this.itmMenu.MenuItems.Add(this.itmMenuSepTop);
            this.itmMenu.MenuItems.Add(this.itmAddAccount);
            this.itmMenu.MenuItems.Add(this.itmAddGroup);
            this.itmMenu.MenuItems.Add(this.itmEdit);
            this.itmMenu.MenuItems.Add(this.itmDelete);
            this.itmMenu.MenuItems.Add(this.itmManageTypes);
            resources.ApplyResources(this.itmMenu, "itmMenu");
            // 
            // itmAbout
            // 
            resources.ApplyResources(this.itmAbout, "itmAbout");
            // 
            // itmOptions
            // 
            resources.ApplyResources(this.itmOptions, "itmOptions");
            // 
            // itmHelp
            // 
            resources.ApplyResources(this.itmHelp, "itmHelp");
            // 
            // itmMenuSepTop
            // 
            resources.ApplyResources(this.itmMenuSepTop, "itmMenuSepTop");
            // 
            // itmAddAccount
            // 
            resources.ApplyResources(this.itmAddAccount, "itmAddAccount");
            // 
            // itmAddGroup
            // 
            resources.ApplyResources(this.itmAddGroup, "itmAddGroup");
            // 
            // itmEdit
            // 
            resources.ApplyResources(this.itmEdit, "itmEdit");
            // 
            // itmDelete
            // 
            resources.ApplyResources(this.itmDelete, "itmDelete");
            // 
            // itmManageTypes
            // 
            resources.ApplyResources(this.itmManageTypes, "itmManageTypes");
            // 
            // lstAccounts
            // 
            this.lstAccounts.ContextMenu = this.mnuCtxAccountList;
            resources.ApplyResources(this.lstAccounts, "lstAccounts");
            this.lstAccounts.FullRowSelect = true;
            this.lstAccounts.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstAccounts.Name = "lstAccounts";
            this.lstAccounts.View = System.Windows.Forms.View.Details;
            // 
            // mnuCtxAccountList
            // 
            this.mnuCtxAccountList.MenuItems.Add(this.itmCtxAddAccount);
            this.mnuCtxAccountList.MenuItems.Add(this.itmCtxAddGroup);
            this.mnuCtxAccountList.MenuItems.Add(this.itmCtxSepTop);
            this.mnuCtxAccountList.MenuItems.Add(this.itmCtxEdit);
            this.mnuCtxAccountList.MenuItems.Add(this.itmCtxDelete);
            // 
            // itmCtxAddAccount
            // 
            resources.ApplyResources(this.itmCtxAddAccount, "itmCtxAddAccount");
            // 
            // itmCtxAddGroup
            // 
            resources.ApplyResources(this.itmCtxAddGroup, "itmCtxAddGroup");
            // 
            // itmCtxSepTop
            // 
            resources.ApplyResources(this.itmCtxSepTop, "itmCtxSepTop");
            // 
            // itmCtxEdit
            // 
            resources.ApplyResources(this.itmCtxEdit, "itmCtxEdit");
            // 
            // itmCtxDelete
            // 
            resources.ApplyResources(this.itmCtxDelete, "itmCtxDelete");
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lstAccounts);
            this.KeyPreview = true;
            this.Menu = this.mnuMain;
            this.Name = "FrmMain";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mnuMain;
        private System.Windows.Forms.MenuItem itmMenu;
        private System.Windows.Forms.MenuItem itmBack;
        private System.Windows.Forms.ListView lstAccounts;
        private System.Windows.Forms.MenuItem itmAbout;
        private System.Windows.Forms.MenuItem itmOptions;
        private System.Windows.Forms.MenuItem itmAddAccount;
        private System.Windows.Forms.MenuItem itmDelete;
        private System.Windows.Forms.MenuItem itmMenuSepTop;
        private System.Windows.Forms.MenuItem itmAddGroup;
        private System.Windows.Forms.MenuItem itmEdit;
        private System.Windows.Forms.MenuItem itmManageTypes;
        private System.Windows.Forms.ContextMenu mnuCtxAccountList;
        private System.Windows.Forms.MenuItem itmCtxAddAccount;
        private System.Windows.Forms.MenuItem itmCtxAddGroup;
        private System.Windows.Forms.MenuItem itmCtxEdit;
        private System.Windows.Forms.MenuItem itmCtxDelete;
        private System.Windows.Forms.MenuItem itmCtxSepTop;
        private System.Windows.Forms.MenuItem itmHelp;
    }
}
