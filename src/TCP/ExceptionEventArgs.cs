/*
 * Wraps an exception caught by the client so that events can pass it on to listeners.
 */
using System;

namespace iSMP3Configurator.TCP
{
    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception ex)
        {
            Exception = ex;
        }
        public Exception Exception { get; private set; }
      
    }
}
