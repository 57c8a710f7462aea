/*
 * Checks which days each view type shows and how navigation moves them across a year end. WeekView
 * and WorkWeekView move by weeks, DayView by days, and MonthView by weeks with WeekCount rows.
 * Days reads the start of each visible interval. Other tests cover the culture default for
 * FirstDayOfWeek and the extended ranges built around the visible week.
 */
using System;
using System.Globalization;
using System.Linq;
using DevExpress.Maui.Scheduler;
using Xunit;

public class NavigationTests {
	/// <summary>
	/// A Wednesday in the last week of the year, so the shown weeks cross into the next month and
	/// year.
	/// </summary>
	static readonly DateTime Wednesday = new DateTime(2026, 12, 30);
	static DateTime[] Days(ViewBase view) => view.VisibleIntervals.Select(x => x.Start).ToArray();

	[Theory]
	[InlineData(DayOfWeek.Monday, 28)]
	[InlineData(DayOfWeek.Sunday, 27)]
	public void WeekViewShowsTheWeekAcrossMonthAndYearAndMovesByWeeks(DayOfWeek firstDay, int firstDate) {
		var view = new WeekView { Start = Wednesday, FirstDayOfWeek = firstDay };
		Views.Connect(view);
		// With a Monday start, the week holding Wednesday the 30th begins on the 28th; with a
		// Sunday start it begins on the 27th.
		DateTime first = new DateTime(2026, 12, firstDate);
		Assert.Equal(Enumerable.Range(0, 7).Select(x => first.AddDays(x)), Days(view));
		Assert.Equal(firstDay, view.VisibleIntervals[0].Start.DayOfWeek);
		view.NavigateForward(1);
		Assert.Equal(first.AddDays(7), Days(view)[0]);
		view.NavigateBackward(1);
		view.NavigateBackward(1);
		Assert.Equal(first.AddDays(-7), Days(view)[0]);
	}

	[Fact]
	public void WeekViewMovesAWeekWhileShowingWorkTimeOnly() {
		var view = new WeekView { Start = new DateTime(2026, 12, 28), FirstDayOfWeek = DayOfWeek.Monday, ShowWorkTimeOnly = true };
		Views.Connect(view);
		// Work-time-only mode limits hours, not days, so navigation still moves by seven days.
		view.NavigateForward(1);
		Assert.Equal(new DateTime(2027, 1, 4), Days(view)[0]);
		view.NavigateBackward(1);
		Assert.Equal(new DateTime(2026, 12, 28), Days(view)[0]);
	}

	[Fact]
	public void UnsetFirstDayOfWeekFollowsTheCulture() {
		CultureInfo culture = CultureInfo.CurrentCulture;
		try {
			// The culture is restored in finally so that later tests keep the original one.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			Assert.Equal(DayOfWeek.Monday, new WeekView().FirstDayOfWeek);
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			Assert.Equal(DayOfWeek.Sunday, new WeekView().FirstDayOfWeek);
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void WorkWeekViewShowsWorkDaysFollowsTheirChangeAndMovesByWeeks() {
		var view = new WorkWeekView { Start = Wednesday, FirstDayOfWeek = DayOfWeek.Monday };
		Views.Connect(view);
		// The default work days, Monday to Friday, give the 28th–31st and the 1st of the next
		// year.
		Assert.Equal(Enumerable.Range(28, 4).Select(x => new DateTime(2026, 12, x)).Append(new DateTime(2027, 1, 1)), Days(view));
		view.WorkDays = WeekDays.Monday | WeekDays.Saturday;
		// A WorkDays change reshapes the visible days at once, without RunIdle.
		Assert.Equal(new[] { new DateTime(2026, 12, 28), new DateTime(2027, 1, 2) }, Days(view));
		view.NavigateForward(1);
		Assert.Equal(new[] { new DateTime(2027, 1, 4), new DateTime(2027, 1, 9) }, Days(view));
	}

	[Fact]
	public void WorkWeekExtraRangesReachTheNearestWorkDaysBeyondTheNeighbourWeeks() {
		var view = new WorkWeekView { Start = Wednesday, FirstDayOfWeek = DayOfWeek.Monday, WorkDays = WeekDays.Monday | WeekDays.Thursday, UseWideExtraRanges = true };
		Views.Connect(view);
		// These are day numbers counted from the 1st: the visible Monday and Thursday plus three
		// work days on each side. 17, 21 and 24 come before the week, and 35, 38 and 42 (the 4th,
		// 7th and 11th of the next month) come after it.
		var expected = new[] { 17, 21, 24, 28, 31, 35, 38, 42 }.Select(x => new DateTime(2026, 12, 1).AddDays(x - 1));
		Assert.Equal(expected, view.CreateExtendedVisibleIntervals().Select(x => x.Start.Date));
	}

	[Fact]
	public void DayViewShowsTheDayOfStartAndMovesByDelta() {
		var view = new DayView { Start = Wednesday.AddHours(15) };
		Views.Connect(view);
		// Start's time of day is dropped and the whole day is shown.
		Assert.Equal(new[] { Wednesday }, Days(view));
		view.NavigateForward(3);
		// Going forward 3 days from the 30th crosses the year to the 2nd.
		Assert.Equal(new[] { new DateTime(2027, 1, 2) }, Days(view));
		view.NavigateBackward(1);
		Assert.Equal(new[] { new DateTime(2027, 1, 1) }, Days(view));
	}

	[Fact]
	public void MonthViewShowsWeekCountWeeksAndMovesScrollsAndStoresCounts() {
		var view = new MonthView { Start = Wednesday, FirstDayOfWeek = DayOfWeek.Monday, WeekCount = 2 };
		var handler = (DevExpress.Maui.Scheduler.Internal.MonthViewHandler)Views.Connect(view);
		Assert.Equal(Enumerable.Range(0, 14).Select(x => new DateTime(2026, 12, 28).AddDays(x)), Days(view));
		// WeekCount 0 is raised to 1, which leaves 7 days.
		view.WeekCount = 0;
		Assert.Equal(1, view.WeekCount);
		Assert.Equal(7, view.VisibleIntervals.Count);
		view.NavigateForward(2);
		// Going forward two weeks moves Start from the week's Monday, the 28th, by 14 days.
		Assert.Equal(new DateTime(2027, 1, 11), view.Start);
		handler.ScrollTo(new DateTime(2027, 2, 5));
		// ScrollTo a Friday sets Start to the Monday of its week.
		Assert.Equal(new DateTime(2027, 2, 1), view.Start);
		// UpdateWeekCount stores the count, but the visible intervals stay at 7 days.
		view.UpdateWeekCount(4);
		Assert.Equal(4, view.WeekCount);
		Assert.Equal(7, view.VisibleIntervals.Count);
	}

	[Fact]
	public void WideExtraRangesKeepDateOrderAndIntervalNavigationMovesSevenDays() {
		var view = new WeekView { Start = Wednesday, FirstDayOfWeek = DayOfWeek.Monday };
		Views.Connect(view);
		Assert.Equal(7, view.CreateExtendedVisibleIntervals().Count);
		view.UseWideExtraRanges = true;
		var starts = view.CreateExtendedVisibleIntervals().Select(x => x.Start).ToList();
		// Wide extra ranges add 8 days before and 8 after the 7 visible ones, in date order; 28 −
		// 8 gives the 20th.
		Assert.Equal(7 + 8 + 8, starts.Count);
		Assert.Equal(starts.OrderBy(x => x), starts);
		Assert.Equal(new DateTime(2026, 12, 20), starts[0]);
		// Interval navigation moves Start from the Wednesday to the next Monday, and back to the
		// week's Monday.
		view.NavigateNextInterval();
		Assert.Equal(new DateTime(2027, 1, 4), view.Start);
		view.NavigatePrevInterval();
		Assert.Equal(new DateTime(2026, 12, 28), view.Start);
	}
}
