/*
 * Carries one message text with the IP address or hostname it belongs to and an IsReceiving flag,
 * all stored as given.
 */
namespace iSMP3Configurator.Model
{
    public class TCPMessage
    {
        public string Message { get; set; }
        public string IpOrHostname { get; set; }
        public bool IsReceiving { get; set; }
        
        public TCPMessage(string msg, string ip, bool receiving)
        {
            this.Message = msg;
            this.IpOrHostname = ip;
            this.IsReceiving = receiving;
        }
    }
}
