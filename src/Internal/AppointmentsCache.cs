/*
 * Caches the appointment list of each visible interval using the supplied load function.
 * UpdateIntervals drops intervals that are no longer listed and loads only new ones, so an
 * interval that stays visible keeps the list loaded for it until Clear. Lookups either join the
 * lists of given intervals or filter every cached appointment by an arbitrary interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Maui.Scheduler.Internal {
	/// <summary>
	/// The appointments of each visible interval, loaded once while the interval stays visible.
	/// </summary>
	class AppointmentsCache {
		readonly Func<DateTimeRange, List<AppointmentItem>> load;
		readonly Dictionary<DateTimeRange, List<AppointmentItem>> items = new Dictionary<DateTimeRange, List<AppointmentItem>>();
		public AppointmentsCache(Func<DateTimeRange, List<AppointmentItem>> load) {
			this.load = load;
		}
		public void UpdateIntervals(IList<DateTimeRange> intervals) {
			// The keys are copied before removal, because the dictionary cannot change while its
			// keys are enumerated.
			foreach(DateTimeRange interval in items.Keys.Except(intervals).ToList())
				items.Remove(interval);
			foreach(DateTimeRange interval in intervals) {
				if(!items.ContainsKey(interval))
					items[interval] = load(interval);
			}
		}
		public IEnumerable<AppointmentItem> GetAppointments(IEnumerable<DateTimeRange> intervals) {
			// Uncached intervals are skipped, and Distinct lists an appointment that spans several
			// intervals only once.
			return intervals.Where(items.ContainsKey).SelectMany(x => items[x]).Distinct();
		}
		public IEnumerable<AppointmentItem> GetAppointments(DateTimeRange interval) {
			// Searches all cached lists, so the interval need not be a cached key itself.
			return items.Values.SelectMany(x => x).Distinct().Where(interval.HasAppointment);
		}
		public void Clear() {
			items.Clear();
		}
	}
}
