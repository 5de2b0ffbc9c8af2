/*
 * Code-behind for a window that closes itself whenever the default messenger broadcasts a
 * ConfirmShutdown notification; the handler is registered with this window instance as its
 * recipient.
 */
using GalaSoft.MvvmLight.Messaging;
using iSMP3Configurator.Messaging;
using System.Windows;

namespace iSMP3Configurator
{
    /// <summary>
    /// Interaktionslogik für NewProjectView.xaml
    /// </summary>
    public partial class NewProjectView : Window
    {
        public NewProjectView()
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
