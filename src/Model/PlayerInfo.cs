/*
 * Holds the connection details for one player: a display name, an IP address or host name, a port,
 * and a ConnectionsMode value. The single constructor sets all four, and each stays changeable
 * through its property afterwards.
 */
namespace iSMP3Configurator.Model
{
    public class PlayerInfo
    {
        #region Fields

        private string name;
        private string ip;
        private int port;
        private ConnectionsMode mode;

        #endregion

        #region Properties
        
        /// <summary>
        /// The user readable name of the player
        /// </summary>
        public string Name { get { return name; } set { name = value; } }

        /// <summary>
        /// IP address or host name to connect to.
        /// </summary>
        public string IPorHost { get { return ip; } set { ip = value; } }

        public int Port { get { return port; } set { port = value; } }

        public ConnectionsMode Mode { get { return mode; } set { mode = value; } }

        #endregion

        #region Constructors

        public PlayerInfo(string name, string ip, int port, ConnectionsMode mode)
        {
            this.Name = name;
            // The parameter is named ip but lands in IPorHost, so a host name is equally accepted;
            // neither it nor the port is validated.
            this.IPorHost = ip;
            this.Port = port;
            this.Mode = mode;
        }
        #endregion
    }
}
