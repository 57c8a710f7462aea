using System;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Scheduler;
using DevExpress.Maui.Scheduler.Internal;

static class Views {
	/// <summary>
	/// Gives the view the handler that the library records for it, as the framework does when a
	/// page shows the view.
	/// </summary>
	public static SchedulerViewHandler<T> Connect<T>(T view) where T : ViewBase {
		var handler = (SchedulerViewHandler<T>)Activator.CreateInstance(DevExpressHandlers.Handlers[typeof(T)]);
		view.Handler = handler;
		return handler;
	}
	public static AppointmentItem Add(SchedulerDataStorage storage, DateTime start, TimeSpan duration, string subject = null) {
		AppointmentItem appointment = storage.CreateAppointmentItem();
		appointment.Start = start;
		appointment.End = start + duration;
		appointment.Subject = subject;
		storage.AppointmentItems.Add(appointment);
		return appointment;
	}
}
