using System;
using System.Threading;

namespace DevExpress.Maui.Scheduler.Internal {
	class Locker {
		int lockCount;
		public bool IsLocked => lockCount > 0;
		public void DoLockedAction(Action action) {
			lockCount++;
			try {
				action();
			} finally {
				lockCount--;
			}
		}
		public void DoLockedActionIfNotLocked(Action action) {
			if(!IsLocked)
				DoLockedAction(action);
		}
	}
	/// <summary>
	/// Calls back each interval, on the thread that started it when that thread has a
	/// synchronization context (a UI thread), until the callback returns false or is collected: the
	/// callback is held weakly, so the timer ends with the object that keeps it.
	/// </summary>
	class TimerWrapper {
		readonly TimeSpan interval;
		readonly WeakReference<Func<bool>> callback;
		Timer timer;
		public TimerWrapper(TimeSpan interval, Func<bool> callback) {
			this.interval = interval;
			this.callback = new WeakReference<Func<bool>>(callback);
		}
		public void Start() {
			SynchronizationContext context = SynchronizationContext.Current;
			timer = new Timer(x => { if(context != null) context.Post(y => OnTick(), null); else OnTick(); }, null, interval, interval);
		}
		void OnTick() {
			if(!callback.TryGetTarget(out Func<bool> target) || !target())
				timer.Dispose();
		}
	}
}
