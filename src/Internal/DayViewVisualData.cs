using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Maui.Scheduler.Internal {
	/// <summary>
	/// The cells of a day view: a column per visible day with a cell per time slot and, while the
	/// all-day area shows, an all-day cell per day.
	/// </summary>
	public class DayViewVisualData : ViewVisualData {
		readonly DayViewBase view;
		List<ICellContainerViewModel> containers = new List<ICellContainerViewModel>();
		internal DayViewVisualData(DayViewBase view) : base(view) {
			this.view = view;
		}
		internal override IList<ICellContainerViewModel> AllCellContainers => containers;
		/// <summary>
		/// The slots from the start of today's visible time to now; -1 while today is not shown.
		/// </summary>
		public double CurrentTimePosition { get => currentTimePosition; private set => SetProperty(ref currentTimePosition, value, nameof(CurrentTimePosition)); }
		public bool IsTimeIndicatorVisible { get => isTimeIndicatorVisible; private set => SetProperty(ref isTimeIndicatorVisible, value, nameof(IsTimeIndicatorVisible)); }
		public bool IsTimeMarkerVisible { get => isTimeMarkerVisible; private set => SetProperty(ref isTimeMarkerVisible, value, nameof(IsTimeMarkerVisible)); }
		double currentTimePosition = -1;
		bool isTimeIndicatorVisible;
		bool isTimeMarkerVisible;
		internal override void CreateCellContainers(UpdateDescriptor updateDescriptor) {
			bool showAllDayArea = view.ShowAllDayArea;
			bool snapToCells = view.SnapToCellsMode == SnapToCellsMode.Always;
			containers = view.ActualVisibleIntervals
				.Select(x => (ICellContainerViewModel)new CellContainerViewModel(view, x, () => CreateTimeCells(x),
					a => !showAllDayArea || !IsAllDayAppointment(a), snapToCells))
				.ToList();
			if(showAllDayArea)
				containers.AddRange(view.VisibleIntervals.Select(x => new CellContainerViewModel(view, x, () => new List<DateTimeRange> { x }, IsAllDayAppointment, true)));
		}
		internal override void UpdateCurrentTime() {
			DateTime now = Now;
			CurrentTimePosition = view.ActualVisibleIntervals.Where(x => x.Start.Date == now.Date)
				.Select(x => (double)(now - x.Start).Ticks / view.TimeScale.Ticks).DefaultIfEmpty(-1).First();
			UpdateTimeIndicators();
			RecalcTimeMarkerVisibility();
		}
		internal void UpdateTimeIndicators() {
			IsTimeIndicatorVisible = IsVisible(view.TimeIndicatorVisibility == TimeIndicatorVisibility.Always, view.TimeIndicatorVisibility == TimeIndicatorVisibility.TodayView);
		}
		internal void RecalcTimeMarkerVisibility() {
			IsTimeMarkerVisible = IsVisible(view.TimeMarkerVisibility == TimeMarkerVisibility.Always, view.TimeMarkerVisibility == TimeMarkerVisibility.TodayView);
		}
		internal void SetTopRowTime() {
			double index = (double)(TopRowTime - view.ActualVisibleTime.Start).Ticks / view.TimeScale.Ticks;
			VerticalScrollOffset = index * view.CellMinHeight;
			view.RaiseTopRowTimeChanged(index);
		}
		/// <summary>
		/// TopRowTime plus the slots that fit the view's height (all of them before a layout), at
		/// most the end of the visible time.
		/// </summary>
		internal TimeSpan CalcBottomRowTime() {
			TimeSpanRange visibleTime = view.ActualVisibleTime;
			long slotCount = view.Height > 0 ? (long)(view.Height / view.CellMinHeight) : (visibleTime.End - visibleTime.Start).Ticks / view.TimeScale.Ticks;
			TimeSpan bottom = TopRowTime + TimeSpan.FromTicks(slotCount * view.TimeScale.Ticks);
			return bottom < visibleTime.End ? bottom : visibleTime.End;
		}
		/// <summary>
		/// The view's TopRowTime, kept within the visible time.
		/// </summary>
		TimeSpan TopRowTime {
			get {
				TimeSpanRange visibleTime = view.ActualVisibleTime;
				return view.TopRowTime < visibleTime.Start ? visibleTime.Start : view.TopRowTime > visibleTime.End ? visibleTime.End : view.TopRowTime;
			}
		}
		DateTime Now => TimeZoneInfo.ConvertTime(DateTime.Now, view.TimeZone ?? TimeZoneInfo.Local);
		bool IsVisible(bool always, bool todayView) {
			DateTime today = Now.Date;
			return always || todayView && view.VisibleIntervals.Any(x => x.Start.Date == today);
		}
		List<DateTimeRange> CreateTimeCells(DateTimeRange interval) {
			var cells = new List<DateTimeRange>();
			for(DateTime start = interval.Start; start < interval.End;) {
				DateTime end = interval.End - start > view.TimeScale ? start + view.TimeScale : interval.End;
				cells.Add(new DateTimeRange(start, end));
				start = end;
			}
			return cells;
		}
		static bool IsAllDayAppointment(AppointmentItem appointment) {
			return appointment.AllDay || appointment.Interval.Duration >= TimeSpan.FromDays(1);
		}
	}
}
