using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using PrideZa.Core;

namespace PrideZa.Mobile
{
    static class Program
    {
        /// <summary>
        /// Reads Settings.xml, applies its language and opens the main list, which itself runs the
        /// setup wizard or the password prompt as needed.
        /// </summary>
        [STAThread]
        static void Main()
        {
            WinMobileConfigurationManager.Configure();
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(CoreConfigurationManager.Language);
            Application.Run(new FrmMain());
        }
    }
}
