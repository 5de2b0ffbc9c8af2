/*
 * Lists the contents of a local folder as FileSystemEntry objects and copies, deletes or renames
 * those entries on disk. Each outcome is reported through events rather than return values.
 * RootDir is the hub: reading FileSystemEntrys rebuilds the listing from it, and CopyFiles copies
 * the given entries into it on a background task. Copy walks the source list one file at a time,
 * raising started, progress, failed or complete events, and a progress handler can cancel the
 * current file. Renames are started on the entries themselves, and GetFiles subscribes to each
 * file entry so those outcomes reach this class's rename events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Interop;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using iSMP3Configurator.Helper;
using iSMP3Configurator.Helper.Transfer;

namespace iSMP3Configurator.Model.FileTransfer
{
  public sealed class FileManager
  {
    #region EventHandler Definition

    //CopyStarted
    public delegate void CopyStartedHandler(object sender, FileHandlerEventArgs fileInformation);
    /// <summary>
    /// The sender is the source entry, while the event args wrap the newly built destination entry
    /// whose FullName lies inside RootDir.
    /// </summary>
    public event CopyStartedHandler OnCopyStarted;

    //ProgressChange
    public delegate void ProgressChangeHandler(object sender, FileHandlerEventArgs fileInformation, ref bool Cancel);
    /// <summary>
    /// Handlers receive the destination entry as sender with BytesRead and TotalBytes already
    /// updated, and may set Cancel to true to abort the current file. Copy resets the flag to false
    /// before every call, so it must be set in the very call that should stop the copy.
    /// </summary>
    public event ProgressChangeHandler OnProgressChanged;

    //CopyComplete
    public delegate void FileCompletedHandler(object sender, FileHandlerEventArgs fileInformation);
    public event FileCompletedHandler OnCopyComplete;

    //CopyFailed
    public delegate void FileFailedHandler(object sender, FileHandlerEventArgs fileInformation);
    /// <summary>
    /// Raised both on cancel, with ErrorMessage "Copy canceled", and on IO or access errors, with
    /// the exception message. OnCopyComplete is then not raised for that file.
    /// </summary>
    public event FileFailedHandler OnCopyFailed;

    //DeleteFileComplete
    public event EventHandler OnDeleteComplete;

    //DeleteFileFailed
    public event EventHandler<ExceptionEventArgs> OnDeleteFailed;

    //RenameFileComplete
    public event EventHandler OnRenameComplete;

    //RenameFileFailed
    public event EventHandler<ExceptionEventArgs> OnRenameFailed;

    #endregion

    #region Properties

    private ObservableCollection<FileSystemEntry> fileSystemEntrys = new ObservableCollection<FileSystemEntry>();
    public ObservableCollection<FileSystemEntry> FileSystemEntrys
    {
      get
      {
        // With no RootDir, the last stored collection is returned as is. Otherwise every read
        // rebuilds the listing from disk, so a value assigned through the setter is replaced on
        // the next read and each binding refresh costs a directory scan.
        if ( string.IsNullOrEmpty( rootDir ) )
          return fileSystemEntrys;

        fileSystemEntrys = GetFiles( RootDir );
        return fileSystemEntrys;
      }

      set
      {
        if ( value == fileSystemEntrys )
          return;

        fileSystemEntrys = value;
      }
    }
    private string supportedFiles;
    public string SupportedFiles
    {
      get
      {
        // A null or empty pattern falls back to "*.*".
        if ( string.IsNullOrEmpty( supportedFiles ) )
          return "*.*";
        else
          return supportedFiles;
      }
      set { supportedFiles = value; }
    }

    private string rootDir;
    public string RootDir
    {
      get { return rootDir; }
      set
      {
        // Null is ignored and the previous folder is kept. An empty string is accepted, and it
        // turns off both the listing rebuild and CopyFiles.
        if ( value != null )
          rootDir = value;
      }
    }
    private FileServiceDirectoryID directoryID = FileServiceDirectoryID.Data;
    public FileServiceDirectoryID DirectoryID
    {
      get { return directoryID; }
      set { directoryID = value; }
    }
    #endregion
    #region Constructor
    public FileManager()
    {
    }
    #endregion

    #region Functions
    #region private

    /// <summary>
    /// Copies each entry in Source to DestPath under its own name, reusing one 1 MB buffer for all
    /// files. Failures are handled per file, so one bad file does not stop the rest. Exceptions
    /// other than IOException or UnauthorizedAccessException are not caught, so they leave the loop
    /// and end the task.
    /// </summary>
    private void Copy( List<FileSystemEntry> Source, string DestPath )
    {
      byte[] buffer = new byte[1024 * 1024]; // 1MB buffer
      bool cancelFlag = false;

      for ( int i = 0; i < Source.Count; i++ )
      {
        bool copyFailed = false;
        // A fresh entry stands for the destination file, so progress fields change on it and not
        // on the caller's source entry. Name is set while this entry is still blank, which stores
        // it without a rename.
        FileSystemEntry currentFile = new FileSystemEntry();
        currentFile.FullName = Path.Combine( DestPath, Source[i].Name );
        currentFile.Progress = 0;
        currentFile.Name = Source[i].Name;
        currentFile.Length = Source[i].Length;
        currentFile.Typ = Source[i].Typ;
        FileHandlerEventArgs fileInfo = new FileHandlerEventArgs( currentFile );
        if ( OnCopyStarted != null )
        {
          OnCopyStarted( Source[i], fileInfo );
        }

        try
        {
          using ( System.IO.FileStream source = new System.IO.FileStream( Source[i].FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read ) )
          {
            string path = Path.GetDirectoryName( currentFile.FullName );
            // The destination folder is created on demand, so a RootDir removed in the meantime is
            // recreated rather than failing in the FileStream constructor.
            if ( !Directory.Exists( path ) )
              Directory.CreateDirectory( path );
            long fileLength = source.Length;
            // FileMode.Create truncates an existing file of the same name, so the copy replaces
            // its earlier content.
            using ( System.IO.FileStream dest = new System.IO.FileStream( currentFile.FullName, System.IO.FileMode.Create, System.IO.FileAccess.Write ) )
            {
              long totalBytes = 0;
              int currentBlockSize = 0;

              // Read returns 0 only at end of file. Example: a 2,621,440-byte file gives reads of
              // 1,048,576, 1,048,576 and 524,288 bytes. The progress events then carry BytesRead
              // 1,048,576, 2,097,152 and 2,621,440 against TotalBytes 2,621,440.
              while ( ( currentBlockSize = source.Read( buffer, 0, buffer.Length ) ) > 0 )
              {
                totalBytes += currentBlockSize;

                dest.Write( buffer, 0, currentBlockSize );

                cancelFlag = false;
                if ( OnProgressChanged != null )
                {
                  currentFile.BytesRead = totalBytes;
                  currentFile.TotalBytes = fileLength;
                  if ( OnProgressChanged != null )
                    OnProgressChanged( currentFile, fileInfo, ref cancelFlag );
                }

                // On cancel the counters are zeroed, the failure is reported and the loop ends.
                // The bytes already written stay in the destination file.
                if ( cancelFlag == true )
                {
                  copyFailed = true;
                  currentFile.BytesRead = 0;
                  currentFile.TotalBytes = 0;
                  currentFile.Progress = 0;
                  if ( OnCopyFailed != null )
                  {
                    fileInfo.ErrorMessage = "Copy canceled";
                    OnCopyFailed( currentFile, fileInfo );
                  }
                  break;
                }
              }
            }
          }
          // Runs after both streams are closed, also after a cancel. It gives the copy the
          // source's modification time so both show the same date.
          FileInfo fsource = new FileInfo( Source[i].FullName );
          FileInfo fdest = new FileInfo( currentFile.FullName );
          fdest.LastWriteTime = fsource.LastWriteTime;
        }
        catch ( Exception ex ) when ( ex is IOException || ex is UnauthorizedAccessException )
        {
          copyFailed = true;
          if ( OnCopyFailed != null )
          {
            currentFile.BytesRead = 0;
            currentFile.TotalBytes = 0;
            currentFile.Progress = 0;
            if ( OnCopyFailed != null )
            {
              fileInfo.ErrorMessage = ex.Message;
              OnCopyFailed( currentFile, fileInfo );
            }
          }
        }
        // Complete is raised only when neither a cancel nor a caught exception marked the file as
        // failed.
        if ( OnCopyComplete != null && !copyFailed )
        {
          currentFile.BytesRead = 0;
          currentFile.TotalBytes = 0;
          currentFile.Progress = 0;
          if ( OnCopyComplete != null )
          {
            OnCopyComplete( currentFile, fileInfo );
          }
        }
      }
    }

    #endregion

    #region public

    /// <summary>
    /// Returns at once, and does nothing when RootDir is null or empty. The copy runs on a task
    /// started with Task.Factory.StartNew, so all copy events are raised from inside that task.
    /// </summary>
    public void CopyFiles( List<FileSystemEntry> source )
    {
      if ( string.IsNullOrEmpty( RootDir ) )
        return;
      Task.Factory.StartNew( () =>
      {
        Copy( source, RootDir );
      } );
    }

    /// <summary>
    /// Deletes each file independently: a failure raises OnDeleteFailed with the path string as
    /// sender, and the loop goes on with the next entry. File.Delete does not throw for a file that
    /// is already gone, so that case is reported as complete.
    /// </summary>
    public void DeleteFile( List<FileSystemEntry> filesToDelete )
    {
      foreach ( FileSystemEntry file in filesToDelete )
      {
        try
        {
          File.Delete( file.FullName );
          if ( OnDeleteComplete != null )
            OnDeleteComplete( file.FullName, new EventArgs() );
        }
        catch ( IOException ex )
        {
          if ( OnDeleteFailed != null )
            OnDeleteFailed( file.FullName, new ExceptionEventArgs( ex.Message ) );
        }
        catch ( Exception ex )
        {
          if ( OnDeleteFailed != null )
            OnDeleteFailed( file.FullName, new ExceptionEventArgs( ex.Message ) );
        }
      }
    }
    /// <summary>
    /// Single-entry form with the same reporting as the list overload, again using the path string
    /// as sender.
    /// </summary>
    public void DeleteFile( FileSystemEntry fileToDelete )
    {
      try
      {
        File.Delete( fileToDelete.FullName );
        if ( OnDeleteComplete != null )
          OnDeleteComplete( fileToDelete.FullName, new EventArgs() );
      }
      catch ( IOException ex )
      {
        if ( OnDeleteFailed != null )
          OnDeleteFailed( fileToDelete.FullName, new ExceptionEventArgs( ex.Message ) );
      }
      catch ( Exception ex )
      {
        if ( OnDeleteFailed != null )
          OnDeleteFailed( fileToDelete.FullName, new ExceptionEventArgs( ex.Message ) );
      }
    }

    /// <summary>
    /// Builds a listing of FilePath, all entries marked local. A ".." entry comes first unless
    /// FilePath is a drive root, then subdirectories, then files. Only file entries are wired to
    /// the rename forwarders.
    /// </summary>
    private ObservableCollection<FileSystemEntry> GetFiles( string FilePath )
    {
      ObservableCollection<FileSystemEntry> allfse = new ObservableCollection<FileSystemEntry>();

      try
      {
        string[] directories = Directory.GetDirectories( FilePath );
        string[] files = Directory.GetFiles( FilePath );

        // Example: for C:\Music the root is C:\, so a ".." entry pointing at C:\ is added; for C:\
        // itself no ".." appears.
        if ( Directory.GetDirectoryRoot(FilePath) != FilePath )
        {
          DirectoryInfo dirv = new DirectoryInfo( Directory.GetParent( FilePath ).FullName );
          FileSystemEntry fsedot = new FileSystemEntry();
          fsedot.Name = "..";
          fsedot.FullName = dirv.FullName;
          fsedot.Length = 0;
          fsedot.LastWriteTime = dirv.LastWriteTime;
          fsedot.Typ = FileSystemEntry.FileSystemEntryType.Dir;
          fsedot.IsLocal = true;
          allfse.Add( fsedot );
        }

        foreach ( string dirName in directories )
        {
          DirectoryInfo dir = new DirectoryInfo( dirName );
          FileSystemEntry fse = new FileSystemEntry();
          fse.Name = dir.Name;
          fse.FullName = dirName;
          fse.Length = 0;
          fse.LastWriteTime = dir.LastWriteTime;
          fse.Typ = FileSystemEntry.FileSystemEntryType.Dir;
          fse.IsLocal = true;
          allfse.Add( fse );
        }

        foreach ( string fileName in files )
        {
          FileInfo file = new FileInfo( fileName );
          FileSystemEntry fse = new FileSystemEntry();
          fse.Name = file.Name;
          fse.FullName = fileName;
          fse.Length = file.Length;
          fse.LastWriteTime = file.LastWriteTime;
          fse.IsLocal = true;
          fse.Typ = FileSystemEntry.FileSystemEntryType.File;
          // These subscriptions route a rename done on the entry, for instance by editing its
          // Name, to this manager's OnRenameComplete or OnRenameFailed.
          fse.OnRenameFailed += new EventHandler<ExceptionEventArgs>( fse_OnRenameFailed );
          fse.OnRenameComplete += new EventHandler( fse_OnRenameComplete );
          allfse.Add( fse );
        }
        return allfse;
      }
      catch ( Exception ex )
      {
        Debug.WriteLine( ex.Message );
        // When listing fails, for example on a folder without read access, a ".." entry is still
        // appended to whatever was collected so the user can go back up. A path with no parent
        // returns the collection as it stands.
        if ( Directory.GetParent( FilePath ) == null )
          return allfse;
        DirectoryInfo dirv = new DirectoryInfo( Directory.GetParent( FilePath ).FullName );
        FileSystemEntry fsedot = new FileSystemEntry();
        fsedot.Name = "..";
        fsedot.FullName = dirv.FullName;
        fsedot.Length = 0;
        fsedot.LastWriteTime = dirv.LastWriteTime;
        fsedot.Typ = FileSystemEntry.FileSystemEntryType.Dir;
        fsedot.IsLocal = true;
        allfse.Add( fsedot );
        return allfse;
      }
    }
    /// <summary>
    /// Passes the sender on unchanged; RenameFile sets it to the new full path string.
    /// </summary>
    void fse_OnRenameComplete( object sender, EventArgs e )
    {
      if ( OnRenameComplete != null )
        OnRenameComplete( sender, e );
    }

    /// <summary>
    /// The sender here is the full path from before the rename attempt.
    /// </summary>
    void fse_OnRenameFailed( object sender, ExceptionEventArgs e )
    {
      if ( OnRenameFailed != null )
        OnRenameFailed( sender, e );
    }
    /// <summary>
    /// Cuts the path at its last separator when that separator lies beyond index 1, so
    /// C:\Music\a.mp3 becomes C:\Music. Paths without such a separator come back unchanged.
    /// </summary>
    private string GetParentDir( string path )
    {
      int pathLength = path.Length;

      if ( !string.IsNullOrEmpty( path ) )
      {
        int indexOfBslash = path.LastIndexOf( System.IO.Path.DirectorySeparatorChar );

        if ( indexOfBslash > 1 )
        {
          return path.Substring( 0, indexOfBslash );
        }
      }
      return path;
    }

    #endregion


    #endregion
  }
}
