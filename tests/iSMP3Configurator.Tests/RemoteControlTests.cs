/*
 * Tests the remote-player path end to end against a loopback TcpListener that plays the device.
 * AddPlayerViewModel and TCPCommandsViewModel are built separately, yet a player added through one
 * shows up in the other's Clients. Commands then travel to the listener as lines, a reply travels
 * back into Messages, and removal closes the socket. Network effects are asynchronous, so they are
 * checked by polling with WaitFor.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using iSMP3Configurator.Model;
using iSMP3Configurator.ViewModel;
using Xunit;

namespace iSMP3Configurator.Tests
{
    [Collection("Messenger")]
    public class RemoteControlTests
    {
        /// <summary>
        /// Polls up to 100 times, 50 ms apart (about 5 seconds). It then asserts once more, so a
        /// timeout fails the test instead of passing silently.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void AddedPlayer_ConnectsTakesCommandsAndIsRemoved()
        {
            // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var tcp = new TCPCommandsViewModel();
            var add = new AddPlayerViewModel();
            try
            {
                add.Name = "Hall";
                add.IPorHost = "127.0.0.1";
                add.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
                add.AddPlayer.Execute(null);

                Assert.Single(tcp.Clients);
                var player = (TCPMP3Player)tcp.Clients[0];
                Assert.Equal("Hall", player.Name);
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    // Without a timeout, a missing command would block ReadLine forever.
                    peer.ReceiveTimeout = 5000;
                    var reader = new StreamReader(peer.GetStream(), Encoding.ASCII);
                    WaitFor(() => player.IsConnected);

                    tcp.PlayCommand.Execute(player);
                    // ReadLine returns only after a line break, so each command must arrive
                    // newline-terminated.
                    Assert.Equal("Play", reader.ReadLine());

                    tcp.SelectedMP3Player = player;
                    tcp.MessageToSend = "PlayTrack/3";
                    tcp.SendCommand.Execute(null);
                    Assert.Equal("PlayTrack/3", reader.ReadLine());

                    // No line break is sent. The reply is expected to appear in Messages as
                    // exactly "OK".
                    byte[] answer = Encoding.ASCII.GetBytes("OK");
                    peer.GetStream().Write(answer, 0, answer.Length);
                    WaitFor(() => tcp.Messages.Any());
                    Assert.Equal("OK", tcp.Messages[0].Message);
                    Assert.Equal("127.0.0.1", tcp.Messages[0].IpOrHostname);

                    tcp.RemoveClient.Execute(player);
                    Assert.Empty(tcp.Clients);
                    // A read returning 0 bytes means the player side closed the connection.
                    Assert.Equal(0, peer.GetStream().Read(new byte[16], 0, 16));
                }
            }
            finally
            {
                tcp.Cleanup();
                add.Cleanup();
                listener.Stop();
            }
        }

        [Fact]
        public void NamedPlayer_ReportsItsDisconnectToTheManager()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var manager = new ClientManager();
            object disconnected = null;
            manager.OnDisconnect += (sender, e) => disconnected = sender;
            try
            {
                manager.AddClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, "Hall");
                var player = (TCPMP3Player)manager.Clients[0];
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    // Leaving the using block closes the peer. The player must then detect this
                    // and raise OnDisconnect with itself as sender.
                    WaitFor(() => player.IsConnected);
                }
                WaitFor(() => disconnected == player);
            }
            finally
            {
                manager.RemoveClient((TCPMP3Player)manager.Clients[0]);
                listener.Stop();
            }
        }

        [Fact]
        public void AddPlayer_WithoutAddress_AddsNoClient()
        {
            var tcp = new TCPCommandsViewModel();
            var add = new AddPlayerViewModel();

            // An empty address must not create a client.
            add.IPorHost = "";
            add.AddPlayer.Execute(null);

            Assert.Empty(tcp.Clients);
            tcp.Cleanup();
        }
    }
}
