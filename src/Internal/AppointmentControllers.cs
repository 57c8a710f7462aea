/*
 * Serves queries over one AppointmentItemCollection through three controllers. The tree controller
 * lists the appointments that intersect an interval and asks the pattern controller to expand
 * patterns. The pattern controller walks a rule's starts, numbering each one, and keeps each
 * generated occurrence in a dictionary keyed by pattern and index. A changed or deleted occurrence
 * with the same RecurrenceInfoId and RecurrenceIndex takes the generated occurrence's place. The
 * reminders controller uses the tree query to collect upcoming alert times, and it finds a
 * reminder's owner among stored appointments and kept occurrences.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Maui.Scheduler.Internal {
    class AppointmentTreeController {
        readonly AppointmentItemCollection appointments;
        public AppointmentTreeController(AppointmentItemCollection appointments) {
            this.appointments = appointments;
        }
        /// <summary>
        /// The appointments that intersect interval; a pattern gives its occurrences instead while
        /// expandPatterns.
        /// </summary>
        public List<AppointmentItem> GetAppointments(DateTimeRange interval, bool expandPatterns, bool skipDeletedOccurrences) {
            var result = new List<AppointmentItem>();
            foreach(AppointmentItem item in appointments) {
                // When expanding, a pattern never appears itself, only its occurrences that no
                // exception replaces.
                if(expandPatterns && item.Type == AppointmentType.Pattern)
                    result.AddRange(appointments.PatternController.GetOccurrences(item, interval));
                else if(!(skipDeletedOccurrences && item.Type == AppointmentType.DeletedOccurrence) && interval.HasAppointment(item))
                    result.Add(item);
            }
            return result;
        }
    }
    /// <summary>
    /// Expands patterns. An occurrence is made once and kept, so it is the same object each time,
    /// until its pattern changes, the data is refreshed or an exception takes its place.
    /// </summary>
    class AppointmentPatternController {
        readonly AppointmentItemCollection appointments;
        /// <summary>
        /// Keyed by pattern and occurrence index.
        /// </summary>
        readonly Dictionary<(AppointmentItem, int), AppointmentItem> occurrences = new Dictionary<(AppointmentItem, int), AppointmentItem>();
        public AppointmentPatternController(AppointmentItemCollection appointments) {
            this.appointments = appointments;
        }
        internal IEnumerable<AppointmentItem> Occurrences => occurrences.Values;
        public AppointmentItem GetPattern(object recurrenceInfoId) {
            // Returns null when no stored pattern carries the id.
            return appointments.FirstOrDefault(x => x.Type == AppointmentType.Pattern && Equals(x.RecurrenceInfoId, recurrenceInfoId));
        }
        public IEnumerable<AppointmentItem> GetExceptions(object recurrenceInfoId) {
            // Materialized so that the per-start lookups in GetAppointments scan a fixed list
            // instead of rescanning all appointments each time.
            return appointments.Where(x => (x.Type == AppointmentType.ChangedOccurrence || x.Type == AppointmentType.DeletedOccurrence) && Equals(x.RecurrenceInfoId, recurrenceInfoId)).ToList();
        }
        public IEnumerable<AppointmentItem> GetAppointments(object recurrenceInfoId, DateTimeRange interval) {
            AppointmentItem pattern = GetPattern(recurrenceInfoId);
            if(pattern == null)
                return Enumerable.Empty<AppointmentItem>();
            IEnumerable<AppointmentItem> exceptions = GetExceptions(recurrenceInfoId);
            // Each start in the interval gives the exception with that index, deleted ones
            // included, and otherwise the kept occurrence.
            return GetStarts(pattern, interval).Select(x => exceptions.FirstOrDefault(e => e.RecurrenceIndex == x.Key) ?? GetOccurrence(pattern, x.Key, x.Value)).ToList();
        }
        public AppointmentItem GetAppointment(object recurrenceInfoId, int recurrenceIndex) {
            AppointmentItem pattern = GetPattern(recurrenceInfoId);
            // An exception wins. Otherwise the zero-based recurrenceIndex-th start of the whole
            // series is used, with no interval limit. An index past the last start, or a missing
            // pattern with no exception, gives null.
            return GetExceptions(recurrenceInfoId).FirstOrDefault(x => x.RecurrenceIndex == recurrenceIndex)
                ?? pattern?.RecurrenceInfo.GetStarts(pattern.Start).Skip(recurrenceIndex).Select(x => GetOccurrence(pattern, recurrenceIndex, x)).FirstOrDefault();
        }
        /// <summary>
        /// The occurrences of the interval that no exception replaces.
        /// </summary>
        internal IEnumerable<AppointmentItem> GetOccurrences(AppointmentItem pattern, DateTimeRange interval) {
            // Indexes taken over by exceptions, whether changed or deleted.
            List<int> replaced = GetExceptions(pattern.RecurrenceInfoId).Select(x => x.RecurrenceIndex).ToList();
            return GetStarts(pattern, interval).Where(x => !replaced.Contains(x.Key)).Select(x => GetOccurrence(pattern, x.Key, x.Value));
        }
        internal void Reset() {
            occurrences.Clear();
        }
        internal void Reset(AppointmentItem pattern) {
            // The keys are copied first, because removing entries while enumerating the
            // dictionary's own keys would throw.
            foreach(var key in occurrences.Keys.Where(x => x.Item1 == pattern).ToList())
                occurrences.Remove(key);
        }
        /// <summary>
        /// Drops a kept occurrence that becomes an exception.
        /// </summary>
        internal void Release(AppointmentItem occurrence) {
            // When the occurrence is not kept, the default key matches no entry and nothing is
            // removed.
            occurrences.Remove(occurrences.FirstOrDefault(x => x.Value == occurrence).Key);
        }
        /// <summary>
        /// The index and start of each occurrence of the pattern that intersects interval.
        /// </summary>
        IEnumerable<KeyValuePair<int, DateTime>> GetStarts(AppointmentItem pattern, DateTimeRange interval) {
            // Every occurrence has the pattern's length.
            TimeSpan duration = pattern.End - pattern.Start;
            int index = 0;
            // Index counts every start from the first one, including starts before the interval.
            // With weekday starts Monday, Tuesday, Wednesday and an interval covering Wednesday,
            // the yield is index 2.
            foreach(DateTime start in pattern.RecurrenceInfo.GetStarts(pattern.Start)) {
                // The range is compared in operation time, while the yielded start stays local and
                // becomes the occurrence's Start.
                var range = new DateTimeRange(pattern.ToOperationTime(start), pattern.ToOperationTime(start + duration));
                // Enumeration ends at the first occurrence that starts after the interval, so
                // later starts of the rule are never read.
                if(range.Start > interval.End)
                    yield break;
                if(interval.IntersectsWithExcludingBoundsEx(range))
                    yield return new KeyValuePair<int, DateTime>(index, start);
                index++;
            }
        }
        AppointmentItem GetOccurrence(AppointmentItem pattern, int index, DateTime start) {
            if(!occurrences.TryGetValue((pattern, index), out AppointmentItem occurrence))
                occurrences[(pattern, index)] = occurrence = pattern.CreateOccurrence(index, start);
            return occurrence;
        }
    }
    class AppointmentRemindersController {
        readonly AppointmentItemCollection appointments;
        public AppointmentRemindersController(AppointmentItemCollection appointments) {
            this.appointments = appointments;
        }
        /// <summary>
        /// Appointments are looked for as far beyond the window as the longest reminder reaches.
        /// </summary>
        public IList<TriggeredReminder> GetNextReminders(int count, DateTime now, TimeSpan window) {
            // The longest TimeBeforeStart among the stored appointments' reminders, or zero when
            // there are none, because DefaultIfEmpty supplies TimeSpan's default.
            TimeSpan lead = appointments.SelectMany(x => x.Reminders).Select(x => x.TimeBeforeStart).DefaultIfEmpty().Max();
            // Example: now 8:00, window 1 hour, lead 30 minutes searches 8:00–9:30, so an
            // appointment at 9:20 with a 30-minute reminder gives an 8:50 alert. Alerts are kept
            // when now <= alert < now + window, sorted, and at most count are returned.
            return appointments.TreeController.GetAppointments(new DateTimeRange(now, now + window + lead), true, true)
                .SelectMany(x => x.Reminders.Select(r => new TriggeredReminder(x, r, x.Interval.Start - r.TimeBeforeStart)))
                .Where(x => x.AlertTime >= now && x.AlertTime < now + window)
                .OrderBy(x => x.AlertTime).Take(count).ToList();
        }
        /// <summary>
        /// Occurrences have reminders of their own, so the kept occurrences are searched too.
        /// </summary>
        public AppointmentItem FindAppointmentByReminder(Guid reminderGuid) {
            // Patterns are in the collection, so their own reminders are found too. Occurrences
            // not yet generated are not searched.
            return appointments.Concat(appointments.PatternController.Occurrences).FirstOrDefault(x => x.Reminders.Any(r => r.Guid == reminderGuid));
        }
    }
}
