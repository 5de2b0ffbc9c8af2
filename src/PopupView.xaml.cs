/*
 * Code-behind for a popup window that registers with the default messenger and closes itself when
 * a ConfirmShutdown notification arrives, so a shutdown broadcast also dismisses it.
 */
using GalaSoft.MvvmLight.Messaging;
using iSMP3Configurator.Messaging;
using System.Windows;

namespace iSMP3Configurator
{
    /// <summary>
    /// Interaktionslogik für PopupView.xaml
    /// </summary>
    public partial class PopupView : Window
    {
        public PopupView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, (nm) =>
            {
                if (nm.Notification == Notifications.ConfirmShutdown)
                    Close();
            });
        }
    }
}
