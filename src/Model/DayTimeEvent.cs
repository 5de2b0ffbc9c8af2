/*
 * Pairs a makro with a day of the week and a time. Only the hours, minutes and seconds of EvtTime
 * are used when the event is rendered.
 */
using System;
using System.Collections.Generic;

namespace iSMP3Configurator.Model
{
    public class DayTimeEvent
    {
        public DayOfWeek EvtDay { get; set; }
        public DateTime EvtTime { get; set; }
        public Makro MakroCmd { get; set; }

        public DayTimeEvent(DayOfWeek evtDay, DateTime evtTime, Makro makroCmd)
        {
            EvtDay = evtDay;
            EvtTime = evtTime;
            MakroCmd = makroCmd;
        }

        public override string ToString()
        {
            // Remove(3) keeps the first three letters of the English day name, so Monday at
            // 07:30:00 becomes "name/MON/073000".
            return MakroCmd.InternalName + "/" + EvtDay.ToString().Remove(3).ToUpper() + "/" + EvtTime.ToString("HHmmss");
        }
    }
}
