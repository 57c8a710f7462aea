using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Maui.Scheduler.Internal {
	/// <summary>
	/// The cells of a month view: a row per visible week with a cell per day, only the work days
	/// while ShowWorkDaysOnly.
	/// </summary>
	public class MonthViewVisualData : ViewVisualData {
		readonly MonthView view;
		List<ICellContainerViewModel> containers = new List<ICellContainerViewModel>();
		internal MonthViewVisualData(MonthView view) : base(view) {
			this.view = view;
		}
		internal override IList<ICellContainerViewModel> AllCellContainers => containers;
		internal override void CreateCellContainers(UpdateDescriptor updateDescriptor) {
			bool workDaysOnly = view.ShowWorkDaysOnly;
			containers = view.ActualVisibleIntervals.Chunk(7)
				.Select(week => (ICellContainerViewModel)new CellContainerViewModel(view, new DateTimeRange(week[0].Start, week[week.Length - 1].End),
					() => week.Where(x => !workDaysOnly || view.IsWorkDay(x.Start)).ToList(), x => true, true))
				.ToList();
		}
	}
}
