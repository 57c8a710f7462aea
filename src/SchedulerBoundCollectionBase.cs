/*
 * Keeps the items of a storage and, once Bind is called, mirrors them onto an app list: each item
 * wraps one source object. Inserts and removes write through to that list, and Refresh rebuilds
 * the items from it. Every add and remove, including those made by SetItem and ClearItems, reaches
 * the storage as a one-item collection change. The appointment collection also resets its pattern
 * controller on refresh, removes a pattern's exceptions with it and queues a layout update for
 * each view. The label and status collections fill fixed default entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using DevExpress.Maui.Scheduler.Internal;

namespace DevExpress.Maui.Scheduler {
    /// <summary>
    /// The items of a storage. Bound to a list of the app's objects, it holds one item per object
    /// and adds and removes the objects with the items.
    /// </summary>
    public abstract class SchedulerBoundCollectionBase<T> : Collection<T> where T : SourceObjectContainer {
        /// <summary>
        /// Null until Bind; while it is null the collection stands alone and Refresh does nothing.
        /// </summary>
        IList source;
        protected SchedulerBoundCollectionBase(SchedulerDataStorage storage) {
            Storage = storage;
        }
        protected SchedulerDataStorage Storage { get; }
        internal bool IsBound => source != null;
        public T GetById(object id) {
            // Linear scan using object.Equals, so boxed ids of equal value match; the first match
            // wins, and null is returned when there is none.
            return this.FirstOrDefault(x => Equals(x.Id, id));
        }
        internal abstract T CreateItem();
        internal T CreateItem(object sourceObject) {
            T item = CreateItem();
            item.SourceObject = sourceObject;
            return item;
        }
        internal object CreateSourceObject() {
            // The element type comes from the list's IList<T> interface; for a non-generic list it
            // falls back to the type of the list's first element. Activator needs a public
            // parameterless constructor on that type.
            Type type = source.GetType().GetInterfaces().FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IList<>))?.GetGenericArguments()[0];
            return Activator.CreateInstance(type ?? source[0].GetType());
        }
        internal void Bind(IList source) {
            this.source = source;
            // Refresh runs at once, so objects already in the source get items straight away.
            Refresh();
        }
        /// <summary>
        /// An object that is still in the source keeps its item.
        /// </summary>
        internal virtual void Refresh() {
            if(!IsBound)
                return;
            // Items is changed directly, bypassing InsertItem and RemoveItem, so a refresh neither
            // writes back to the source nor raises collection changes. Items are matched to
            // objects by reference, and the new order follows the source. Items whose objects have
            // left the source are dropped.
            List<T> items = Items.ToList();
            Items.Clear();
            foreach(object sourceObject in source)
                Items.Add(items.Find(x => x.SourceObject == sourceObject) ?? CreateItem(sourceObject));
        }
        /// <summary>
        /// An item added to a bound collection without a source object (an exception made from an
        /// occurrence) is given a new one.
        /// </summary>
        protected override void InsertItem(int index, T item) {
            // The object is set before insertion; through the SourceObject setter, any values the
            // item already holds are written onto it.
            if(IsBound && item.SourceObject == null)
                item.SourceObject = CreateSourceObject();
            base.InsertItem(index, item);
            // An object that is already in the app's list is not added a second time.
            if(IsBound && !source.Contains(item.SourceObject))
                source.Add(item.SourceObject);
            OnCollectionChanged(NotifyCollectionChangedAction.Add, item);
        }
        protected override void RemoveItem(int index) {
            T item = this[index];
            base.RemoveItem(index);
            // The item's object is taken out of the app's list as well.
            if(IsBound)
                source.Remove(item.SourceObject);
            OnCollectionChanged(NotifyCollectionChangedAction.Remove, item);
        }
        protected override void ClearItems() {
            // Removing from the end one item at a time sends a Remove change and a source removal
            // for each item; an empty collection sends nothing.
            while(Count > 0)
                RemoveItem(Count - 1);
        }
        protected override void SetItem(int index, T item) {
            // A replacement is an insert at index followed by removal of the old item, which has
            // moved to index + 1, so the storage sees an Add and then a Remove.
            InsertItem(index, item);
            RemoveItem(index + 1);
        }
        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction action, T item) {
            Storage.RaiseItemsCollectionChanged(new ItemsCollectionChangedEventArgs(action, new[] { item }));
        }
    }
    public class AppointmentItemCollection : SchedulerBoundCollectionBase<AppointmentItem> {
        internal AppointmentItemCollection(SchedulerDataStorage storage) : base(storage) {
            TreeController = new AppointmentTreeController(this);
            PatternController = new AppointmentPatternController(this);
            RemindersController = new AppointmentRemindersController(this);
        }
        internal AppointmentTreeController TreeController { get; }
        internal AppointmentPatternController PatternController { get; }
        internal AppointmentRemindersController RemindersController { get; }
        internal override AppointmentItem CreateItem() {
            return new AppointmentItem(Storage);
        }
        internal override void Refresh() {
            // The pattern controller is reset before the items are rebuilt from the source.
            PatternController.Reset();
            base.Refresh();
        }
        /// <summary>
        /// A removed pattern takes its exceptions and kept occurrences with it.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedAction action, AppointmentItem item) {
            // Each exception removed here passes through this method again, so the storage gets
            // their Remove changes before the pattern's own. The pattern's entry in the controller
            // is reset before its exceptions are looked up.
            if(action == NotifyCollectionChangedAction.Remove && item.Type == AppointmentType.Pattern) {
                PatternController.Reset(item);
                foreach(AppointmentItem exception in PatternController.GetExceptions(item.RecurrenceInfoId))
                    Remove(exception);
            }
            base.OnCollectionChanged(action, item);
            // Every add or remove queues the layout steps of StorageAppointmentsChanged for each
            // view.
            Storage.QueueApplyChangesForEachView(SchedulerChangeActions.StorageAppointmentsChanged);
        }
    }
    public class AppointmentLabelItemCollection : SchedulerBoundCollectionBase<AppointmentLabelItem> {
        /// <summary>
        /// Captions and colors pair by index, 11 of each; FillDefaultLabels walks captions and
        /// reads colors at the same index, so the two must stay the same length.
        /// </summary>
        static readonly string[] captions = { "None", "Important", "Business", "Personal", "Vacation", "Must Attend", "Travel Required", "Needs Preparation", "Birthday", "Anniversary", "Phone Call" };
        static readonly string[] colors = { "#FFFFFF", "#FF7E7E", "#6FA0F0", "#A5D36E", "#F2F2F2", "#FFB46A", "#78D2F0", "#90E0C2", "#C0A5E0", "#E0CF90", "#FFE08A" };
        internal AppointmentLabelItemCollection(SchedulerDataStorage storage) : base(storage) {
        }
        internal override AppointmentLabelItem CreateItem() {
            return new AppointmentLabelItem();
        }
        internal void FillDefaultLabels() {
            for(int i = 0; i < captions.Length; i++)
                Add(new AppointmentLabelItem { Id = i, Caption = captions[i], Color = Microsoft.Maui.Graphics.Color.FromArgb(colors[i]) });
        }
        /// <summary>
        /// Label i takes the storage's LabelColors[i] where there is one.
        /// </summary>
        internal void UpdateColors() {
            var labelColors = Storage.LabelColors;
            // Stops at the shorter of the collection and LabelColors, and a null LabelColors
            // changes nothing. Labels are matched by position, not by Id.
            for(int i = 0; labelColors != null && i < Count && i < labelColors.Count; i++)
                this[i].Color = labelColors[i];
        }
    }
    public class AppointmentStatusItemCollection : SchedulerBoundCollectionBase<AppointmentStatusItem> {
        static readonly string[] captions = { "Free", "Tentative", "Busy", "Out of office", "Working elsewhere" };
        internal AppointmentStatusItemCollection(SchedulerDataStorage storage) : base(storage) {
        }
        internal override AppointmentStatusItem CreateItem() {
            return new AppointmentStatusItem();
        }
        internal void FillDefaultStatuses() {
            // Ids are 0 through 4, in caption order.
            for(int i = 0; i < captions.Length; i++)
                Add(new AppointmentStatusItem { Id = i, Caption = captions[i] });
        }
    }
}
