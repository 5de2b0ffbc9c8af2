using System.Windows;
using iSMP3Configurator.Messaging;
using GalaSoft.MvvmLight.Messaging;

namespace iSMP3Configurator
{
    /// <summary>
    /// Interaction logic for AddPlayerView.xaml
    /// </summary>
    public partial class AddPlayerView : Window
    {
        public AddPlayerView()
        {
            InitializeComponent();

            // Close this window once the shutdown notification has been received.
            Messenger.Default.Register<NotificationMessage>(this, (nm) => {
                // Only the ConfirmShutdown key closes this window, not NotifyShutdown. The match
                // is string equality against the per-run key.
                if (nm.Notification == Notifications.ConfirmShutdown)
                    Close();
            });
        }
    }
}
