// Stand-in for the platform renderers of the four views: it draws nothing. It connects the view as a
// renderer would, answers its idle requests when the app's loop falls idle (RunIdle), and takes the
// input that a device would give: taps, swipes and, for the month view, a scroll to a date.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Maui.Scheduler.Internal;
using Microsoft.Maui.Handlers;

namespace DevExpress.Maui.Core.Internal {
	public static class DevExpressHandlers {
		static readonly Dictionary<Type, Type> handlers = new Dictionary<Type, Type>();
		/// <summary>
		/// The handler type recorded for each view type.
		/// </summary>
		public static IReadOnlyDictionary<Type, Type> Handlers => handlers;
		public static void TryAddHandler<TView, THandler>() {
			handlers.TryAdd(typeof(TView), typeof(THandler));
		}
	}
}
namespace DevExpress.Maui.Scheduler.Internal {
	public class SchedulerViewHandler<TView> : ViewHandler<TView, object> where TView : ViewBase {
		bool idleRequested;
		public SchedulerViewHandler() : base(ViewMapper) { }
		protected override object CreatePlatformView() {
			return new object();
		}
		protected override void ConnectHandler(object platformView) {
			base.ConnectHandler(platformView);
			VirtualView.RequestNativeIdle += OnRequestNativeIdle;
			VirtualView.OnInitialized();
			(VirtualView as DayViewBase)?.StartCurrentTimeTimer();
		}
		protected override void DisconnectHandler(object platformView) {
			VirtualView.RequestNativeIdle -= OnRequestNativeIdle;
			base.DisconnectHandler(platformView);
		}
		/// <summary>
		/// What the platform's loop does when it falls idle: raises the view's Idle once for all the
		/// requests made since the last run.
		/// </summary>
		public void RunIdle() {
			if(!idleRequested)
				return;
			idleRequested = false;
			VirtualView.RaiseIdle();
		}
		public void Tap(DateTime time) {
			RaiseGesture(time, VirtualView.RaiseTapEvent);
		}
		public void DoubleTap(DateTime time) {
			RaiseGesture(time, VirtualView.RaiseDoubleTapEvent);
		}
		public void LongPress(DateTime time) {
			RaiseGesture(time, VirtualView.RaiseLongPressEvent);
		}
		public void Swipe(bool forward) {
			if(VirtualView is DayViewBase dayView && !dayView.AllowSwipe)
				return;
			if(forward)
				VirtualView.NavigateForward(1);
			else
				VirtualView.NavigateBackward(1);
		}
		void OnRequestNativeIdle(object sender, EventArgs e) {
			idleRequested = true;
		}
		void RaiseGesture(DateTime time, Action<SchedulerGestureEventArgs> raise) {
			foreach(ICellContainerViewModel container in VirtualView.VisualData.AllCellContainers) {
				foreach(DateTimeRange cell in container.Cells.Where(x => x.Start <= time && time < x.End)) {
					AppointmentViewModel appointment = container.Appointments?.FirstOrDefault(x => x.Interval.Start <= time && time < x.Interval.End);
					raise(new SchedulerGestureEventArgs(cell, appointment?.Appointment));
					return;
				}
			}
		}
	}
	public class DayViewHandler : SchedulerViewHandler<DayView> { }
	public class WeekViewHandler : SchedulerViewHandler<WeekView> { }
	public class WorkWeekViewHandler : SchedulerViewHandler<WorkWeekView> { }
	public class MonthViewHandler : SchedulerViewHandler<MonthView> {
		public void ScrollTo(DateTime date) {
			VirtualView.UpdateStartOnScroll(date);
		}
	}
}
