namespace PrideZa.Mobile
{
    partial class FrmOptions
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mnuMain;
        private System.Windows.Forms.MenuItem itmSave;
        private System.Windows.Forms.MenuItem itmCancel;
        private System.Windows.Forms.Label lblDBLocation;
        private System.Windows.Forms.TextBox txtDBLocation;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label lblLanguage;
        private System.Windows.Forms.ComboBox ddLanguage;
        private System.Windows.Forms.TextBox txtConfirmPassword;
        private System.Windows.Forms.Label lblConfirmPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblPassword;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmOptions));
            this.mnuMain = new System.Windows.Forms.MainMenu();
            this.itmCancel = new System.Windows.Forms.MenuItem();
            this.itmSave = new System.Windows.Forms.MenuItem();
            this.lblDBLocation = new System.Windows.Forms.Label();
            this.txtDBLocation = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.lblLanguage = new System.Windows.Forms.Label();
            this.ddLanguage = new System.Windows.Forms.ComboBox();
            this.txtConfirmPassword = new System.Windows.Forms.TextBox();
            this.lblConfirmPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.mnuMain.MenuItems.Add(this.itmCancel);
            this.mnuMain.MenuItems.Add(this.itmSave);
            // 
            // itmCancel
            // 
            resources.ApplyResources(this.itmCancel, "itmCancel");
            // 
            // itmSave
            // 
            resources.ApplyResources(this.itmSave, "itmSave");
            // 
            // lblDBLocation
            // 
            resources.ApplyResources(this.lblDBLocation, "lblDBLocation");
            this.lblDBLocation.Name = "lblDBLocation";
            // 
            // txtDBLocation
            // 
            resources.ApplyResources(this.txtDBLocation, "txtDBLocation");
            this.txtDBLocation.Name = "txtDBLocation";
            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.Name = "btnBrowse";
            // 
            // lblLanguage
            // 
            resources.ApplyResources(this.lblLanguage, "lblLanguage");
            this.lblLanguage.Name = "lblLanguage";
            // 
            // ddLanguage
            // 
            resources.ApplyResources(this.ddLanguage, "ddLanguage");
            this.ddLanguage.Name = "ddLanguage";
            // 
            // txtConfirmPassword
            // 
            resources.ApplyResources(this.txtConfirmPassword, "txtConfirmPassword");
            this.txtConfirmPassword.Name = "txtConfirmPassword";
            // 
            // lblConfirmPassword
            // 
            resources.ApplyResources(this.lblConfirmPassword, "lblConfirmPassword");
            this.lblConfirmPassword.Name = "lblConfirmPassword";
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            // 
            // lblPassword
            // 
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.lblPassword.Name = "lblPassword";
            // 
            // FrmOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.txtConfirmPassword);
            this.Controls.Add(this.lblConfirmPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.ddLanguage);
            this.Controls.Add(this.lblLanguage);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtDBLocation);
            this.Controls.Add(this.lblDBLocation);
            this.Menu = this.mnuMain;
            this.MinimizeBox = false;
            this.Name = "FrmOptions";
            this.ResumeLayout(false);
        }
    }
}
