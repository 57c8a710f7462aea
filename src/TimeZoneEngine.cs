/*
 * Converts a time given in a named system zone into the storage's operation zone, and provides a
 * type converter that turns a zone id string into a TimeZoneInfo. The rest are small public types
 * of the storage: a flags enum that picks which item kinds to refresh, and the event arguments for
 * changes to item collections and item properties.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace DevExpress.Maui.Scheduler {
    /// <summary>
    /// Converts times into the zone that a storage works in.
    /// </summary>
    public class TimeZoneEngine {
        public static TimeZoneInfo Local => TimeZoneInfo.Local;
        public TimeZoneInfo OperationTimeZone { get; set; }
        public DateTime ToOperationTime(DateTime dateTime, string timeZoneId) {
            // FindSystemTimeZoneById throws TimeZoneNotFoundException for an id that the system
            // does not know.
            TimeZoneInfo source = TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
            // The kind is cleared so the value is read as a wall-clock time in the source zone;
            // ConvertTime throws for a Local or Utc kind that does not match that zone.
            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified);
            // A time skipped by a daylight-saving jump would make ConvertTime throw. Such a time
            // is tied to the offset the zone reports for it and converted as a DateTimeOffset
            // instead.
            if(source.IsInvalidTime(dateTime))
                return TimeZoneInfo.ConvertTime(new DateTimeOffset(dateTime, source.GetUtcOffset(dateTime)), OperationTimeZone).DateTime;
            // TimeZoneInfo.ConvertTime throws when OperationTimeZone is null, so it has to be set
            // before any call.
            return TimeZoneInfo.ConvertTime(dateTime, source, OperationTimeZone);
        }
    }
    /// <summary>
    /// Turns a zone id into the TimeZoneInfo of that zone.
    /// </summary>
    public class TimeZoneInfoTypeConverter : TypeConverter {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            // Only strings are handled here; any other value goes to the base TypeConverter, which
            // throws NotSupportedException.
            if(value is string id)
                return TimeZoneInfo.FindSystemTimeZoneById(id);
            return base.ConvertFrom(context, culture, value);
        }
    }
    public class SchedulerElement : Microsoft.Maui.Controls.Element {
    }
    [Flags]
    public enum RefreshDataKind {
        Appointments = 1,
        Labels = 2,
        Statuses = 4,
        /// <summary>
        /// The bits combine: All is 7, and Labels | Statuses (6) refreshes both without refreshing
        /// appointments.
        /// </summary>
        All = Appointments | Labels | Statuses
    }
    public delegate void ItemsCollectionChangedEventHandler(object sender, ItemsCollectionChangedEventArgs e);
    public class ItemsCollectionChangedEventArgs : EventArgs {
        /// <summary>
        /// Items is a list even for a single item; the bound collections pass a one-element array.
        /// </summary>
        public ItemsCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction action, System.Collections.IList items) {
            Action = action;
            Items = items;
        }
        public System.Collections.Specialized.NotifyCollectionChangedAction Action { get; }
        public System.Collections.IList Items { get; }
    }
    public delegate void ItemPropertyChangedEventHandler(object sender, ItemPropertyChangedEventArgs e);
    public class ItemPropertyChangedEventArgs : EventArgs {
        public ItemPropertyChangedEventArgs(object item, string propertyName) {
            Item = item;
            PropertyName = propertyName;
        }
        public object Item { get; }
        public string PropertyName { get; }
    }
}
