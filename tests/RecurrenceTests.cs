/*
 * Checks recurring appointments in a SchedulerDataStorage: occurrences built from a pattern,
 * exceptions that take their place, reminders on normal and recurring items, and the dates each
 * rule yields up to its count or end. jan5 is a Monday at 10:00, and week is the seven days from
 * its midnight. Patterns are added with Data.AddPattern, and their occurrences last one hour.
 */
using System;
using System.Linq;
using DevExpress.Maui.Scheduler;
using Xunit;

public class RecurrenceTests {
    static readonly DateTime jan5 = new DateTime(2026, 1, 5, 10, 0, 0);
    static readonly DateTimeRange week = new DateTimeRange(jan5.Date, jan5.Date.AddDays(7));

    [Fact]
    public void PatternYieldsTheSameOccurrencesEachTime() {
        var storage = new SchedulerDataStorage();
        // Interval 2 gives four occurrences in the seven days, on days 0, 2, 4 and 6.
        var pattern = Data.AddPattern(storage, jan5, new RecurrenceInfo { Interval = 2 });
        var found = storage.GetAppointments(week).ToList();
        Assert.Equal(new[] { 0, 1, 2, 3 }, found.Select(x => x.RecurrenceIndex));
        Assert.All(found, x => Assert.Equal((AppointmentType.Occurrence, pattern.RecurrenceInfoId, "p", 1.0), (x.Type, x.RecurrenceInfoId, x.Subject, x.Interval.Duration.TotalHours)));
        // A second query gives equal items, and GetOccurrenceOrException returns the same instance
        // as the query.
        Assert.Equal(found, storage.GetAppointments(week));
        Assert.Same(found[2], storage.GetOccurrenceOrException(pattern, 2));
        // The range from day 1 at 10:00 to day 5 at 10:00 holds occurrences 1 and 2, on days 2 and
        // 4.
        Assert.Equal(found.Skip(1).Take(2), storage.GetOccurrencesAndExceptions(pattern, new DateTimeRange(jan5.AddDays(1), jan5.AddDays(5))));
        Assert.Same(pattern, storage.GetPattern(found[1]));
        Assert.Same(pattern, storage.GetPattern(pattern));
        var normal = Data.Add(storage, jan5);
        Assert.Null(storage.GetPattern(normal));
        // A non-recurring item has no pattern and no occurrences.
        Assert.Null(storage.GetOccurrenceOrException(normal, 0));
        pattern.Subject = "q";
        // Occurrences show the pattern's current Subject.
        Assert.Equal("q", storage.GetOccurrenceOrException(pattern, 2).Subject);
    }

    [Fact]
    public void ExceptionsTakeTheirOccurrencesPlace() {
        var storage = new SchedulerDataStorage();
        var pattern = Data.AddPattern(storage, jan5);
        var changed = storage.GetOccurrenceOrException(pattern, 1);
        // Setting Type to ChangedOccurrence makes the occurrence an exception in AppointmentItems,
        // and it is returned for index 1 from then on.
        changed.Type = AppointmentType.ChangedOccurrence;
        Assert.Contains(changed, storage.AppointmentItems);
        Assert.Same(changed, storage.GetOccurrenceOrException(pattern, 1));
        var deleted = storage.GetOccurrenceOrException(pattern, 2);
        // Removing an occurrence makes a deleted exception. The exceptions keep their index order
        // and their places among the occurrences.
        storage.RemoveAppointment(deleted);
        Assert.Equal(new[] { changed, deleted }, storage.GetExceptions(pattern));
        Assert.Equal(new[] { changed, deleted }, storage.GetOccurrencesAndExceptions(pattern, week).Skip(1).Take(2));
        // The deleted index 2 is gone from the query, while the changed index 1 stays.
        Assert.Equal(new[] { 0, 1, 3, 4, 5, 6 }, storage.GetAppointments(week).Select(x => x.RecurrenceIndex).Order());
        var held = storage.GetOccurrenceOrException(pattern, 4);
        storage.RefreshData();
        // An occurrence fetched before RefreshData can still be removed, and so can the changed
        // exception.
        storage.RemoveAppointment(held);
        storage.RemoveAppointment(changed);
        Assert.Equal(new[] { 0, 3, 5, 6 }, storage.GetAppointments(week).Select(x => x.RecurrenceIndex).Order());
        storage.GetOccurrenceOrException(pattern, 3).Type = AppointmentType.ChangedOccurrence;
        // Removing the pattern also removes its occurrences and the changed exception at index 3.
        storage.RemoveAppointment(pattern);
        Assert.Empty(storage.GetAppointments(week));
    }

    [Fact]
    public void RemindersGiveTheNextAlertsNotThosePast() {
        var storage = new SchedulerDataStorage();
        var changes = 0;
        storage.RemindersChanged += (s, e) => changes++;
        var now = DateTime.Now;
        var normal = Data.Add(storage, now.AddHours(3));
        normal.Reminders.Add(new Reminder { TimeBeforeStart = TimeSpan.FromHours(1) });
        // Occurrence 1 starts today 20 minutes from now, so its 30-minute reminder alerted 10
        // minutes ago and is skipped; occurrence 2 is tomorrow.
        var pattern = Data.AddPattern(storage, now.AddMinutes(20).AddDays(-1));
        pattern.Reminders.Add(new Reminder { TimeBeforeStart = TimeSpan.FromMinutes(30) });
        // Each Reminders.Add raises RemindersChanged once.
        Assert.Equal(2, changes);
        var next = storage.GetNextReminders(2);
        var second = storage.GetOccurrenceOrException(pattern, 2);
        // The normal item alerts 2 hours from now, before tomorrow's occurrence, so it comes
        // first.
        Assert.Equal(new[] { normal, second }, next.Select(x => x.Appointment));
        Assert.Equal(normal.Interval.Start.AddHours(-1), next[0].AlertTime);
        Assert.Equal(new[] { normal, second }, next.Select(x => storage.FindAppointmentByReminder(x.Reminder.Guid)));
        normal.Reminders.Clear();
        pattern.Reminders.Clear();
        // Each Clear raises the event again, and with no reminders left none are due.
        Assert.Equal(4, changes);
        Assert.Empty(storage.GetNextReminders(2));
    }

    /// <summary>
    /// Each row gives the rule type, interval, week days as an int, count, an optional end, the
    /// expected dates and an optional start. Monthly from the 31st falls back to each month's last
    /// day. Yearly from February 29 uses February 28 in other years. Every other week gives Monday
    /// and Thursday. A work-day rule started on a Sunday first occurs on Monday. In the daily rows,
    /// the count of 3 ends the first, and the end date cuts the second short at the 7th.
    /// </summary>
    [Theory]
    [InlineData(RecurrenceType.Monthly, 1, 0, 4, null, "260131 260228 260331 260430")]
    [InlineData(RecurrenceType.Yearly, 1, 0, 3, null, "240229 250228 260228")]
    [InlineData(RecurrenceType.Weekly, 2, (int)(WeekDays.Monday | WeekDays.Thursday), 6, null, "260105 260108 260119 260122 260202 260205")]
    [InlineData(RecurrenceType.Weekly, 1, (int)WeekDays.WorkDays, 3, null, "260105 260106 260107", "260104")]
    [InlineData(RecurrenceType.Daily, 1, 0, 3, "260120", "260105 260106 260107")]
    [InlineData(RecurrenceType.Daily, 1, 0, 10, "260107", "260105 260106 260107")]
    public void RulesGiveTheirDatesAndNothingPastTheEnd(RecurrenceType type, int interval, int days, int count, string end, string dates, string start = null) {
        var storage = new SchedulerDataStorage();
        // With no end given, the far end date leaves the count as the only limit.
        var info = new RecurrenceInfo { Type = type, Interval = interval, WeekDays = (WeekDays)days, OccurrenceCount = count, End = DateTime.ParseExact(end ?? "491231", "yyMMdd", null) };
        // Without an explicit start, the pattern starts on the first expected date at 10:00.
        var pattern = Data.AddPattern(storage, DateTime.ParseExact(start ?? dates[..6], "yyMMdd", null).AddHours(10), info);
        var years = new DateTimeRange(new DateTime(2024, 1, 1), new DateTime(2028, 1, 1));
        Assert.Equal(dates, string.Join(" ", storage.GetAppointments(years).Select(x => x.Start.ToString("yyMMdd"))));
        // The index just past the last expected date has no occurrence, so nothing is produced
        // beyond the count or end.
        Assert.Null(storage.GetOccurrenceOrException(pattern, dates.Split(' ').Length));
    }
}
