/*
 * Wraps a TCP client as a bindable player that talks to a device over a text line protocol. The
 * constructor copies the address, builds the client, subscribes to its events and starts
 * connecting right away. Client callbacks set IsConnected, AllowReconnect and Retries, raise
 * PropertyChanged for each change, and pass the client's events on with this player as the sender.
 * WriteData sends ASCII lines, and Disconnect, Reconnect and Dispose end or restart the link.
 * After Dispose the client reference is null, so Connect, WriteData and Disconnect do nothing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using iSMP3Configurator.TCP;

namespace iSMP3Configurator.Model
{
    public class TCPMP3Player : IPlayer, INotifyPropertyChanged, IDisposable
    {


        private string name;
        private string ipOrHost;
        /// <summary>
        /// Each setter returns early on an equal value, so PropertyChanged is raised only on a real
        /// change.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                if (value == name) return;
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public string IpOrHost
        {
            get { return ipOrHost; }
            set
            {
                if (value == ipOrHost) return;
                ipOrHost = value;
                NotifyPropertyChanged("IpOrHost");
            }
        }

        private int port;

        public int Port
        {
            get { return port; }
            set
            {
                if (value == port) return;
                port = value;
                NotifyPropertyChanged("Port");
            }
        }
        private Client MP3Client;
        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DataReadEventArgs> OnDataReceived;

        public event EventHandler<DataWrittenEventArgs> OnDataWritten;

        public event EventHandler OnConnect;

        public event EventHandler OnDisconnect;

        public event EventHandler<ExceptionEventArgs> OnClientConnectException;

        public event EventHandler<ExceptionEventArgs> OnClientReadException;

        public event EventHandler<ExceptionEventArgs> OnClientWriteException;

        private bool isConnected;

        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                if (value == isConnected) return;
                isConnected = value;
                NotifyPropertyChanged("IsConnected");
            }
        }

        /// <summary>
        /// AllowReconnect is only a flag here: errors and disconnects set it to true, and connects
        /// set it to false.
        /// </summary>
        private int retries = 0;
        private bool allowReconnect = false;

        public int Retries
        {
            get { return retries; }
            set
            {
                if (value == retries) return;
                retries = value;
                NotifyPropertyChanged("Retries");
            }
        }

        public bool AllowReconnect
        {
            get { return allowReconnect; }
            set
            {
                if (value == allowReconnect) return;
                allowReconnect = value;
                NotifyPropertyChanged("AllowReconnect");
            }
        }

        private int BufferLength = 4096;
        public TCPMP3Player(string Ip, int port)
        {
            IpOrHost = Ip;
            Port = port;

            // Handlers are attached before Connect is called, so events raised by the first
            // attempt reach this player.
            MP3Client = new Client(IpOrHost, Port, BufferLength);
            MP3Client.Connected += MP3Client_Connected;
            MP3Client.Disconnected += MP3Client_Disconnected;
            MP3Client.OnDataWritten += MP3Client_DataWritten;
            MP3Client.OnRetry += MP3Client_OnRetry;
            MP3Client.OnDataRead += MP3Client_DataRead;
            MP3Client.ClientConnectException += MP3Client_ClientConnectException;
            MP3Client.ClientReadException += MP3Client_ClientReadException;
            MP3Client.ClientWriteException += MP3Client_ClientWriteException;
            AllowReconnect = false;
            MP3Client.Connect();
            disposed = false;
        }

        private void MP3Client_OnRetry(object sender, RetryEventArgs e)
        {
            // Mirrors the client's retry count so bound views can show it through PropertyChanged.
            Retries = e.Count;
        }

        public void Connect()
        {
            if (MP3Client != null)
            {
                AllowReconnect = false;
                MP3Client.Connect();
            }
        }

        /// <summary>
        /// The message must not be null, since EndsWith is called on it.
        /// </summary>
        public void WriteData(string msg)
        {
            if (MP3Client == null) return;
            // Each message becomes one line: "PLAY" goes out as "PLAY\r\n", and "PLAY\r\n" is sent
            // unchanged. ASCII encoding turns characters outside ASCII into '?'.
            if (!msg.EndsWith("\r\n")) msg += "\r\n";
            MP3Client.Write(msg, Encoding.ASCII);
        }

        public void Disconnect(bool reuseSocket)
        {
            if (MP3Client == null) return;
            // IsConnected drops to false before the close, so a Disconnected event raised during
            // the close finds it already false.
            IsConnected = false;
            MP3Client.CloseConnection(reuseSocket);
            if (reuseSocket)
                return; // Reconnect connects this client again: its handlers stay
            // A full disconnect detaches the handlers, so later events from this client no longer
            // reach this player.
            MP3Client.Connected -= MP3Client_Connected;
            MP3Client.Disconnected -= MP3Client_Disconnected;
            MP3Client.OnDataWritten -= MP3Client_DataWritten;
            MP3Client.OnDataRead -= MP3Client_DataRead;
            MP3Client.ClientConnectException -= MP3Client_ClientConnectException;
            MP3Client.ClientReadException -= MP3Client_ClientReadException;
            MP3Client.ClientWriteException -= MP3Client_ClientWriteException;
        }

        public void Reconnect()
        {
            AllowReconnect = false;
            // Disconnect(true) keeps the handlers attached, so the Connect that follows reports
            // through them again.
            Disconnect(true);
            Connect();
        }

        private void MP3Client_ClientWriteException(object sender, ExceptionEventArgs e)
        {
            // Read and write failures count as a lost link, so a caller watching AllowReconnect
            // can decide to call Reconnect.
            IsConnected = false;
            AllowReconnect = true;
            Debug.WriteLine("ClientWrite Exception" + e.Exception.Data);
            if (OnClientWriteException != null)
                OnClientWriteException(this, e);
        }

        private void MP3Client_ClientReadException(object sender, ExceptionEventArgs e)
        {
            IsConnected = false;
            AllowReconnect = true;
            Debug.WriteLine("ClientRead Exception: " + e.Exception.Data);
            if (OnClientReadException != null)
                OnClientReadException(this, e);
        }

        private void MP3Client_ClientConnectException(object sender, ExceptionEventArgs e)
        {
            Debug.WriteLine("ClientConnect Exception: " + e.Exception.Data);
            IsConnected = false;
            AllowReconnect = true;



            if (OnClientConnectException != null)
                OnClientConnectException(this, e);

        }

        private void MP3Client_DataRead(object sender, DataReadEventArgs e)
        {
            // New event args are built with this player as the sender, so subscribers never see
            // the underlying client.
            if (OnDataReceived != null) OnDataReceived(this, new DataReadEventArgs(e.Data, e.IP));
            Debug.WriteLine("ClientDataRead: " + e.Data);
        }

        private void MP3Client_DataWritten(object sender, DataWrittenEventArgs e)
        {
            if (OnDataWritten != null) OnDataWritten(this, new DataWrittenEventArgs(e.Guid));
            Debug.WriteLine("ClientDataWrite : " + e.Guid);
        }

        private void MP3Client_Disconnected(object sender, EventArgs e)
        {
            // OnDisconnect is raised before the flags change, so its handlers still read the old
            // IsConnected value.
            if (OnDisconnect != null) OnDisconnect(this, e);
            AllowReconnect = true;
            IsConnected = false;
        }

        private void MP3Client_Connected(object sender, EventArgs e)
        {
            // OnConnect handlers run while IsConnected still holds false, because the flag is set
            // only afterwards.
            if (OnConnect != null) OnConnect(this, e);
            AllowReconnect = false;
            IsConnected = true;
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        #endregion

        #region IDisposable
        private bool disposed;

        protected virtual void Dispose(bool disposing)
        {
            // A repeated Dispose call is a no-op.
            if (disposed)
                return;

            if (disposing)
            {
                if (MP3Client != null)
                    MP3Client.Dispose();
            }

            // Clearing the reference is what makes the public methods return early after disposal.
            MP3Client = null;

            disposed = true;
        }

        #endregion IDisposable

    }
}
