using System;
using System.Linq;
using DevExpress.Maui.Scheduler;
using DevExpress.Maui.Scheduler.Internal;
using Xunit;

public class Smoke {
	[Fact]
	public void WeekViewConnects() {
		var storage = new SchedulerDataStorage();
		var apt = storage.CreateAppointmentItem();
		apt.Start = new DateTime(2026, 12, 15, 10, 0, 0);
		apt.End = apt.Start.AddHours(1);
		apt.Subject = "x";
		storage.AppointmentItems.Add(apt);
		var view = new WeekView { DataStorage = storage, Start = new DateTime(2026, 12, 15), FirstDayOfWeek = DayOfWeek.Monday };
		var handler = new WeekViewHandler();
		view.Handler = handler;
		Assert.Equal(7, view.VisibleIntervals.Count);
		Assert.Equal(new DateTime(2026, 12, 14), view.VisibleIntervals[0].Start);
		var c = view.VisualData.AllCellContainers[1];
		Assert.Single(c.Appointments);
		handler.Swipe(true);
		Assert.Equal(new DateTime(2026, 12, 21), view.VisibleIntervals[0].Start);
	}
}
