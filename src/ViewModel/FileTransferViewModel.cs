/*
 * Backs a two-pane file transfer view with a playlist editor. The left pane browses a drive picked
 * from LocalDrives, and the right pane browses the "Audio" folder under a path that arrives as a
 * string message. Each pane has its own FileManager, whose events update FilesLeft or FilesRight,
 * the per-entry progress and the error overlay. Copy requests arrive as FileCopyMessage
 * notifications; directories are dropped and the rest go to the matching FileManager. Playlists
 * are received and sent back through the default Messenger, and each playlist edit is pushed to
 * MainViewModel. Initialize runs before the commands and registrations, because their lambdas use
 * the FileManager instances it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows.Controls;
using iSMP3Configurator.DriveObjects;
using iSMP3Configurator.Model.FileTransfer;
using iSMP3Configurator.Messaging;
using iSMP3Configurator.Helper;
using iSMP3Configurator.Model;
using GalaSoft.MvvmLight.Messaging;
using System.IO;


namespace iSMP3Configurator.ViewModel
{
    public class FileTransferViewModel : ViewModelBase
    {
        /// <summary>
        /// Passed to RaisePropertyChanged by the setters below, so each string must match its
        /// property name exactly or bindings will not refresh.
        /// </summary>
        public const string RootPathPropertyName = "RootPath";
        public const string LocalDrivesPropertyName = "LocalDrives"; 
        public const string FilesLeftPropertyName = "FilesLeft";
        public const string FilesRightPropertyName = "FilesRight";
        public const string PlaylistsPropertyName = "Playlists";
        public const string SelectedPlaylistPropertyName = "SelectedPlaylist";
        public const string SelectedPlaylistTracksPropertyName = "SelectedPlaylistTracks";
        public const string CopyProgressPropertyName = "CopyProgress";
        public const string ProgressMaximumPropertyName = "ProgressMaximum";
        public const string NewStreamingURLPropertyName = "NewStreamingURL";
        public const string ConfigPropertyName = "Config";
        public const string IsErrorVisiblePropertyName = "IsErrorVisible";
        public const string ErrorMessagePropertyName = "ErrorMessage";


        /// <summary>
        /// Serves the left pane; its RootDir is set from the drive selection and from double-clicks
        /// on left directories.
        /// </summary>
        FileManager FileManagerLeft;
        /// <summary>
        /// Serves the right pane; its RootDir is set from the string message in RegisterMessages
        /// and from double-clicks on right directories.
        /// </summary>
        FileManager FileManagerRight;

        string rootpath ="";
        /// <summary>
        /// Only assigned by the string message handler, after the "Audio" subfolder has been
        /// appended.
        /// </summary>
        public string RootPath
        {
            get
            {
                return rootpath;
            }

            set
            {
                if (rootpath == value)
                {
                    return;
                }

                rootpath = value;
                RaisePropertyChanged(RootPathPropertyName);
            }
        }
        bool isErrorVisible = false;
        /// <summary>
        /// Paired with ErrorMessage: every failure handler sets the message first and then makes
        /// the overlay visible.
        /// </summary>
        public bool IsErrorVisible
        {
            get
            {
                return isErrorVisible;
            }

            set
            {
                if (isErrorVisible == value)
                {
                    return;
                }

                isErrorVisible = value;
                RaisePropertyChanged(IsErrorVisiblePropertyName);
            }
        }
        string errormessage ="";
        public string ErrorMessage
        {
            get
            {
                return errormessage;
            }

            set
            {
                if (errormessage == value)
                {
                    return;
                }

                errormessage = value;
                RaisePropertyChanged(ErrorMessagePropertyName);
            }
        }
        ObservableCollection<FileSystemEntry> filesLeft = new ObservableCollection<FileSystemEntry>();
        /// <summary>
        /// The setter compares references, so assigning the collection instance the property
        /// already holds raises no change notification.
        /// </summary>
        public ObservableCollection<FileSystemEntry> FilesLeft
        {
            get
            {
                return filesLeft;
            }

            set
            {
                if (filesLeft == value)
                {
                    return;
                }

                filesLeft = value;
                RaisePropertyChanged(FilesLeftPropertyName);
            }
        }
        ObservableCollection<FileSystemEntry> filesRight = new ObservableCollection<FileSystemEntry>();
        public ObservableCollection<FileSystemEntry> FilesRight
        {
            get
            {
                return filesRight;
            }

            set
            {
                if (filesRight == value)
                {
                    return;
                }

                filesRight = value;
                RaisePropertyChanged(FilesRightPropertyName);
            }
        }
        ObservableCollection<AudioFile> selectedPlaylistTracks = new ObservableCollection<AudioFile>();
        public ObservableCollection<AudioFile> SelectedPlaylistTracks
        {
            get
            {
                return selectedPlaylistTracks;
            }

            set
            {
                if (selectedPlaylistTracks == value)
                {
                    return;
                }

                selectedPlaylistTracks = value;
                RaisePropertyChanged(SelectedPlaylistTracksPropertyName);
            }
        }
        Playlist selectedPlaylist = null;
        /// <summary>
        /// Updates SelectedPlaylistTracks before raising its own notification, so listeners of
        /// SelectedPlaylist already see the new track list. Setting null also clears the track view
        /// to null.
        /// </summary>
        public Playlist SelectedPlaylist
        {
            get
            {
                return selectedPlaylist;
            }

            set
            {
                if (selectedPlaylist == value)
                {
                    return;
                }

                selectedPlaylist = value;
                // Shares the playlist's own AudioTracks collection, not a copy, so edits made
                // through SelectedPlaylist.AudioTracks appear in the bound track list.
                SelectedPlaylistTracks = selectedPlaylist != null ? selectedPlaylist.AudioTracks : null;
                RaisePropertyChanged(SelectedPlaylistPropertyName);
            }
        }
        ObservableCollection<Playlist> playlists = new ObservableCollection<Playlist>();
        public ObservableCollection<Playlist> Playlists
        {
            get
            {
                return playlists;
            }

            set
            {
                if (playlists == value)
                {
                    return;
                }

                playlists = value;
                RaisePropertyChanged(PlaylistsPropertyName);
            }
        }

        double copyProgress = 0;
        public double CopyProgress
        {
            get
            {
                return copyProgress;
            }

            set
            {
                if (copyProgress == value)
                {
                    return;
                }

                copyProgress = value;
                RaisePropertyChanged(CopyProgressPropertyName);
            }
        }

        /// <summary>
        /// Starts at 100, which matches the percentage scale that the progress handlers compute.
        /// </summary>
        double progressMaximum = 100;
        public double ProgressMaximum
        {
            get
            {
                return progressMaximum;
            }

            set
            {
                if (progressMaximum == value)
                {
                    return;
                }

                progressMaximum = value;
                RaisePropertyChanged(ProgressMaximumPropertyName);
            }
        }
        /// <summary>
        /// Pre-filled with the scheme prefix so the user only types the rest of the address.
        /// </summary>
        string newStreamingURL ="http://";
        public string NewStreamingURL
        {
            get
            {
                return newStreamingURL;
            }

            set
            {
                if (newStreamingURL == value)
                {
                    return;
                }

                newStreamingURL = value;
                RaisePropertyChanged(NewStreamingURLPropertyName);
            }
        }
        
        /// <summary>
        /// The private setter keeps the instance created in Initialize; RefreshLocalDrives refills
        /// that same collection in place.
        /// </summary>
        public ObservableCollection<Drive> LocalDrives { get; private set; }
        /// <summary>
        /// Clears the list first, so calling this again replaces the entries rather than appending
        /// duplicates.
        /// </summary>
        void RefreshLocalDrives()
        {
            LocalDrives.Clear();
            foreach(Drive drive in new Drives(128))
            {
                LocalDrives.Add(drive);
            }
        }
        public RelayCommand<SelectionChangedEventArgs> DriveVolumeChangedCmd { get; private set; }
        public RelayCommand<FileSystemEntry> FilesLeftDoubleClick { get; private set; }
        public RelayCommand<FileSystemEntry> FilesRightDoubleClick { get; private set; }
        public RelayCommand<AudioFile> RemovePlaylistFile { get; private set; }
        public RelayCommand<Playlist> RemovePlaylist { get; private set; }
        public RelayCommand NewPlaylist { get; private set; }
        public RelayCommand<string> CopyURLToPlaylist { get; private set; }
        public RelayCommand<RenameFileSystemEntry> RenameFileLeft { get; private set; }
        public RelayCommand<FileSystemEntry> DeleteFileLeft { get; private set; }
        public RelayCommand<FileSystemEntry> DeleteFileRight { get; private set; }
        public RelayCommand OpenErrorCmd { get; private set; }
        public RelayCommand CloseErrorCmd { get; private set; }
        /// <summary>
        /// Initialize runs in design mode too, but commands and messages are skipped there, so
        /// every command property stays null in the designer.
        /// </summary>
        public FileTransferViewModel()
        {
            Initialize();
            if (!this.IsInDesignMode)
            {
                CreateCommands();
                RegisterMessages();
            }
        }

        private void CreateCommands()
        {
            // Only directories navigate; a null or file entry is ignored. The pane is re-read from
            // FileManagerLeft.FileSystemEntrys after RootDir changes.
            FilesLeftDoubleClick = new RelayCommand<FileSystemEntry>((fse) =>
            {
                if (fse == null)
                    return;
                if (fse.Typ == FileSystemEntry.FileSystemEntryType.File)
                    return;
                FileManagerLeft.RootDir = fse.FullName;
                FilesLeft = FileManagerLeft.FileSystemEntrys;

            },(fse)=> {
                // The left command can execute while the left list holds at least one entry.
                return FilesLeft.Count > 0;
            });
            FilesRightDoubleClick = new RelayCommand<FileSystemEntry>((fse) =>
            {
                if (fse == null)
                    return;
                if (fse.Typ == FileSystemEntry.FileSystemEntryType.File)
                    return;
                FileManagerRight.RootDir = fse.FullName;
                FilesRight = FileManagerRight.FileSystemEntrys;

            }, (fse) => {
                // The right command can execute only while the right list holds two or more
                // entries.
                return FilesRight.Count > 1;
            });
            // Only the first added item of the selection change is used. If it is not a Drive,
            // RootDir stays unchanged, but FilesLeft is still re-read from the manager.
            DriveVolumeChangedCmd = new RelayCommand<SelectionChangedEventArgs>((e) =>
            {
                if (e.AddedItems.Count < 1)
                    return;
                Drive drive = e.AddedItems[0] as Drive;
                if( drive != null) FileManagerLeft.RootDir = drive.DriveLetter;
                FilesLeft = FileManagerLeft.FileSystemEntrys;
            });

            // The URL text becomes both Name and FullName of the new track, and the changed
            // playlist set is then pushed to MainViewModel. A null or empty string adds nothing
            // and sends nothing.
            CopyURLToPlaylist = new RelayCommand<string>((name) =>
            {
                if (!string.IsNullOrEmpty(name))
                {
                    SelectedPlaylist.AudioTracks.Add(new AudioFile() { Name = name, FullName = name });
                    SendPlaylistUpdate();
                }

            }, 
            (fse) =>
            {
                // Ties CanExecute to having a selected playlist; the parameter itself is ignored.
                return SelectedPlaylist != null;
            });
            // SendPlaylistUpdate runs even when the argument is null and nothing was removed.
            RemovePlaylistFile = new RelayCommand<AudioFile>((af) =>
            {
                if (af != null)
                    SelectedPlaylist.AudioTracks.Remove(af);
                SendPlaylistUpdate();
            });
            RemovePlaylist = new RelayCommand<Playlist>((p) =>
            {
                // Nothing happens while no playlist is selected, even if p names a different
                // playlist. Removing the selected one clears the selection, and through the
                // SelectedPlaylist setter that also clears the track view.
                if (p != null && SelectedPlaylist != null)
                {
                    Playlists.Remove(p);
                    if (p == SelectedPlaylist)
                        SelectedPlaylist = null;
                    SendPlaylistUpdate();
                }

            });
            // Picks the smallest i from 1 up whose candidate name no existing Playlist.Name
            // equals. For example, with "Playlist_1" and "Playlist_2" present, the loop ends at i
            // = 3. The check compares the name without the ".m3u" that the constructor receives.
            NewPlaylist = new RelayCommand(() =>
             {
                 int i = 0;
                 string newPlaylistName = null;
                 do {
                     i++;
                     newPlaylistName = "Playlist_" + i;
                 }
                 while (Playlists.Any(p => p.Name == newPlaylistName));
                 Playlist p1 = new Playlist(newPlaylistName + ".m3u");
                 Playlists.Add(p1);
                 // Selects the new playlist, so URLs and copied files added next go into it.
                 SelectedPlaylist = p1;
                 SendPlaylistUpdate();
             });
            OpenErrorCmd = new RelayCommand(() =>
            {
                IsErrorVisible = true;
            });
            CloseErrorCmd = new RelayCommand(() =>
            {
                IsErrorVisible = false;
            });
            // Asks for confirmation first; choosing No, or closing the box, leaves the file and
            // the list untouched.
            DeleteFileRight = new RelayCommand<FileSystemEntry>((fse) =>
            {
                string message = "Do you want to delete " + fse.Name + " ? ";
                string caption = "Delete File?";
                System.Windows.MessageBoxButton buttons = System.Windows.MessageBoxButton.YesNo;
                System.Windows.MessageBoxImage icon = System.Windows.MessageBoxImage.Exclamation;
                System.Windows.MessageBoxResult result;

                // Displays the MessageBox.

                result = System.Windows.MessageBox.Show(message, caption, buttons, icon);

                switch(result)
                {
                    case System.Windows.MessageBoxResult.Yes:
                       // The entry leaves FilesRight only when File.Exists says the path is gone
                       // after DeleteFile. The property change is raised either way.
                       FileManagerRight.DeleteFile(fse);
                       if (!System.IO.File.Exists(fse.FullName))
                           FilesRight.Remove(fse);
                       RaisePropertyChanged(FilesRightPropertyName);
                        break;
                    case System.Windows.MessageBoxResult.No:
                        break;
                }
            });
        }

        private void RegisterMessages()
        {

            // The true flag also accepts messages of types derived from string. An empty or null
            // path leaves RootDir and RootPath unchanged, but FilesRight is still re-read.
            // Example: "E:\" becomes "E:\Audio" through Path.Combine.
            Messenger.Default.Register<string>(this, true, (m) =>
            {
                if (!string.IsNullOrEmpty(m))
                {
                    string audioPath = System.IO.Path.Combine(m, "Audio");

                    FileManagerRight.RootDir = audioPath;
                    RootPath = audioPath;

                }
                FilesRight = FileManagerRight.FileSystemEntrys;
            });


            // The FileCopyMessage travels as the notification's Sender, and the Notification
            // string picks the target. A sender of any other type makes the cast yield null, and
            // the handler then does nothing.
            Messenger.Default.Register<NotificationMessageAction<FileCopyMessage>>(this, (m) => {
                FileCopyMessage fcm = m.Sender as FileCopyMessage;
                    if (m.Notification == Notifications.NotifyCopyRight)
                    {
                        if(fcm != null)
                        {
                           Copy2Right(fcm.FilesToCopy);
                        }
                    }
                    else 
                    if (m.Notification == Notifications.NotifyCopyLeft)
                    {
                        if (fcm != null)
                        {
                            Copy2Left(fcm.FilesToCopy);
                        }
                    }
                    else
                    if (m.Notification == Notifications.NotifyCopy2Playlist)
                    {
                        if (fcm != null)
                        {
                            // Unlike the pane copies, entries are not filtered by type, so
                            // directories are added as tracks too.
                            foreach (FileSystemEntry fse in fcm.FilesToCopy)
                            {
                                // Without a selected playlist nothing is added, yet
                                // SendPlaylistUpdate still runs once for each entry.
                                if(SelectedPlaylist !=null)
                                    SelectedPlaylist.AudioTracks.Add(new AudioFile() { Name = fse.Name, FullName = fse.FullName });
                                SendPlaylistUpdate();
                            }
                        }
                    }
                });

            // Replaces the whole Playlists collection with the received instance; a null message
            // is ignored. SelectedPlaylist is left as it was.
            Messenger.Default.Register<ObservableCollection<Playlist>>(this, true, (pl) => {
                if (pl != null)
                {
                    Playlists = pl;
                }
             });


        }

        
        /// <summary>
        /// Subscribes all FileManager events before any command can start a copy, so no started,
        /// progress or completion callback is missed.
        /// </summary>
        private void Initialize()
        {
            FileManagerLeft = new FileManager();
            FileManagerLeft.OnCopyStarted += FileManagerLeft_OnCopyStarted;
            FileManagerLeft.OnProgressChanged += FileManagerLeft_OnProgressChanged;
            FileManagerLeft.OnCopyComplete += FileManagerLeft_OnComplete;
            FileManagerLeft.OnCopyFailed += FileManagerLeft_OnComplete; // a failed copy refreshes the list too

            // A failed right copy runs two handlers, in subscription order: first the error
            // overlay is shown, then FilesRight is re-read.
            FileManagerRight = new FileManager();
            FileManagerRight.OnCopyStarted += FileManagerRight_OnCopyStarted;
            FileManagerRight.OnProgressChanged += FileManagerRight_OnProgressChanged;
            FileManagerRight.OnCopyComplete += FileManagerRight_OnComplete;
            FileManagerRight.OnCopyFailed += FileManagerRight_OnCopyFailed;
            FileManagerRight.OnCopyFailed += FileManagerRight_OnComplete;
            FileManagerRight.OnDeleteComplete += FileManagerRight_OnDeleteComplete;
            FileManagerRight.OnDeleteFailed += FileManagerRight_OnDeleteFailed;
            FileManagerRight.OnRenameFailed += FileManagerRight_OnRenameFailed;


            // Created here rather than with the other fields, because RefreshLocalDrives needs a
            // non-null collection to clear.
            LocalDrives = new ObservableCollection<Drive>();
            RefreshLocalDrives();
        }

        /// <summary>
        /// Shows the event's Data text as the error message.
        /// </summary>
        private void FileManagerRight_OnRenameFailed(object sender, ExceptionEventArgs e)
        {
            this.ErrorMessage = e.Data;
            this.IsErrorVisible = true;
        }

        private void FileManagerRight_OnRenameComplete(object sender, EventArgs e)
        {
           
        }

        private void FileManagerRight_OnDeleteComplete(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Shows a fixed message; the exception details in the event args are not displayed.
        /// </summary>
        private void FileManagerRight_OnDeleteFailed(object sender, ExceptionEventArgs e)
        {
            this.ErrorMessage = "Delete Failed";
            this.IsErrorVisible = true;
        }

        /// <summary>
        /// Shows the error text carried by the event args for the file that failed.
        /// </summary>
        private void FileManagerRight_OnCopyFailed(object sender, FileHandlerEventArgs fileInformation)
        {
            this.ErrorMessage = fileInformation.ErrorMessage;
            this.IsErrorVisible = true;
        }

        /// <summary>
        /// The second type argument limits delivery to MainViewModel recipients, so this view
        /// model's own playlist registration does not receive its updates back.
        /// </summary>
        private void SendPlaylistUpdate()
        {
            Messenger.Default.Send<ObservableCollection<Playlist>, MainViewModel>(Playlists);
        }
        
        /// <summary>
        /// The new entry is added to the left list on the UI thread through Dispatcher.Invoke, even
        /// if the event is raised on another thread. Unlike the right pane, an existing left entry
        /// with the same name is not removed first.
        /// </summary>
        private void FileManagerLeft_OnCopyStarted(object sender, FileHandlerEventArgs fileInformation)
        {
            FileSystemEntry fse = fileInformation.State;
            if (fse != null)
            {
                fse.Progress = 1.1;
             System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { FilesLeft.Add(fse); }));       
            }
        }
        private void FileManagerRight_OnCopyStarted(object sender, FileHandlerEventArgs fileInformation)
        {
            FileSystemEntry fse = fileInformation.State;
            if (fse != null)
            {
                
                System.Windows.Application.Current.Dispatcher.Invoke(new Action( () => {
                    // Entries are matched by Name only, so copying over an existing file replaces
                    // its row instead of showing two.
                    FileSystemEntry f = FilesRight.FirstOrDefault(fe => fe.Name == fse.Name);
                    if (f != null)
                    {
                        FilesRight.Remove(FilesRight.FirstOrDefault(fe => fe.Name == fse.Name));
                    }
                    // The entry is given the same starting Progress value as on the left before it
                    // is shown.
                    fse.Progress = 1.1;
                    FilesRight.Add(fse); }));
            }
        }
        /// <summary>
        /// Used for both completion and failure on the left; it re-reads the manager's list and
        /// assigns it without going through the dispatcher.
        /// </summary>
        private void FileManagerLeft_OnComplete(object sender, FileHandlerEventArgs fileInformation)
        {
            FilesLeft = FileManagerLeft.FileSystemEntrys;
        }
        private void FileManagerRight_OnComplete(object sender, FileHandlerEventArgs fileInformation)
        {
            FilesRight = FileManagerRight.FileSystemEntrys;
        }
        /// <summary>
        /// Reads the entry from sender, not from fileInformation. Cancel is never set, so the copy
        /// always continues. Example: 512 of 2048 bytes gives 512 * 100.0 / 2048 = 25.
        /// </summary>
        private void FileManagerLeft_OnProgressChanged(object sender, FileHandlerEventArgs fileInformation, ref bool Cancel)
        {
            FileSystemEntry fse = sender as FileSystemEntry;
            if (fse != null)
            {
                // The 100.0 makes this floating-point division, so a TotalBytes of zero yields NaN
                // or infinity rather than throwing.
                fse.Progress = (fse.BytesRead * 100.0) / fse.TotalBytes;
            }
        }
        private void FileManagerRight_OnProgressChanged(object sender, FileHandlerEventArgs fileInformation, ref bool Cancel)
        {
            FileSystemEntry fse = sender as FileSystemEntry;
            if (fse != null)
            {
                fse.Progress = (fse.BytesRead * 100.0) / fse.TotalBytes;
            }
        }
        /// <summary>
        /// Keeps only non-directory entries in their original order. The manager is called only
        /// when at least one file remains, so an empty or directories-only selection starts
        /// nothing.
        /// </summary>
        void Copy2Left(List<FileSystemEntry> sourcelist)
        {

            List<FileSystemEntry> files = new List<FileSystemEntry>();
            foreach (FileSystemEntry f in sourcelist)
            {
                if (f.Typ == FileSystemEntry.FileSystemEntryType.Dir)
                    continue;
                else
                    files.Add(f);
            }
            if(files.Count >0)
            FileManagerLeft.CopyFiles(files);
        }
        /// <summary>
        /// Filters the same way as Copy2Left. Progress, completion and failure of the copy are
        /// reported through the FileManagerRight handlers wired up in Initialize.
        /// </summary>
        void Copy2Right(List<FileSystemEntry> sourcelist)
        {

            List<FileSystemEntry> files = new List<FileSystemEntry>();
            foreach (FileSystemEntry f in sourcelist)
            {
                if (f.Typ == FileSystemEntry.FileSystemEntryType.Dir)
                    continue;
                else
                    files.Add(f);
            }
            if (files.Count > 0)
                FileManagerRight.CopyFiles(files);
        }
    }
}
