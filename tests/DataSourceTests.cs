/*
 * Checks that a SchedulerDataStorage bound through a DataSource reads, writes and removes the
 * app's own Meeting objects in the bound lists. It also checks that views connected to the storage
 * lay out again after RefreshData or after the DataSource is replaced. Each test builds its lists
 * with the Meeting helper, binds them with Bind, and asserts on both the storage items and the
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Maui.Scheduler;
using DevExpress.Maui.Scheduler.Internal;
using Xunit;

/// <summary>
/// The app object that the storage maps onto appointment items; it has no AllDay member.
/// </summary>
public class Meeting {
    public int Id { get; set; }
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public string Subject { get; set; }
}

public class DataSourceTests {
    static readonly DateTime day = Data.Day;
    /// <summary>
    /// A one-hour meeting starting hour hours after day. Hour 33 is 09:00 on the next day, so it
    /// falls outside a one-day range.
    /// </summary>
    static Meeting Meeting(int id, double hour) => new Meeting { Id = id, Start = day.AddHours(hour), End = day.AddHours(hour + 1), Subject = "m" + id };
    /// <summary>
    /// Each call makes a new storage and DataSource, so the tests share no storage state.
    /// </summary>
    static SchedulerDataStorage Bind(System.Collections.IList appointments) => new SchedulerDataStorage { DataSource = new DataSource { AppointmentsSource = appointments } };

    [Fact]
    public void ItemsReadTheAppsObjects() {
        var storage = Bind(new List<Meeting> { Meeting(1, 9), Meeting(2, 33) });
        // The one-day range keeps Meeting 1 at 09:00 and drops Meeting 2 at 09:00 the next day, so
        // Single sees exactly one item.
        Assert.Equal("m1", Assert.Single(storage.GetAppointments(new DateTimeRange(day, day.AddDays(1)))).Subject);
    }

    [Fact]
    public void NewItemsOfAnEmptySourceAddWriteAndRemoveTheAppsObjects() {
        var meetings = new List<Meeting>();
        var storage = Bind(meetings);
        var apt = storage.CreateAppointmentItem();
        // Adding the item puts a Meeting in the list, and setting Subject afterwards reaches that
        // object.
        storage.AppointmentItems.Add(apt);
        apt.Subject = "new";
        Assert.Equal("new", Assert.Single(meetings).Subject);
        storage.RemoveAppointment(apt);
        Assert.Empty(meetings);
        // Clearing the items also removes the object that this new item added, so the list is
        // empty again.
        storage.AppointmentItems.Add(storage.CreateAppointmentItem());
        storage.AppointmentItems.Clear();
        Assert.Empty(meetings);
    }

    [Fact]
    public void RefreshDataReadsTheAppsChangesAndViewsLayOutAgain() {
        var meetings = new List<Meeting> { Meeting(1, 9) };
        var storage = Bind(meetings);
        var handler = Data.Connect(storage, day, out WeekView view);
        meetings.Add(Meeting(2, 12));
        // The storage sees Meeting 2, added to the list after binding, only after RefreshData.
        storage.RefreshData();
        // The view's new layout is queued, and RunIdle runs it before the assertion.
        handler.RunIdle();
        Assert.Equal(new object[] { 1, 2 }, Data.Shown(view).Select(x => x.Id));
    }

    [Fact]
    public void ReplacedDataSourceIsDetached() {
        var storage = Bind(new List<Meeting>());
        var old = storage.DataSource;
        var handler = Data.Connect(storage, day, out WeekView view);
        storage.DataSource = new DataSource { AppointmentsSource = new List<Meeting> { Meeting(2, 9) } };
        // Replacing DataSource clears the old source's DataStorage link.
        Assert.Null(old.DataStorage);
        handler.RunIdle();
        Assert.Equal(new object[] { 2 }, Data.Shown(view).Select(x => x.Id));
    }

    [Fact]
    public void ValuesTheObjectLacksStayOnTheItem() {
        var meetings = new List<Meeting> { Meeting(1, 9) };
        var apt = Bind(meetings).AppointmentItems[0];
        apt.AllDay = true;
        apt.Subject = "s";
        // AllDay keeps its value on the item, while Subject is written to the bound Meeting.
        Assert.Equal((true, "s"), (apt.AllDay, meetings[0].Subject));
    }

    [Fact]
    public void RefreshDataOfOneKindLeavesTheOthers() {
        var meetings = new List<Meeting>();
        var labels = new List<Meeting>();
        var storage = new SchedulerDataStorage { DataSource = new DataSource { AppointmentsSource = meetings, LabelsSource = labels } };
        meetings.Add(Meeting(1, 9));
        labels.Add(Meeting(7, 9));
        // Only labels are read again, so label 7 appears while the meeting added to the
        // appointments list stays unread.
        storage.RefreshData(RefreshDataKind.Labels);
        Assert.NotNull(storage.GetLabelItemById(7));
        Assert.Empty(storage.AppointmentItems);
    }

    [Fact]
    public void AnOccurrenceDeletedInABoundStorageGetsAnObject() {
        var meetings = new List<Meeting>();
        var storage = Bind(meetings);
        var pattern = Data.AddPattern(storage, day.AddHours(9));
        // Deleting occurrence 1 leaves two objects in the list: one at 09:00 and one at hour 33,
        // which is occurrence 1's start.
        storage.RemoveAppointment(storage.GetOccurrenceOrException(pattern, 1));
        Assert.Equal(new[] { day.AddHours(9), day.AddHours(33) }, meetings.Select(x => x.Start));
    }
}
