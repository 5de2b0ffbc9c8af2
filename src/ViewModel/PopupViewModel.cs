using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using iSMP3Configurator.Messaging;

namespace iSMP3Configurator.ViewModel
{
    public class PopupViewModel : ViewModelBase
    {
        /// <summary>
        /// The <see cref="Message" /> property's name.
        /// </summary>
        public const string MessagePropertyName = "Message";

        /// <summary>
        /// Text that should be displayed to the end-user
        /// </summary>
        public string Message
        {
            get
            {
                return message;
            }

            set
            {
                // Skipping equal values avoids a needless PropertyChanged notification.
                if (message == value)
                {
                    return;
                }

                message = value;
                RaisePropertyChanged(MessagePropertyName);
            }
        }

        private string message = string.Empty;

        /// <summary>
        /// Access commands to close application
        /// </summary>
        public RelayCommand OKCmd { get; private set; }


        /// <summary>
        /// Access commands to close application
        /// </summary>
        public RelayCommand CancelCmd { get; private set; }


        public PopupViewModel() : base()
        {
            // In design mode no commands are created, so OKCmd stays null there.
            if (IsInDesignMode)
            {
                // Code runs in Blend --> create design time data.
            }
            else
            {
                CreateCommands();
                RegisterMessages();
            }
        }

        private void RegisterMessages()
        {
        }

        private void CreateCommands()
        {
            // The popup closes only if some recipient of this NotifyDeleteFile message runs the
            // callback, so nothing closes if no one is registered or the callback is never
            // invoked.
            OKCmd = new RelayCommand(() =>
            {
                // Send notification message, with callback
                var messageProject = new NotificationMessageAction<bool>(
                    true,
                   Notifications.NotifyDeleteFile,
                    (callbackMessage) =>
                    {
                        CloseView();
                    });
                Messenger.Default.Send(messageProject);
            });
        }

        private void CloseView()
        {
            // Closing is done by broadcasting ConfirmShutdown, and whichever listener receives it
            // shuts the view.
            Messenger.Default.Send(new NotificationMessage(Notifications.ConfirmShutdown));
        }
    }
}
