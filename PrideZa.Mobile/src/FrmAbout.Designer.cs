namespace PrideZa.Mobile
{
    partial class FrmAbout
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmAbout));
            this.mnuMain = new System.Windows.Forms.MainMenu();
            this.itmBack = new System.Windows.Forms.MenuItem();
            this.pctLogo = new System.Windows.Forms.PictureBox();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblGalrador = new System.Windows.Forms.LinkLabel();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.lblPrideZa = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // mnuMain
            // 
            this.mnuMain.MenuItems.Add(this.itmBack);
            // 
            // itmBack
            // 
            resources.ApplyResources(this.itmBack, "itmBack");
            // 
            // pctLogo
            // 
            resources.ApplyResources(this.pctLogo, "pctLogo");
            this.pctLogo.Name = "pctLogo";
            // 
            // lblVersion
            // 
            resources.ApplyResources(this.lblVersion, "lblVersion");
            this.lblVersion.Name = "lblVersion";
            // 
            // lblGalrador
            // 
            resources.ApplyResources(this.lblGalrador, "lblGalrador");
            this.lblGalrador.Name = "lblGalrador";
            // 
            // lblCopyright
            // 
            resources.ApplyResources(this.lblCopyright, "lblCopyright");
            this.lblCopyright.Name = "lblCopyright";
            // 
            // lblPrideZa
            // 
            resources.ApplyResources(this.lblPrideZa, "lblPrideZa");
            this.lblPrideZa.Name = "lblPrideZa";
            // 
            // FrmAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblPrideZa);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.lblGalrador);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.pctLogo);
            this.Menu = this.mnuMain;
            this.Name = "FrmAbout";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mnuMain;
        private System.Windows.Forms.MenuItem itmBack;
        private System.Windows.Forms.PictureBox pctLogo;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.LinkLabel lblGalrador;
        private System.Windows.Forms.Label lblCopyright;
        private System.Windows.Forms.LinkLabel lblPrideZa;
    }
}
