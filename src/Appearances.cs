/*
 * Declares one empty AppearanceBase subclass per scheduler element, such as appointments, cells,
 * header items, the time ruler and the time indicator. It also declares the "actual" appearance
 * classes, which can only be built through internal constructors that take their owning view or
 * storage. The day, week and work-week appearances share DayViewBaseActualAppearance, while the
 * month and storage appearances stand alone.
 */
using DevExpress.Maui.Core;

namespace DevExpress.Maui.Scheduler {
	public class AppointmentAppearance : AppearanceBase { }
	public class AllDayAreaCellAppearance : AppearanceBase { }
	public class DayViewCellAppearance : AppearanceBase { }
	public class DayViewHeaderItemAppearance : AppearanceBase { }
	public class TimeRulerHeaderAppearance : AppearanceBase { }
	public class TimeRulerCellAppearance : AppearanceBase { }
	public class TimeIndicatorAppearance : AppearanceBase { }
	public class MonthViewCellAppearance : AppearanceBase { }
	public class MonthViewHeaderItemAppearance : AppearanceBase { }

	/// <summary>
	/// The appearance that a view or the storage uses in the end; each is made with its owner.
	/// </summary>
	public class DayViewBaseActualAppearance {
		internal DayViewBaseActualAppearance(DayViewBase view) { }
	}
	public class DayViewActualAppearance : DayViewBaseActualAppearance {
		internal DayViewActualAppearance(DayView view) : base(view) { }
	}
	public class WeekViewActualAppearance : DayViewBaseActualAppearance {
		internal WeekViewActualAppearance(WeekView view) : base(view) { }
	}
	public class WorkWeekViewActualAppearance : DayViewBaseActualAppearance {
		internal WorkWeekViewActualAppearance(WorkWeekView view) : base(view) { }
	}
	/// <summary>
	/// Has no base in common with the three day-based actual appearances above.
	/// </summary>
	public class MonthViewActualAppearance {
		internal MonthViewActualAppearance(MonthView view) { }
	}
	public class SchedulerDataStorageActualAppearance {
		internal SchedulerDataStorageActualAppearance(SchedulerDataStorage storage) { }
	}
}
