/*
 * Wraps one reminder offset for display and binding. The constructor stores the offset, formats
 * its text once through ReminderTextFormatter, and builds a RemoveCommand that hands this instance
 * to the owner's callback. IsFirst is the only property that raises change notifications after
 * construction.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using DevExpress.Maui.Scheduler.Internal;

namespace DevExpress.Maui.Scheduler {
    public class ReminderViewModel : NotifyPropertyChangedBase {
        bool isFirst;
        Action<ReminderViewModel> removeCallback;
        public string TimeBeforeStartText { get; }
        public TimeSpan TimeBeforeStart { get; }
        public bool IsFirst { get => isFirst; set => SetProperty(ref isFirst, value, nameof(IsFirst)); }
        /// <summary>
        /// TimeSpan.MinValue marks an offset that has not been chosen yet; any other value,
        /// including zero, counts as initialized.
        /// </summary>
        public bool IsInitialized => TimeBeforeStart != TimeSpan.MinValue;
        public ICommand RemoveCommand { get; }

        public ReminderViewModel(TimeSpan timeBeforeStart, bool isFirst = false, Action<ReminderViewModel> removeCallback = null) {
            TimeBeforeStart = timeBeforeStart;
            TimeBeforeStartText = ReminderTextFormatter.ToReminderDisplayText(timeBeforeStart);
            this.isFirst = isFirst;
            this.removeCallback = removeCallback;
            RemoveCommand = new Command(ExecuteRemoveCommand);
        }
        /// <summary>
        /// Without a callback the command does nothing.
        /// </summary>
        public void ExecuteRemoveCommand() {
            if(removeCallback != null)
                removeCallback(this);
        }
        /// <summary>
        /// Equality and the hash depend only on TimeBeforeStart, so two instances with the same
        /// offset match in lookups or Contains even when IsFirst or the callback differ.
        /// </summary>
        public override bool Equals(object obj) {
            ReminderViewModel model = obj as ReminderViewModel;
            if(model == null)
                return false;
            return TimeBeforeStart == model.TimeBeforeStart;
        }
        public override int GetHashCode() {
            return TimeBeforeStart.GetHashCode();
        }
        public override string ToString() {
            return $"ReminderViewModel({TimeBeforeStartText})";
        }
    }
}
