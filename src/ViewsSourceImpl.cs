/*
 * Supplies date navigation and visible-interval calculation for the week, work-week and month
 * scheduler views. Each view turns a date into its visible intervals through a matching
 * VisibleIntervalsHelper factory. Navigating forward or backward moves Start, but only passes the
 * new date to VisibleIntervalsHelper.Update when HasLimitInterval is false; otherwise navigation
 * does nothing. The Prev/Next extra-interval overrides build the neighbouring period. Month view
 * also guards WeekCount changes with a Locker shared between the property callback and
 * UpdateWeekCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
namespace DevExpress.Maui.Scheduler {
	public class WeekView : DayViewBase, DevExpress.Maui.Core.Internal.IDXViewController {
		public WeekView()
			: base() {
			ActualAppearance = new WeekViewActualAppearance(this);
		}
		public WeekViewActualAppearance ActualAppearance { get; }
		internal override void NavigateForward(int delta) {
			DateTime nextStart = Start;
			// The step is the current visible interval's length rounded up to whole days, so a 7-day week
			// moves 7 days. The later .Date drops any time of day from Start.
			nextStart = nextStart.Add(TimeSpan.FromDays(Math.Ceiling(ActualVisibleIntervals.Interval.Duration.TotalDays)));
			ShiftStartAndCellSelection(nextStart.Date);
		}
		/// <summary>
		/// This mirrors NavigateForward. A 7-day visible interval moves Start back 7 days, and
		/// .Date clears the time of day.
		/// </summary>
		internal override void NavigateBackward(int delta) {
			DateTime nextStart = Start;
			nextStart = nextStart.Add(-TimeSpan.FromDays(Math.Ceiling(ActualVisibleIntervals.Interval.Duration.TotalDays)));
			ShiftStartAndCellSelection(nextStart.Date);
		}
		/// <summary>
		/// Start is passed to Update unchanged. Unlike MonthView.ShiftStart, it is not first
		/// snapped to the start of the computed intervals.
		/// </summary>
		void ShiftStartAndCellSelection(DateTime start) {
			if(!HasLimitInterval) {
				var viewStart = this.ActualVisibleIntervals[0].Start;
				var offset = CalculateVisibleIntervals(start).Start - viewStart;
				if(ShowWorkTimeOnly) {
					offset += ActualWorkTime.Start;
				}
				Scheduler.Internal.VisibleIntervalsHelper.Update(this, start);
			}
		}
		/// <summary>
		/// The intervals come from CreateWeekIntervals, anchored on FirstDayOfWeek.
		/// </summary>
		internal override Scheduler.Internal.DateTimeRangeCollection CalculateVisibleIntervals(DateTime date) {
			return Scheduler.Internal.VisibleIntervalsHelper.CreateWeekIntervals(date, FirstDayOfWeek);
		}
		protected override void OnStartChangedCore(DateTime start) {
		}
		/// <summary>
		/// This builds the previous week's intervals from Start minus 7 days. It then inserts, at
		/// index 0, a single day interval for the day before that week's first interval. For a
		/// Monday-first week this yields the preceding Sunday followed by the prior week, before
		/// CalcActualVisibleIntervals processes the list.
		/// </summary>
		protected override IList<DateTimeRange> CreatePrevExtraVisibleIntervals() {
			var intervals = CalculateVisibleIntervals(Start.Add(-TimeSpan.FromDays(7)));
			var daysIntervals = Scheduler.Internal.VisibleIntervalsHelper.CreateDaysIntervals(new List<DateTime> {
				intervals.First().Start.AddDays(-1)
			});
			intervals.Insert(0, daysIntervals.First());
			intervals = CalcActualVisibleIntervals(intervals);
			return intervals;
		}
		/// <summary>
		/// This mirrors the previous-week case. It takes the next week's intervals and appends a
		/// day interval starting one day after the last interval's start.
		/// </summary>
		protected override IList<DateTimeRange> CreateNextExtraVisibleIntervals() {
			var intervals = CalculateVisibleIntervals(Start.Add(TimeSpan.FromDays(7)));
			var daysIntervals = Scheduler.Internal.VisibleIntervalsHelper.CreateDaysIntervals(new List<DateTime> {
				intervals.Last().Start.AddDays(1)
			});
			intervals.Add(daysIntervals.First());
			intervals = CalcActualVisibleIntervals(intervals);
			return intervals;
		}
	}
	public class WorkWeekView : DayViewBase {
		public WorkWeekView()
			: base() {
			ActualAppearance = new WorkWeekViewActualAppearance(this);
		}
		public WorkWeekViewActualAppearance ActualAppearance { get; }
		/// <summary>
		/// The step is a fixed 7 days, unlike WeekView, whose step follows the visible interval
		/// length.
		/// </summary>
		internal override void NavigateForward(int delta) {
			ShiftStartAndCellSelection(Start.Add(TimeSpan.FromDays(7)));
		}
		internal override void NavigateBackward(int delta) {
			ShiftStartAndCellSelection(Start.Add(-TimeSpan.FromDays(7)));
		}
		/// <summary>
		/// Only the days in WorkDays take part, through CreateWorkWeekIntervals.
		/// </summary>
		internal override Scheduler.Internal.DateTimeRangeCollection CalculateVisibleIntervals(DateTime date) {
			return Scheduler.Internal.VisibleIntervalsHelper.CreateWorkWeekIntervals(date, FirstDayOfWeek, WorkDays);
		}
		protected override void OnStartChangedCore(DateTime start) {
		}
		/// <summary>
		/// The prepended day is derived by TryShiftToPrevWorkDay from the first interval's start
		/// and WorkDays. It is not simply the calendar day before, as it is in WeekView.
		/// </summary>
		protected override IList<DateTimeRange> CreatePrevExtraVisibleIntervals() {
			var intervals = CalculateVisibleIntervals(Start.Add(-TimeSpan.FromDays(7)));
			var daysIntervals = Scheduler.Internal.VisibleIntervalsHelper.CreateDaysIntervals(Internal.DaysHelper.TryShiftToPrevWorkDay(new List<DateTime> {
				intervals.First().Start
			}, WorkDays));
			intervals.Insert(0, daysIntervals.First());
			intervals = CalcActualVisibleIntervals(intervals);
			return intervals;
		}
		/// <summary>
		/// This mirrors the previous case: the last interval's start goes through
		/// TryShiftToNextWorkDay, and the resulting day is appended.
		/// </summary>
		protected override IList<DateTimeRange> CreateNextExtraVisibleIntervals() {
			var intervals = CalculateVisibleIntervals(Start.Add(TimeSpan.FromDays(7)));
			var daysIntervals = Scheduler.Internal.VisibleIntervalsHelper.CreateDaysIntervals(Internal.DaysHelper.TryShiftToNextWorkDay(new List<DateTime> {
				intervals.Last().Start
			}, WorkDays));
			intervals.Add(daysIntervals.First());
			intervals = CalcActualVisibleIntervals(intervals);
			return intervals;
		}
		/// <summary>
		/// This is the same logic as WeekView's method of the same name; Start is handed to Update
		/// as given.
		/// </summary>
		void ShiftStartAndCellSelection(DateTime start) {
			if(!HasLimitInterval) {
				var viewStart = this.ActualVisibleIntervals[0].Start;
				var offset = CalculateVisibleIntervals(start).Start - viewStart;
				if(ShowWorkTimeOnly) {
					offset += ActualWorkTime.Start;
				}
				Scheduler.Internal.VisibleIntervalsHelper.Update(this, start);
			}
		}
	}
	public partial class MonthView : ViewBase {
		/// <summary>
		/// OnWeekCountChanged and UpdateWeekCount share this locker, so both the WeekCount write
		/// and the interval recompute it triggers pass through one lock.
		/// </summary>
		private readonly Scheduler.Internal.Locker weekCountChangedLocker = new Scheduler.Internal.Locker();
		/// <summary>
		/// The appearance properties are registered with a null default. Assigning fresh objects
		/// here means each instance starts with its own non-null appearances.
		/// </summary>
		public MonthView()
			: base() {
			ActualAppearance = new MonthViewActualAppearance(this);
			HeaderItemAppearance = new MonthViewHeaderItemAppearance();
			CellAppearance = new MonthViewCellAppearance();
			AppointmentAppearance = new AppointmentAppearance();
		}
		public MonthViewActualAppearance ActualAppearance { get; }
		public int WeekCount {
			get { return (int)GetValue(WeekCountProperty); }
			set { SetValue(WeekCountProperty, value); }
		}
		public double AppointmentHeight {
			get { return (double)GetValue(AppointmentHeightProperty); }
			set { SetValue(AppointmentHeightProperty, value); }
		}
		public AppointmentAppearance AppointmentAppearance {
			get { return (AppointmentAppearance)GetValue(AppointmentAppearanceProperty); }
			set { SetValue(AppointmentAppearanceProperty, value); }
		}
		public DataTemplate AppointmentTemplate {
			get { return (DataTemplate)GetValue(AppointmentTemplateProperty); }
			set { SetValue(AppointmentTemplateProperty, value); }
		}
		public MonthViewCellAppearance CellAppearance {
			get { return (MonthViewCellAppearance)GetValue(CellAppearanceProperty); }
			set { SetValue(CellAppearanceProperty, value); }
		}
		public DataTemplate CellTemplate {
			get { return (DataTemplate)GetValue(CellTemplateProperty); }
			set { SetValue(CellTemplateProperty, value); }
		}
		public MonthViewHeaderItemAppearance HeaderItemAppearance {
			get { return (MonthViewHeaderItemAppearance)GetValue(HeaderItemAppearanceProperty); }
			set { SetValue(HeaderItemAppearanceProperty, value); }
		}
		public DataTemplate HeaderItemTemplate {
			get { return (DataTemplate)GetValue(HeaderItemTemplateProperty); }
			set { SetValue(HeaderItemTemplateProperty, value); }
		}
		public bool ShowWorkDaysOnly {
			get { return (bool)GetValue(ShowWorkDaysOnlyProperty); }
			set { SetValue(ShowWorkDaysOnlyProperty, value); }
		}
		internal bool StretchAppointments {
			get { return (bool)GetValue(StretchAppointmentsProperty); }
			set { SetValue(StretchAppointmentsProperty, value); }
		}
		/// <summary>
		/// The scrolled-to date is snapped to the first date of the month intervals computed from
		/// it before Update is called.
		/// </summary>
		internal void UpdateStartOnScroll(DateTime start) {
			if(!HasLimitInterval) {
				var raleStart = CalculateVisibleIntervals(start).Start;
				Scheduler.Internal.VisibleIntervalsHelper.Update(this, raleStart);
			}
		}
		/// <summary>
		/// Each unit of delta is one week, so delta 2 moves Start 14 days before ShiftStart
		/// realigns it.
		/// </summary>
		internal override void NavigateForward(int delta) {
			ShiftStart(Start.AddDays(delta * 7));
		}
		internal override void NavigateBackward(int delta) {
			ShiftStart(Start.AddDays(-delta * 7));
		}
		/// <summary>
		/// VisualData is replaced with a new MonthViewVisualData on every call.
		/// </summary>
		internal override void RecreateVisualData(Scheduler.Internal.UpdateDescriptor updateDescriptor) {
			VisualData = new Scheduler.Internal.MonthViewVisualData(this);
		}
		/// <summary>
		/// .Date drops the time of day, so the grid of WeekCount weeks depends only on the date and
		/// FirstDayOfWeek.
		/// </summary>
		internal override Scheduler.Internal.DateTimeRangeCollection CalculateVisibleIntervals(DateTime start) {
			return Scheduler.Internal.VisibleIntervalsHelper.CreateMonthIntervals(start.Date, WeekCount, FirstDayOfWeek);
		}
		protected override Scheduler.Internal.DateTimeRangeCollection CreateInnerVisibleIntervals() {
			return new Scheduler.Internal.DateTimeRangeCollection();
		}
		protected override void OnStartChangedCore(DateTime start) {
		}
		protected override void OnBindingContextChanged() {
			base.OnBindingContextChanged();
		}
		/// <summary>
		/// Values below 1 become 1, and larger values pass through unchanged.
		/// </summary>
		object CoerceWeekCount(int value) {
			if(value < 1)
				return 1;
			return value;
		}
		/// <summary>
		/// Visible intervals are recalculated immediately, while the visual update is only queued
		/// as VisibleIntervalsChanged.
		/// </summary>
		void OnWeekCountChanged() {
			weekCountChangedLocker.DoLockedActionIfNotLocked(() => {
				UpdateVisibleIntervals();
				QueueApplyChanges(Scheduler.Internal.SchedulerChangeActions.VisibleIntervalsChanged);
			});
		}
		/// <summary>
		/// Unlike a WeekCount change, this calls Rebuild directly after recalculating the
		/// intervals.
		/// </summary>
		void ShowWorkDaysOnlyChanged() {
			UpdateVisibleIntervals();
			Rebuild();
		}
		internal void UpdateWeekCount(int weekCount) {
			weekCountChangedLocker.DoLockedActionIfNotLocked(() => WeekCount = weekCount);
		}
		/// <summary>
		/// The target date is replaced by the start of its computed month intervals, so Update
		/// receives an aligned date.
		/// </summary>
		void ShiftStart(DateTime start) {
			if(!HasLimitInterval) {
				var calStart = CalculateVisibleIntervals(start).Start;
				Scheduler.Internal.VisibleIntervalsHelper.Update(this, calStart);
			}
		}
		/// <summary>
		/// The range starts 7*(WeekCount+1) days before Start and spans WeekCount+1 weeks. With
		/// WeekCount 6 it begins 49 days back and asks for 7 weeks.
		/// </summary>
		protected override IList<DateTimeRange> CreatePrevExtraVisibleIntervals() {
			var from = Start;
			from = from.Add(-TimeSpan.FromDays(7 * (WeekCount + 1)));
			return new List<DateTimeRange>(Scheduler.Internal.VisibleIntervalsHelper.CreateMonthIntervals(from.Date, WeekCount + 1, FirstDayOfWeek));
		}
		/// <summary>
		/// The range starts just past the visible weeks, 7*WeekCount days after Start (42 for 6
		/// weeks), and spans one extra week.
		/// </summary>
		protected override IList<DateTimeRange> CreateNextExtraVisibleIntervals() {
			var from = Start;
			from = from.Add(TimeSpan.FromDays(7 * WeekCount));
			return new List<DateTimeRange>(Scheduler.Internal.VisibleIntervalsHelper.CreateMonthIntervals(from.Date, WeekCount + 1, FirstDayOfWeek));
		}
	}
}
