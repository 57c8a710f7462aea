using System;

namespace DevExpress.Maui.Scheduler.Internal {
    static class ReminderTextFormatter {
        static readonly (TimeSpan Unit, string Name)[] units = {
            (TimeSpan.FromDays(7), "week"), (TimeSpan.FromDays(1), "day"), (TimeSpan.FromHours(1), "hour"), (TimeSpan.FromMinutes(1), "minute")
        };
        /// <summary>
        /// "None" while the offset is not chosen, "At start time" for zero, else the offset in the
        /// largest unit that holds it whole: "15 minutes before", "1 hour before".
        /// </summary>
        public static string ToReminderDisplayText(TimeSpan timeBeforeStart) {
            if(timeBeforeStart == TimeSpan.MinValue)
                return "None";
            if(timeBeforeStart == TimeSpan.Zero)
                return "At start time";
            foreach(var (unit, name) in units) {
                if(timeBeforeStart.Ticks % unit.Ticks == 0) {
                    long count = timeBeforeStart.Ticks / unit.Ticks;
                    return $"{count} {name}{(count == 1 ? "" : "s")} before";
                }
            }
            return $"{timeBeforeStart} before";
        }
    }
}
