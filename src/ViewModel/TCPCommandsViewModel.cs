/*
 * Backs a view that manages a list of networked MP3 players over TCP, sends them text commands and
 * logs what they send back. A ClientManager created in the constructor owns the player list and
 * raises the read, write, connect and disconnect events handled here. Clients reads through to
 * that list. Commands write fixed words, or the free text in MessageToSend, to a player. New
 * players arrive through an AddPlayer messenger notification. SelectedPlayerConnected mirrors only
 * SelectedMP3Player's connection state. Cleanup disposes players and unregisters from messaging.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using iSMP3Configurator.Messaging;
using iSMP3Configurator.Model;
using iSMP3Configurator.TCP;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace iSMP3Configurator.ViewModel
{
    public class TCPCommandsViewModel : ViewModelBase
    {
        #region Members

        public const string MessageToSendPropertyName = "MessageToSend";
        public const string MessagesPropertyName = "Messages";
        public const string ClientsPropertyName = "Clients";
        public const string SelectedMP3PlayerPropertyName = "SelectedMP3Player";
        public const string SelectedPlayerConnectedPropertyName = "SelectedPlayerConnected";
        public const string IPAddressPropertyName = "IPAddress";
        public const string PortPropertyName = "Port";
        public const string IsSendingTextPropertyName = "IsSendingText";
        public const string AllMp3PlayerCommandsPropertyName = "AllMp3PlayerCommands";
        public const string SelectedCommandPropertyName = "SelectedCommand";

        string messagetosend = "";
        TCPMP3Player selectedMP3Player;
        bool PauseFlag = false;
        ObservableCollection<TCPMessage> messages = new ObservableCollection<TCPMessage>();

        /// <summary>
        /// Stays null until the Clients getter copies the manager's list into it; the manager's
        /// list is the one that counts.
        /// </summary>
        ObservableCollection<IPlayer> clients = null;
        bool selectedPlayerConnected = false;
        string ipaddress = "";
        int port = 23;
        ClientManager Manager;
        bool isSendingText = false;
        /// <summary>
        /// Filled only outside design mode, so it stays null in the designer.
        /// </summary>
        ObservableCollection<Command> allMp3PlayerCommands = null;
        Command selectedCommand = null;

        

        public string MessageToSend
        {
            get
            {
                return messagetosend;
            }

            set
            {
                if (messagetosend == value)
                {
                    return;
                }

                messagetosend = value;
                RaisePropertyChanged(MessageToSendPropertyName);
            }
        }

        
        public ObservableCollection<TCPMessage> Messages
        {
            get
            {
                return messages;
            }

            set
            {
                if (messages == value)
                {
                    return;
                }

                messages = value;
                RaisePropertyChanged(MessagesPropertyName);
            }
        }

        public ObservableCollection<IPlayer> Clients
        {
            get
            {
                // Whenever a manager exists, each read replaces the cached field with the
                // manager's current collection, so the view binds to the list the manager adds to
                // and removes from.
                if (Manager != null)
                    clients = Manager.Clients;
                return clients;
            }

            set
            {
                if (clients == value)
                {
                    return;
                }

                // The new list is handed to the manager too, since otherwise the getter would
                // overwrite the field with the manager's old list on the next read.
                clients = value;
                if (Manager != null)
                    Manager.Clients = clients;
                RaisePropertyChanged(ClientsPropertyName);
            }
        }

        public TCPMP3Player SelectedMP3Player
        {
            get
            {
                return selectedMP3Player;
            }

            set
            {
                if (selectedMP3Player == value)
                {
                    return;
                }

                selectedMP3Player = value;
                RaisePropertyChanged(SelectedMP3PlayerPropertyName);
            }
        }

        public bool SelectedPlayerConnected
        {
            get
            {
                return selectedPlayerConnected;
            }

            set
            {
                if (selectedPlayerConnected == value)
                {
                    return;
                }

                selectedPlayerConnected = value;
                RaisePropertyChanged(SelectedPlayerConnectedPropertyName);
            }
        }

        public string IPAddress
        {
            get
            {
                return ipaddress;
            }

            set
            {
                if (ipaddress == value)
                {
                    return;
                }

                ipaddress = value;
                RaisePropertyChanged(IPAddressPropertyName);
            }
        }

        public int Port
        {
            get
            {
                return port;
            }

            set
            {
                if (port == value)
                {
                    return;
                }

                port = value;
                RaisePropertyChanged(PortPropertyName);
            }
        }

        public bool IsSendingText
        {
            get
            {
                return isSendingText;
            }

            set
            {
                if (isSendingText == value)
                {
                    return;
                }

                isSendingText = value;
                RaisePropertyChanged(IsSendingTextPropertyName);
            }
        }

        public ObservableCollection<Command> AllMp3PlayerCommands
        {
            get
            {
                return allMp3PlayerCommands;
            }

            set
            {
                if (allMp3PlayerCommands == value)
                {
                    return;
                }

                allMp3PlayerCommands = value;
                RaisePropertyChanged(AllMp3PlayerCommandsPropertyName);
            }
        }

        public Command SelectedCommand
        {
            get
            {
                return selectedCommand;
            }

            set
            {
                // Null is ignored, so once a command is chosen the binding cannot clear the
                // selection.
                if (selectedCommand == value || value == null)
                {
                    return;
                }

                selectedCommand = value;
                RaisePropertyChanged(SelectedCommandPropertyName);
            }
        }


        public RelayCommand SendCommand { get; private set; }
        public RelayCommand<IPlayer> PlayCommand { get; private set; }
        public RelayCommand<IPlayer> PauseCommand { get; private set; }
        public RelayCommand<IPlayer> StopCommand { get; private set; }
        public RelayCommand<IPlayer> PrevCommand { get; private set; }
        public RelayCommand<IPlayer> NextCommand { get; private set; }
        public RelayCommand<IPlayer> IncVolCommand { get; private set; }
        public RelayCommand<IPlayer> DecVolCommand { get; private set; }
        public RelayCommand AddClient { get; private set; }
        public RelayCommand<IPlayer> ConnectClient { get; private set; }
        public RelayCommand<IPlayer> RemoveClient { get; private set; }

        #endregion Members
        
        public TCPCommandsViewModel()
        {
            // Created first because the design-time seeding below adds straight to its Clients
            // list.
            Manager = new ClientManager();
            Manager.DataRead += Manager_DataRead;
            Manager.DataWritten += Manager_DataWritten;
            Manager.OnConnect += Manager_OnConnect;
            Manager.OnDisconnect += Manager_OnDisconnect;
            Messages = new ObservableCollection<TCPMessage>();
            SelectedPlayerConnected = false;

            AddCommands();

            if (IsInDesignMode)
            {
                // Designer sample data: three players and three log entries, so the view can be
                // laid out without a network.
                Manager.Clients.Add(new TCPMP3Player("127.0.0.1",23){Name="Test1"});
                Manager.Clients.Add(new TCPMP3Player("128.0.0.1",23){Name="Test2"});
                Manager.Clients.Add(new TCPMP3Player("129.0.0.1",23){Name="Test3"});

                Messages.Add(new TCPMessage("TestCommand1", "127.0.0.1", true));
                Messages.Add(new TCPMessage("TestCommand2", "127.0.0.1", false));
                Messages.Add(new TCPMessage("TestCommand3", "127.0.0.1", true));


            }
            else
            {
                // Code runs "for real"
                AllMp3PlayerCommands = Command.AllCommands().ToObservableCollection<Command>();
                // Registration happens only at run time, so the designer never reacts to AddPlayer
                // or ConnectPlayer notifications.
                RegisterMessages();
            }
        }

        private void Manager_OnDisconnect(object sender, EventArgs e)
        {
            IPlayer selected = sender as IPlayer;
            if (selected == null)
                return;
            // Both sides are IPlayer, so == compares references: the result is the sender itself
            // when it is in Clients, otherwise null.
            IPlayer player = Clients.FirstOrDefault(cl => cl == selected );
            // Only the selected player's state is mirrored; disconnects of other players change
            // nothing.
            if (player == SelectedMP3Player)
                SelectedPlayerConnected = false;
        }

        private void Manager_OnConnect(object sender, EventArgs e)
        {
            IPlayer selected = sender as IPlayer;
            if (selected == null)
                return;
            // Same lookup as in Manager_OnDisconnect; only a connect of the selected player sets
            // the flag to true.
            var player = Clients.FirstOrDefault(cl => cl == selected);
            if (player == SelectedMP3Player)
                SelectedPlayerConnected = true;
        }

        private void RegisterMessages()
        {
            // Register callback for when add player is pressed
            Messenger.Default.Register<NotificationMessageAction<PlayerInfo>>(this, (player) =>
            {
                // This is null when the sender is not a PlayerInfo; the callbacks below still run
                // and receive that null.
                PlayerInfo playerInfo = player.Sender as PlayerInfo;
                if (player.Notification == Notifications.AddPlayer)
                {
                    // A player is added only when the sender is a PlayerInfo, while the callback
                    // below runs either way.
                    if (playerInfo != null && Manager != null)
                    {
                        Manager.AddClient(playerInfo.IPorHost, playerInfo.Port, playerInfo.Name);
                    }
                    player.Execute(playerInfo);
                }
                if (player.Notification == Notifications.ConnectPlayer)
                {
                    // ConnectPlayer only answers the sender's callback; no connection is opened
                    // here.
                    player.Execute(playerInfo);
                }
            });
        }

        private void Manager_DataWritten(object sender, DataWrittenEventArgs e)
        {
            
        }

        private void Manager_DataRead(object sender, DataReadEventArgs e)
        {
            // CheckBeginInvokeOnUI runs the block at once when already on the UI thread and
            // otherwise queues it there, so the bound Messages collection is changed on the UI
            // thread; DispatcherHelper.Initialize must have been called beforehand.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // ASCII decoding turns any byte above 127 into a question mark.
                string data = Encoding.ASCII.GetString(e.Data);
                TCPMessage message = new TCPMessage(data, e.IP, true);
                // Inserting at index 0 keeps the newest message at the top of the log.
                Messages.Insert(0, message);
            });
        }

        private void AddCommands()
        {
            SendCommand = new RelayCommand(() =>
            {
                // Nothing is sent without a selected player, and a player that is not connected is
                // skipped without notice.
                if (SelectedMP3Player == null)
                    return;
                if (SelectedMP3Player.IsConnected)
                {
                    // The write goes through the entry in Clients that equals the selected player.
                    IPlayer RegisteredPlayer = Clients.FirstOrDefault(cl => cl == SelectedMP3Player);
                    RegisteredPlayer.WriteData(MessageToSend);
                }
            });

            // Each transport command writes one fixed word to the player passed as the command
            // parameter, so the binding must supply a player.
            PlayCommand = new RelayCommand<IPlayer>(pl =>
            {
                pl.WriteData("Play");
            });

            StopCommand = new RelayCommand<IPlayer>(pl =>
            {
                pl.WriteData("Stop");
            });

            PauseCommand = new RelayCommand<IPlayer>(pl =>
            {
                pl.WriteData("Pause");
            });

            NextCommand = new RelayCommand<IPlayer>(pl =>
            {
                pl.WriteData("Next");
            });

            PrevCommand = new RelayCommand<IPlayer>(pl =>
            {
                pl.WriteData("Prev");
            });

            IncVolCommand = new RelayCommand<IPlayer>(pl =>
            {
                pl.WriteData("IncVol");
            });

            DecVolCommand = new RelayCommand<IPlayer>(pl =>
            {
                pl.WriteData("DecVol");
            });

            AddClient = new RelayCommand(() =>
            {
                // Shows the add-player window modally; the player is added by the AddPlayer
                // handler in RegisterMessages, not by this command.
                AddPlayerView addPlayerView = new AddPlayerView();
                addPlayerView.ShowDialog();
            });

            RemoveClient = new RelayCommand<IPlayer>(pl =>
            {
                // Removing the selected player clears the connected flag directly;
                // SelectedMP3Player itself keeps its value.
                if (pl == SelectedMP3Player)
                    SelectedPlayerConnected = false;
                // The cast means the parameter must be a TCPMP3Player; any other IPlayer throws
                // InvalidCastException.
                Manager.RemoveClient((TCPMP3Player)pl);
            });

            ConnectClient = new RelayCommand<IPlayer>(selectedClient =>
            {
                // A null parameter does nothing; otherwise the matching entry in Clients is asked
                // to connect.
                if (selectedClient != null)
                {
                    IPlayer RegisteredPlayer = Clients.FirstOrDefault(cl => selectedClient == cl);
                    RegisteredPlayer.Connect();

                }
            });
         }

        public override void Cleanup()
        {
            foreach (IPlayer player in Clients)
            {
                // The exact type test skips subclasses of TCPMP3Player and other IPlayer
                // implementations, which are not disposed.
                if (typeof(TCPMP3Player) == player.GetType())
                    (player as TCPMP3Player).Dispose();
            }

            // ViewModelBase.Cleanup unregisters this instance from the messenger, undoing the
            // registration made in RegisterMessages.
            base.Cleanup();
        }
    }
}
