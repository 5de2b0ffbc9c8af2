/*
 * Carries the Guid that identifies a completed write so listeners can match it to the write.
 */
using System;

namespace iSMP3Configurator.TCP
{
    public class DataWrittenEventArgs : EventArgs
    {
        public DataWrittenEventArgs(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; private set; }
    }
}
