/*
 * Holds one set of FTP login values, a username, a password and an auto-start flag. The
 * constructor fills them in, and plain properties with no checks can change them later.
 */
namespace iSMP3Configurator.Model
{
  public class FTPSetting
  {
    private string username;
    public string Username
    {
      get { return username; }
      set { username = value; }
    }
    private string password;
    public string Password
    {
      get { return password; }
      set { password = value; }
    }
    private bool autostart;
    public bool AutoStart
    {
      get { return autostart; }
      set { autostart = value; }
    }

    public FTPSetting( string username, string password, bool autostart )
    {
      Username = username;
      Password = password;
      AutoStart = autostart;
    }
  }
}
