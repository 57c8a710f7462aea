namespace DevExpress.Maui.Scheduler.Internal {
    /// <summary>
    /// The rule editors that RecurrenceSettingsViewSelector picks: a view model and a view per rule type.
    /// </summary>
    class DailyRecurrenceViewModel { }
    class WeeklyRecurrenceViewModel { }
    class MonthlyRecurrenceViewModel { }
    class YearlyRecurrenceViewModel { }
    class DayRadioGroup : Microsoft.Maui.Controls.ContentView { }
    class WeekRadioGroup : Microsoft.Maui.Controls.ContentView { }
    class MonthRadioGroup : Microsoft.Maui.Controls.ContentView { }
    class YearRadioGroup : Microsoft.Maui.Controls.ContentView { }
}
