using System;
using System.Collections.ObjectModel;
using DevExpress.Maui.Scheduler.Internal;

namespace DevExpress.Maui.Scheduler {
    public enum AppointmentType { Normal, Pattern, Occurrence, ChangedOccurrence, DeletedOccurrence }
    /// <summary>
    /// An appointment. Start and End are kept in the local zone; Interval is that span in the
    /// storage's operation zone.
    /// </summary>
    public class AppointmentItem : SourceObjectContainer {
        SchedulerDataStorage storage;
        bool isKeptOccurrence;
        internal AppointmentItem(SchedulerDataStorage storage) {
            this.storage = storage;
            Reminders = new ObservableCollection<Reminder>();
            Reminders.CollectionChanged += (sender, e) => OnRemindersChanged();
        }
        public DateTime Start { get => GetValue<DateTime>(nameof(Start)); set => SetValue(nameof(Start), value); }
        public DateTime End { get => GetValue<DateTime>(nameof(End)); set => SetValue(nameof(End), value); }
        public bool AllDay { get => GetValue<bool>(nameof(AllDay)); set => SetValue(nameof(AllDay), value); }
        public string Subject { get => GetValue<string>(nameof(Subject)); set => SetValue(nameof(Subject), value); }
        public object LabelId { get => GetValue<object>(nameof(LabelId)); set => SetValue(nameof(LabelId), value); }
        public object StatusId { get => GetValue<object>(nameof(StatusId)); set => SetValue(nameof(StatusId), value); }
        public AppointmentType Type { get => GetValue<AppointmentType>(nameof(Type)); set => SetValue(nameof(Type), value); }
        /// <summary>
        /// The rule of a pattern.
        /// </summary>
        public RecurrenceInfo RecurrenceInfo { get => GetValue<RecurrenceInfo>(nameof(RecurrenceInfo)); set => SetValue(nameof(RecurrenceInfo), value); }
        /// <summary>
        /// The id of a pattern's rule, carried by its occurrences and exceptions.
        /// </summary>
        public object RecurrenceInfoId {
            get => Type == AppointmentType.Pattern && RecurrenceInfo != null ? RecurrenceInfo.Id : GetValue<object>(nameof(RecurrenceInfoId));
            set => SetValue(nameof(RecurrenceInfoId), value);
        }
        public int RecurrenceIndex { get => GetValue<int>(nameof(RecurrenceIndex)); set => SetValue(nameof(RecurrenceIndex), value); }
        public ObservableCollection<Reminder> Reminders { get; }
        public DateTimeRange Interval => new DateTimeRange(ToOperationTime(Start), ToOperationTime(End));
        internal DateTime ToOperationTime(DateTime dateTime) {
            return storage.TimeZoneEngine.ToOperationTime(dateTime, TimeZoneEngine.Local.Id);
        }
        /// <summary>
        /// Occurrence index of this pattern, with the pattern's values and reminders of its own. It
        /// is given the storage last, so that making it raises no event.
        /// </summary>
        internal AppointmentItem CreateOccurrence(int index, DateTime start) {
            var occurrence = new AppointmentItem(null) { Start = start, End = start + (End - Start), AllDay = AllDay, Subject = Subject, LabelId = LabelId, StatusId = StatusId,
                Type = AppointmentType.Occurrence, RecurrenceInfoId = RecurrenceInfoId, RecurrenceIndex = index, isKeptOccurrence = true };
            foreach(Reminder reminder in Reminders)
                occurrence.Reminders.Add(new Reminder { TimeBeforeStart = reminder.TimeBeforeStart });
            occurrence.storage = storage;
            return occurrence;
        }
        /// <summary>
        /// A change of a pattern drops its kept occurrences; an occurrence made by its pattern
        /// whose Type changes becomes an exception and joins the storage's appointments.
        /// </summary>
        protected override void OnPropertyChanged(string name) {
            if(storage == null)
                return;
            if(Type == AppointmentType.Pattern)
                storage.AppointmentItems.PatternController.Reset(this);
            else if(name == nameof(Type) && isKeptOccurrence) {
                isKeptOccurrence = false;
                storage.AppointmentItems.PatternController.Release(this);
                storage.AppointmentItems.Add(this);
            }
            storage.RaiseItemPropertyChanged(new ItemPropertyChangedEventArgs(this, name));
            storage.QueueApplyChangesForEachView(SchedulerChangeActions.StorageAppointmentsChanged);
        }
        /// <summary>
        /// The kept occurrences of a pattern are made again with its new reminders.
        /// </summary>
        void OnRemindersChanged() {
            if(storage == null)
                return;
            if(Type == AppointmentType.Pattern)
                storage.AppointmentItems.PatternController.Reset(this);
            storage.RaiseRemindersChanged();
        }
    }
    /// <summary>
    /// An alert at TimeBeforeStart before an appointment starts.
    /// </summary>
    public class Reminder {
        public Guid Guid { get; } = Guid.NewGuid();
        public TimeSpan TimeBeforeStart { get; set; }
    }
    public class TriggeredReminder {
        internal TriggeredReminder(AppointmentItem appointment, Reminder reminder, DateTime alertTime) {
            Appointment = appointment;
            Reminder = reminder;
            AlertTime = alertTime;
        }
        public AppointmentItem Appointment { get; }
        public Reminder Reminder { get; }
        public DateTime AlertTime { get; }
    }
}
