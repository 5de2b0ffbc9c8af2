/*
 * Wraps a TcpClient with asynchronous connect, read and write calls, reporting every outcome and
 * failure through events instead of return values or thrown exceptions. The host-name constructor
 * starts DNS resolution, and Connect blocks on a reset event until that finishes. A failed connect
 * is retried until three attempts have failed. A successful connect starts a read loop in which
 * each completed read copies its bytes, starts the next read on the same buffer and raises
 * OnDataRead. Each write is tagged with a Guid that Write returns and OnDataWritten echoes.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace iSMP3Configurator.TCP
{
    public class Client : IDisposable
    {
        #region Events

        /// <summary>
        /// Created only by the host-name constructor and stays null for the address constructors,
        /// so Connect waits only when a DNS lookup is pending.
        /// </summary>
        private readonly ManualResetEvent dnsGetHostAddressesResetEvent = null;
        public event EventHandler<RetryEventArgs> OnRetry;
        public event EventHandler Disconnected;
        public event EventHandler Connected;
        public event EventHandler<DataReadEventArgs> OnDataRead;
        public event EventHandler<DataWrittenEventArgs> OnDataWritten;
        public event EventHandler<ExceptionEventArgs> ClientConnectException;
        public event EventHandler<ExceptionEventArgs> ClientReadException; 
        public event EventHandler<ExceptionEventArgs> ClientWriteException; 
        public event EventHandler<ExceptionEventArgs> DnsGetHostAddressesException;
        #endregion

        /// <summary>
        /// Becomes Connected only after a successful EndConnect and its Connected handlers, and
        /// Closed on a failed attempt or CloseConnection.
        /// </summary>
        private ConnectionState ClientState;

        private bool _disposed;

        // We'll use a TCP client to connect to the server
        private readonly TcpClient client;
        private readonly int port;
        

        // Length of the buffer for reading data from the server
        private readonly int clientReadBufferLength;
        /// <summary>
        /// One read fills at most this many bytes, so a longer message reaches OnDataRead in
        /// several chunks.
        /// </summary>
        const int DefaultClientReadBufferLength = 4096;

        // Will eventually hold our IP address
        IPAddress[] addresses;

        // Number of connection retries
        int retries;

        /// <summary>
        /// Reassigned from client.GetStream() on each write and callback, and disposed in Dispose.
        /// </summary>
        private NetworkStream NetStream;


        /// <summary>
        /// The chained private constructor creates the TcpClient first, and addresses stays null
        /// until the DNS callback fills it on another thread.
        /// </summary>
        public Client(string hostNameOrAddress, int port, int clientReadBufferLength = DefaultClientReadBufferLength)
            : this(port, clientReadBufferLength)
        {
            ClientState = ConnectionState.Closed;
            // Asynchronous call to resolve host name
            dnsGetHostAddressesResetEvent = new ManualResetEvent(false);

            Dns.BeginGetHostAddresses(hostNameOrAddress, DnsGetHostAddressesCallback, null);


            _disposed = false;
        }

        public Client(IPAddress[] addresses, int port, int clientReadBufferLength = DefaultClientReadBufferLength)
            : this(port, clientReadBufferLength)
        {
            ClientState = ConnectionState.Closed;
            this.addresses = addresses;
            _disposed = false;
        }

        /// <summary>
        /// Wraps the single address in a one-element array so connect and retry code uses one path.
        /// </summary>
        public Client(IPAddress address, int port, int clientReadBufferLength = DefaultClientReadBufferLength)
            : this(new[] { address }, port, clientReadBufferLength)
        {
            ClientState = ConnectionState.Closed;
        }

        private Client(int port, int clientReadBufferLength)
        {
            client = new TcpClient();
            this.port = port;
            this.clientReadBufferLength = clientReadBufferLength;
        }

        /// <summary>
        /// Returns right after BeginConnect, and the outcome arrives later as Connected or
        /// ClientConnectException. The ManualResetEvent stays signalled once set, so only calls
        /// made before resolution finishes block. Calling this resets the retry count to zero and
        /// raises OnRetry with 0 before the first attempt.
        /// </summary>
        public void Connect()
        {
            if (dnsGetHostAddressesResetEvent != null)
                dnsGetHostAddressesResetEvent.WaitOne();


            retries = 0;
            if (OnRetry != null)
                OnRetry(this, new RetryEventArgs(retries));

            try
            {
                // Attempt to connect

               
                client.BeginConnect(addresses, port, ClientConnectCallback,
                    null);
                
            }
            catch (Exception ex)
            {
                Debug.WriteLine("***********" + ex.Data + "***********");
                if (ClientConnectException != null)
                    ClientConnectException(this, new ExceptionEventArgs(ex));
            }
        }

        /// <summary>
        /// client.Client is the underlying Socket. With retry true it is disconnected but kept for
        /// reuse. With false it is also disposed. Either way the state becomes Closed.
        /// </summary>
        public void CloseConnection(bool retry)
        {
            if (client.Client.Connected)
                client.Client.Disconnect(retry);
            if (!retry)
                client.Client.Dispose();
            ClientState = ConnectionState.Closed;
        }

        public Guid Write(string value, Encoding encoding)
        {
            var buffer = encoding.GetBytes(value);
            return Write(buffer);
        }

        /// <summary>
        /// The Guid is created first and returned even when BeginWrite throws, for example when
        /// GetStream finds no connection. In that case ClientWriteException is raised and no
        /// OnDataWritten will carry that Guid.
        /// </summary>
        public Guid Write(byte[] buffer)
        {
            var guid = Guid.NewGuid();
            try
            {
                NetStream = client.GetStream();
                NetStream.BeginWrite(buffer, 0, buffer.Length, ClientWriteCallback, guid);
            }

            catch (Exception ex)
            {
                if (ClientWriteException != null)
                    ClientWriteException(this, new ExceptionEventArgs(ex));
            }
            return guid;
        }

        private void DnsGetHostAddressesCallback(IAsyncResult asyncResult)
        {
            try
            {
                addresses = Dns.EndGetHostAddresses(asyncResult);
            }
            catch (Exception ex)
            {
                if (DnsGetHostAddressesException != null)
                    DnsGetHostAddressesException(this, new ExceptionEventArgs(ex));
            }
            finally
            {
                // In finally so the blocked Connect resumes whether resolution succeeded or
                // failed. On failure addresses keeps its earlier value.
                dnsGetHostAddressesResetEvent.Set();
            }
        }

        private void ClientConnectCallback(IAsyncResult asyncResult)
        {
            // End the BeginConnect, this line (as with all End* methods)
            // will throw exceptions if any occurred during connection
            // Therefore this method  must run inside a try/catch!
            try
            {

                client.EndConnect(asyncResult);
                // Fire a Connected event
                if (Connected != null)
                    Connected(this, new EventArgs());

                // Set after the Connected handlers return, so those handlers still see the earlier
                // state.
                ClientState = ConnectionState.Connected;
            }
            catch (Exception ex)
            {
                ClientState = ConnectionState.Closed;

                // Trace: the first failure makes retries 1 and the second makes it 2, each
                // starting a new attempt. The third makes it 3, which raises
                // ClientConnectException instead, so three attempts are made in all.
                retries++;
                if (retries < 3)
                {
                    client.BeginConnect(addresses, port, ClientConnectCallback,
                    null);
                }
                else
                {
                    if (ClientConnectException != null)
                        ClientConnectException(this, new ExceptionEventArgs(ex));
                }

                // Raised after every failed attempt, including the last one, with counts 1, 2 and
                // 3.
                if (OnRetry != null)
                    OnRetry(this, new RetryEventArgs(retries));
                return;
            }

            // Starts the read loop, which continues in ClientReadCallback, only after a successful
            // connect.
            try
            {
                NetStream = client.GetStream();
                // Create an extra holder for the asynchronous read
                var buffer = new byte[clientReadBufferLength];
                // Start a read
                // Trade buffer for asyncResult.AsyncState, this is how we'll identify our buffer on ClientReadCallback
                NetStream.BeginRead(buffer, 0, buffer.Length, ClientReadCallback,
                    buffer);
            }
            catch (Exception ex)
            {
                if (ClientReadException != null)
                    ClientReadException(this, new ExceptionEventArgs(ex));
            }
        }

        private void ClientReadCallback(IAsyncResult asyncResult)
        {

            try
            {
                NetStream = client.GetStream();
                // Get the amount of bytes available for read
                var bytesRead = NetStream.EndRead(asyncResult);

                // If the connection has been closed - normaly this should throw an exception,
                // however under some circumstances it just reads 0 bytes

                if (bytesRead == 0)
                {
                    // Fire a Disconnected event
                    if (Disconnected != null)
                        Disconnected(this, new EventArgs());
                    // Returning without a new BeginRead ends the read loop for this connection.
                    return;
                }

                // Get our buffer from IAsyncResult
                var buffer = asyncResult.AsyncState as byte[];
                // The buffer comes back through AsyncState. Copying exactly bytesRead bytes gives
                // subscribers an array the next read cannot overwrite; for example, 10 bytes read
                // into a 4096-byte buffer give a 10-byte copy.
                if (buffer != null)
                {
                    // Copy from our buffer to a new one thats had the right length
                    var copy = new byte[bytesRead];
                    Buffer.BlockCopy(buffer, 0, copy, 0, bytesRead);

                    // The next read starts before OnDataRead is raised, so another callback can
                    // run while handlers are still working. An exception anywhere here skips the
                    // re-arm and stops the loop.
                    NetStream.BeginRead(buffer, 0, buffer.Length, ClientReadCallback,
                        buffer);
                    // Fire a DataRead event

                    if (OnDataRead != null)
                        OnDataRead(this, new DataReadEventArgs(copy, addresses[0].ToString()));

                }
            }
            catch (Exception ex)
            {
                if (ClientReadException != null)
                    ClientReadException(this, new ExceptionEventArgs(ex));
            }

        }

        private void ClientWriteCallback(IAsyncResult asyncResult)
        {
            try
            {
                NetStream = client.GetStream();
                NetStream.EndWrite(asyncResult);
                // AsyncState is the Guid that Write passed to BeginWrite and returned to its
                // caller.
                var guid = (Guid)asyncResult.AsyncState;
                if (OnDataWritten != null)
                    OnDataWritten(this, new DataWrittenEventArgs(guid));
            }
            catch (Exception ex)
            {
                if (ClientWriteException != null)
                    ClientWriteException(this, new ExceptionEventArgs(ex));
            }
        }
        #region IDisposable Implementation and Friends

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// _disposed makes a second call do nothing. CloseConnection(false) disposes the socket
        /// before the stream and the reset event are released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    CloseConnection(false);
                    if (NetStream != null)
                        NetStream.Dispose();
                    if (dnsGetHostAddressesResetEvent != null)
                        dnsGetHostAddressesResetEvent.Dispose();
                }
                NetStream = null;
                _disposed = true;
            }
        }
        #endregion Other
    }
}
