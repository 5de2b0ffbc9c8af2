/*
 * Pairs an entry with the name it should be renamed to, so both travel together as one value.
 * Nothing here performs the rename or checks the name.
 */
namespace iSMP3Configurator.Model.FileTransfer
{
  public class RenameFileSystemEntry
  {
    private FileSystemEntry fileToRename;
    public FileSystemEntry FileToRename
    {
      get { return fileToRename; }
      set { fileToRename = value; }
    }
    private string newName;
    public string NewName
    {
      get { return newName; }
      set { newName = value; }
    }

    public RenameFileSystemEntry( FileSystemEntry filetorename, string name )
    {
      this.FileToRename = filetorename;
      this.NewName = name;
    }

  }
}
