/*
 * Checks how the scheduler data storage keeps appointments, labels and statuses, and how it
 * applies a time zone. The static helper class adds one-hour appointments and connects a week view
 * to a storage. Tests then assert on storage lookups and events, or call the handler's RunIdle
 * before reading the view's visual data. FromUtc turns fixed UTC strings into machine-local times,
 * so the expected instants hold whatever zone the test host runs in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Maui.Scheduler;
using DevExpress.Maui.Scheduler.Internal;
using Microsoft.Maui.Graphics;
using Xunit;

static class Data {
    public static readonly DateTime Day = new DateTime(2026, 1, 14);
    /// <summary>
    /// Every appointment added through these helpers lasts exactly one hour.
    /// </summary>
    public static AppointmentItem Add(SchedulerDataStorage storage, DateTime start) => Views.Add(storage, start, TimeSpan.FromHours(1));
    /// <summary>
    /// When no rule is passed, the pattern gets a fresh default RecurrenceInfo, so its
    /// RecurrenceInfo is never null.
    /// </summary>
    public static AppointmentItem AddPattern(SchedulerDataStorage storage, DateTime start, RecurrenceInfo info = null) {
        var pattern = Add(storage, start);
        pattern.Subject = "p";
        pattern.Type = AppointmentType.Pattern;
        pattern.RecurrenceInfo = info ?? new RecurrenceInfo();
        return pattern;
    }
    public static DateTimeRange Hour(DateTime start) => new DateTimeRange(start, start.AddHours(1));
    public static WeekViewHandler Connect(SchedulerDataStorage storage, DateTime start, out WeekView view) {
        view = new WeekView { DataStorage = storage, Start = start };
        return (WeekViewHandler)Views.Connect(view);
    }
    /// <summary>
    /// Flattens the appointments of all cell containers, so an appointment held by several cells is
    /// listed once per cell.
    /// </summary>
    public static List<AppointmentItem> Shown(ViewBase view) => view.VisualData.AllCellContainers.SelectMany(x => x.Appointments).Select(x => x.Appointment).ToList();
}

public class StorageTests {
    static readonly DateTime day = Data.Day;
    /// <summary>
    /// DateTime.Parse gives an unspecified kind, which ConvertTimeFromUtc treats as UTC before
    /// converting it to local time.
    /// </summary>
    static DateTime FromUtc(string utc) => TimeZoneInfo.ConvertTimeFromUtc(DateTime.Parse(utc), TimeZoneInfo.Local);

    [Fact]
    public void AppointmentsAreAddedFoundChangedAndRemoved() {
        var storage = new SchedulerDataStorage();
        var events = new List<string>();
        storage.ItemsCollectionChanged += (s, e) => events.Add(e.Action.ToString());
        storage.ItemPropertyChanged += (s, e) => events.Add(e.PropertyName);
        var apt = Data.Add(storage, day);
        apt.Subject = "a";
        apt.Id = 1;
        Data.Add(storage, day.AddHours(1));
        Assert.Equal(new[] { apt }, storage.GetAppointments(Data.Hour(day)));
        Assert.Same(apt, storage.GetAppointmentItemById(1));
        Assert.Null(storage.GetAppointmentItemById(2));
        storage.RemoveAppointment(apt);
        // Each helper add reports Start and End before the collection Add. The two setters each
        // report one property, the lookups raise nothing, and removal ends with Remove.
        Assert.Equal("Start End Add Subject Id Start End Add Remove", string.Join(" ", events));
    }

    [Fact]
    public void LabelsAndStatusesAreMadeFoundAndRecoloured() {
        var storage = new SchedulerDataStorage();
        // A new storage already holds default statuses before any are added.
        Assert.NotEmpty(storage.StatusItems);
        var label = storage.CreateLabelItem();
        var status = storage.CreateStatusItem();
        label.Id = status.Id = 100;
        storage.LabelItems.Add(label);
        storage.StatusItems.Add(status);
        Assert.Same(label, storage.GetLabelItemById(100));
        Assert.Same(status, storage.GetStatusItemById(100));
        // One assertion covers both lookups, because the result is null only if neither collection
        // matches the unknown id.
        Assert.Null(storage.GetLabelItemById(-1) ?? (object)storage.GetStatusItemById(-1));
        var colors = new LabelColorCollection { Colors.Red };
        storage.LabelColors = colors;
        // Assigning LabelColors recolours the existing labels by index, so the first label takes
        // the first colour.
        Assert.Equal(Colors.Red, storage.LabelItems[0].Color);
        colors.Add(Colors.Blue);
        // Adding to the assigned collection later still recolours the matching label, so the
        // storage follows the collection's changes.
        Assert.Equal(Colors.Blue, storage.LabelItems[1].Color);
        storage.LabelColors = new LabelColorCollection();
        colors.Add(Colors.Green);
        // Once a new collection replaces the old one, changes to the old collection no longer
        // reach the labels.
        Assert.NotEqual(Colors.Green, storage.LabelItems[2].Color);
    }

    [Fact]
    public void TimeZoneMovesAppointmentsAndViewsIntoIt() {
        var storage = new SchedulerDataStorage();
        var apt = Data.Add(storage, FromUtc("2026-07-15T12:00"));
        // With no time zone set, the interval keeps the appointment's own start.
        Assert.Equal(apt.Start, apt.Interval.Start);
        var handler = Data.Connect(storage, apt.Start, out WeekView view);
        // The property's type converter turns an IANA id string into a TimeZoneInfo.
        var converter = TypeDescriptor.GetProperties(storage)["TimeZone"].Converter;
        storage.TimeZone = (TimeZoneInfo)converter.ConvertFrom("Pacific/Kiritimati");
        // Kiritimati is UTC+14, so 12:00 UTC on 15 July becomes 02:00 on 16 July there.
        var there = new DateTime(2026, 7, 16, 2, 0, 0);
        Assert.Equal(new[] { apt }, storage.GetAppointments(Data.Hour(there)));
        handler.RunIdle();
        // The single cell that holds the appointment starts on 16 July, the zone's date, rather
        // than on 15 July.
        Assert.Equal(there.Date, view.VisualData.AllCellContainers.Single(x => x.Appointments.Count > 0).Interval.Start);
    }

    [Theory]
    [InlineData("2026-01-15T17:00")]
    [InlineData("2026-07-15T16:00")]
    public void DaylightSavingZoneGivesEachDateItsOffset(string utc) {
        var storage = new SchedulerDataStorage { TimeZone = TimeZoneInfo.FindSystemTimeZoneById("America/New_York") };
        var apt = Data.Add(storage, FromUtc(utc));
        // New York is UTC-5 in January and UTC-4 in July, so 17:00 and 16:00 UTC both give noon on
        // their own date.
        var noon = DateTime.Parse(utc).Date.AddHours(12);
        Assert.Equal(noon, apt.Interval.Start);
        Assert.Equal(new[] { apt }, storage.GetAppointments(Data.Hour(noon)));
    }

    [Fact]
    public void ATimeInADaylightSavingGapIsTakenAsStandardTime() {
        var engine = new TimeZoneEngine { OperationTimeZone = TimeZoneInfo.Utc };
        // Lord Howe skips from 02:00 to 02:30 on this date. The missing 02:15 uses the standard
        // offset of +10:30, which gives 15:45 UTC on the day before.
        Assert.Equal(new DateTime(2024, 10, 5, 15, 45, 0), engine.ToOperationTime(new DateTime(2024, 10, 6, 2, 15, 0), "Australia/Lord_Howe"));
    }

    [Theory]
    [InlineData(9, 10, false)]
    [InlineData(11, 12, false)]
    [InlineData(10.5, 10.75, true)]
    public void AnAppointmentThatOnlyTouchesTheIntervalIsLeftOut(double from, double to, bool found) {
        var storage = new SchedulerDataStorage();
        Data.Add(storage, day.AddHours(10));
        Assert.Equal(found, storage.GetAppointments(new DateTimeRange(day.AddHours(from), day.AddHours(to))).Any());
    }

    [Fact]
    public void RemovingTheLastAppointmentEmptiesTheViews() {
        var storage = new SchedulerDataStorage();
        var apt = Data.Add(storage, day.AddHours(10));
        var handler = Data.Connect(storage, day, out WeekView view);
        Assert.Equal(new[] { apt }, Data.Shown(view));
        storage.RemoveAppointment(apt);
        // The removal shows in the view only after RunIdle has run.
        handler.RunIdle();
        Assert.Empty(Data.Shown(view));
    }
}
