/*
 * Checks how views turn storage appointments into VisualData: one cell container per day or week
 * row, with each appointment's interval, lane and all-day placement. It also checks how changes to
 * the storage or to view settings are queued and applied. Week connects a Monday-first WeekView to
 * the given storage, and Find looks up an appointment's view model in one container by index.
 * Queued work runs only on RunIdle, so tests count ApplyChanges runs to show that several changes
 * merge into one layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Scheduler;
using DevExpress.Maui.Scheduler.Internal;
using Microsoft.Maui.Graphics;
using Xunit;

public class LayoutTests {
	static readonly DateTime Monday = new DateTime(2026, 12, 14);
	/// <summary>
	/// xUnit creates a new class instance for each test, so every test gets an empty storage.
	/// </summary>
	readonly SchedulerDataStorage storage = new SchedulerDataStorage();
	static TimeSpan H(double hours) => TimeSpan.FromHours(hours);
	static (WeekView, SchedulerViewHandler<WeekView>) Week(SchedulerDataStorage storage) {
		var view = new WeekView { DataStorage = storage, Start = Monday, FirstDayOfWeek = DayOfWeek.Monday };
		return (view, Views.Connect(view));
	}
	/// <summary>
	/// Returns null when the appointment has no view model in that container, and the tests use
	/// that to show absence.
	/// </summary>
	static AppointmentViewModel Find(ViewBase view, int container, AppointmentItem appointment) =>
		view.VisualData.AllCellContainers[container].Appointments.SingleOrDefault(x => x.Appointment == appointment);

	[Fact]
	public void WeekViewPlacesAppointmentsInTheirDaysSlotsLanesAndAllDayArea() {
		AppointmentItem meeting = Views.Add(storage, Monday.AddHours(10).AddMinutes(10), H(0.5));
		AppointmentItem overlap = Views.Add(storage, Monday.AddHours(10), H(2));
		AppointmentItem allDay = Views.Add(storage, Monday.AddDays(1), H(24));
		AppointmentItem flagged = Views.Add(storage, Monday.AddDays(2).AddHours(9), H(1));
		flagged.AllDay = true;
		var (view, handler) = Week(storage);
		// There are seven day columns followed by seven all-day containers, so index 8 is
		// Tuesday's all-day container.
		Assert.Equal(7 + 7, view.VisualData.AllCellContainers.Count);
		// Half-hour cells give 24 × 2 = 48 per day.
		Assert.All(view.VisualData.AllCellContainers.Take(7), x => Assert.Equal(48, x.Cells.Count));
		// With snapping, 10:10–10:40 is stretched to cell edges: 10:10 moves down to 10:00 and
		// 10:40 moves up to 11:00.
		Assert.Equal(new DateTimeRange(Monday.AddHours(10), Monday.AddHours(11)), Find(view, 0, meeting).Interval);
		// overlap starts earlier and takes lane 0, so meeting gets lane 1 of 2.
		Assert.Equal((1, 2), (Find(view, 0, meeting).LaneIndex, Find(view, 0, meeting).LaneCount));
		Assert.Equal((0, 2), (Find(view, 0, overlap).LaneIndex, Find(view, 0, overlap).LaneCount));
		Assert.Empty(view.VisualData.AllCellContainers[1].Appointments);
		// A 24-hour item from midnight and an item flagged AllDay both land in all-day containers,
		// not in day columns.
		Assert.NotNull(Find(view, 8, allDay));
		Assert.NotNull(Find(view, 9, flagged));
		AppointmentItem trip = Views.Add(storage, Monday.AddDays(6).AddHours(19), H(24.5));
		view.VisibleTime = new TimeSpanRange(H(9), H(18));
		handler.RunIdle();
		// trip starts Sunday at 19:00 and lasts 24.5 hours; it is found in Sunday's all-day
		// container, 13.
		Assert.NotNull(Find(view, 13, trip));
		// Without snapping the interval is the appointment's own. Without the all-day area only 7
		// containers remain, and the all-day item sits in its day column.
		view.SnapToCellsMode = SnapToCellsMode.Never;
		view.ShowAllDayArea = false;
		handler.RunIdle();
		Assert.Equal(7, view.VisualData.AllCellContainers.Count);
		Assert.Equal(new DateTimeRange(meeting.Start, meeting.End), Find(view, 0, meeting).Interval);
		Assert.NotNull(Find(view, 1, allDay));
	}

	[Fact]
	public void AnAppointmentCrossingMidnightCoversBothDays() {
		AppointmentItem night = Views.Add(storage, Monday.AddHours(22), H(4));
		var (view, handler) = Week(storage);
		// Each day column clips the item to its own day: 22:00–24:00 on Monday and 00:00–02:00 on
		// Tuesday.
		Assert.Equal(new DateTimeRange(Monday.AddHours(22), Monday.AddDays(1)), Find(view, 0, night).Interval);
		Assert.Equal(new DateTimeRange(Monday.AddDays(1), Monday.AddDays(1).AddHours(2)), Find(view, 1, night).Interval);
	}

	[Fact]
	public void LanesOfThreeOverlappingAppointmentsAreReusedWhenFree() {
		// The tuples are (start hour, hours): 9–12, 10–11, 10.5–12, 11–12 and 13–14.
		var items = new[] { (9.0, 3.0), (10, 1), (10.5, 1.5), (11, 1), (13, 1) }.Select(x => Views.Add(storage, Monday.AddHours(x.Item1), H(x.Item2))).ToList();
		var (view, handler) = Week(storage);
		// The first four items share three lanes. 11–12 reuses lane 1, which 10–11 frees at 11:00,
		// and the 13:00 item stands alone with one lane.
		Assert.Equal(new[] { (0, 3), (1, 3), (2, 3), (1, 3), (0, 1) }, items.Select(x => (Find(view, 0, x).LaneIndex, Find(view, 0, x).LaneCount)));
	}

	[Fact]
	public void MonthViewPlacesAppointmentsInWeekRowsStackedByDay() {
		AppointmentItem morning = Views.Add(storage, Monday.AddDays(1).AddHours(10), H(1));
		AppointmentItem afternoon = Views.Add(storage, Monday.AddDays(1).AddHours(14), H(1));
		AppointmentItem nextWeek = Views.Add(storage, Monday.AddDays(8).AddHours(10), H(1));
		// WeekCount 2 gives one container per week row, each with seven day cells.
		var view = new MonthView { DataStorage = storage, Start = Monday, FirstDayOfWeek = DayOfWeek.Monday, WeekCount = 2 };
		var handler = Views.Connect(view);
		Assert.Equal(new[] { 7, 7 }, view.VisualData.AllCellContainers.Select(x => x.Cells.Count));
		// Month cells cover whole days, so the afternoon item spans Tuesday from midnight to
		// midnight.
		Assert.Equal(new DateTimeRange(Monday.AddDays(1), Monday.AddDays(2)), Find(view, 0, afternoon).Interval);
		// Items on the same day stack by start: the morning item is in lane 0 and the afternoon
		// item in lane 1.
		Assert.Equal((0, 2), (Find(view, 0, morning).LaneIndex, Find(view, 0, morning).LaneCount));
		Assert.Equal((1, 2), (Find(view, 0, afternoon).LaneIndex, Find(view, 0, afternoon).LaneCount));
		Assert.NotNull(Find(view, 1, nextWeek));
		// ShowWorkDaysOnly leaves 5 cells per row.
		view.ShowWorkDaysOnly = true;
		handler.RunIdle();
		Assert.Equal(new[] { 5, 5 }, view.VisualData.AllCellContainers.Select(x => x.Cells.Count));
	}

	[Fact]
	public void LayoutFollowsTheDataOnceForSeveralChangesInEveryRegisteredView() {
		var (week, weekHandler) = Week(storage);
		var month = new MonthView { DataStorage = storage, Start = Monday };
		var monthHandler = Views.Connect(month);
		int weekRuns = 0, monthRuns = 0;
		week.ApplyChanges += (sender, e) => weekRuns++;
		month.ApplyChanges += (sender, e) => monthRuns++;
		AppointmentItem first = Views.Add(storage, Monday.AddHours(9), H(1));
		AppointmentItem second = Views.Add(storage, Monday.AddHours(13), H(1));
		first.End = Monday.AddHours(12);
		weekHandler.RunIdle();
		monthHandler.RunIdle();
		// Three storage changes before RunIdle merge into one run per view.
		Assert.Equal((1, 1), (weekRuns, monthRuns));
		Assert.Equal(Monday.AddHours(12), Find(week, 0, first).Interval.End);
		Assert.NotNull(Find(week, 0, second));
		storage.RemoveAppointment(second);
		weekHandler.RunIdle();
		Assert.Null(Find(week, 0, second));
		storage.RefreshData();
		weekHandler.RunIdle();
		storage.TimeZone = TimeZoneInfo.FindSystemTimeZoneById("Asia/Tokyo");
		weekHandler.RunIdle();
		monthHandler.RunIdle();
		// The removal, RefreshData and the time zone change each add a week run, 4 in all. The
		// month handler idles only once more, so its queued changes merge into one run, 2 in all.
		Assert.Equal((4, 2), (weekRuns, monthRuns));
		// Once the week view has a new empty storage, additions to the old storage no longer show
		// in it. The week makes one run and Monday's container stays empty.
		week.DataStorage = new SchedulerDataStorage();
		Views.Add(storage, Monday.AddHours(9), H(1));
		weekHandler.RunIdle();
		Assert.Equal(5, weekRuns);
		Assert.Empty(week.VisualData.AllCellContainers[0].Appointments);
	}

	[Fact]
	public void TheQueueRunsNothingWhenNothingIsPendingAndMergesActions() {
		var (view, handler) = Week(storage);
		var runs = new List<bool>();
		view.ApplyChanges += (sender, e) => runs.Add(e.UpdateDescriptor.IsVisualDataRecreated);
		handler.RunIdle();
		// With nothing queued, neither RunIdle nor ForceRunAllQueuedActions raises ApplyChanges.
		view.ActionQueue.ForceRunAllQueuedActions();
		Assert.Empty(runs);
		view.QueueApplyChanges(SchedulerChangeActions.UpdateMoreButtons);
		// The two queued actions merge into a single run that recreates VisualData, and the second
		// RunIdle finds nothing left to do.
		view.QueueApplyChanges(SchedulerChangeActions.ActiveViewChanged);
		handler.RunIdle();
		handler.RunIdle();
		Assert.Equal(new[] { true }, runs);
	}

	[Fact]
	public void TheCacheDropsIntervalsNoLongerVisible() {
		var loaded = new List<DateTimeRange>();
		var days = Enumerable.Range(0, 3).Select(x => new DateTimeRange(Monday.AddDays(x), Monday.AddDays(x + 1))).ToList();
		// The loader records each interval it is asked for, so a cached interval is not recorded
		// again.
		var cache = new AppointmentsCache(x => { loaded.Add(x); return new List<AppointmentItem>(); });
		cache.UpdateIntervals(days.Take(2).ToList());
		cache.UpdateIntervals(days.Skip(1).ToList());
		cache.UpdateIntervals(days.Take(1).ToList());
		// Day 1 is kept from the first call. Day 0, dropped by the second call, is loaded again by
		// the third.
		Assert.Equal(new[] { days[0], days[1], days[2], days[0] }, loaded);
	}

	[Fact]
	public void ClearCellsMarksOnlyContainersWithContent() {
		// An empty VisibleTime leaves the day column with no content, so only the all-day
		// container becomes Dirty.
		var view = new DayView { Start = Monday, VisibleTime = TimeSpanRange.Empty };
		Views.Connect(view);
		view.VisualData.ClearCells();
		Assert.Equal(new[] { ContainerState.Empty, ContainerState.Dirty }, view.VisualData.AllCellContainers.Select(x => x.State));
	}

	[Fact]
	public void AppearanceChangesRebuildInvalidateAndShareTheBindingContext() {
		var (view, handler) = Week(storage);
		var runs = new List<bool>();
		int invalidated = 0;
		view.ApplyChanges += (sender, e) => runs.Add(e.UpdateDescriptor.IsVisualDataRecreated);
		((IDXViewController)view).InvalidateView += (sender, e) => invalidated++;
		AppointmentAppearance old = view.AppointmentAppearance;
		var appearance = new AppointmentAppearance();
		// Replacing the appearance and changing the new one's color each recreate VisualData and
		// invalidate the view. A change to the old appearance does neither, which gives 2 runs and
		// 2 invalidations.
		view.AppointmentAppearance = appearance;
		handler.RunIdle();
		appearance.BackgroundColor = Colors.Red;
		old.BackgroundColor = Colors.Blue;
		handler.RunIdle();
		Assert.Equal(new[] { true, true }, runs);
		Assert.Equal(2, invalidated);
		var context = new object();
		// The BindingContext reaches the current appearance, and the replaced appearance's context
		// is null.
		view.BindingContext = context;
		Assert.Same(context, appearance.BindingContext);
		Assert.Null(old.BindingContext);
		// GetActualAppearance returns ActualAppearance, also for a DayView that was never
		// connected.
		Assert.Same(view.ActualAppearance, DayViewBase.GetActualAppearance(view));
		var dayView = new DayView();
		Assert.Same(dayView.ActualAppearance, DayViewBase.GetActualAppearance(dayView));
	}

	[Fact]
	public void GesturesReportTheCellAndAppointmentAndSwipesFollowAllowSwipe() {
		AppointmentItem meeting = Views.Add(storage, Monday.AddHours(10), H(1));
		var (view, handler) = Week(storage);
		var taps = new List<SchedulerGestureEventArgs>();
		view.Tap += (sender, e) => taps.Add(e);
		view.DoubleTap += (sender, e) => taps.Add(e);
		view.LongPress += (sender, e) => taps.Add(e);
		// 10.6 hours is 10:36, which is inside the meeting; the tap interval is its 10:30–11:00
		// cell.
		handler.Tap(Monday.AddHours(10.6));
		// 14:00 is an empty slot, so Appointment is null.
		handler.DoubleTap(Monday.AddHours(14));
		handler.LongPress(Monday.AddHours(10.2));
		Assert.Equal(new[] { meeting, null, meeting }, taps.Select(x => x.Appointment));
		Assert.Equal(new DateTimeRange(Monday.AddHours(10.5), Monday.AddHours(11)), taps[0].Interval);
		// With AllowSwipe off, a forward swipe leaves the week where it is; with it on, the view
		// moves seven days.
		view.AllowSwipe = false;
		handler.Swipe(true);
		Assert.Equal(Monday, view.VisibleIntervals[0].Start);
		view.AllowSwipe = true;
		handler.Swipe(true);
		Assert.Equal(Monday.AddDays(7), view.VisibleIntervals[0].Start);
	}
}
