/*
 * Builds a scheduler storage with three appointments: a weekday stand-up pattern limited to ten
 * occurrences, a review with a reminder, and a two-day trip. It then gives a week view and a month
 * view the handler types listed in DevExpressHandlers.Handlers. It prints each visible day of the
 * week view with the appointments the storage returns for it, calls Swipe(true) on the week
 * handler and prints again. Last, it lists at most three upcoming reminders.
 */
using System;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Scheduler;
using DevExpress.Maui.Scheduler.Internal;
using Microsoft.Maui;

var storage = new SchedulerDataStorage();
DateTime today = DateTime.Today;
// End is derived as start plus duration, so "Stand-up" at today 9:00 for 15 minutes ends at 9:15.
AppointmentItem Add(string subject, DateTime start, TimeSpan duration) {
	AppointmentItem appointment = storage.CreateAppointmentItem();
	appointment.Subject = subject;
	appointment.Start = start;
	appointment.End = start + duration;
	storage.AppointmentItems.Add(appointment);
	return appointment;
}
AppointmentItem standUp = Add("Stand-up", today.AddHours(9), TimeSpan.FromMinutes(15));
// WorkDays combines Monday through Friday, and OccurrenceCount caps the series at ten starts.
standUp.RecurrenceInfo = new RecurrenceInfo { Type = RecurrenceType.Weekly, WeekDays = WeekDays.WorkDays, OccurrenceCount = 10 };
standUp.Type = AppointmentType.Pattern;
// The reminder's alert time is the appointment start minus 15 minutes, which is tomorrow at 13:45.
Add("Review", today.AddDays(1).AddHours(14), TimeSpan.FromHours(1)).Reminders.Add(new Reminder { TimeBeforeStart = TimeSpan.FromMinutes(15) });
Add("Trip", today.AddDays(3), TimeSpan.FromDays(2));

var weekView = new WeekView { DataStorage = storage, Start = today };
var monthView = new MonthView { DataStorage = storage, Start = today };
// A page that shows a view gives it the handler recorded for its type.
foreach(ViewBase view in new ViewBase[] { weekView, monthView })
	view.Handler = (IViewHandler)Activator.CreateInstance(DevExpressHandlers.Handlers[view.GetType()]);

void PrintWeek() {
	foreach(DateTimeRange day in weekView.VisibleIntervals) {
		Console.WriteLine($"{day.Start:ddd yyyy-MM-dd}");
		foreach(AppointmentItem appointment in storage.GetAppointments(day))
			Console.WriteLine($"  {appointment.Start:ddd HH:mm} - {appointment.End:ddd HH:mm} {appointment.Subject} ({appointment.Type})");
	}
}
Console.WriteLine("Week:");
PrintWeek();
((WeekViewHandler)weekView.Handler).Swipe(true);
Console.WriteLine("After a swipe forward:");
PrintWeek();
Console.WriteLine("Next reminders:");
foreach(TriggeredReminder reminder in storage.GetNextReminders(3))
	Console.WriteLine($"  {reminder.AlertTime:yyyy-MM-dd HH:mm} {reminder.Appointment.Subject}");
