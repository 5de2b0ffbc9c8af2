/*
 * Holds Telnet settings: port, password, timeout and auto-start flag. SystemSettings builds these
 * and, in OpenPlain, edits them in place through the settable properties.
 */
using System;
namespace iSMP3Configurator.Model
{
    public class TelnetSetting
    {
        public int Port { get; set; }
        public String Password { get; set; }
        public int Timeout { get; set; }
        public Boolean AutoStart { get; set; }
        
        public TelnetSetting(int port, string password, int timeout, bool autostart)
        {
            this.Port = port;
            this.Password = password;
            this.Timeout = timeout;
            this.AutoStart = autostart;
        }
    }
}
