namespace iSMP3Configurator.ViewModel
{
    /// <summary>
    /// This class contains references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// All view models are created with the locator at start, so that they are
    /// registered for their messages before the first project is created or opened.
    /// </para>
    /// </summary>
    public class ViewModelLocator
    {
        public MainViewModel Main { get; private set; }
        public NewProjectViewModel NewProject { get; private set; }
        public FileTransferViewModel FileTransfer { get; private set; }
        public TCPCommandsViewModel TCPCommands { get; private set; }
        public AddPlayerViewModel AddPlayer { get; private set; }

        public ViewModelLocator()
        {
            Main = new MainViewModel();
            NewProject = new NewProjectViewModel();
            FileTransfer = new FileTransferViewModel();
            TCPCommands = new TCPCommandsViewModel();
            AddPlayer = new AddPlayerViewModel();
        }

        /// <summary>
        /// Cleans up all the view models at exit
        /// </summary>
        public void Cleanup()
        {
            Main.Cleanup();
            NewProject.Cleanup();
            FileTransfer.Cleanup();
            TCPCommands.Cleanup();
            AddPlayer.Cleanup();
        }
    }
}
