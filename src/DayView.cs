/*
 * Shows a single day. Forward and backward navigation move Start's date by delta days and hand the
 * result to VisibleIntervalsHelper.Update. The visible intervals are built from that one date, and
 * the extra intervals before and after are the same calculation for the neighbouring day.
 */
using System;
using System.Collections.Generic;
using DevExpress.Maui.Scheduler.Internal;

namespace DevExpress.Maui.Scheduler {
	/// <summary>
	/// One day: the day of Start.
	/// </summary>
	public class DayView : DayViewBase {
		public DayView()
			: base() {
			ActualAppearance = new DayViewActualAppearance(this);
		}
		public DayViewActualAppearance ActualAppearance { get; }
		internal override void NavigateForward(int delta) {
			// Date drops the time of day, so a Start of 10 March 14:00 with delta 2 navigates to
			// 12 March 00:00.
			VisibleIntervalsHelper.Update(this, Start.Date.AddDays(delta));
		}
		internal override void NavigateBackward(int delta) {
			VisibleIntervalsHelper.Update(this, Start.Date.AddDays(-delta));
		}
		internal override DateTimeRangeCollection CalculateVisibleIntervals(DateTime date) {
			return VisibleIntervalsHelper.CreateDaysIntervals(new[] { date });
		}
		protected override void OnStartChangedCore(DateTime start) {
		}
		protected override IList<DateTimeRange> CreatePrevExtraVisibleIntervals() {
			// Uses Start.AddDays(-1) without Date and passes the result through
			// CalcActualVisibleIntervals.
			return CalcActualVisibleIntervals(CalculateVisibleIntervals(Start.AddDays(-1)));
		}
		protected override IList<DateTimeRange> CreateNextExtraVisibleIntervals() {
			return CalcActualVisibleIntervals(CalculateVisibleIntervals(Start.AddDays(1)));
		}
	}
}
