/*
 * Holds a scheduler's appointments, labels and statuses, and keeps the views that show them in
 * step. The constructor builds the three item collections, fills default labels and statuses, and
 * sets up the time zone engine. The bindable DataSource, TimeZone and LabelColors properties route
 * their changes into handlers that relink the source, rebuild the engine or recolor labels. Views
 * enlist through RegisterView and receive queued change actions whenever appointments, the data
 * source or the time zone change. Queries about appointments, recurrences and reminders are passed
 * on to controllers owned by AppointmentItems.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Scheduler.Internal;


namespace DevExpress.Maui.Scheduler {
    public class SchedulerDataStorage : SchedulerElement, IAppearanceOwner {
        public static readonly BindableProperty DataSourceProperty;
        public static readonly BindableProperty LabelColorsProperty;
        public static readonly BindableProperty TimeZoneProperty;
        
        internal static void Init() {
        }
        static SchedulerDataStorage() {
            // Each property-changed callback casts the bindable object back to this type and calls
            // its instance handler with the old and new values.
            DataSourceProperty = BindingUtils.Instance.CreateBindableProperty<SchedulerDataStorage, DataSource>("DataSource", default,
             BindingMode.OneWay, null, (x, oldValue, newValue) => { ((x as SchedulerDataStorage)!).OnDataSourceChanged(oldValue as DataSource, newValue as DataSource); });
            TimeZoneProperty = BindingUtils.Instance.CreateBindableProperty<SchedulerDataStorage, TimeZoneInfo>("TimeZone", null, BindingMode.OneWay, null,
                (x, oldValue, newValue) => { ((x as SchedulerDataStorage)!).OnTimeZoneChanged(oldValue as TimeZoneInfo, newValue as TimeZoneInfo); });
            LabelColorsProperty = BindingUtils.Instance.CreateBindableProperty<SchedulerDataStorage, LabelColorCollection>("LabelColors", null, BindingMode.OneWay,
                null, (x, oldValue, newValue) => { ((SchedulerDataStorage)x).OnLabelColorsChanged((LabelColorCollection)oldValue, (LabelColorCollection)newValue); });
        }
        readonly List<ISchedulerViewBase> views;
        /// <summary>
        /// LabelItems must exist before LabelColors is set near the end, because setting it runs
        /// OnLabelColorsChanged, which subscribes to the new collection and recolors the labels.
        /// UpdateTimeZones runs while TimeZone is still null, so the engine starts out on the local
        /// zone.
        /// </summary>
        public SchedulerDataStorage() {
            ActualAppearance = new SchedulerDataStorageActualAppearance(this);
            AppointmentItems = new AppointmentItemCollection(this);
            LabelItems = new AppointmentLabelItemCollection(this);
            LabelItems.FillDefaultLabels();           
            StatusItems = new AppointmentStatusItemCollection(this);
            StatusItems.FillDefaultStatuses();
            views = new List<ISchedulerViewBase>();
            SetValue(LabelColorsProperty, new LabelColorCollection());
            UpdateTimeZones();
        }
        public SchedulerDataStorageActualAppearance ActualAppearance { get; }
        DateTime DateTimeNow { get => DateTime.Now; }
        public DataSource DataSource {
            get => (DataSource)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }
        public AppointmentItemCollection AppointmentItems { get; }
        public AppointmentLabelItemCollection LabelItems { get; }
        public AppointmentStatusItemCollection StatusItems { get; }
        [Browsable(false)]
        public LabelColorCollection LabelColors {
            get => (LabelColorCollection)GetValue(LabelColorsProperty);
            set => SetValue(LabelColorsProperty, value);
        }
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TimeZoneEngine TimeZoneEngine { get; set; }
        [TypeConverter(typeof(TimeZoneInfoTypeConverter))]
        public TimeZoneInfo TimeZone {
            get => (TimeZoneInfo)GetValue(TimeZoneProperty);
            set => SetValue(TimeZoneProperty, value);
        }
        internal bool HasLimitInterval => false;
        /// <summary>
        /// A null TimeZone falls back to the local zone.
        /// </summary>
        internal TimeZoneInfo ActualTimeZone { get => TimeZone ?? TimeZoneEngine.Local; }
        public event ItemsCollectionChangedEventHandler ItemsCollectionChanged;
        public event ItemPropertyChangedEventHandler ItemPropertyChanged;
        public event EventHandler RemindersChanged;
        public AppointmentItem CreateAppointmentItem() {
            return CreateItemCore(AppointmentItems);
        }
        public AppointmentLabelItem CreateLabelItem() {
             return CreateItemCore(LabelItems);
        }
        public AppointmentStatusItem CreateStatusItem() {            
            return CreateItemCore(StatusItems);
        }
        /// <summary>
        /// A bound collection first makes a new source object and wraps it, so the item has a
        /// backing record; an unbound collection creates a bare item.
        /// </summary>
        static T CreateItemCore<T>(SchedulerBoundCollectionBase<T> items) where T : SourceObjectContainer {
            if(items.IsBound)
                return items.CreateItem(items.CreateSourceObject());
            return items.CreateItem();
        }
        /// <summary>
        /// Occurrences, changed or not, belong to a pattern and are not stored as separate items,
        /// so they are marked DeletedOccurrence rather than removed; normal appointments and whole
        /// patterns leave the collection.
        /// </summary>
        public void RemoveAppointment(AppointmentItem appointment) {
            if(appointment.Type == AppointmentType.Occurrence || appointment.Type == AppointmentType.ChangedOccurrence) {
                appointment.Type = AppointmentType.DeletedOccurrence;
                return;
            }
            AppointmentItems.Remove(appointment);
        }
        public IEnumerable<AppointmentItem> GetAppointments(DateTimeRange interval) {
            return AppointmentItems.TreeController.GetAppointments(interval, true, true);
        }
        public IEnumerable<AppointmentItem> GetExceptions(AppointmentItem pattern) {
            return GetExceptions(pattern.RecurrenceInfoId);
        }
        public IEnumerable<AppointmentItem> GetExceptions(object recurrenceInfoId) {
            return AppointmentItems.PatternController.GetExceptions(recurrenceInfoId);
        }
        public AppointmentItem GetAppointmentItemById(object id) {
            return AppointmentItems.GetById(id);
        }
        public AppointmentLabelItem GetLabelItemById(object id) {
            return LabelItems.GetById(id);
        }
        public AppointmentStatusItem GetStatusItemById(object id) {
            return StatusItems.GetById(id);
        }
        public IEnumerable<AppointmentItem> GetOccurrencesAndExceptions(AppointmentItem pattern, DateTimeRange interval) {
            return GetOccurrencesAndExceptions(pattern.RecurrenceInfoId, interval);
        }
        public IEnumerable<AppointmentItem> GetOccurrencesAndExceptions(Object recurrenceInfoId, DateTimeRange interval) {
            return AppointmentItems.PatternController.GetAppointments(recurrenceInfoId, interval);
        }
        public AppointmentItem GetOccurrenceOrException(AppointmentItem pattern, int recurrenceIndex) {
            return GetOccurrenceOrException(pattern.RecurrenceInfoId, recurrenceIndex);
        }
        public AppointmentItem GetOccurrenceOrException(Object recurrenceInfoId, int recurrenceIndex) {
            return AppointmentItems.PatternController.GetAppointment(recurrenceInfoId, recurrenceIndex);
        }
        /// <summary>
        /// A normal appointment has no pattern and gets null; a pattern returns itself; occurrences
        /// and exceptions are looked up by their RecurrenceInfoId.
        /// </summary>
        public AppointmentItem GetPattern(AppointmentItem occurrenceOrException) {
            if(occurrenceOrException.Type == AppointmentType.Normal)
                return null;
            if(occurrenceOrException.Type == AppointmentType.Pattern)
                return occurrenceOrException;
            return GetPattern(occurrenceOrException.RecurrenceInfoId);
        }
        public AppointmentItem GetPattern(Object recurrenceInfoId) {
            return AppointmentItems.PatternController.GetPattern(recurrenceInfoId);
        }
        public void RefreshData() {
            RefreshData(RefreshDataKind.All);
        }
        /// <summary>
        /// Each flag in kind is handled on its own; for RefreshDataKind.All, statuses and labels
        /// refresh before appointments. Only an appointment refresh queues
        /// StorageAppointmentsChanged on the views.
        /// </summary>
        public void RefreshData(RefreshDataKind kind) {
            if(kind.HasFlag(RefreshDataKind.Statuses))
                StatusItems.Refresh();
            if(kind.HasFlag(RefreshDataKind.Labels))
                LabelItems.Refresh();
            if(kind.HasFlag(RefreshDataKind.Appointments)) {
                AppointmentItems.Refresh();
                ForEachView((ISchedulerViewBase view) =>
                {
                    view.QueueApplyChanges(SchedulerChangeActions.StorageAppointmentsChanged);
                });
            }
        }
        /// <summary>
        /// Looks ahead 90 days from the current client time; count limits how many reminders come
        /// back.
        /// </summary>
        public IList<TriggeredReminder> GetNextReminders(int count) {                
            return AppointmentItems.RemindersController.GetNextReminders(count, GetClientTime(), TimeSpan.FromDays(90));
        }
        public AppointmentItem FindAppointmentByReminder(Guid reminderGuid) {
            return AppointmentItems.RemindersController.FindAppointmentByReminder(reminderGuid);
        }      
        internal void UpdateCellSelection(DateTimeRange selectedRange) {
             
        }
        /// <summary>
        /// Converts the machine's local current time into the operation time zone held by the
        /// engine.
        /// </summary>
        internal DateTime GetClientTime() {
            return TimeZoneEngine.ToOperationTime(DateTimeNow, TimeZoneEngine.Local.Id);
        }
        internal void RaiseItemsCollectionChanged(ItemsCollectionChangedEventArgs e) {
            if(ItemsCollectionChanged != null)
                ItemsCollectionChanged(this, e);
        }
        internal void RaiseItemPropertyChanged(ItemPropertyChangedEventArgs e) {
            if(ItemPropertyChanged != null)
                ItemPropertyChanged(this, e);
        }
        /// <summary>
        /// The data source is told it is initialized only through this call; with no data source
        /// nothing happens.
        /// </summary>
        internal void OnInitialized() {
            InitDataSource();
        }        
        /// <summary>
        /// Duplicates are not checked, so a view added twice gets each queued action twice, and
        /// each UnregisterView call removes one entry.
        /// </summary>
        internal void RegisterView(ISchedulerViewBase view) {
            this.views.Add(view);
        }
        internal void UnregisterView(ISchedulerViewBase view) {
            views.Remove(view);
        }
        internal void QueueApplyChangesForEachView(SchedulerChangeActions actions) {
            ForEachView((ISchedulerViewBase view) => view.QueueApplyChanges(actions));
        }
        internal void RaiseRemindersChanged() {
            if(RemindersChanged != null)
                RemindersChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// For a null binding context the base class's handling is skipped.
        /// </summary>
        protected override void OnBindingContextChanged() {
            if(BindingContext == null)
                return;
            base.OnBindingContextChanged();
        }
        void InitDataSource() {
            if(this.DataSource != null)
                this.DataSource.OnInitialized();
        }
        /// <summary>
        /// The old source is detached before the new one is attached, so a replaced source keeps no
        /// link to this storage. The views then lay out the new source's appointments.
        /// </summary>
        void OnDataSourceChanged(IDataSource oldValue, IDataSource newValue) {
            // Values that are not DataSource instances are neither detached nor attached, yet the
            // views are still queued to reload.
            var newDataSource = newValue as DataSource;
            var oldDataSource = oldValue as DataSource;
            if(oldDataSource != null)
                oldDataSource.DataStorage = null;
            if(newDataSource != null)
                newDataSource.DataStorage = this;
            QueueApplyChangesForEachView(SchedulerChangeActions.StorageAppointmentsChanged);
        }
        /// <summary>
        /// Each call creates a fresh engine instead of changing the existing one; with TimeZone
        /// null it uses the local zone.
        /// </summary>
        void UpdateTimeZones() {
            var operationTimeZone = TimeZone ?? TimeZoneEngine.Local;
            TimeZoneEngine = new TimeZoneEngine { OperationTimeZone = operationTimeZone };
        }
        /// <summary>
        /// The engine is rebuilt before the refresh so appointments are recalculated in the new
        /// zone; the refresh queues StorageAppointmentsChanged, and the views then also get
        /// ActiveViewChanged.
        /// </summary>
        void OnTimeZoneChanged(TimeZoneInfo oldValue, TimeZoneInfo newValue) {
            UpdateTimeZones();
            RefreshData(RefreshDataKind.Appointments);
            ForEachView((ISchedulerViewBase view) => view.QueueApplyChanges(SchedulerChangeActions.ActiveViewChanged));
        }
        /// <summary>
        /// Moving the handler from the old collection to the new one keeps edits to a discarded
        /// collection from recoloring labels; recoloring then happens right away either way.
        /// </summary>
        void OnLabelColorsChanged(LabelColorCollection oldValue, LabelColorCollection newValue) {
            if(oldValue != null)
                oldValue.CollectionChanged -= OnLabelColorsCollectionChanged;
            if(newValue != null)
                newValue.CollectionChanged += OnLabelColorsCollectionChanged;
            UpdateLabelColors();
        }
        void OnLabelColorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            UpdateLabelColors();
        }
        void UpdateLabelColors() {
            LabelItems?.UpdateColors();
        }
        void ForEachView(Action<ISchedulerViewBase> action) {
            views.ForEach(action);
        }
        /// <summary>
        /// Theme and appearance changes recolor labels the same way edits to LabelColors do.
        /// </summary>
        void IAppearanceOwner.OnAppearanceChanged(bool isThemeChanged) {
            UpdateLabelColors();
        }
    }
}
