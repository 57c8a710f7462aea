namespace DevExpress.Maui.Scheduler.Internal {
    class RecurrenceSettingsViewSelector : Microsoft.Maui.Controls.DataTemplateSelector {
        static readonly Microsoft.Maui.Controls.DataTemplate dayTemplate = new Microsoft.Maui.Controls.DataTemplate(typeof(DayRadioGroup));
        static readonly Microsoft.Maui.Controls.DataTemplate weekTemplate = new Microsoft.Maui.Controls.DataTemplate(typeof(WeekRadioGroup));
        static readonly Microsoft.Maui.Controls.DataTemplate monthTemplate = new Microsoft.Maui.Controls.DataTemplate(typeof(MonthRadioGroup));
        static readonly Microsoft.Maui.Controls.DataTemplate yearTemplate = new Microsoft.Maui.Controls.DataTemplate(typeof(YearRadioGroup));
        /// <summary>
        /// Maps each repeat-rule view model to its editor. Any other item yields null. Each rule
        /// type always gets the same template, so lists can recycle its views.
        /// </summary>
        protected override Microsoft.Maui.Controls.DataTemplate OnSelectTemplate(object item, Microsoft.Maui.Controls.BindableObject container) {
            if(item is DailyRecurrenceViewModel)
                return dayTemplate;
            if(item is WeeklyRecurrenceViewModel)
                return weekTemplate;
            if(item is MonthlyRecurrenceViewModel)
                return monthTemplate;
            if(item is YearlyRecurrenceViewModel)
                return yearTemplate;
            return null;
        }
    }
}
