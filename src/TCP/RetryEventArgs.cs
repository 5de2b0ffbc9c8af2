/*
 * Carries the client's current retry count to OnRetry subscribers.
 */
using System;

namespace iSMP3Configurator.TCP
{
    public class RetryEventArgs : EventArgs
    {
        public RetryEventArgs(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

}
