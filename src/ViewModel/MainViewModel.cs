/*
 * Backs the main window: it holds the project configuration, exposes bindable state and the relay
 * commands for creating, saving, publishing and loading a project, and edits the project's
 * time-based events and the command lists of its macros. A new project arrives as a
 * CreateProjectDirs message carrying a ProjectInfo. Its handler can create the Audio, Playlists
 * and Makros folders, then replaces Config and calls back so the sender can close its dialog.
 * After a project is created or loaded, SendPathUpdate pushes the current path and playlists to
 * FileTransferViewModel. Playlist collections coming back over the messenger are written into the
 * project configuration.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using iSMP3Configurator.DriveObjects;
using iSMP3Configurator.Helper;
using iSMP3Configurator.Messaging;
using iSMP3Configurator.Model;
using iSMP3Configurator.View;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace iSMP3Configurator.ViewModel
{
  /// <summary>
  /// This class contains properties that the main View can data bind to.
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
  public class MainViewModel : ViewModelBase
  {
    #region Properties

    /// <summary>
    /// Project configuration being edited; its Projectcfg supplies macros, playlists and the three
    /// event lists. The setter skips equal references and raises no change notification, so the
    /// message handlers, LoadProjectCmd and the delete commands raise ConfigPropertyName
    /// themselves.
    /// </summary>
    public ConfigFiles Config
    {
      get { return this.config; }
      set
      {
        if (this.config == value) { return; }
        this.config = value;
      }
    }
    /// <summary>
    /// Starts as a fresh ConfigFiles on which neither New nor Load has been called yet.
    /// </summary>
    private ConfigFiles config = new ConfigFiles();
    public const string ConfigPropertyName = "Config";
    /// <summary>
    /// Folder of the current project: the new project's path, or the directory of a loaded project
    /// file. SendPathUpdate forwards it to FileTransferViewModel.
    /// </summary>
    public string CurrentPath
    {
      get { return this.currentPath; }
      set
      {
        if (this.currentPath == value)
        { return; }

        this.currentPath = value;
        RaisePropertyChanged(CurrentPathPropertyName);
      }
    }
    private string currentPath = "";
    public const string CurrentPathPropertyName = "CurrentPath";

    public bool SystemExist
    {
      get { return this.systemExist; }
      set
      {
        if (this.systemExist == value)
        { return; }

        this.systemExist = value;
        RaisePropertyChanged(SystemExistPropertyName);
      }
    }
    private bool systemExist = false;
    public const string SystemExistPropertyName = "SystemExist";


    public bool ProjectExist
    {
      get { return this.projectExist; }
      set
      {
        if (this.projectExist == value)
        { return; }

        this.projectExist = value;
        RaisePropertyChanged(ProjectExistPropertyName);
      }
    }
    private bool projectExist = false;
    public const string ProjectExistPropertyName = "ProjectExist";


    public int PlaylistCount
    {
      get { return this.playlistCount; }
      set
      {
        if (this.playlistCount == value)
        { return; }

        this.playlistCount = value;
        RaisePropertyChanged(PlaylistCountPropertyName);
      }
    }
    private int playlistCount = 0;
    public const string PlaylistCountPropertyName = "PlaylistCount";

    public const string DateTimeEventsPropertyName = "DateTimeEvents";

    /// <summary>
    /// Macros of the current project, reassigned from Config.Projectcfg.Makros whenever Config is
    /// replaced or reloaded so bindings see the new collection. The New*Event commands search it
    /// for the macro named KEY1.
    /// </summary>
    public ObservableCollection<Makro> AllMakros
    {
      get { return this.allMakros; }
      set
      {
        if (this.allMakros == value)
        { return; }

        this.allMakros = value;
        RaisePropertyChanged(AllMakrosPropertyName);
      }
    }
    private ObservableCollection<Makro> allMakros = null;
    public const string AllMakrosPropertyName = "AllMakros";

    public Command SelectedCommand
    {
      get { return this.selectedCommand; }
      set
      {
        if (this.selectedCommand == value)
        { return; }

        this.selectedCommand = value;
        RaisePropertyChanged(SelectedCommandPropertyName);
      }
    }
    private Command selectedCommand = null;
    public const string SelectedCommandPropertyName = "SelectedCommand";

    /// <summary>
    /// Macro whose command list AddCommand and RemoveCommand edit; while it is null those commands
    /// do nothing.
    /// </summary>
    public Makro SelectedMakro
    {
      get { return this.selectedMakro; }
      set
      {
        if (this.selectedMakro == value)
        { return; }

        this.selectedMakro = value;
        RaisePropertyChanged(SelectedMakroPropertyName);
      }
    }
    private Makro selectedMakro = null;
    public const string SelectedMakroPropertyName = "SelectedMakro";


    #endregion

    #region Commands

    /// <summary>
    /// Catalogue of player commands offered to the view as the source for AddCommand; filled once
    /// in the constructor, outside design mode.
    /// </summary>
    public ObservableCollection<Command> AllMp3PlayerCommands { get; set; }

    public RelayCommand NewProjectCmd { get; private set; }
    public RelayCommand SaveProjectCmd { get; private set; }
    public RelayCommand PublishProjectCmd { get; private set; }

    public RelayCommand LoadProjectCmd { get; private set; }

    public RelayCommand AboutCmd { get; private set; }

    #region Commands von Command holen

    public RelayCommand<Command> AddCommand { get; private set; }
    public RelayCommand<UniqueListItemObject> RemoveCommand { get; private set; }

    #endregion

    public RelayCommand<DateTimeEvent> DeleteDateTimeEvent { get; private set; }
    public RelayCommand NewDateTimeEvent { get; private set; }

    public RelayCommand<DayTimeEvent> DeleteDayTimeEvent { get; private set; }
    public RelayCommand NewDayTimeEvent { get; private set; }

    public RelayCommand<TimeEvent> DeleteTimeEvent { get; private set; }
    public RelayCommand NewTimeEvent { get; private set; }
    #endregion

    /// <summary>
    /// Initializes a new instance of the MainViewModel class.
    /// </summary>
    public MainViewModel()
    {
      // The designer only gets sample data from a fresh project; commands, the command catalogue
      // and message handlers stay unset there.
      if (IsInDesignMode)
      {
        Config = new ConfigFiles();
        Config.New();
        AllMakros = Config.Projectcfg.Makros;
      }
      else
      {
        AddCommands();
        AllMp3PlayerCommands = Command.AllCommands().ToObservableCollection();



        //
        // all messages come here
        //

        //
        // New Project: create necessary project directory structure and reset
        //              current status
        //

        Messenger.Default.Register<NotificationMessageAction<ProjectInfo>>
          (
          this,
          (pi) =>
          {
            // The ProjectInfo travels as the message's Sender; a sender of another type yields
            // null and the message is then ignored.
            ProjectInfo subject = pi.Sender as ProjectInfo;

            if (pi.Notification == Notifications.CreateProjectDirs)
            {

              if (subject != null)
              {
                // The path is stored before the folders are made, so it already holds the new
                // location even if folder creation fails below.
                CurrentPath = subject.Path;

                // Each of the three folders is created only when missing, so pointing at an
                // existing project folder reuses it without error.
                if (subject.CreateDirectory)
                {
                  try
                  {
                    var pathSum = Path.Combine(subject.Path, "Audio");
                    if (!Directory.Exists(pathSum))
                      Directory.CreateDirectory(pathSum);

                    pathSum = Path.Combine(subject.Path, "Playlists");
                    if (!Directory.Exists(pathSum))
                      Directory.CreateDirectory(pathSum);

                    pathSum = Path.Combine(subject.Path, "Makros");
                    if (!Directory.Exists(pathSum))
                      Directory.CreateDirectory(pathSum);
                  }
                  catch (IOException ioe)
                  {
                    Debug.WriteLine(ioe.Data);
                    // Returning here skips Execute, so the sender's callback never runs and its
                    // dialog stays open.
                    ShowError("The project folders could not be created in " + subject.Path, "New Project");
                    return;
                  }
                }

                // Order matters: Config must be replaced and New run before AllMakros and
                // SendPathUpdate read Projectcfg. Execute comes last, so the sender only closes
                // its dialog once the project is set up.
                Config = new ConfigFiles();
                Config.New(subject.Path);
                AllMakros = Config.Projectcfg.Makros;

                RaisePropertyChanged(ConfigPropertyName);
                SendPathUpdate();
                pi.Execute(subject);
              }
            }
          });


        //
        // messages from filetransfer, only for update to ui purpose
        //
        Messenger.Default.Register<ObservableCollection<Playlist>>(this, true,
          (pl) =>
          {
            // Registered so that derived message types are accepted too. An incoming collection
            // replaces the project's playlists only when a configuration with a playlist list
            // exists; otherwise it is dropped.
            if (pl != null)
            {
              if (Config.Projectcfg != null && Config.Projectcfg.Playlists != null)
              {
                Config.Projectcfg.Playlists = pl;
                RaisePropertyChanged(ConfigPropertyName);
              }
            }
          });







        //
        // end register messages
        //
      }
    }

    /// <summary>
    /// Builds the RelayCommands the view binds to; called once from the constructor, and only
    /// outside design mode.
    /// </summary>
    private void AddCommands()
    {

      // Opens the new-project dialog modally; the project itself is set up by the
      // CreateProjectDirs handler once that dialog's view model sends its message.
      NewProjectCmd = new RelayCommand(() =>
      {
        NewProjectView v = new NewProjectView();

        v.ShowDialog();
      });

      SaveProjectCmd = new RelayCommand(() =>
      {
        SaveFileDialog saveFileDialog = new SaveFileDialog();

        saveFileDialog.FileName = "MP3Project"; // Default file name
        saveFileDialog.DefaultExt = ".xml"; // Default file extension
        saveFileDialog.Filter = "iSMP3 Project (.xml)|*.xml"; // Filter files by extension

        // Show save file dialog box
        Nullable<bool> result = saveFileDialog.ShowDialog();

        // Process save file dialog box results
        if (result == true)
        {
          // Save document
          string filename = saveFileDialog.FileName;

          if (!string.IsNullOrEmpty(filename))
          {
            // Only a false result from Save shows an error; cancelling the dialog does nothing at
            // all.
            if (!Config.Save(filename))
              ShowError("The project could not be saved to " + filename, "Save");
          }
        }
      });

      PublishProjectCmd = new RelayCommand(() =>
      {
        string pathPart;
        SaveFileDialog saveFileDialog = new SaveFileDialog();

        saveFileDialog.FileName = "MP3Project"; // Default file name
        saveFileDialog.DefaultExt = ".xml"; // Default file extension
        saveFileDialog.Filter = "iSMP3 Project (.xml)|*.xml"; // Filter files by extension

        // Show save file dialog box
        Nullable<bool> result = saveFileDialog.ShowDialog();

        // Process save file dialog box results
        if (result == true)
        {
          // Tracks whether the three folders could be made beside the chosen file. An IOException
          // clears it but does not stop the save and publish below.
          bool folders = true;
          try
          {
            // The folders are made in the directory holding the chosen project file, not in
            // CurrentPath.
            pathPart = Directory.GetParent(saveFileDialog.FileName).FullName;

            var pathSum = Path.Combine(pathPart, "Audio");
            if (!Directory.Exists(pathSum))
              Directory.CreateDirectory(pathSum);

            pathSum = Path.Combine(pathPart, "Playlists");
            if (!Directory.Exists(pathSum))
              Directory.CreateDirectory(pathSum);

            pathSum = Path.Combine(pathPart, "Makros");
            if (!Directory.Exists(pathSum))
              Directory.CreateDirectory(pathSum);
          }
          catch (IOException ioe)
          {
            Debug.WriteLine(ioe.Data);
            folders = false;
          }

          // Save document
          string filename = saveFileDialog.FileName;

          if (!string.IsNullOrEmpty(filename))
          {
            bool saved = Config.Save(filename);
            // Publish is called first in the condition, so it runs even if the save or folder step
            // failed. Any one of the three failures shows the single combined error.
            if (!Config.Publish() || !saved || !folders)
              ShowError("The project could not be published completely.", "Publish");
          }
        }
      });

      LoadProjectCmd = new RelayCommand(() =>
      {
        OpenFileDialog openFileDialog = new OpenFileDialog();

        openFileDialog.FileName = "Mp3Project"; // Default file name
        openFileDialog.DefaultExt = ".xml"; // Default file extension
        openFileDialog.Filter = "iSMP3 Project (.xml)|*.xml"; // Filter files by extension

        // Show open file dialog box
        Nullable<bool> result = openFileDialog.ShowDialog();

        // Process open file dialog box results
        if (result == true)
        {
          // Load document
          string filename = openFileDialog.FileName;

          if (!string.IsNullOrEmpty(filename))
          {
            CurrentPath = Path.GetDirectoryName(filename);
            // After Load, AllMakros is reassigned, Config is announced and the path and playlists
            // are pushed out, in that order, since each step reads the freshly loaded Projectcfg.
            Config.Load(filename);
            AllMakros = Config.Projectcfg.Makros;
            RaisePropertyChanged(ConfigPropertyName);
            SendPathUpdate();
            //update FileTransferView
          }
        }
      });

      AboutCmd = new RelayCommand(() =>
      {
        Assembly a = Assembly.GetExecutingAssembly();
        FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(a.Location);
        string version = fileVersion.FileVersion + " (" + a.GetName().Version.ToString() + ")";
        string versionText = "Version " + version;
        MessageBoxButton button = MessageBoxButton.OK;
        MessageBoxImage icon = MessageBoxImage.Asterisk;
        MessageBox.Show(versionText, "About", button, icon);
      });

      // Removes the given event from the project's date-time list and announces Config; a null
      // argument is ignored.
      DeleteDateTimeEvent = new RelayCommand<DateTimeEvent>((dte) =>
      {
        if (dte != null)
        {
          Config.Projectcfg.DateTimeEvents.Remove(dte);
          RaisePropertyChanged(ConfigPropertyName);
        }
      });

      // Adds an event set to now and bound to the macro named KEY1, or to null if no macro has
      // that name. Enabled only while Config.ProjectExist is true.
      NewDateTimeEvent = new RelayCommand(
     () =>
     {
       var dte = new DateTimeEvent(DateTime.Now,
         AllMakros.FirstOrDefault(m => m.VisibleName == "KEY1"));
       Config.Projectcfg.DateTimeEvents.Add(dte);
     },
     () => { return Config.ProjectExist; });

      // Same as DeleteDateTimeEvent, for the weekday event list.
      DeleteDayTimeEvent = new RelayCommand<DayTimeEvent>((dte) =>
      {
        if (dte != null)
        {
          Config.Projectcfg.DayTimeEvents.Remove(dte);
          RaisePropertyChanged(ConfigPropertyName);
        }
      });

      // Like NewDateTimeEvent, but also takes today's weekday as the event's day.
      NewDayTimeEvent = new RelayCommand(
     () =>
     {
       var dte = new DayTimeEvent(DateTime.Now.DayOfWeek, DateTime.Now,
         AllMakros.FirstOrDefault(m => m.VisibleName == "KEY1"));
       Config.Projectcfg.DayTimeEvents.Add(dte);
     },
     () => { return Config.ProjectExist; });

      // Same as DeleteDateTimeEvent, for the plain time-event list.
      DeleteTimeEvent = new RelayCommand<TimeEvent>((dte) =>
      {
        if (dte != null)
        {
          Config.Projectcfg.TimeEvents.Remove(dte);
          RaisePropertyChanged(ConfigPropertyName);
        }
      });

      // Same pattern as NewDateTimeEvent, for the plain time-event list.
      NewTimeEvent = new RelayCommand(
     () =>
     {
       var dte = new TimeEvent(DateTime.Now,
         AllMakros.FirstOrDefault(m => m.VisibleName == "KEY1"));
       Config.Projectcfg.TimeEvents.Add(dte);
     },
     () => { return Config.ProjectExist; });


      // Appends a command line to the selected macro: the command name followed by one
      // slash-prefixed value per parameter. Strings are quoted, integers copied as they are,
      // booleans upper-cased, and NONE parameters add nothing. For example, name CMD with STRING
      // a.mp3 and BOOL true gives CMD/"a.mp3"/TRUE.
      AddCommand = new RelayCommand<Command>((c) =>
      {
        if (this.SelectedMakro != null)
        {
          Makro m = this.SelectedMakro;
          List<CmdParameter> plist = c.Parameter;
          string param = "";
          foreach (CmdParameter item in plist)
          {
            switch (item.CmdType)
            {
              case iSVarTyp.STRING:
                param += '/' + "\"" + item.CmdValue + "\"";
                break;
              case iSVarTyp.INTEGER:
                param += '/' + "" + item.CmdValue;
                break;
              case iSVarTyp.BOOL:
                param += '/' + "" + item.CmdValue.ToUpper();
                break;
              case iSVarTyp.NONE:
                break;
            }
          }
          // Each entry is wrapped in a UniqueListItemObject, the same type RemoveCommand takes
          // back.
          UniqueListItemObject cmdlist = new UniqueListItemObject(c.Name + param);

          m.Commands.Add(cmdlist);
        }
      });

      RemoveCommand = new RelayCommand<UniqueListItemObject>((c) =>
      {
        // Removes the given entry from the selected macro; nothing happens without a selection.
        if (this.SelectedMakro != null)
          this.SelectedMakro.Commands.Remove(c);
      });
    }

    // a method of its own, so that the message handlers do not load WPF until an error is shown
    private static void ShowError(string text, string caption)
    {
      MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Error);
    }

    /// <summary>
    /// Only re-announces Config, so bindings on the configuration, macros included, refresh.
    /// </summary>
    private void UpdateMakros()
    {
      RaisePropertyChanged(ConfigPropertyName);
    }

    /// <summary>
    /// Both messages go only to recipients of type FileTransferViewModel, so this view model's own
    /// playlist handler does not receive the second one. Config.Projectcfg must already be set.
    /// </summary>
    private void SendPathUpdate()
    {
      // Notify the manager there is some files
      var pathMessage = CurrentPath;
      var playlistMessage = Config.Projectcfg.Playlists;

      Messenger.Default.Send<string, FileTransferViewModel>(pathMessage);
      Messenger.Default.Send<ObservableCollection<Playlist>, FileTransferViewModel>(playlistMessage);
    }


  }
}
