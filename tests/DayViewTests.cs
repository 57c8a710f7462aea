/*
 * Exercises DayView and WeekView through a connected handler. It covers how VisibleTime, WorkTime
 * and ShowWorkTimeOnly give the actual visible hours, where the top row scrolls, and how
 * TimeScaleSlotCount splits the cells. It also covers how CustomWorkTime answers are cached and
 * when the time indicator and marker show. Changes that rebuild the layout are queued, so tests
 * call RunIdle before reading VisualData. NineToSix is the work time the assertions expect when
 * nothing else is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Maui.Scheduler;
using DevExpress.Maui.Scheduler.Internal;
using Microsoft.Maui.Graphics;
using Xunit;

public class DayViewTests {
	static readonly DateTime Monday = new DateTime(2026, 12, 14);
	static readonly TimeSpanRange NineToSix = new TimeSpanRange(TimeSpan.FromHours(9), TimeSpan.FromHours(18));
	/// <summary>
	/// Casts to the day-view visual data to reach the time indicator and time marker flags.
	/// </summary>
	static DayViewVisualData Data(DayViewBase view) => (DayViewVisualData)view.VisualData;

	[Fact]
	public void ActualVisibleTimeFollowsVisibleTimeAndWorkTimeOnlyWhileShowWorkTimeOnly() {
		var view = new WeekView { Start = Monday, FirstDayOfWeek = DayOfWeek.Monday, VisibleTime = new TimeSpanRange(TimeSpan.FromHours(6), TimeSpan.FromHours(22)) };
		var handler = Views.Connect(view);
		// With ShowWorkTimeOnly off, the actual range is VisibleTime itself, so the first day
		// starts at 06:00.
		Assert.Equal(view.VisibleTime, view.ActualVisibleTime);
		Assert.Equal(Monday.AddHours(6), view.ActualVisibleIntervals[0].Start);
		view.ShowWorkTimeOnly = true;
		Assert.Equal(NineToSix, view.ActualVisibleTime);
		// While ShowWorkTimeOnly is on, a VisibleTime change has no effect and the work time still
		// decides the range.
		view.VisibleTime = TimeSpanRange.Day;
		Assert.Equal(NineToSix, view.ActualVisibleTime);
		ViewVisualData before = view.VisualData;
		// A WorkTime change recreates VisualData. The seventh day then spans 08:00–12:00, which is
		// 4 hours of 30-minute cells, or 8 cells.
		view.WorkTime = new TimeSpanRange(TimeSpan.FromHours(8), TimeSpan.FromHours(12));
		handler.RunIdle();
		Assert.NotSame(before, view.VisualData);
		Assert.Equal(new DateTimeRange(Monday.AddDays(6).AddHours(8), Monday.AddDays(6).AddHours(12)), view.ActualVisibleIntervals[6]);
		Assert.Equal(8, view.VisualData.AllCellContainers[6].Cells.Count);
	}

	[Fact]
	public void AnIntervalEndingPastMaxValueIsCapped() {
		// This day's end would overflow past DateTime.MaxValue, so it is capped there.
		var view = new DayView { Start = DateTime.MaxValue.Date };
		Views.Connect(view);
		Assert.Equal(DateTime.MaxValue, view.ActualVisibleIntervals[0].End);
		var lastWeek = new WeekView { Start = DateTime.MaxValue.Date, FirstDayOfWeek = DayOfWeek.Sunday };
		var firstWeek = new WeekView { Start = DateTime.MinValue, FirstDayOfWeek = DayOfWeek.Sunday };
		Views.Connect(lastWeek);
		Views.Connect(firstWeek);
		// The Sunday-first week holding MaxValue.Date would run one day past the calendar's end,
		// and the week holding MinValue would start one day before it. Each therefore keeps 6
		// intervals.
		Assert.Equal((6, DateTime.MaxValue), (lastWeek.ActualVisibleIntervals.Count, lastWeek.ActualVisibleIntervals.Interval.End));
		Assert.Equal((6, DateTime.MinValue), (firstWeek.ActualVisibleIntervals.Count, firstWeek.ActualVisibleIntervals.Interval.Start));
	}

	[Fact]
	public void TopRowTimeStartsAtWorkStartAndScrollsTheLayout() {
		// Only the later WorkTime counts at connect time, so the top row starts at 08:00.
		var view = new DayView { DataStorage = new SchedulerDataStorage(), Start = Monday, WorkTime = new TimeSpanRange(TimeSpan.FromHours(7), TimeSpan.FromHours(17)) };
		view.WorkTime = new TimeSpanRange(TimeSpan.FromHours(8), TimeSpan.FromHours(17));
		Views.Connect(view);
		Assert.Equal(TimeSpan.FromHours(8), view.TopRowTime);
		view.WorkTime = NineToSix;
		// Once connected, a WorkTime change also moves the top row to the new work start.
		Assert.Equal(TimeSpan.FromHours(9), view.TopRowTime);
		var positions = new List<double>();
		view.TopRowTimeChanged += (sender, e) => positions.Add(e.Position);
		view.TopRowTime = TimeSpan.FromHours(12);
		// The position is counted in cells: 12 hours of 30-minute cells is 24, and the scroll
		// offset is 24 cell heights.
		Assert.Equal(new[] { 24.0 }, positions);
		Assert.Equal(24 * view.CellMinHeight, view.VisualData.VerticalScrollOffset);
		// Before the arrange, the bottom row is the end of the day. Arranging 10 cell heights from
		// 12:00 gives 12 + 10 × 0.5 = 17:00.
		Assert.Equal(TimeSpan.FromHours(24), view.BottomRowTime);
		((Microsoft.Maui.IView)view).Arrange(new Rect(0, 0, 400, 10 * view.CellMinHeight));
		Assert.Equal(TimeSpan.FromHours(17), view.BottomRowTime);
	}

	[Fact]
	public void ATopRowTimeSetBeforeInitializationIsKept() {
		// A TopRowTime set before connecting wins over the 07:00 work start: 11 hours at 30
		// minutes per cell is an offset of 22 cell heights.
		var view = new DayView { Start = Monday, TopRowTime = TimeSpan.FromHours(11) };
		view.WorkTime = new TimeSpanRange(TimeSpan.FromHours(7), TimeSpan.FromHours(15));
		var handler = Views.Connect(view);
		Assert.Equal(TimeSpan.FromHours(11), view.TopRowTime);
		Assert.Equal(22 * view.CellMinHeight, view.VisualData.VerticalScrollOffset);
		// Once the visible range starts at 12:00, the offset is 0 and the bottom row is the
		// visible end, 20:00.
		view.VisibleTime = new TimeSpanRange(TimeSpan.FromHours(12), TimeSpan.FromHours(20));
		handler.RunIdle();
		Assert.Equal((0, TimeSpan.FromHours(20)), (view.VisualData.VerticalScrollOffset, view.BottomRowTime));
	}

	[Fact]
	public void TimeScaleSplitsTheIntervalIntoAtLeastOneSlot() {
		var view = new DayView { Start = Monday, TimeScaleSlotCount = 4 };
		var handler = Views.Connect(view);
		// Four slots per hour give 15-minute cells, which is 96 per day.
		Assert.Equal(TimeSpan.FromMinutes(15), view.TimeScale);
		Assert.Equal(96, view.VisualData.AllCellContainers[0].Cells.Count);
		view.TimeScaleSlotCount = 0;
		handler.RunIdle();
		// A slot count of 0 is raised to 1, which gives hour cells, 24 per day.
		Assert.Equal(1, view.TimeScaleSlotCount);
		Assert.Equal(24, view.VisualData.AllCellContainers[0].Cells.Count);
	}

	[Fact]
	public void CustomWorkTimesAreAskedPerIntervalAndCachedByPrecedence() {
		var view = new WeekView { Start = Monday, FirstDayOfWeek = DayOfWeek.Monday };
		Views.Connect(view);
		var lunchBreak = new[] { new TimeSpanRange(TimeSpan.FromHours(8), TimeSpan.FromHours(12)), new TimeSpanRange(TimeSpan.FromHours(13), TimeSpan.FromHours(17)) };
		var asked = new List<DateTime>();
		view.CustomWorkTime += (sender, e) => {
			asked.Add(e.Interval.Start);
			// Monday gets two ranges through WorkTimes, Tuesday gets one through WorkTime, and
			// Wednesday gets an inverted range.
			if(e.Interval.Start == Monday)
				e.WorkTimes = lunchBreak.ToList();
			if(e.Interval.Start == Monday.AddDays(1))
				e.WorkTime = new TimeSpanRange(TimeSpan.FromHours(10), TimeSpan.FromHours(14));
			if(e.Interval.Start == Monday.AddDays(2))
				e.WorkTime = new TimeSpanRange(TimeSpan.FromHours(14), TimeSpan.FromHours(10));
		};
		var cache = new CustomDayWorkTimesCache();
		var days = view.VisibleIntervals.ToList();
		view.CalculateWorkTimes(cache, days);
		// The handler is asked once for each visible day, in order.
		Assert.Equal(days.Select(x => x.Start), asked);
		Assert.Equal(lunchBreak, cache.FindRanges(days[0]));
		Assert.Equal(new[] { new TimeSpanRange(TimeSpan.FromHours(10), TimeSpan.FromHours(14)) }, cache.FindRanges(days[1]));
		// The cache holds NineToSix for Wednesday, not the inverted 14:00–10:00 range.
		Assert.Equal(new[] { NineToSix }, cache.FindRanges(days[2]));
		// Saturday and Sunday get an empty range while Friday gets NineToSix. TryGetWorkTimes
		// gives the same answers without a cache argument.
		Assert.Equal(new[] { TimeSpanRange.Empty }, cache.FindRanges(days[5]));
		Assert.Equal(new[] { TimeSpanRange.Empty }, view.TryGetWorkTimes(days[6]));
		Assert.Equal(new[] { NineToSix }, view.TryGetWorkTimes(days[4]));
	}

	[Fact]
	public void CurrentTimePositionIsNowOnTodaysColumnAfterALayout() {
		var view = new DayView { Start = DateTime.Today, VisibleTime = new TimeSpanRange(TimeSpan.Zero, TimeSpan.FromMinutes(1)) };
		var handler = Views.Connect(view);
		var positions = new List<double>();
		view.CurrentTimePositionChanged += (sender, e) => positions.Add(e.Position);
		// Positions are in cells: the time since midnight divided by TimeScale. It is taken before
		// and after the layout, so the reported value must fall between the two.
		double before = (DateTime.Now - DateTime.Today) / view.TimeScale;
		view.ShowAllDayArea = false;
		handler.RunIdle();
		double after = (DateTime.Now - DateTime.Today) / view.TimeScale;
		Assert.InRange(Assert.Single(positions), before, after);
		view.NavigateForward(1);
		handler.RunIdle();
		// Once the view moves off today, the position is reported as -1.
		Assert.Equal(-1, positions.Last());
	}

	[Theory]
	[InlineData(TimeIndicatorVisibility.Always, true, true)]
	[InlineData(TimeIndicatorVisibility.TodayView, true, false)]
	[InlineData(TimeIndicatorVisibility.Never, false, false)]
	public void TimeIndicatorAndMarkerShowAsTheirVisibilitySays(TimeIndicatorVisibility visibility, bool today, bool otherDay) {
		// The same numeric value is cast to TimeMarkerVisibility, so the marker is expected to
		// follow the indicator.
		var view = new DayView { Start = DateTime.Today, TimeIndicatorVisibility = visibility, TimeMarkerVisibility = (TimeMarkerVisibility)visibility };
		var handler = Views.Connect(view);
		Assert.Equal(today, Data(view).IsTimeIndicatorVisible);
		Assert.Equal(today, Data(view).IsTimeMarkerVisible);
		var changed = new List<string>();
		Data(view).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
		view.NavigateForward(1);
		handler.RunIdle();
		// A change of IsTimeIndicatorVisible is raised only when the flag actually flips, as it
		// does for TodayView.
		Assert.Equal(today != otherDay, changed.Contains(nameof(DayViewVisualData.IsTimeIndicatorVisible)));
		Assert.Equal(otherDay, Data(view).IsTimeIndicatorVisible);
		Assert.Equal(otherDay, Data(view).IsTimeMarkerVisible);
	}
}
