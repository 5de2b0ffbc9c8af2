/*
 * Lets the user pick a project file with the Win32 open-file dialog and broadcasts the chosen path
 * to the rest of the application. OpenCommand runs ExecuteOpenFileDialog, which sets up the dialog
 * from the fields filled by whichever constructor was used. A confirmed choice is stored through
 * SelectedPath, whose setter both notifies the view and sends a NotifyOpenProject message carrying
 * the path over the default Messenger.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using iSMP3Configurator.Messaging;
using Microsoft.Win32;

namespace iSMP3Configurator.ViewModel
{
    public class OpenFileDialogViewModel : ViewModelBase
    {
        private string _selectedPath;
        private string _defaultPath;
        /// <summary>
        /// Only the parameterless constructor sets this; the constructors taking a path leave it
        /// null.
        /// </summary>
        private string filter;
        private string defaultExtensions;
        /// <summary>
        /// Sets and gets the OpenCommand property.
        /// </summary>
       public RelayCommand OpenCommand { get; set; }

        public string SelectedPath
        {
            get { return _selectedPath; }
            set
            {
                _selectedPath = value;
                RaisePropertyChanged("SelectedPath"); //Invoke the notification in order to update the UI
                // Every assignment, even of an unchanged path, raises the change and sends this
                // message; the callback passed with it does nothing.
                var messageProject = new NotificationMessageAction<string>(
                   _selectedPath,
                    Notifications.NotifyOpenProject,
                    (callbackMessage) =>
                    {

                    });


                // Send notification message, with callback
                Messenger.Default.Send(messageProject);
            }
        }
        public OpenFileDialogViewModel()
        {
            RegisterCommands();
            defaultExtensions = ".xml";
            filter = "iSMP3 Project (*.xml)|*.xml";
        }

        public OpenFileDialogViewModel(string defaultPath)
        {
            _defaultPath = defaultPath;
            RegisterCommands();
        }

        public OpenFileDialogViewModel(string defaultPath, string defaultExt)
        {
            _defaultPath = defaultPath;
            defaultExtensions = defaultExt;
            RegisterCommands();
        }


        /// <summary>
        /// Register the commands used in this ViewModel.
        /// </summary>
        private void RegisterCommands()
        {
            OpenCommand = new RelayCommand(ExecuteOpenFileDialog);
        }

        /// <summary>
        /// this Method is used to execute the OpenCommand
        /// </summary>
        private void ExecuteOpenFileDialog()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog() { InitialDirectory = _defaultPath, DefaultExt = defaultExtensions, Filter = filter };
            // ShowDialog returns bool?, so comparing with true treats both cancel (false) and null
            // as no choice, leaving SelectedPath unchanged and sending no message.
            if (dialog.ShowDialog() == true)
                SelectedPath = dialog.FileName;
        }

       
    }
}
