namespace DevExpress.Maui.Scheduler.Internal {
    class RecurrenceSettingsViewSelector : Microsoft.Maui.Controls.DataTemplateSelector {
        /// <summary>
        /// Maps each repeat-rule view model to its editor. Any other item yields null, and a new
        /// template is built on every call.
        /// </summary>
        protected override Microsoft.Maui.Controls.DataTemplate OnSelectTemplate(object item, Microsoft.Maui.Controls.BindableObject container) {
            if(item is DailyRecurrenceViewModel)
                return new Microsoft.Maui.Controls.DataTemplate(() => { return new DayRadioGroup(); });
            if(item is WeeklyRecurrenceViewModel)
                return new Microsoft.Maui.Controls.DataTemplate(() => { return new WeekRadioGroup(); });
            if(item is MonthlyRecurrenceViewModel)
                return new Microsoft.Maui.Controls.DataTemplate(() => { return new MonthRadioGroup(); });
            if(item is YearlyRecurrenceViewModel)
                return new Microsoft.Maui.Controls.DataTemplate(() => { return new YearRadioGroup(); });
            return null;
        }
    }
}
