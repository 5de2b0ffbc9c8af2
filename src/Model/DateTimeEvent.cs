/*
 * Pairs a makro with one exact date and time. ToString joins the makro's name, the date and the
 * time with slashes.
 */
using System;

namespace iSMP3Configurator.Model
{
    public class DateTimeEvent
    {
        public DateTime EvtDate { get; set; }
        public Makro MakroCmd { get; set; }

        public DateTimeEvent(DateTime evtDate, Makro makroCmd)
        {
            EvtDate = evtDate;
            MakroCmd = makroCmd;
        }

        public override string ToString()
        {
            // The date and the time are written without separators, and the time uses the 24-hour
            // clock.
            return MakroCmd.InternalName + "/" + EvtDate.ToString("yyyyMMdd") + "/" + EvtDate.ToString("HHmmss");
        }
    }
}
