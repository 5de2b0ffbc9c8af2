/*
 * Carries one chunk of received bytes and an address string, both fixed when the object is
 * created.
 */
using System;

namespace iSMP3Configurator.TCP
{
    public class DataReadEventArgs : EventArgs
    {
        public byte[] Data { get; private set; }
        public string IP { get; private set; }

        public DataReadEventArgs(byte[] data, string ip)
        {
            Data = data;
            IP = ip;
        }

    }
}
