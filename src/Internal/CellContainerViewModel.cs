/*
 * Lays out the appointments of one container. A container starts Dirty. InvalidateCells builds its
 * cells and marks it Empty when there are none. SetLayoutContextProcessedState reads those cells,
 * so it must run after them: it filters the view's cached appointments, clips each to the
 * container and snaps it to whole cells if requested, sorts them and assigns lanes.
 * InvalidateAppointments then publishes that layout, and Appointments stays null until it is first
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Maui.Scheduler.Internal {
	/// <summary>
	/// Empty: the container has no cells. Dirty: its appointments must be laid out again.
	/// </summary>
	enum ContainerState { Empty, Dirty, LayoutContextProcessed }
	interface ICellContainerViewModel {
		DateTimeRange Interval { get; }
		ContainerState State { get; }
		IList<DateTimeRange> Cells { get; }
		IList<AppointmentViewModel> Appointments { get; }
		void SetDirtyState();
		void InvalidateCells();
		void SetLayoutContextProcessedState(UpdateDescriptor updateDescriptor);
		void InvalidateAppointments();
	}
	/// <summary>
	/// A day column, an all-day cell or a month week row: its cells, and the appointments that it
	/// shows in lanes.
	/// </summary>
	class CellContainerViewModel : ICellContainerViewModel {
		readonly ViewBase view;
		readonly Func<IList<DateTimeRange>> createCells;
		readonly Func<AppointmentItem, bool> filter;
		readonly bool snapToCells;
		List<AppointmentViewModel> layout = new List<AppointmentViewModel>();
		public CellContainerViewModel(ViewBase view, DateTimeRange interval, Func<IList<DateTimeRange>> createCells, Func<AppointmentItem, bool> filter, bool snapToCells) {
			this.view = view;
			this.createCells = createCells;
			this.filter = filter;
			this.snapToCells = snapToCells;
			Interval = interval;
			Cells = new List<DateTimeRange>();
		}
		public DateTimeRange Interval { get; }
		public ContainerState State { get; private set; } = ContainerState.Dirty;
		public IList<DateTimeRange> Cells { get; private set; }
		public IList<AppointmentViewModel> Appointments { get; private set; }
		public void SetDirtyState() {
			State = ContainerState.Dirty;
		}
		public void InvalidateCells() {
			Cells = createCells();
			// Only the Empty case changes State; a non-empty cell list leaves the current state as
			// it is.
			if(Cells.Count == 0)
				State = ContainerState.Empty;
		}
		public void SetLayoutContextProcessedState(UpdateDescriptor updateDescriptor) {
			var items = new List<KeyValuePair<AppointmentItem, DateTimeRange>>();
			foreach(AppointmentItem appointment in view.GetCachedAppointments(Interval).Where(filter)) {
				// An appointment from 8:00 to 2:00 the next day, in a container for one whole day,
				// is clipped to 8:00–24:00.
				var clipped = new DateTimeRange(Max(appointment.Interval.Start, Interval.Start), Min(appointment.Interval.End, Interval.End));
				// Bounds are excluded, so an appointment ending exactly at a cell's start does not
				// take that cell. An appointment touching no cell is left out.
				var cells = Cells.Where(x => x.IntersectsWithExcludingBoundsEx(clipped)).ToList();
				if(cells.Count > 0)
					items.Add(new(appointment, snapToCells ? new DateTimeRange(cells[0].Start, cells[cells.Count - 1].End) : clipped));
			}
			// Sorted by start and, on equal starts, longer first, so the longer appointment takes
			// the lower lane.
			layout = CreateLanes(items.OrderBy(x => x.Value.Start).ThenByDescending(x => x.Value.Duration).ToList());
			State = ContainerState.LayoutContextProcessed;
		}
		public void InvalidateAppointments() {
			Appointments = layout;
		}
		/// <summary>
		/// Each appointment takes the first lane that is free at its start. Appointments that
		/// overlap, directly or through others, form a group that shares its lane count.
		/// </summary>
		static List<AppointmentViewModel> CreateLanes(List<KeyValuePair<AppointmentItem, DateTimeRange>> items) {
			var result = new List<AppointmentViewModel>();
			var laneEnds = new List<DateTime>();
			var lanes = new List<int>();
			int groupStart = 0;
			// The loop runs one step past the last item so that the final group is written out.
			for(int i = 0; i <= items.Count; i++) {
				// A group closes once every lane has ended by the next start, and all its items
				// get the group's lane count. Example: A 9–11 takes lane 0, B 9–10 takes lane 1, C
				// 10–12 reuses lane 1, and D 12–13 closes the group of A, B and C with two lanes
				// and gets lane 0 with a count of one.
				if(i == items.Count || laneEnds.Count > 0 && laneEnds.Max() <= items[i].Value.Start) {
					for(int j = groupStart; j < i; j++)
						result.Add(new AppointmentViewModel(items[j].Key, items[j].Value, lanes[j], laneEnds.Count));
					laneEnds.Clear();
					groupStart = i;
				}
				if(i == items.Count)
					break;
				// A lane whose last end equals this start counts as free, so back-to-back
				// appointments share a lane.
				int lane = laneEnds.FindIndex(x => x <= items[i].Value.Start);
				if(lane < 0) {
					lane = laneEnds.Count;
					laneEnds.Add(items[i].Value.End);
				} else
					laneEnds[lane] = items[i].Value.End;
				// One lane per item, so lanes[j] belongs to items[j].
				lanes.Add(lane);
			}
			return result;
		}
		static DateTime Max(DateTime a, DateTime b) => a > b ? a : b;
		static DateTime Min(DateTime a, DateTime b) => a < b ? a : b;
	}
}
