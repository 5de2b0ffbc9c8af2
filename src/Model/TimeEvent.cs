/*
 * Pairs a time with a Makro and renders it as InternalName/HHmmss; for example, 14:05:09 gives
 * name/140509, and the date and fractions of a second are dropped.
 */
using System;

namespace iSMP3Configurator.Model
{
    public class TimeEvent
    {
        public DateTime EvtTime { get; set; }
        public Makro MakroCmd { get; set; }

        public TimeEvent(DateTime evtTime, Makro makroCmd)
        {
            this.EvtTime = evtTime;
            this.MakroCmd = makroCmd;
        }

        public override string ToString()
        {
            return MakroCmd.InternalName + "/" + EvtTime.ToString("HHmmss");
        }
    }
}
