/*
 * Represents one local file or directory as a bindable object, and each setter raises
 * PropertyChanged only when the value actually changes. Setting Name on an already named entry
 * renames the item on disk through RenameFile. That call updates FullName and raises rename
 * events, which FileManager forwards. GetParentDir derives the containing folder from FullName,
 * and CompareTo sorts directories before files and then by full path.
 */
using System;
using System.ComponentModel;
using System.IO;
namespace iSMP3Configurator.Model.FileTransfer
{
  public class FileSystemEntry : INotifyPropertyChanged, IComparable
  {
    #region EventHandler Definition
    /// <summary>
    /// Senders are strings: the new full path on completion, the old full path on failure.
    /// </summary>
    public event EventHandler OnRenameComplete;
    public event EventHandler<ExceptionEventArgs> OnRenameFailed;

    #endregion

    #region enum
    public enum FileSystemEntryType { Dir, File };
    #endregion

    #region properties

    private FileSystemEntryType typ = FileSystemEntryType.File;
    public FileSystemEntryType Typ
    {
      get { return typ; }
      set
      {
        if ( typ == value )
          return;
        typ = value;
        NotifyPropertyChanged( "Typ" );
      }
    }

    private string name = string.Empty;
    private string oldname = string.Empty;
    public string Name
    {
      get
      {
        return name;
      }
      set
      {
        if ( name == value )
          return;
        // A first assignment to a blank entry, as FileManager does when it builds entries, only
        // stores the name. Later non-empty assignments move the item on disk first. Because
        // oldname stays empty, the last condition holds whenever name is non-empty.
        if ( !string.IsNullOrEmpty( value ) && name != string.Empty && oldname != name )
        {
          try
          {
            RenameFile( value );
          }
          catch
          {
            // A failed rename leaves name unchanged and raises no notification. The failure has
            // already been reported through OnRenameFailed.
            return;
          }
        }


        name = value;
        NotifyPropertyChanged( "Name" );
      }
    }

    private string fullName = string.Empty;
    public string FullName
    {
      get
      {
        return fullName;
      }
      set
      {
        if ( fullName == value )
          return;

        fullName = value;
        NotifyPropertyChanged( "FullName" );
      }
    }

    private string parent = string.Empty;
    public string Parent
    {
      get
      {
        // Reads always derive the folder from FullName. The value given to the setter is kept in
        // parent only to decide whether to raise the notification.
        return GetParentDir( FullName );
      }
      set
      {
        if ( parent == value )
          return;

        parent = value;
        NotifyPropertyChanged( "Parent" );
      }
    }

    private DateTime lastWriteTime = DateTime.Now;
    public DateTime LastWriteTime
    {
      get
      {
        return lastWriteTime;
      }
      set
      {
        if ( lastWriteTime == value )
          return;
        lastWriteTime = value;
        NotifyPropertyChanged( "LastWriteTime" );
      }
    }

    private long length = long.MinValue;
    public long Length
    {
      get
      {
        return length;
      }
      set
      {
        if ( length == value )
          return;

        length = value;
        NotifyPropertyChanged( "Length" );
      }
    }

    private bool isLocal = false;
    public bool IsLocal
    {
      get
      {
        return isLocal;
      }
      set
      {
        if ( isLocal == value )
          return;

        isLocal = value;
        NotifyPropertyChanged( "IsLocal" );
      }
    }

    private bool isEditActive = false;
    public bool IsEditActive
    {
      get
      {
        return isEditActive;
      }
      set
      {
        if ( isEditActive == value )
          return;

        isEditActive = value;
        NotifyPropertyChanged( "IsEditActive" );
      }
    }

    private double progress = 0;
    public double Progress
    {
      get { return progress; }
      set
      {
        if ( progress == value )
          return;
        progress = value;
        NotifyPropertyChanged( "Progress" );
      }
    }

    /// <summary>
    /// Filled in by FileManager.Copy during a copy and reset to 0 when the file completes, fails or
    /// is canceled.
    /// </summary>
    double bytesRead = 0;
    public double BytesRead
    {
      get { return bytesRead; }
      set
      {
        if ( bytesRead == value )
          return;
        bytesRead = value;
        NotifyPropertyChanged( "BytesRead" );
      }
    }

    double totalBytes = 0;
    public double TotalBytes
    {
      get { return totalBytes; }
      set
      {
        if ( totalBytes == value )
          return;

        totalBytes = value;
        NotifyPropertyChanged( "TotalBytes" );
      }
    }
    #endregion

    public FileSystemEntry()
    {
    }

    /// <summary>
    /// Examples: C:\Music\a.mp3 gives C:\Music, and C:\a.mp3 gives C:\ because the root keeps its
    /// backslash. A name with no backslash, such as a.mp3, or one whose last backslash sits at
    /// index 0 or 1, gives an empty string. Only backslashes count as separators.
    /// </summary>
    public string GetParentDir( string path )
    {
      int pathLength = path.Length;

      if ( !string.IsNullOrEmpty( path ) )
      {
        int indexOfBslash = path.LastIndexOf( "\\" );

        // a root keeps its backslash: "C:" alone is drive-relative
        if ( indexOfBslash == 2 && path[1] == ':' )
        {
          return path.Substring( 0, 3 );
        }
        if ( indexOfBslash > 1 )
        {
          return path.Substring( 0, indexOfBslash );
        }
        path = "";
      }
      return path;
    }

    /// <summary>
    /// Moves the item to newName in the same folder, using Directory.Move for directories and
    /// File.Move for files. On success, OnRenameComplete fires with the new path before FullName is
    /// updated to it. Any failure raises OnRenameFailed with the old path and the message, then
    /// throws a plain Exception, which the Name setter relies on to keep the old name.
    /// </summary>
    public void RenameFile( string newName )
    {
      try
      {
        string dir = GetParentDir( FullName );
        string fullpath = Path.Combine( dir, newName );
        if ( Typ == FileSystemEntryType.Dir )
          Directory.Move( FullName, fullpath );
        else
          File.Move( FullName, fullpath );
        if ( OnRenameComplete != null )
          OnRenameComplete( fullpath, new EventArgs() );
        FullName = fullpath;
      }
      catch ( IOException ex )
      {
        if ( OnRenameFailed != null )
          OnRenameFailed( FullName, new ExceptionEventArgs( ex.Message ) );
        throw new Exception();
      }
      catch ( Exception ex )
      {
        if ( OnRenameFailed != null )
          OnRenameFailed( FullName, new ExceptionEventArgs( ex.Message ) );
        throw new Exception();
      }
    }

    #region PropertyChanged Handler

    public event PropertyChangedEventHandler PropertyChanged;
    private void NotifyPropertyChanged( String propertyName )
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if ( handler != null )
        handler( this, new PropertyChangedEventArgs( propertyName ) );
    }

    #endregion

    #region IComparable

    /// <summary>
    /// Directories sort before files, and entries of the same type compare by FullName using
    /// string.CompareTo, which is culture-sensitive. A null argument returns 1, so null sorts
    /// first. Any other type throws ArgumentException.
    /// </summary>
    public int CompareTo( object obj )
    {
      if ( obj == null )
        return 1;

      FileSystemEntry otherFileSystemEntry = obj as FileSystemEntry;
      if ( otherFileSystemEntry != null )
      {
        if ( Typ == otherFileSystemEntry.Typ )
          return FullName.CompareTo( otherFileSystemEntry.FullName );
        else
        {
          if ( Typ == FileSystemEntryType.Dir )
            return -1;
          else
            return 1;
        }
      }
      else
        throw new ArgumentException( "Object is not a FileSystemEntry" );
    }
    #endregion
  }
}
