using System.Windows;
using PrideZa.Firefox;

namespace PrideZa
{
    /// <summary>
    /// The program's start: configures the layers from the saved settings and starts the browser
    /// add-on bridge.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            WPFConfigurationManager.Configure();
            FirefoxServer.Instance.Start();
        }
    }
}
