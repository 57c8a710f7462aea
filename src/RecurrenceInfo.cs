using System;

namespace DevExpress.Maui.Scheduler {
    public enum RecurrenceType { Daily, Weekly, Monthly, Yearly }
    /// <summary>
    /// The rule of a pattern: every Interval days, weeks, months or years, ending after
    /// OccurrenceCount occurrences or on End, whichever comes first, or never.
    /// </summary>
    public class RecurrenceInfo {
        public Guid Id { get; } = Guid.NewGuid();
        public RecurrenceType Type { get; set; }
        public int Interval { get; set; } = 1;
        public WeekDays WeekDays { get; set; }
        /// <summary>
        /// 0: no count.
        /// </summary>
        public int OccurrenceCount { get; set; }
        /// <summary>
        /// The last date an occurrence may start on; DateTime.MaxValue: no end date.
        /// </summary>
        public DateTime End { get; set; } = DateTime.MaxValue;
    }
}
