using System;

namespace DevExpress.Maui.Scheduler.Internal {
	interface ISchedulerViewBase {
		event EventHandler Idle;
		void ApplyChangesCore(SchedulerChangeActions actions);
		void QueueApplyChanges(SchedulerChangeActions actions);
		bool RaiseRequestNativeIdle();
	}
	/// <summary>
	/// Merges the queued actions and runs them once, when the view's platform falls idle.
	/// </summary>
	class ActionQueue {
		readonly ISchedulerViewBase view;
		SchedulerChangeActions pendingActions;
		bool idleRequested;
		public ActionQueue(ISchedulerViewBase view) {
			this.view = view;
			view.Idle += (sender, e) => RunQueuedActions();
		}
		public void EnqueueChangeActions(SchedulerChangeActions actions) {
			pendingActions |= actions;
			if(!idleRequested) {
				// Set first: a platform that answers at once runs the queue, which clears it.
				idleRequested = true;
				if(!view.RaiseRequestNativeIdle())
					idleRequested = false;
			}
		}
		public void ForceRunAllQueuedActions() {
			RunQueuedActions();
		}
		void RunQueuedActions() {
			idleRequested = false;
			SchedulerChangeActions actions = pendingActions;
			if(actions == SchedulerChangeActions.None)
				return;
			pendingActions = SchedulerChangeActions.None;
			view.ApplyChangesCore(actions);
		}
	}
}
