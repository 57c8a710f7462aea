/*
 * Names the steps of a view update as bit flags and combines them into the sets a change queues,
 * each set holding the smaller one. A storage change is 4|8|16 = 28. A change of visible intervals
 * adds the event bit, giving 30. A change of active view adds rebuilding the visual data, giving
 * 31. UpdateDescriptor tells listeners whether that rebuild took place.
 */
using System;

namespace DevExpress.Maui.Scheduler.Internal {
	/// <summary>
	/// The steps of a view update, and the sets of them that a change queues.
	/// </summary>
	[Flags]
	enum SchedulerChangeActions {
		None = 0,
		RecreateVisualData = 1,
		RaiseVisibleIntervalsChanged = 2,
		ClearAppointmentsLayout = 4,
		UpdateAppointmentsLayout = 8,
		UpdateMoreButtons = 16,
		StorageAppointmentsChanged = ClearAppointmentsLayout | UpdateAppointmentsLayout | UpdateMoreButtons,
		VisibleIntervalsChanged = RaiseVisibleIntervalsChanged | StorageAppointmentsChanged,
		ActiveViewChanged = RecreateVisualData | VisibleIntervalsChanged
	}
	static class SchedulerChangeActionsExtensions {
		public static bool Contains(this SchedulerChangeActions actions, SchedulerChangeActions flag) {
			// True only when every bit of flag is set: VisibleIntervalsChanged (30) contains
			// StorageAppointmentsChanged (28) but not the other way round, and any set contains
			// None.
			return (actions & flag) == flag;
		}
	}
	public class UpdateDescriptor {
		public UpdateDescriptor(bool isVisualDataRecreated) {
			IsVisualDataRecreated = isVisualDataRecreated;
		}
		public bool IsVisualDataRecreated { get; }
	}
	public class UpdateDescriptorEventArgs : EventArgs {
		public UpdateDescriptorEventArgs(UpdateDescriptor updateDescriptor) {
			UpdateDescriptor = updateDescriptor;
		}
		public UpdateDescriptor UpdateDescriptor { get; }
	}
}
