/*
 * Defines a remote-controllable player: a settable name, Connect and WriteData calls, and events
 * for connecting, disconnecting and data read or written.
 */
using System;
using iSMP3Configurator.TCP;

namespace iSMP3Configurator.Model
{
    /// <summary>
    /// A player that can be remote-controlled
    /// </summary>
    public interface IPlayer
    {
        string Name { get; set; }

        event EventHandler<DataReadEventArgs> OnDataReceived;

        event EventHandler<DataWrittenEventArgs> OnDataWritten;

        event EventHandler OnConnect;

        event EventHandler OnDisconnect;

        void WriteData(string msg);

        void Connect();
    }
}
