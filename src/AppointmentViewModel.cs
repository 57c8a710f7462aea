namespace DevExpress.Maui.Scheduler {
	/// <summary>
	/// An appointment as its cell container shows it: the interval it covers there and its lane
	/// among the appointments that overlap it.
	/// </summary>
	public class AppointmentViewModel {
		internal AppointmentViewModel(AppointmentItem appointment, DateTimeRange interval, int laneIndex, int laneCount) {
			Appointment = appointment;
			Interval = interval;
			LaneIndex = laneIndex;
			LaneCount = laneCount;
		}
		public AppointmentItem Appointment { get; }
		public DateTimeRange Interval { get; }
		public int LaneIndex { get; }
		public int LaneCount { get; }
	}
}
