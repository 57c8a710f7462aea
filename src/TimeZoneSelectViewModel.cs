/*
 * Lets a user search and pick a time zone from a fixed list. TimeZoneSelectViewModel keeps the
 * list it was given and exposes a filtered view of it through ActualTimeZoneInfos, which the
 * filter command replaces and announces. The selection command passes a chosen TimeZoneViewModel
 * to the callback supplied at construction. TimeZoneViewModel copies the name, region, zone and a
 * formatted base UTC offset from a TimeZoneInfoWrapper, and only its IsSelected notifies of
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using DevExpress.Maui.Scheduler.Internal;

namespace DevExpress.Maui.Scheduler {
    public class TimeZoneSelectViewModel : NotifyPropertyChangedBase {
        IEnumerable<TimeZoneViewModel> initialTimeZoneInfos;
        IEnumerable<TimeZoneViewModel> actualTimeZoneInfos;
        Action<TimeZoneViewModel> timeZoneSelectedCallback;

        public IEnumerable<TimeZoneViewModel> ActualTimeZoneInfos {
            get => actualTimeZoneInfos;
            set => SetProperty(ref actualTimeZoneInfos, value, nameof(ActualTimeZoneInfos));
        }
        public ICommand FilterTimeZonesCommand { get; }
        public ICommand TimeZoneSelectedCommand { get; }

        public TimeZoneSelectViewModel(IEnumerable<TimeZoneViewModel> timeZones, Action<TimeZoneViewModel> timeZoneSelectedCallback) {
            initialTimeZoneInfos = timeZones;
            actualTimeZoneInfos = timeZones;
            this.timeZoneSelectedCallback = timeZoneSelectedCallback;
            FilterTimeZonesCommand = new Command(ExecuteFilterTimeZonesCommand);
            TimeZoneSelectedCommand = new Command(ExecuteTimeZoneSelectedCommand);
        }
        /// <summary>
        /// A null or blank parameter restores the full list; another non-string one changes
        /// nothing. Any other text keeps zones whose display name or region contains it, ignoring
        /// case. The result is a deferred query over the initial list, not a copy.
        /// </summary>
        void ExecuteFilterTimeZonesCommand(object commandParameter) {
            if(commandParameter == null) {
                ActualTimeZoneInfos = initialTimeZoneInfos;
            }
            // A null parameter has already restored the list above and ends here, since null is
            // not a string.
            if(commandParameter is not string filterText)
                return;
            if(string.IsNullOrWhiteSpace(filterText)) {
                ActualTimeZoneInfos = initialTimeZoneInfos;
                return;
            }
            // Display names are compared under the current culture, region text by ordinal rules.
            ActualTimeZoneInfos = initialTimeZoneInfos.Where(tzi => tzi.DisplayName.Contains(filterText, System.StringComparison.CurrentCultureIgnoreCase) ||
                tzi.RegionInfo.Contains(filterText, System.StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Parameters that are not TimeZoneViewModel instances are ignored, as is any selection
        /// made with no callback.
        /// </summary>
        void ExecuteTimeZoneSelectedCommand(object commandParameter) {
            if(commandParameter is not TimeZoneViewModel timeZoneInfo)
                return;
            if(timeZoneSelectedCallback != null)
                timeZoneSelectedCallback(timeZoneInfo);
        }
    }
    public class TimeZoneViewModel : NotifyPropertyChangedBase {
        bool isSelected;
        public string UtcOffset { get; private set; }
        public string DisplayName { get; private set; }
        public string RegionInfo { get; }
        public bool IsSelected { get => isSelected; set => SetProperty(ref isSelected, value, nameof(IsSelected)); }
        public System.TimeZoneInfo TimeZone { get; private set; }

        public TimeZoneViewModel(TimeZoneInfoWrapper timeZoneWrapper, bool isSelected = false) {
            DisplayName = timeZoneWrapper.DisplayName;
            RegionInfo = timeZoneWrapper.RegionInfo;
            // The custom TimeSpan format drops the sign, so the sign is written by hand: an offset
            // of -5:00 gives "GMT-05:00", +5:30 gives "GMT+05:30" and zero gives "GMT+00:00". Only
            // the base offset is used, without daylight saving.
            UtcOffset = timeZoneWrapper.Info.BaseUtcOffset.Ticks >= 0 ? $"GMT+{timeZoneWrapper.Info.BaseUtcOffset:hh\\:mm}" :
                $"GMT-{timeZoneWrapper.Info.BaseUtcOffset:hh\\:mm}";
            IsSelected = isSelected;
            TimeZone = timeZoneWrapper.Info;
        }
    }
}
