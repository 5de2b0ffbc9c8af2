using System.Windows;
using GalaSoft.MvvmLight.Threading;
using iSMP3Configurator.ViewModel;

namespace iSMP3Configurator
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            DispatcherHelper.Initialize();
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // dispose the player connections and unregister the view models
            ((ViewModelLocator)Resources["Locator"]).Cleanup();
            base.OnExit(e);
        }
    }
}
