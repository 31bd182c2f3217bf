/*
 * Shows version information on the about screen and closes with OK when the back menu item is
 * clicked.
 */
using System;
using System.Windows.Forms;
using PrideZa.Core;

namespace PrideZa.Mobile
{
    public partial class FrmAbout : Form
    {
        public FrmAbout()
        {
            InitializeComponent();

            Version version = Constants.GetVersion();
            lblVersion.Text += " " + version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString();


            itmBack.Click += ((s,e) => 
                {
                    DialogResult = DialogResult.OK;
                });
        }
    }
}
