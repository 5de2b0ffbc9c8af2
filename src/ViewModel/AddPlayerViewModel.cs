/*
 * Backs the add-player dialog with a name, a host or IP address and a port, which start as empty
 * strings and 23. Each setter raises a change notification only when the value differs. The add
 * command sends the entered data as a TCP PlayerInfo through the default messenger and waits for
 * the recipient's callback. The dialog is closed only by sending a ConfirmShutdown notification,
 * either from the close command or from that callback.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using iSMP3Configurator.Messaging;
using iSMP3Configurator.Model;

namespace iSMP3Configurator.ViewModel
{
  /// <summary>
  /// This class contains properties that the add-player dialog can data bind to.
  /// </summary>
  public class AddPlayerViewModel : ViewModelBase
  {

    #region Properties

    public string Name
    {
      get { return this.name; }
      set
      {
        if (this.name == value)
        { return; }

        this.name = value;
        RaisePropertyChanged(NamePropertyName);
      }
    }
    private string name = "";
    public const string NamePropertyName = "Name";

    public string IPorHost
    {
      get { return this.ipOrHost; }
      set
      {
        if (this.ipOrHost == value)
        { return; }

        this.ipOrHost = value;
        RaisePropertyChanged(IPorHostPropertyName);
      }
    }
    private string ipOrHost = "";
    public const string IPorHostPropertyName = "IPorHost";

    public int Port
    {
      get { return this.port; }
      set
      {
        if (this.port == value)
        { return; }

        this.port = value;
        RaisePropertyChanged(PortPropertyName);
      }
    }
    /// <summary>
    /// No range check is made, so zero or negative ports are passed on unchanged.
    /// </summary>
    private int port = 23;
    public const string PortPropertyName = "Port";
    #endregion

    #region Commands
    public RelayCommand AddPlayer { get; private set; }
    public RelayCommand CloseView { get; private set; }
    #endregion

    /// <summary>
    /// Initializes a new instance of the AddPlayerViewModel class.
    /// </summary>
    public AddPlayerViewModel()
    {
      // In the designer the commands are never created and stay null.
      if (!IsInDesignMode)
      {
        AddCommands();
      }
    }

    private void AddCommands()
    {
      AddPlayer = new RelayCommand(() =>
      {
        // An empty or null host sends nothing and leaves the dialog open; an empty name is
        // accepted.
        if (!string.IsNullOrEmpty(this.IPorHost))
        {
          SendAddPlayer(new PlayerInfo(this.Name, this.IPorHost, this.Port, ConnectionsMode.TCP));
        }
      });

      CloseView = new RelayCommand(() =>
        {
          CloseAddPlayerView();
        });
    }

    private void SendAddPlayer(PlayerInfo player)
    {
      NotificationMessageAction<PlayerInfo> message = new NotificationMessageAction<PlayerInfo>(player, Notifications.AddPlayer, (callbackMessage) =>
        {
          // A null reply keeps the dialog open; if no recipient is registered the callback never
          // runs and the dialog also stays open.
          if (callbackMessage != null)
            CloseAddPlayerView();
        }
        );

      Messenger.Default.Send<NotificationMessageAction<PlayerInfo>>(message);
    }

    private void CloseAddPlayerView()
    {
      Messenger.Default.Send<NotificationMessage>(new NotificationMessage(Notifications.ConfirmShutdown));
    }
  }
}
