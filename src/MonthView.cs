/*
 * Registers the bindable properties of MonthView once, in its static constructor. The three
 * appearance properties are created through a BPRegistrar and report changes to
 * ViewBase.OnViewAppearanceChanged. The template properties and AppointmentHeight call Rebuild
 * when they change. WeekCount is coerced and then recalculates the visible intervals.
 * ShowWorkDaysOnly and the non-public StretchAppointments each route their change to their own
 * handler.
 */
using Microsoft.Maui.Controls;
namespace DevExpress.Maui.Scheduler {
	public partial class MonthView : ViewBase, Core.Internal.IAppearanceOwner {
		public static readonly BindableProperty HeaderItemAppearanceProperty;
		public static readonly BindableProperty HeaderItemTemplateProperty;
		public static readonly BindableProperty AppointmentAppearanceProperty;
		public static readonly BindableProperty AppointmentTemplateProperty;
		public static readonly BindableProperty AppointmentHeightProperty;
		public static readonly BindableProperty CellAppearanceProperty;
		public static readonly BindableProperty CellTemplateProperty;
		public static readonly BindableProperty WeekCountProperty;
		public static readonly BindableProperty ShowWorkDaysOnlyProperty;
		static readonly BindableProperty StretchAppointmentsProperty;
		/// <summary>
		/// The body is empty. Calling any static member forces the static constructor to run first,
		/// so calling this registers every property below.
		/// </summary>
		internal static void Init() { }
		static MonthView() {
			var registrar = new Core.Internal.BPRegistrar<MonthView>();
			// Appearance objects get the shared ViewBase.OnViewAppearanceChanged callback instead
			// of Rebuild. Their default is null, and the instance constructor replaces it.
			AppointmentAppearanceProperty = registrar.Create(nameof(AppointmentAppearance), null as AppointmentAppearance, ViewBase.OnViewAppearanceChanged, null, null, BindingMode.OneWay);
			AppointmentTemplateProperty = Core.Internal.BindingUtils.Instance.CreateBindableProperty<MonthView, DataTemplate>(nameof(AppointmentTemplate), null, BindingMode.OneWay, null, (x, oldValue, newValue) => (x as MonthView).Rebuild(), null);
			// The default height is 24, and any change rebuilds the view.
			AppointmentHeightProperty = Core.Internal.BindingUtils.Instance.CreateBindableProperty<MonthView, double>(nameof(AppointmentHeight), 24, BindingMode.OneWay, null, (x, oldValue, newValue) => (x as MonthView).Rebuild(), null);
			CellAppearanceProperty = registrar.Create(nameof(CellAppearance), null as MonthViewCellAppearance, ViewBase.OnViewAppearanceChanged, null, null, BindingMode.OneWay);
			CellTemplateProperty = Core.Internal.BindingUtils.Instance.CreateBindableProperty<MonthView, DataTemplate>(nameof(CellTemplate), null, BindingMode.OneWay, null, (x, oldValue, newValue) => (x as MonthView).Rebuild(), null);
			HeaderItemAppearanceProperty = registrar.Create(nameof(HeaderItemAppearance), null as MonthViewHeaderItemAppearance, ViewBase.OnViewAppearanceChanged, null, null, BindingMode.OneWay);
			HeaderItemTemplateProperty = Core.Internal.BindingUtils.Instance.CreateBindableProperty<MonthView, DataTemplate>(nameof(HeaderItemTemplate), null, BindingMode.OneWay, null, (x, oldValue, newValue) => (x as MonthView).Rebuild(), null);
			// The default is 6 weeks. CoerceWeekCount runs before the change callback, so 0 or -3
			// is stored as 1.
			WeekCountProperty = Core.Internal.BindingUtils.Instance.CreateBindableProperty<MonthView, int>(nameof(WeekCount), 6, BindingMode.OneWay, null, (x, oldValue, newValue) => (x as MonthView).OnWeekCountChanged(), (x, value) => (x as MonthView).CoerceWeekCount((int)value));
			ShowWorkDaysOnlyProperty = Core.Internal.BindingUtils.Instance.CreateBindableProperty<MonthView, bool>(nameof(ShowWorkDaysOnly), false, BindingMode.OneWay, null, (x, oldValue, newValue) => (x as MonthView).ShowWorkDaysOnlyChanged(), null);
			// A change here queues an ActiveViewChanged action rather than calling Rebuild
			// directly.
			StretchAppointmentsProperty = Core.Internal.BindingUtils.Instance.CreateBindableProperty<MonthView, bool>(nameof(StretchAppointments), false, BindingMode.OneWay, null, (x, oldValue, newValue) => (x as MonthView).QueueApplyChanges(Internal.SchedulerChangeActions.ActiveViewChanged), null);
		}
	}
}
