/*
 * Checks the scheduler's editor view models: reminder rows, the reminder text formatter, the time
 * zone picker and its rows, and the selector that picks a recurrence editor template. Each test
 * builds a view model, drives its commands or properties directly, and asserts on the text,
 * callbacks or objects that come back.
 */
using System;
using System.Linq;
using DevExpress.Maui.Scheduler;
using DevExpress.Maui.Scheduler.Internal;
using Xunit;

public class ViewModelTests {
	[Fact]
	public void AReminderRowShowsItsOffsetCallsItsOwnerAndEqualsARowWithTheSameOffset() {
		// TimeSpan.MinValue stands for no reminder, so the row shows "None" and counts as not
		// initialised.
		var empty = new ReminderViewModel(TimeSpan.MinValue);
		Assert.Equal(("None", false), (empty.TimeBeforeStartText, empty.IsInitialized));
		ReminderViewModel removed = null;
		// The callback receives the row itself when its RemoveCommand runs.
		var row = new ReminderViewModel(TimeSpan.FromMinutes(15), true, x => removed = x);
		Assert.Equal(("15 minutes before", true), (row.TimeBeforeStartText, row.IsInitialized));
		row.RemoveCommand.Execute(null);
		Assert.Same(row, removed);
		// Equality compares only the offset, so a row without the flag or callback still equals
		// it.
		Assert.Equal(row, new ReminderViewModel(TimeSpan.FromMinutes(15)));
		Assert.NotEqual(row, new ReminderViewModel(TimeSpan.FromMinutes(16)));
	}

	[Theory]
	[InlineData(0, "At start time")]
	[InlineData(59, "59 minutes before")]
	[InlineData(60, "1 hour before")]
	[InlineData(90, "90 minutes before")]
	[InlineData(60 * 24, "1 day before")]
	[InlineData(60 * 24 * 6, "6 days before")]
	[InlineData(60 * 24 * 14, "2 weeks before")]
	public void TheFormatterUsesTheLargestWholeUnit(int minutes, string text) {
		Assert.Equal(text, ReminderTextFormatter.ToReminderDisplayText(TimeSpan.FromMinutes(minutes)));
	}

	[Fact]
	public void TheTimeZonePickerFiltersByNameOrRegionAndHandsOnTheChoice() {
		var zones = TimeZoneInfo.GetSystemTimeZones().Select(x => new TimeZoneViewModel(new TimeZoneInfoWrapper(x))).ToList();
		TimeZoneViewModel chosen = null;
		var picker = new TimeZoneSelectViewModel(zones, x => chosen = x);
		// Matching ignores case, so an upper-case word still finds the Tokyo zone.
		picker.FilterTimeZonesCommand.Execute("JAPAN standard");
		Assert.Equal("Asia/Tokyo", Assert.Single(picker.ActualTimeZoneInfos).RegionInfo);
		// A non-string parameter leaves the previous single result in place.
		picker.FilterTimeZonesCommand.Execute(42);
		Assert.Single(picker.ActualTimeZoneInfos);
		picker.FilterTimeZonesCommand.Execute("EUROPE/");
		Assert.NotEmpty(picker.ActualTimeZoneInfos);
		Assert.All(picker.ActualTimeZoneInfos, x => Assert.StartsWith("Europe/", x.RegionInfo));
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("tr-TR");
		// Under Turkish casing, upper-case "i" becomes a dotted capital. The search must still
		// find Istanbul, and the culture is restored before asserting so that a failure cannot
		// leak into other tests.
		picker.FilterTimeZonesCommand.Execute("istanbul");
		var found = picker.ActualTimeZoneInfos.Select(x => x.RegionInfo).ToList();
		System.Globalization.CultureInfo.CurrentCulture = culture;
		Assert.Contains("Europe/Istanbul", found);
		picker.FilterTimeZonesCommand.Execute(" ");
		// Whitespace-only text restores the full list in its original order.
		Assert.Equal(zones, picker.ActualTimeZoneInfos);
		picker.TimeZoneSelectedCommand.Execute(zones[3]);
		Assert.Same(zones[3], chosen);
	}

	[Theory]
	[InlineData("Asia/Tokyo", "GMT+09:00")]
	[InlineData("America/St_Johns", "GMT-03:30")]
	public void ATimeZoneShowsItsBaseOffset(string id, string offset) {
		Assert.Equal(offset, new TimeZoneViewModel(new TimeZoneInfoWrapper(TimeZoneInfo.FindSystemTimeZoneById(id))).UtcOffset);
	}

	[Fact]
	public void TheRuleEditorSelectorBuildsTheViewOfEachRuleType() {
		var selector = new RecurrenceSettingsViewSelector();
		Assert.IsType<DayRadioGroup>(selector.SelectTemplate(new DailyRecurrenceViewModel(), null).CreateContent());
		Assert.IsType<WeekRadioGroup>(selector.SelectTemplate(new WeeklyRecurrenceViewModel(), null).CreateContent());
		Assert.IsType<MonthRadioGroup>(selector.SelectTemplate(new MonthlyRecurrenceViewModel(), null).CreateContent());
		Assert.IsType<YearRadioGroup>(selector.SelectTemplate(new YearlyRecurrenceViewModel(), null).CreateContent());
		Assert.Null(selector.SelectTemplate("daily", null));
		// Repeated requests for the same rule type return the same template instance, and an
		// object of an unknown type gets null.
		Assert.Same(selector.SelectTemplate(new DailyRecurrenceViewModel(), null), selector.SelectTemplate(new DailyRecurrenceViewModel(), null));
	}
}
