/*
 * Defines a cache of work-time ranges per interval. The day cache keeps interval and range pairs
 * in the order they were added and never merges them. A lookup joins the ranges of every stored
 * interval that intersects the query, and TotalRange spans from the earliest start to the latest
 * end.
 */
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Maui.Scheduler.Internal {
	abstract class CustomWorkTimesCacheBase {
		public abstract void Clear();
		public abstract void AddRanges(DateTimeRange interval, IEnumerable<TimeSpanRange> ranges);
		public abstract IEnumerable<TimeSpanRange> FindRanges(DateTimeRange interval);
		public abstract TimeSpanRange TotalRange { get; }
	}
	/// <summary>
	/// The work times of each visible day, in the order they were added.
	/// </summary>
	class CustomDayWorkTimesCache : CustomWorkTimesCacheBase {
		readonly List<KeyValuePair<DateTimeRange, List<TimeSpanRange>>> items = new List<KeyValuePair<DateTimeRange, List<TimeSpanRange>>>();
		public override void Clear() {
			items.Clear();
		}
		public override void AddRanges(DateTimeRange interval, IEnumerable<TimeSpanRange> ranges) {
			// ToList copies the ranges when they are added, and adding the same interval twice
			// keeps both entries.
			items.Add(new KeyValuePair<DateTimeRange, List<TimeSpanRange>>(interval, ranges.ToList()));
		}
		public override IEnumerable<TimeSpanRange> FindRanges(DateTimeRange interval) {
			return items.Where(x => x.Key.IntersectsWithExcludingBoundsEx(interval)).SelectMany(x => x.Value);
		}
		public override TimeSpanRange TotalRange {
			get {
				var ranges = items.SelectMany(x => x.Value).ToList();
				if(ranges.Count == 0)
					return TimeSpanRange.Empty;
				// Ranges of 9–12 and 13–18 give a total of 9–18, gaps included.
				return new TimeSpanRange(ranges.Min(x => x.Start), ranges.Max(x => x.End));
			}
		}
	}
}
