/*
 * Defines the abstract base for scheduler views. It holds bindable Start, FirstDayOfWeek,
 * WorkDays, DataStorage and ShowDayHeaders values, and subclasses turn Start into visible date
 * intervals. Property changes recompute those intervals and enqueue change actions on ActionQueue
 * rather than redrawing at once. ApplyChangesCore turns a set of actions into ordered steps:
 * recreate visual data, build cells, refresh appointment layout from a cache keyed by the visible
 * intervals, then raise ApplyChanges. The class also registers itself with the current data
 * storage and passes parent and binding context on to child bindable objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using DevExpress.Maui.Controls;
using DevExpress.Maui.Controls.Internal;
using DevExpress.Maui.Core;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Editors.Internal;
using DevExpress.Maui.Scheduler.Internal;
using Microsoft.Maui.Graphics;
namespace DevExpress.Maui.Scheduler {
	/// <summary>
	/// Acts as the common host for the concrete views: interval math and visual data come from
	/// subclass overrides, while the queuing, caching and child bookkeeping live here.
	/// </summary>
	public abstract class ViewBase : Microsoft.Maui.Controls.View, ISchedulerViewBase, IBindingContextParent, IDXViewController, IAppearanceOwner {
		#region static
		public static readonly Microsoft.Maui.Controls.BindableProperty DataStorageProperty;
		public static readonly Microsoft.Maui.Controls.BindableProperty StartProperty;
		public static readonly Microsoft.Maui.Controls.BindableProperty FirstDayOfWeekProperty;
		public static readonly Microsoft.Maui.Controls.BindableProperty WorkDaysProperty;
		static readonly Microsoft.Maui.Controls.BindableProperty ShowDayHeadersProperty;
		/// <summary>
		/// Registers handlers for the four concrete view types, then creates the bindable
		/// properties. Every validator accepts any value, so each change reaches its handler.
		/// </summary>
		static ViewBase() {
			DevExpressHandlers.TryAddHandler<DayView, DayViewHandler>();
			DevExpressHandlers.TryAddHandler<MonthView, MonthViewHandler>();
#pragma warning disable DX0030
			DevExpressHandlers.TryAddHandler<WeekView, WeekViewHandler>();
			DevExpressHandlers.TryAddHandler<WorkWeekView, WorkWeekViewHandler>();
#pragma warning restore DX0030
			ShowDayHeadersProperty = BindingUtils.Instance.CreateBindableProperty<ViewBase, bool>(nameof(ShowDayHeaders), true, Microsoft.Maui.Controls.BindingMode.OneWay,
				(d, v) => { return true; },
				(bindable, oldValue, newValue) => (bindable as ViewBase).OnShowDayHeadersChanged((bool)oldValue, (bool)newValue));
			DataStorageProperty = BindingUtils.Instance.CreateBindableProperty<ViewBase, SchedulerDataStorage>(nameof(DataStorage), null, Microsoft.Maui.Controls.BindingMode.OneWay,
				(d, v) => { return true; },
				(bindable, oldValue, newValue) => (bindable as ViewBase).OnDataStorageChanged((SchedulerDataStorage)oldValue, (SchedulerDataStorage)newValue), null, null);
			// DateTime.Today is evaluated once, when this static constructor runs, so the default
			// Start is the date on which the type was first used. TwoWay mode lets navigation that
			// sets Start flow back to a binding source.
			StartProperty = BindingUtils.Instance.CreateBindableProperty<ViewBase, DateTime>(nameof(Start), DateTime.Today, Microsoft.Maui.Controls.BindingMode.TwoWay,
				(d, v) => { return true; },
				(bindable, oldValue, newValue) => (bindable as ViewBase).OnStartChanged(), null, null);
			WorkDaysProperty = BindingUtils.Instance.CreateBindableProperty<ViewBase, WeekDays>(nameof(WorkDays), WeekDays.WorkDays, Microsoft.Maui.Controls.BindingMode.OneWay,
				(d, v) => true,
				(bindable, oldValue, newValue) => (bindable as ViewBase).OnWorkDaysChanged((WeekDays)oldValue, (WeekDays)newValue));
			// Sunday is the fixed default passed in, and the last delegate supplies the current
			// culture's first day of week.
			FirstDayOfWeekProperty = BindingUtils.Instance.CreateBindableProperty<ViewBase, DayOfWeek>(nameof(FirstDayOfWeek), DayOfWeek.Sunday, Microsoft.Maui.Controls.BindingMode.OneWay,
				(bindable, value) => true,
				(bindable, oldValue, newValue) => (bindable as ViewBase).OnFirstDayOfWeekChanged(),
				null, null, x => CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
		}
		#endregion
		/// <summary>
		/// With no storage attached this returns a new empty list instead of null, so the cache
		/// loader always gets a list.
		/// </summary>
		protected virtual List<AppointmentItem> GetAppointments(DateTimeRange clientInterval) {
			if(DataStorage == null) return new List<AppointmentItem>();
			return DataStorage.AppointmentItems.TreeController.GetAppointments(clientInterval, true, true);
		}
		internal abstract void NavigateForward(int delta);
		internal abstract void NavigateBackward(int delta);
		internal abstract void RecreateVisualData(UpdateDescriptor updateDescriptor);
		internal abstract DateTimeRangeCollection CalculateVisibleIntervals(DateTime start);
		protected abstract void OnStartChangedCore(DateTime start);
		protected abstract IList<DateTimeRange> CreatePrevExtraVisibleIntervals();
		protected abstract IList<DateTimeRange> CreateNextExtraVisibleIntervals();
		protected abstract DateTimeRangeCollection CreateInnerVisibleIntervals();
		public DateTime Start {
			get { return (DateTime)GetValue(StartProperty); }
			set { this.SetValue(StartProperty, value); }
		}
		public DayOfWeek FirstDayOfWeek {
			get { return (DayOfWeek)GetValue(FirstDayOfWeekProperty); }
			set { this.SetValue(FirstDayOfWeekProperty, value); }
		}
		public WeekDays WorkDays {
			get { return (WeekDays)GetValue(WorkDaysProperty); }
			set { this.SetValue(WorkDaysProperty, value); }
		}
		public SchedulerDataStorage DataStorage {
			get { return (SchedulerDataStorage)GetValue(DataStorageProperty); }
			set { SetValue(DataStorageProperty, value); }
		}
		public ReadOnlyObservableCollection<DateTimeRange> VisibleIntervals { get; internal set; }
		readonly List<Microsoft.Maui.Controls.BindableObject> childElements = new();
		/// <summary>
		/// The cache loads through a lambda that calls the virtual GetAppointments, so an override
		/// in a subclass decides what gets cached.
		/// </summary>
		protected ViewBase() {
			layoutAppointmentsCache = new AppointmentsCache(x => GetAppointments(x));
			layoutAppointmentsIntervals = new List<DateTimeRange>();
			ActionQueue = new ActionQueue(this);
		}
		protected internal ViewVisualData VisualData { get; set; }
		internal bool ShowDayHeaders {
			get { return (bool)GetValue(ShowDayHeadersProperty); }
			set { SetValue(ShowDayHeadersProperty, value); }
		}
		internal TimeZoneInfo TimeZone {
			// Null while no storage is attached, so callers must handle a missing time zone.
			get { return DataStorage != null ? DataStorage.ActualTimeZone : null; }
		}
		protected DateTimeRange GetVisibleRange() {
			// ActualVisibleIntervals stays null until UpdateVisibleIntervals first runs, so
			// calling this earlier throws a NullReferenceException.
			return ActualVisibleIntervals.Interval;
		}
		protected void Rebuild() {
			QueueApplyChanges(SchedulerChangeActions.ActiveViewChanged);
		}
		#region ISchedulerViewBase
		public event SchedulerGestureEventHandler Tap;
		public event SchedulerGestureEventHandler DoubleTap;
		public event SchedulerGestureEventHandler LongPress;
		internal event EventHandler<UpdateDescriptorEventArgs> ApplyChanges;
		internal event EventHandler RequestNativeIdle;
		internal event EventHandler Idle;
		/// <summary>
		/// Always false in this class.
		/// </summary>
		internal bool HasLimitInterval {
			get { return false; }
		}
		/// <summary>
		/// Intervals are computed first so that storage initialization and the forced queue run
		/// both see them. ActiveViewChanged then runs at once instead of waiting for the queue.
		/// </summary>
		protected internal virtual void OnInitialized() {
			UpdateVisibleIntervals();
			if(DataStorage != null)
				DataStorage.OnInitialized();
			ActionQueue.EnqueueChangeActions(SchedulerChangeActions.ActiveViewChanged);
			ActionQueue.ForceRunAllQueuedActions();
		}
		internal virtual DateTimeRangeCollection ActualVisibleIntervals { get; set; }
		internal IEnumerable<AppointmentItem> AllLayoutAppointments { 
			get {
				// Returns null, not an empty sequence, when no storage is attached.
				if(DataStorage == null) return null;
				return layoutAppointmentsCache.GetAppointments(layoutAppointmentsIntervals); 
			}
		}
		/// <summary>
		/// VisibleIntervals is a read-only wrapper over the same collection that becomes
		/// ActualVisibleIntervals. The subclass hook runs before that assignment, so inside it the
		/// property still holds the previous intervals.
		/// </summary>
		protected internal virtual void UpdateVisibleIntervals() {
			DateTimeRangeCollection intervals = CalculateVisibleIntervals(this.Start);
			this.VisibleIntervals = new ReadOnlyObservableCollection<DateTimeRange>(intervals);
			UpdateInnerVisibleWorkTime(intervals);
			this.ActualVisibleIntervals = intervals;
		}
		event EventHandler ISchedulerViewBase.Idle {
			add => Idle += value;
			remove => Idle -= value;
		}
		void ISchedulerViewBase.ApplyChangesCore(SchedulerChangeActions actions) {
			ApplyChangesCore(actions);
		}
		/// <summary>
		/// The steps run in a fixed order: recreate visual data, create cells, lay out
		/// appointments, update more buttons, then notify. Cells and layout depend on visual data
		/// that the first step may replace, and ApplyChanges fires only after all of them. For
		/// example, an action set holding only UpdateMoreButtons skips the first two steps and
		/// still raises ApplyChanges.
		/// </summary>
		internal virtual void ApplyChangesCore(SchedulerChangeActions actions) {
			UpdateDescriptor updateDescriptor = new UpdateDescriptor(actions.Contains(SchedulerChangeActions.RecreateVisualData));
			if(actions.Contains(SchedulerChangeActions.RecreateVisualData)) {
				RecreateVisualData(updateDescriptor);
			}
			if(actions.Contains(SchedulerChangeActions.RaiseVisibleIntervalsChanged)) {
				VisualData.CreateCells(updateDescriptor);
			}
			UpdateAppointmentsLayout(actions, updateDescriptor);
			if(actions.Contains(SchedulerChangeActions.UpdateMoreButtons)) {
				VisualData.UpdateMoreButtons();
			}
			RaiseApplyChanges(updateDescriptor);
		}
		void ISchedulerViewBase.QueueApplyChanges(SchedulerChangeActions actions) {
			ActionQueue.EnqueueChangeActions(actions);
		}
		/// <summary>
		/// Same enqueue as the explicit interface member, for callers inside the assembly.
		/// </summary>
		internal void QueueApplyChanges(SchedulerChangeActions actions) {
			ActionQueue.EnqueueChangeActions(actions);
		}
		#endregion
		/// <summary>
		/// Moves a fixed 7 days from the first visible interval's start, whatever the view type. If
		/// there are no visible intervals, First() throws InvalidOperationException.
		/// </summary>
		internal virtual void NavigateNextInterval() { 
			Start = ActualVisibleIntervals.First().Start.AddDays(7); 
		}
		internal virtual void NavigatePrevInterval() { 
			Start = ActualVisibleIntervals.First().Start.AddDays(-7); 
		}
		/// <summary>
		/// Checks only the day of week against the WorkDays flags. The time of day is ignored.
		/// </summary>
		internal bool IsWorkDay(DateTime date) { return DaysHelper.IsWorkDay(date.DayOfWeek, WorkDays); }
		internal virtual void UpdateAppointmentsLayout(SchedulerChangeActions actions, UpdateDescriptor updateDescriptor) {
			// Clearing runs before the refill below, so a set that has both actions rebuilds the
			// layout from an empty cache.
			if(actions.Contains(SchedulerChangeActions.ClearAppointmentsLayout)) {
				VisualData.ClearCells();
				layoutAppointmentsCache.Clear();
			}
			if(actions.Contains(SchedulerChangeActions.UpdateAppointmentsLayout)) {
				// The same list instance is refilled on each update rather than replaced. If
				// ActualVisibleIntervals is still null, the cache gets an empty interval list. The
				// whole visible days are cached too, for cells that cover a whole day.
				layoutAppointmentsIntervals.Clear();
				if(ActualVisibleIntervals != null) 
					layoutAppointmentsIntervals.AddRange(ActualVisibleIntervals);
				if(VisibleIntervals != null)
					layoutAppointmentsIntervals.AddRange(VisibleIntervals.Except(layoutAppointmentsIntervals).ToList());
				// The cache is updated before the cells are processed, so cell processing reads
				// appointments for the new intervals.
				layoutAppointmentsCache.UpdateIntervals(layoutAppointmentsIntervals);
				VisualData.ProcessCells(updateDescriptor);
				VisualData.InvalidateAppointments();
			}
		}
		/// <summary>
		/// Reads only from the cache. Intervals outside those last passed to UpdateIntervals depend
		/// on how the cache handles a miss.
		/// </summary>
		internal IEnumerable<AppointmentItem> GetCachedAppointments(DateTimeRange interval) {
			return layoutAppointmentsCache.GetAppointments(interval);
		}
		/// <summary>
		/// The result is ordered previous extras, then the actual intervals, then next extras.
		/// Without UseWideExtraRanges it is just a copy of ActualVisibleIntervals.
		/// </summary>
		internal List<DateTimeRange> CreateExtendedVisibleIntervals() {
			List<DateTimeRange> list = new List<DateTimeRange>();
			if(UseWideExtraRanges)
				list.AddRange(CreatePrevExtraVisibleIntervals());
			list.AddRange(ActualVisibleIntervals);
			if(UseWideExtraRanges)
				list.AddRange(CreateNextExtraVisibleIntervals());
			return list;
		}
		internal void RaiseTapEvent(SchedulerGestureEventArgs args) {
			if(Tap != null) Tap(this, args);
		}
		internal void RaiseDoubleTapEvent(SchedulerGestureEventArgs args) {
			if(DoubleTap != null) DoubleTap(this, args);
		}
		internal void RaiseLongPressEvent(SchedulerGestureEventArgs args) {
			if(LongPress != null) LongPress(this, args);
		}
		protected internal virtual void RaiseApplyChanges(UpdateDescriptor updateDescriptor) {
			if(ApplyChanges != null) ApplyChanges(this, new UpdateDescriptorEventArgs(updateDescriptor));
		}
		internal void RaiseIdle() {
			if(Idle != null) Idle(this, EventArgs.Empty);
		}
		bool ISchedulerViewBase.RaiseRequestNativeIdle() {
			return RaiseRequestNativeIdle();
		}
		/// <summary>
		/// The return value tells the caller whether any handler was attached, not whether idle
		/// processing happened.
		/// </summary>
		internal bool RaiseRequestNativeIdle() {
			if(RequestNativeIdle == null) return false;
			RequestNativeIdle(this, EventArgs.Empty);
			return true;
		}
		protected virtual void OnDataStorageChangedCore(SchedulerDataStorage oldValue, SchedulerDataStorage newValue) { 
		}
		internal bool UseWideExtraRanges { get; set; }
		readonly AppointmentsCache layoutAppointmentsCache;
		readonly List<DateTimeRange> layoutAppointmentsIntervals;
		internal ActionQueue ActionQueue { get; }
		/// <summary>
		/// Once this view has a parent, tracked non-visual elements that are still unparented are
		/// adopted. Visual elements and elements that already have a parent are left as they are.
		/// </summary>
		protected override void OnParentSet() {
			base.OnParentSet();
			foreach(var ob in childElements) {
				var el = ob as Microsoft.Maui.Controls.Element;
				if(el != null && el.Parent == null && !(el is Microsoft.Maui.Controls.VisualElement)) {
					el.Parent = this;
				}
			}
		}
		protected virtual void UpdateInnerVisibleWorkTime(DateTimeRangeCollection visibleIntervals) {
		}
		#region IBindableObject
		/// <summary>
		/// Children get the new context before base processing raises the change for this view.
		/// </summary>
		protected override void OnBindingContextChanged() {
			foreach(var ob in childElements) {
				MauiReflection.BindableObject.SetInheritedBindingContext(ob, BindingContext);
			}
			base.OnBindingContextChanged();
		}
		#endregion
		/// <summary>
		/// The old appearance is detached before the new one is attached, so it never stays tied to
		/// this view. The invalidation that follows is not treated as a theme change.
		/// </summary>
		void OnViewAppearanceChanged(AppearanceBase oldValue, AppearanceBase newValue) {
			(oldValue as IAppearanceElement)?.Detach();
			(newValue as IAppearanceElement)?.Attach(this);
			InvalidateView(false);
		}
		protected static void OnViewAppearanceChanged(ViewBase view, AppearanceBase oldValue, AppearanceBase newValue) {
			view?.OnViewAppearanceChanged(oldValue, newValue);
		}
		/// <summary>
		/// The subclass hook sees the new Start before the intervals are recomputed, then only a
		/// visible-interval update is queued.
		/// </summary>
		void OnStartChanged() {
			OnStartChangedCore(Start);
			UpdateVisibleIntervals();
			QueueApplyChanges(SchedulerChangeActions.VisibleIntervalsChanged);
		}
		void OnFirstDayOfWeekChanged() {
			UpdateVisibleIntervals();
			QueueApplyChanges(SchedulerChangeActions.VisibleIntervalsChanged);
		}
		/// <summary>
		/// Unlike Start and FirstDayOfWeek, a WorkDays change queues ActiveViewChanged, the same
		/// action Rebuild uses.
		/// </summary>
		void OnWorkDaysChanged(WeekDays oldValue, WeekDays newValue) {
			UpdateVisibleIntervals();
			QueueApplyChanges(SchedulerChangeActions.ActiveViewChanged);
		}
		void OnShowDayHeadersChanged(bool oldValue, bool newValue) {
			QueueApplyChanges(SchedulerChangeActions.ActiveViewChanged);
		}
		void OnDataStorageChanged(SchedulerDataStorage oldStorage, SchedulerDataStorage newStorage) {
			// The view is unregistered from the old storage before it is registered with the new
			// one, so it is never attached to both. The subclass hook runs after both, then the
			// new storage's appointments are queued for layout.
			if(oldStorage != null)
				oldStorage.UnregisterView(this);
			if(newStorage != null)
				newStorage.RegisterView(this);
			OnDataStorageChangedCore(oldStorage, newStorage);
			QueueApplyChanges(SchedulerChangeActions.StorageAppointmentsChanged);
		}
		#region IBindingContextParent
		/// <summary>
		/// An old child is stripped of its binding context and parent and is no longer tracked. A
		/// new child that is not an Element gets the binding context directly. An unparented
		/// non-visual Element is parented to this view instead. Every new child is tracked, so
		/// later context changes reach it through OnBindingContextChanged.
		/// </summary>
		void IBindingContextParent.ChildChanged(Microsoft.Maui.Controls.BindableObject oldObj, Microsoft.Maui.Controls.BindableObject newObj) {
			if(oldObj != null) {
				oldObj.BindingContext = null;
				var oldEl = oldObj as Microsoft.Maui.Controls.Element;
				if(oldEl != null) {
					oldEl.Parent = null;
				}
				childElements.Remove(oldObj);
			}
			if(newObj != null) {
				var newEl = newObj as Microsoft.Maui.Controls.Element;
				if(newEl == null) {
					MauiReflection.BindableObject.SetInheritedBindingContext(newObj, BindingContext);
				} else if(newEl.Parent == null && !(newEl is Microsoft.Maui.Controls.VisualElement)) {
					newEl.Parent = this;
				}
				childElements.Add(newObj);
			}
		}
		#endregion
		/// <summary>
		/// Raised by InvalidateView and exposed to IDXViewController subscribers through the
		/// explicit accessors below.
		/// </summary>
		private event EventHandler<DXViewInvalidateEventArgs> invalidateView;
		event EventHandler<DXViewInvalidateEventArgs> IDXViewController.InvalidateView { add { invalidateView += value; } remove { invalidateView -= value; } }
		void IAppearanceOwner.OnAppearanceChanged(bool isThemeChanged) {
			InvalidateView(isThemeChanged);
		}
		/// <summary>
		/// Each invalidation both queues a full view rebuild and notifies subscribers, passing
		/// along whether a theme change caused it.
		/// </summary>
		protected void InvalidateView(bool isThemeChanged) {
			QueueApplyChanges(SchedulerChangeActions.ActiveViewChanged);
			invalidateView?.Invoke(this, new DXViewInvalidateEventArgs(isThemeChanged));
		}
	}
}
