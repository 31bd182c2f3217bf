namespace PrideZa.Mobile
{
    partial class FrmSetupWizard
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSetupWizard));
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.itmExit = new System.Windows.Forms.MenuItem();
            this.itmNext = new System.Windows.Forms.MenuItem();
            this.lblWelcome = new System.Windows.Forms.Label();
            this.pctLogo = new System.Windows.Forms.PictureBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblConfirmPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtConfirmPassword = new System.Windows.Forms.TextBox();
            this.pnlDBLocation = new System.Windows.Forms.Panel();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.txtDBLocation = new System.Windows.Forms.TextBox();
            this.lblDBLocation = new System.Windows.Forms.Label();
            this.pnlPassword = new System.Windows.Forms.Panel();
            this.pnlDBLocation.SuspendLayout();
            this.pnlPassword.SuspendLayout();
            this.SuspendLayout();

            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.itmExit);
            this.mainMenu.MenuItems.Add(this.itmNext);

            // 
            // itmExit
            // 
            resources.ApplyResources(this.itmExit, "itmExit");

            // 
            // itmNext
            // 
            resources.ApplyResources(this.itmNext, "itmNext");

            // 
            // lblWelcome
            // 
            resources.ApplyResources(this.lblWelcome, "lblWelcome");
            this.lblWelcome.Name = "lblWelcome";

            // 
            // pctLogo
            // 
            resources.ApplyResources(this.pctLogo, "pctLogo");
            this.pctLogo.Name = "pctLogo";

            // 
            // lblPassword
            // 
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.lblPassword.Name = "lblPassword";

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
            // txtConfirmPassword
            // 
            resources.ApplyResources(this.txtConfirmPassword, "txtConfirmPassword");
            this.txtConfirmPassword.Name = "txtConfirmPassword";

            // 
            // pnlDBLocation
            // 
            this.pnlDBLocation.Controls.Add(this.btnBrowse);
            this.pnlDBLocation.Controls.Add(this.txtDBLocation);
            this.pnlDBLocation.Controls.Add(this.lblDBLocation);
            resources.ApplyResources(this.pnlDBLocation, "pnlDBLocation");
            this.pnlDBLocation.Name = "pnlDBLocation";

            // 
            // btnBrowse
            // 
            resources.ApplyResources(this.btnBrowse, "btnBrowse");
            this.btnBrowse.Name = "btnBrowse";

            // 
            // txtDBLocation
            // 
            resources.ApplyResources(this.txtDBLocation, "txtDBLocation");
            this.txtDBLocation.Name = "txtDBLocation";

            // 
            // lblDBLocation
            // 
            resources.ApplyResources(this.lblDBLocation, "lblDBLocation");
            this.lblDBLocation.Name = "lblDBLocation";

            // 
            // pnlPassword
            // 
            this.pnlPassword.Controls.Add(this.lblWelcome);
            this.pnlPassword.Controls.Add(this.txtConfirmPassword);
            this.pnlPassword.Controls.Add(this.lblConfirmPassword);
            this.pnlPassword.Controls.Add(this.txtPassword);
            this.pnlPassword.Controls.Add(this.lblPassword);
            resources.ApplyResources(this.pnlPassword, "pnlPassword");
            this.pnlPassword.Name = "pnlPassword";

            // 
            // FrmSetupWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pnlPassword);
            this.Controls.Add(this.pnlDBLocation);
            this.Controls.Add(this.pctLogo);
            this.Menu = this.mainMenu;
            this.Name = "FrmSetupWizard";
            this.pnlDBLocation.ResumeLayout(false);
            this.pnlPassword.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.MenuItem itmExit;
        private System.Windows.Forms.MenuItem itmNext;
        private System.Windows.Forms.Label lblWelcome;
        private System.Windows.Forms.PictureBox pctLogo;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Label lblConfirmPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox txtConfirmPassword;
        private System.Windows.Forms.Panel pnlDBLocation;
        private System.Windows.Forms.Panel pnlPassword;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.TextBox txtDBLocation;
        private System.Windows.Forms.Label lblDBLocation;
    }
}
