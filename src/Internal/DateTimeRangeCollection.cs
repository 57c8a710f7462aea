/*
 * An observable list of ranges whose Start and Interval read its first and last items. They
 * therefore need at least one element, since Collection's indexer throws on an empty list.
 */
using System;
using System.Collections.ObjectModel;

namespace DevExpress.Maui.Scheduler.Internal {
	public class DateTimeRangeCollection : ObservableCollection<DateTimeRange> {
		public DateTime Start => this[0].Start;
		public DateTimeRange Interval => new DateTimeRange(this[0].Start, this[Count - 1].End);
	}
}
