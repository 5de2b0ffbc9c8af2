/*
 * Names the file service directories; only Data is listed.
 */
namespace iSMP3Configurator.Helper.Transfer
{
  public enum FileServiceDirectoryID
  {
    Data
  }
}
