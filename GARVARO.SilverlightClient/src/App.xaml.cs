/*
 * Starts the Silverlight client: the constructor hooks Startup before loading the XAML, and
 * startup shows a new MainPage as root visual.
 */
using System.Windows;

namespace GARVARO.SilverlightClient
{
    public partial class App : Application
    {
        public App()
        {
            this.Startup += this.Application_Startup;
            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The page is the application's whole surface.
            this.RootVisual = new MainPage();
        }
    }
}
