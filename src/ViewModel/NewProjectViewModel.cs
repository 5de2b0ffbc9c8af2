/*
 * Drives the new-project dialog: it lists the available volumes and lets the user pick a drive or
 * browse to a folder as the project location. CreateProject then sends a CreateProjectDirs message
 * with that location and the create-folders choice. MainViewModel handles the message and, once
 * the project is set up, invokes the callback, which broadcasts ConfirmShutdown to close the
 * dialog. CloseView sends the same notification directly.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using iSMP3Configurator.DriveObjects;
using iSMP3Configurator.Messaging;
using iSMP3Configurator.Model;
using System.Collections.ObjectModel;
using System.IO;

namespace iSMP3Configurator.ViewModel
{
  /// <summary>
  /// This class contains properties that a View can data bind to.
  /// <para>
  /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
  /// </para>
  /// <para>
  /// You can also use Blend to data bind with the tool's support.
  /// </para>
  /// <para>
  /// See http://www.galasoft.ch/mvvm/getstarted
  /// </para>
  /// </summary>
  public class NewProjectViewModel : ViewModelBase
  {

    #region Properties

    public string ProjectLocation
    {
      get { return this.projectLocation; }
      set
      {
        if (this.projectLocation == value)
        { return; }

        this.projectLocation = value;
        RaisePropertyChanged(ProjectLocationPropertyName);
      }
    }
    private string projectLocation = "";
    public const string ProjectLocationPropertyName = "ProjectLocation";
    public bool CreateDirectorys
    {
      get { return this.createDirectorys; }
      set
      {
        if (this.createDirectorys == value)
        { return; }

        this.createDirectorys = value;
        RaisePropertyChanged(CreateDirectorysPropertyName);
      }
    }
    private bool createDirectorys = false;
    public const string CreateDirectorysPropertyName = "CreateDirectorys";

    /// <summary>
    /// Choosing a drive also sets ProjectLocation to that drive's letter, replacing any folder
    /// picked earlier.
    /// </summary>
    public Drive SelectedDrive
    {
      get { return this.selectedDrive; }
      set
      {
        if (this.selectedDrive == value)
        { return; }

        this.selectedDrive = value;
        if (selectedDrive != null)
          this.ProjectLocation = selectedDrive.DriveLetter;
        RaisePropertyChanged(SelectedDrivePropertyName);
      }
    }
    private Drive selectedDrive = null;
    public const string SelectedDrivePropertyName = "SelectedDrive";
    #endregion
    public ObservableCollection<Drive> Volumes { get; private set; }

    #region Commands
    public RelayCommand RefreshVolumesCmd { get; private set; }
    public RelayCommand CreateProject { get; private set; }
    public RelayCommand SelectFolderCmd { get; private set; }
    public RelayCommand CloseView { get; private set; }
    #endregion

    /// <summary>
    /// Initializes a new instance of the NewProject class.
    /// </summary>
    public NewProjectViewModel()
    {
      // Initialize runs even in design mode, so Volumes exists before any binding reads it;
      // commands are only built at run time.
      Initialize();

      if (!IsInDesignMode)
      {
        AddCommands();
        RegisterMessages();
      }
    }

    private void RegisterMessages()
    {
    }

    private void RefreshVolumes()
    {
      // The list is cleared and refilled on each call, which also drops folders added through
      // SelectFolderCmd.
      Volumes.Clear();
      //use an override constructor to set the drivetype you wish to return
      Drives DriveList = new Drives(128u);
      foreach (Drive drive in DriveList)
      {
        Volumes.Add(drive);
      }
    }

    private void AddCommands()
    {
      RefreshVolumesCmd = new RelayCommand(() =>
      {
        RefreshVolumes();
      });

      SelectFolderCmd = new RelayCommand(() =>
      {
        System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
        folderBrowserDialog1.ShowNewFolderButton = true;
        System.Windows.Forms.DialogResult result = folderBrowserDialog1.ShowDialog();

        if (result == System.Windows.Forms.DialogResult.OK)
        {
          // The chosen folder is wrapped in a Drive built from the volume it lies on, so it can
          // appear in Volumes alongside real drives.
          System.IO.DriveInfo driveInfo = new System.IO.DriveInfo(Path.GetPathRoot(folderBrowserDialog1.SelectedPath));
          Drive d = new Drive()
          {
            VolumeName = folderBrowserDialog1.SelectedPath,
            VolumeLabel = driveInfo.VolumeLabel,
            DriveLetter = Path.GetPathRoot(folderBrowserDialog1.SelectedPath),
            TotalSpace = driveInfo.TotalSize,
            FreeSpace = driveInfo.TotalFreeSpace
          };

          Volumes.Add(d);
          // Order matters: setting SelectedDrive overwrites ProjectLocation with the root, so the
          // full folder path is assigned afterwards. Choosing X:\Music\Proj first gives X:\ and
          // then X:\Music\Proj.
          this.SelectedDrive = d;
          this.ProjectLocation = folderBrowserDialog1.SelectedPath;
        }
        folderBrowserDialog1.Dispose();
      });



      // An empty location sends nothing, so the dialog stays open.
      CreateProject = new RelayCommand(() =>
      {
        // sende nachricht
        if (!string.IsNullOrEmpty(this.ProjectLocation))
        {
          SendCreateDirs(this.ProjectLocation, this.CreateDirectorys);
        }
      });

      CloseView = new RelayCommand(() =>
        {
          CloseNewProjectView();
        });
    }

    private void Initialize()
    {
      this.Volumes = new ObservableCollection<Drive>();

      RefreshVolumes();
    }

    private void SendCreateDirs(string path, bool createDirs)
    {
      ProjectInfo pi = new ProjectInfo(path, createDirs);

      // The callback closes the dialog only when given a non-null ProjectInfo; MainViewModel skips
      // it entirely when creating the folders fails.
      NotificationMessageAction<ProjectInfo> message = new NotificationMessageAction<ProjectInfo>(pi, Notifications.CreateProjectDirs, (callbackMessage) =>
        {
          if (callbackMessage != null)
            CloseNewProjectView();
        }
        );

      Messenger.Default.Send<NotificationMessageAction<ProjectInfo>>(message);
    }

    private void CloseNewProjectView()
    {
      // Broadcasts ConfirmShutdown to every recipient registered for plain NotificationMessage.
      Messenger.Default.Send<NotificationMessage>(new NotificationMessage(Notifications.ConfirmShutdown));
    }
  }
}
