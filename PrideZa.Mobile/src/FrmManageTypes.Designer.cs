namespace PrideZa.Mobile
{
    partial class FrmManageTypes
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmManageTypes));
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.itmCancel = new System.Windows.Forms.MenuItem();
            this.itmMenu = new System.Windows.Forms.MenuItem();
            this.itmSave = new System.Windows.Forms.MenuItem();
            this.mnuMenuSepTop = new System.Windows.Forms.MenuItem();
            this.itmNewType = new System.Windows.Forms.MenuItem();
            this.itmEditType = new System.Windows.Forms.MenuItem();
            this.itmDeleteType = new System.Windows.Forms.MenuItem();
            this.lstTypes = new System.Windows.Forms.ListBox();
            this.mnuCtxTypeList = new System.Windows.Forms.ContextMenu();
            this.itmCtxNewType = new System.Windows.Forms.MenuItem();
            this.itmCtxEditType = new System.Windows.Forms.MenuItem();
            this.itmCtxDeleteType = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.itmCancel);
            this.mainMenu.MenuItems.Add(this.itmMenu);
            // 
            // itmCancel
            // 
            resources.ApplyResources(this.itmCancel, "itmCancel");
            // 
            // itmMenu
            // 
            this.itmMenu.MenuItems.Add(this.itmSave);
            this.itmMenu.MenuItems.Add(this.mnuMenuSepTop);
            this.itmMenu.MenuItems.Add(this.itmNewType);
            this.itmMenu.MenuItems.Add(this.itmEditType);
            this.itmMenu.MenuItems.Add(this.itmDeleteType);
            resources.ApplyResources(this.itmMenu, "itmMenu");
            // 
            // itmSave
            // 
            resources.ApplyResources(this.itmSave, "itmSave");
            // 
            // mnuMenuSepTop
            // 
            resources.ApplyResources(this.mnuMenuSepTop, "mnuMenuSepTop");
            // 
            // itmNewType
            // 
            resources.ApplyResources(this.itmNewType, "itmNewType");
            // 
            // itmEditType
            // 
            resources.ApplyResources(this.itmEditType, "itmEditType");
            // 
            // itmDeleteType
            // 
            resources.ApplyResources(this.itmDeleteType, "itmDeleteType");
            // 
            // lstTypes
            // 
            this.lstTypes.ContextMenu = this.mnuCtxTypeList;
            resources.ApplyResources(this.lstTypes, "lstTypes");
            this.lstTypes.Name = "lstTypes";
            // 
            // mnuCtxTypeList
            // 
            this.mnuCtxTypeList.MenuItems.Add(this.itmCtxNewType);
            this.mnuCtxTypeList.MenuItems.Add(this.itmCtxEditType);
            this.mnuCtxTypeList.MenuItems.Add(this.itmCtxDeleteType);
            // 
            // itmCtxNewType
            // 
            resources.ApplyResources(this.itmCtxNewType, "itmCtxNewType");
            // 
            // itmCtxEditType
            // 
            resources.ApplyResources(this.itmCtxEditType, "itmCtxEditType");
            // 
            // itmCtxDeleteType
            // 
            resources.ApplyResources(this.itmCtxDeleteType, "itmCtxDeleteType");
            // 
            // FrmManageTypes
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lstTypes);
            this.Menu = this.mainMenu;
            this.Name = "FrmManageTypes";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem itmMenu;
        private System.Windows.Forms.ListBox lstTypes;
        private System.Windows.Forms.MenuItem itmNewType;
        private System.Windows.Forms.MenuItem itmEditType;
        private System.Windows.Forms.MenuItem itmCancel;
        private System.Windows.Forms.MenuItem mnuMenuSepTop;
        private System.Windows.Forms.MenuItem itmDeleteType;
        private System.Windows.Forms.MenuItem itmSave;
        private System.Windows.Forms.ContextMenu mnuCtxTypeList;
        private System.Windows.Forms.MenuItem itmCtxNewType;
        private System.Windows.Forms.MenuItem itmCtxEditType;
        private System.Windows.Forms.MenuItem itmCtxDeleteType;
    }
}
