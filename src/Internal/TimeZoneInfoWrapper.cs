using System;

namespace DevExpress.Maui.Scheduler.Internal {
    public class TimeZoneInfoWrapper {
        public TimeZoneInfoWrapper(TimeZoneInfo info) {
            Info = info;
        }
        public TimeZoneInfo Info { get; }
        public string DisplayName => Info.DisplayName;
        /// <summary>
        /// The zone's id, such as "Europe/Berlin".
        /// </summary>
        public string RegionInfo => Info.Id;
    }
}
