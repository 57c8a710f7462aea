/*
 * Declares value ranges of dates and of times of day, plus the flag and visibility enums the views
 * use. Overlap is tested with a half-open rule that also counts two ranges starting at the same
 * moment as intersecting.
 */
using System;

namespace DevExpress.Maui.Scheduler {
	public readonly record struct DateTimeRange(DateTime Start, DateTime End) {
		public TimeSpan Duration => End - Start;
		/// <summary>
		/// True when the ranges share more than a bound. Ranges that start together intersect even
		/// when one of them is empty.
		/// </summary>
		public bool IntersectsWithExcludingBoundsEx(DateTimeRange range) {
			// For example, 9:00–10:00 and 10:00–11:00 do not intersect, but the empty range
			// 9:00–9:00 does intersect 9:00–10:00 because the starts match.
			return range.Start < End && Start < range.End || range.Start == Start;
		}
		public bool HasAppointment(AppointmentItem appointment) {
			// Tests against the appointment's Interval, which is in the storage's operation zone
			// rather than its local Start and End.
			return IntersectsWithExcludingBoundsEx(appointment.Interval);
		}
	}
	public readonly record struct TimeSpanRange(TimeSpan Start, TimeSpan End) {
		public static readonly TimeSpanRange Day = new TimeSpanRange(TimeSpan.Zero, TimeSpan.FromDays(1));
		public static readonly TimeSpanRange Empty = new TimeSpanRange(TimeSpan.Zero, TimeSpan.Zero);
		/// <summary>
		/// Empty counts as valid, because only an end before the start fails.
		/// </summary>
		public bool IsValid => Start <= End;
	}
	/// <summary>
	/// Each day has its own power of two, so days combine by bitwise OR.
	/// </summary>
	[Flags]
	public enum WeekDays {
		Sunday = 1,
		Monday = 2,
		Tuesday = 4,
		Wednesday = 8,
		Thursday = 16,
		Friday = 32,
		Saturday = 64,
		/// <summary>
		/// This is 2 + 4 + 8 + 16 + 32 = 62.
		/// </summary>
		WorkDays = Monday | Tuesday | Wednesday | Thursday | Friday
	}
	public enum SnapToCellsMode { Always, Auto, Never }
	public enum TimeIndicatorVisibility { Always, TodayView, Never }
	public enum TimeMarkerVisibility { Always, TodayView, Never }
}
