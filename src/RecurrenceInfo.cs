using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Maui.Scheduler.Internal;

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
        /// <summary>
        /// The days of a weekly rule; none: the day of the pattern's start.
        /// </summary>
        public WeekDays WeekDays { get; set; }
        /// <summary>
        /// 0: no count.
        /// </summary>
        public int OccurrenceCount { get; set; }
        /// <summary>
        /// The last date an occurrence may start on; DateTime.MaxValue: no end date.
        /// </summary>
        public DateTime End { get; set; } = DateTime.MaxValue;
        /// <summary>
        /// The start of each occurrence in order, from the pattern's own start on. A weekly rule
        /// begins on the first of its days on or after it; a month or year without the start's day
        /// uses its last day.
        /// </summary>
        internal IEnumerable<DateTime> GetStarts(DateTime start) {
            IEnumerable<DateTime> starts = Type == RecurrenceType.Weekly ? GetWeeklyStarts(start) : Enumerable.Range(0, int.MaxValue).Select(n => Type switch {
                RecurrenceType.Daily => start.AddDays(n * Interval),
                RecurrenceType.Monthly => start.AddMonths(n * Interval),
                _ => start.AddYears(n * Interval)
            });
            starts = starts.TakeWhile(x => x.Date <= End.Date);
            return OccurrenceCount > 0 ? starts.Take(OccurrenceCount) : starts;
        }
        /// <summary>
        /// Weeks start on Sunday and are counted from the week of the start.
        /// </summary>
        IEnumerable<DateTime> GetWeeklyStarts(DateTime start) {
            WeekDays days = WeekDays == 0 ? DaysHelper.ToWeekDays(start.DayOfWeek) : WeekDays;
            for(int day = 0; ; day++) {
                DateTime date = start.AddDays(day);
                if(((int)start.DayOfWeek + day) / 7 % Interval == 0 && DaysHelper.IsWorkDay(date.DayOfWeek, days))
                    yield return date;
            }
        }
    }
}
