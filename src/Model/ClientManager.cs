/*
 * Keeps an observable list of players, each built as a TCPMP3Player, and subscribes to each
 * player's receive, write, connect and disconnect events as it is added. Those events are raised
 * again as the manager's own events. Data and write events are rebuilt with the manager as sender,
 * while connect and disconnect pass the player through as sender. A single IsConnected flag
 * follows whichever player reported last.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;
using System.Windows;
using iSMP3Configurator.TCP;
using DataReadEventArgs = iSMP3Configurator.TCP.DataReadEventArgs;
using DataWrittenEventArgs = iSMP3Configurator.TCP.DataWrittenEventArgs;
using ExceptionEventArgs = iSMP3Configurator.TCP.ExceptionEventArgs;

namespace iSMP3Configurator.Model
{
    public class ClientManager
    {
        public event EventHandler<DataReadEventArgs> DataRead; 
        public event EventHandler<DataWrittenEventArgs> DataWritten;
        public   event EventHandler OnConnect;
        public   event EventHandler OnDisconnect;
        public   event EventHandler<ExceptionEventArgs> OnClientConnectException;
        public   event EventHandler<ExceptionEventArgs> OnClientReadException;
        public   event EventHandler<ExceptionEventArgs> OnClientWriteException;

        public ObservableCollection<IPlayer> Clients { get; set; }
        /// <summary>
        /// Shared by all players, so with two players, one connecting and then the other
        /// disconnecting leaves this false.
        /// </summary>
        public bool IsConnected { get; private set; }

        public ClientManager()
        {
            Clients = new ObservableCollection<IPlayer>();
        }

        /// <summary>
        /// The four handlers are attached before the player is added to Clients, so no event raised
        /// after the add is missed.
        /// </summary>
        public void AddClient(string ip, int port)
        {
            
            var mp3Client = new TCPMP3Player(ip, port);
            
            mp3Client.OnDataReceived += client_DataRead;
            mp3Client.OnDataWritten += client_DataWritten;
            mp3Client.OnConnect += client_Connected;
            mp3Client.OnDisconnect += client_Disconnect;

            Clients.Add(mp3Client);
        }
        public void AddClient(string ip, int port,string name)
        {

            var mp3Client = new TCPMP3Player(ip, port);
            mp3Client.Name = name;
            mp3Client.OnDataReceived += client_DataRead;
            mp3Client.OnDataWritten += client_DataWritten;
            mp3Client.OnConnect += client_Connected;
            mp3Client.OnDisconnect += client_Disconnect;
           
            Clients.Add(mp3Client);
        }
        /// <summary>
        /// Every branch of the switch, including the default, builds a TCPMP3Player from ip and
        /// port, so Mode does not change the type created.
        /// </summary>
        public void AddClient(string ip, int port,string name,ConnectionsMode Mode)
        {
            IPlayer mp3Client;
            switch (Mode)
            {
                case ConnectionsMode.RS232: mp3Client = new TCPMP3Player(ip, port);
                    break;
                case ConnectionsMode.TCP: mp3Client = new TCPMP3Player(ip, port);
                    break;
                default:
                    mp3Client = new TCPMP3Player(ip, port);
                    break;
            }
            
            mp3Client.Name = name;
            mp3Client.OnDataReceived += client_DataRead;
            mp3Client.OnDataWritten += client_DataWritten;
            mp3Client.OnConnect += client_Connected;
            mp3Client.OnDisconnect += client_Disconnect;
            Clients.Add(mp3Client);
        }


        /// <summary>
        /// Wraps the same Guid in a new args object so listeners can match the completion to the
        /// write that produced it.
        /// </summary>
        void client_DataWritten(object sender, DataWrittenEventArgs e)
        {
            Debug.WriteLine("**** Data Written ****");
            if (DataWritten!= null)
                DataWritten(this,new DataWrittenEventArgs( e.Guid));
        }


        /// <summary>
        /// Disconnects and disposes the player before removing it, so the collection's listeners
        /// see a player that is already closed.
        /// </summary>
        public  void RemoveClient(TCPMP3Player client)
        {
            client.Disconnect(false);
            client.Dispose();
            Clients.Remove(client);
        }
        void client_DataRead(object sender, DataReadEventArgs e)
        {
            // ASCII decoding turns any byte above 127 into '?', so this log line can differ from
            // the raw bytes forwarded below.
            Debug.WriteLine("**** " + Encoding.ASCII.GetString(e.Data) + " ****");
            if (DataRead != null) DataRead(this, new DataReadEventArgs(e.Data, e.IP));
        }


        /// <summary>
        /// Handlers run before the flag is set, so during OnConnect IsConnected still holds its
        /// previous value.
        /// </summary>
        private void client_Connected(object sender, EventArgs e)
        {
            if (OnConnect != null)
                OnConnect(sender, e);
            IsConnected = true;
        }
        private void client_Disconnect(object sender, EventArgs e)
        {
            if (OnDisconnect != null)
                OnDisconnect(sender,e);
            IsConnected = false;
        }
        

    }
}
