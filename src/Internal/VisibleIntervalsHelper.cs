/*
 * Builds the one-day ranges a view shows and tests days against a WeekDays mask. GetWeekDates
 * finds the start of the week that holds a date and yields whole weeks from it. The week,
 * work-week and month builders filter those dates and turn them into ranges through
 * CreateDaysIntervals. DaysHelper maps a DayOfWeek to its WeekDays bit and moves dates onto work
 * days.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Maui.Scheduler.Internal {
	static class DaysHelper {
		public static bool IsWorkDay(DayOfWeek day, WeekDays workDays) {
			return (workDays & ToWeekDays(day)) != 0;
		}
		/// <summary>
		/// Each date moves to the nearest work day before it; with no work day at all it stays.
		/// </summary>
		public static List<DateTime> TryShiftToPrevWorkDay(IEnumerable<DateTime> dates, WeekDays workDays) {
			return dates.Select(x => ShiftToWorkDay(x, workDays, -1)).ToList();
		}
		public static List<DateTime> TryShiftToNextWorkDay(IEnumerable<DateTime> dates, WeekDays workDays) {
			return dates.Select(x => ShiftToWorkDay(x, workDays, 1)).ToList();
		}
		public static WeekDays ToWeekDays(DayOfWeek day) {
			// The bit is 1 shifted by the day's number: Sunday gives 1, Monday 2, Saturday 64.
			return (WeekDays)(1 << (int)day);
		}
		static DateTime ShiftToWorkDay(DateTime date, WeekDays workDays, int step) {
			// With a mask that holds no day of the week, the loop below would never end, so the
			// date comes back unchanged.
			if(!Enum.GetValues<DayOfWeek>().Any(x => IsWorkDay(x, workDays)))
				return date;
			// The step is taken before the first test, so a date that is already a work day still
			// moves: with Monday to Friday as work days, a Monday goes back to Friday or forward
			// to Tuesday.
			do {
				date = date.AddDays(step);
			} while(!IsWorkDay(date.DayOfWeek, workDays));
			return date;
		}
	}
	static class VisibleIntervalsHelper {
		public static DateTimeRangeCollection CreateDaysIntervals(IEnumerable<DateTime> dates) {
			var result = new DateTimeRangeCollection();
			foreach(DateTime date in dates)
				result.Add(new DateTimeRange(date.Date, date.Date == DateTime.MaxValue.Date ? DateTime.MaxValue : date.Date.AddDays(1)));
			return result;
		}
		public static DateTimeRangeCollection CreateWeekIntervals(DateTime date, DayOfWeek firstDayOfWeek) {
			return CreateDaysIntervals(GetWeekDates(date, firstDayOfWeek, 1));
		}
		public static DateTimeRangeCollection CreateWorkWeekIntervals(DateTime date, DayOfWeek firstDayOfWeek, WeekDays workDays) {
			// Days outside the mask are dropped, so a work week may hold fewer than seven ranges,
			// or none.
			return CreateDaysIntervals(GetWeekDates(date, firstDayOfWeek, 1).Where(x => DaysHelper.IsWorkDay(x.DayOfWeek, workDays)));
		}
		public static DateTimeRangeCollection CreateMonthIntervals(DateTime date, int weekCount, DayOfWeek firstDayOfWeek) {
			return CreateDaysIntervals(GetWeekDates(date, firstDayOfWeek, weekCount));
		}
		public static void Update(ViewBase view, DateTime start) {
			view.Start = start;
		}
		/// <summary>
		/// The days of weekCount weeks from the start of the week that holds date, cut at the
		/// calendar's first and last day.
		/// </summary>
		static IEnumerable<DateTime> GetWeekDates(DateTime date, DayOfWeek firstDayOfWeek, int weekCount) {
			// Negated count of days from the week start to date; adding 7 keeps the remainder
			// non-negative. Example: a Wednesday (3) with weeks starting Monday (1) gives -2, so
			// the days begin two days back, on Monday.
			int first = -(((int)date.DayOfWeek - (int)firstDayOfWeek + 7) % 7);
			// Offsets before DateTime.MinValue or after DateTime.MaxValue are dropped so AddDays
			// cannot throw; near those limits a week yields fewer than seven dates.
			return Enumerable.Range(first, weekCount * 7).Where(x => x >= (DateTime.MinValue - date.Date).Days && x <= (DateTime.MaxValue - date.Date).Days).Select(x => date.Date.AddDays(x));
		}
	}
}
