using System;
using System.Collections.Generic;

namespace DevExpress.Maui.Scheduler {
	public class TimeToPositionEventArgs : EventArgs {
		public TimeToPositionEventArgs(double position) {
			Position = position;
		}
		/// <summary>
		/// The position in time slots.
		/// </summary>
		public double Position { get; }
	}
	public delegate void CustomWorkTimeEventHandler(object sender, CustomWorkTimeEventArgs e);
	public class CustomWorkTimeEventArgs : EventArgs {
		public CustomWorkTimeEventArgs(DateTimeRange interval) {
			Interval = interval;
		}
		public DateTimeRange Interval { get; }
		public TimeSpanRange WorkTime { get; set; }
		public IList<TimeSpanRange> WorkTimes { get; set; } = new List<TimeSpanRange>();
	}
	public delegate void SchedulerGestureEventHandler(object sender, SchedulerGestureEventArgs e);
	public class SchedulerGestureEventArgs : EventArgs {
		public SchedulerGestureEventArgs(DateTimeRange interval, AppointmentItem appointment) {
			Interval = interval;
			Appointment = appointment;
		}
		/// <summary>
		/// The interval of the cell under the gesture.
		/// </summary>
		public DateTimeRange Interval { get; }
		/// <summary>
		/// The appointment under the gesture; null on an empty cell.
		/// </summary>
		public AppointmentItem Appointment { get; }
	}
}
