namespace PrideZa.Mobile
{
    partial class FrmShowAccount
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mnuMain;
        private System.Windows.Forms.MenuItem itmEdit;
        private System.Windows.Forms.PictureBox pctIcon;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblTypeName;
        private System.Windows.Forms.Label lblTypeValue;
        private System.Windows.Forms.MenuItem itmBack;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmShowAccount));
            this.mnuMain = new System.Windows.Forms.MainMenu();
            this.itmBack = new System.Windows.Forms.MenuItem();
            this.itmEdit = new System.Windows.Forms.MenuItem();
            this.pctIcon = new System.Windows.Forms.PictureBox();
            this.lblName = new System.Windows.Forms.Label();
            this.lblTypeName = new System.Windows.Forms.Label();
            this.lblTypeValue = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.mnuMain.MenuItems.Add(this.itmBack);
            this.mnuMain.MenuItems.Add(this.itmEdit);
            // 
            // itmBack
            // 
            resources.ApplyResources(this.itmBack, "itmBack");
            // 
            // itmEdit
            // 
            resources.ApplyResources(this.itmEdit, "itmEdit");
            // 
            // pctIcon
            // 
            resources.ApplyResources(this.pctIcon, "pctIcon");
            this.pctIcon.Name = "pctIcon";
            // 
            // lblName
            // 
            resources.ApplyResources(this.lblName, "lblName");
            this.lblName.Name = "lblName";
            // 
            // lblTypeName
            // 
            resources.ApplyResources(this.lblTypeName, "lblTypeName");
            this.lblTypeName.Name = "lblTypeName";
            // 
            // lblTypeValue
            // 
            resources.ApplyResources(this.lblTypeValue, "lblTypeValue");
            this.lblTypeValue.Name = "lblTypeValue";
            // 
            // FrmShowAccount
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblTypeValue);
            this.Controls.Add(this.lblTypeName);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.pctIcon);
            this.Menu = this.mnuMain;
            this.MinimizeBox = false;
            this.Name = "FrmShowAccount";
            this.ResumeLayout(false);
        }
    }
}
