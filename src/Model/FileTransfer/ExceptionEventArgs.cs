/*
 * Event arguments that carry one string, set in the constructor and read-only afterward.
 */
using System;

namespace iSMP3Configurator.Model.FileTransfer
{
    //Class for custmozed EventArgs
    public class ExceptionEventArgs : EventArgs
    {
        public string Data { get; private set; }
        public ExceptionEventArgs(string data)
        {
            Data = data;
        }
    }
}
