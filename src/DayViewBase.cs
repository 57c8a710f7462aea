/*
 * Provides the shared base for the scheduler's time-grid views: it registers the bindable
 * properties that shape the grid, such as visible and work time, time scale, cell and appointment
 * sizes, templates and appearances, and turns most of their changes into a Rebuild. VisibleTime,
 * WorkTime and ShowWorkTimeOnly feed a derived read-only ActualVisibleTime, and a change to that
 * value recomputes ActualVisibleIntervals, with each visible day clipped to that span, before
 * rebuilding. TopRowTime follows the work start until something other than the view itself sets
 * it; a flag and a locker track this. The layout lives in a DayViewVisualData object built by
 * RecreateVisualData, and several change handlers do nothing until that object exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Maui.Core.Internal;
using DevExpress.Maui.Core;
using DevExpress.Maui.Scheduler.Internal;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace DevExpress.Maui.Scheduler
{
	public abstract class DayViewBase : ViewBase
	{
		/// <summary>
		/// Registers every bindable property once per type. Most layout-affecting properties get a
		/// change callback that calls Rebuild. TimeRulerWidth, ShowTimeIndicatorOverAppointment,
		/// MaxAllDayAppointmentRowCount and AllowSwipe are registered without a callback, so
		/// changing them triggers no rebuild from this class.
		/// </summary>
		static DayViewBase()
		{
			var factory = new BPRegistrar<DayViewBase>();

			ShowTimeRulerProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, bool>("ShowTimeRuler", true, BindingMode.OneWay, null,
				(x, oldValue, newValue) => ((DayViewBase)x).Rebuild());
			ShowAllDayAreaProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, bool>("ShowAllDayArea", true, BindingMode.OneWay, null,
				(x, oldValue, newValue) => ((DayViewBase)x).Rebuild());
			// No change callback is registered here, so toggling this value leaves the current
			// layout untouched until some other change rebuilds it.
			ShowTimeIndicatorOverAppointmentProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, bool>("ShowTimeIndicatorOverAppointment", false, BindingMode.OneWay);

			// The default work time runs from 9:00 to 18:00. Changes go through OnWorkTimeChanged
			// rather than a plain Rebuild, because the derived visible time and the top row may
			// need to move as well.
			WorkTimeProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, TimeSpanRange>("WorkTime", new TimeSpanRange(TimeSpan.FromHours(9), TimeSpan.FromHours(18)), 
				BindingMode.OneWay, null, (x, oldValue, newValue) => ((DayViewBase)x).OnWorkTimeChanged((TimeSpanRange)oldValue, (TimeSpanRange)newValue));
			ShowWorkTimeOnlyProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, bool>("ShowWorkTimeOnly", false, BindingMode.OneWay, null,
				(x, oldValue, newValue) => ((DayViewBase)x).OnShowWorkTimeOnlyChanged((bool)oldValue, (bool)newValue));

			SnapToCellsModeProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, SnapToCellsMode>("SnapToCellsMode", SnapToCellsMode.Always,
				BindingMode.OneWay, null, (x, oldValue, newValue) => ((DayViewBase)x).Rebuild());

			TimeIndicatorVisibilityProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, TimeIndicatorVisibility>("TimeIndicatorVisibility",
				TimeIndicatorVisibility.TodayView, BindingMode.OneWay, null, 
				(x, oldValue, newValue) => ((DayViewBase)x).OnTimeIndicatorVisibilityChanged((TimeIndicatorVisibility)oldValue, (TimeIndicatorVisibility)newValue));
			
			TimeMarkerVisibilityProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, TimeMarkerVisibility>("TimeMarkerVisibility",
				TimeMarkerVisibility.TodayView, BindingMode.OneWay, null,
				(x, oldValue, newValue) => ((DayViewBase)x).OnTimeMarkerVisibilityChanged());			

			// Appearance properties are registered through the registrar with
			// OnViewAppearanceChanged as their callback, unlike the template and size properties,
			// which call Rebuild directly.
			AllDayAppointmentAppearanceProperty = factory.Create<AppointmentAppearance>(nameof(AllDayAppointmentAppearance), null,
				OnViewAppearanceChanged);
			AllDayAppointmentTemplateProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, DataTemplate>("AllDayAppointmentTemplate", null,
				BindingMode.OneWay, null, (x, oldValue, newValue) => ((DayViewBase)x).Rebuild());
			AllDayAppointmentHeightProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, double>("AllDayAppointmentHeight", 24, BindingMode.OneWay, 
				null, (x, oldValue, newValue) => ((DayViewBase)x).Rebuild());

			AllDayCellAppearanceProperty = factory.Create<AllDayAreaCellAppearance>(nameof(AllDayCellAppearance), null,
				OnViewAppearanceChanged);
			AllDayCellTemplateProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, DataTemplate>("AllDayCellTemplate", null,
				BindingMode.OneWay, null, (x, oldValue, newValue) => ((DayViewBase)x).Rebuild());

			AppointmentAppearanceProperty = factory.Create<AppointmentAppearance>(nameof(AppointmentAppearance), null,
				OnViewAppearanceChanged);
			AppointmentTemplateProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, DataTemplate>("AppointmentTemplate", null,
				BindingMode.OneWay, null, (x, oldValue, newValue) => ((DayViewBase)x).Rebuild());
			AppointmentMinHeightProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, double>("AppointmentMinHeight", 28, BindingMode.OneWay, 
				null, (x, oldValue, newValue) => ((DayViewBase)x).Rebuild());

			CellAppearanceProperty = factory.Create<DayViewCellAppearance>(nameof(CellAppearance), null,
				OnViewAppearanceChanged);
			CellTemplateProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, DataTemplate>("CellTemplate", null, 
				BindingMode.OneWay, null, (x, oldValue, newValue) => ((DayViewBase)x).Rebuild());
			CellMinHeightProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, double>("CellMinHeight", 30, BindingMode.OneWay, 
				null, (x, oldValue, newValue) => ((DayViewBase)x).Rebuild());

			HeaderItemAppearanceProperty = factory.Create<DayViewHeaderItemAppearance>(nameof(HeaderItemAppearance), null,
				OnViewAppearanceChanged);
			HeaderItemTemplateProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, DataTemplate>("HeaderItemTemplate", 
				null, BindingMode.OneWay, null, (x, oldValue, newValue) => ((DayViewBase)x).Rebuild());

			TimeRulerHeaderAppearanceProperty = factory.Create<TimeRulerHeaderAppearance>(nameof(TimeRulerHeaderAppearance), null,
				OnViewAppearanceChanged);
			TimeRulerHeaderTemplateProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, DataTemplate>("TimeRulerHeaderTemplate", null, 
				BindingMode.OneWay, null, (x, oldValue, newValue) => ((DayViewBase)x).Rebuild());
			
			TimeRulerCellAppearanceProperty = factory.Create<TimeRulerCellAppearance>(nameof(TimeRulerCellAppearance), null,
				OnViewAppearanceChanged);
			TimeRulerCellTemplateProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, DataTemplate>("TimeRulerCellTemplate", null, 
				BindingMode.OneWay, null, (x, oldValue, newValue) => ((DayViewBase)x).Rebuild());

			TimeRulerWidthProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, double>("TimeRulerWidth", 60, BindingMode.OneWay);

			TimeIndicatorAppearanceProperty = factory.Create<TimeIndicatorAppearance>(nameof(TimeIndicatorAppearance), null,
				OnViewAppearanceChanged);

			TimeScaleIntervalProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, TimeSpan>("TimeScaleInterval", TimeSpan.FromHours(1), 
				BindingMode.OneWay, null, (x, oldValue, newValue) => ((DayViewBase)x).Rebuild());
			// The coerce callback runs before the value is stored. A slot count of 0 or less
			// becomes 1, which keeps the division in TimeScale away from zero.
			TimeScaleSlotCountProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, int>("TimeScaleSlotCount", 2, BindingMode.OneWay, null, 
				(x, oldValue, newValue) => ((DayViewBase)x).Rebuild(), (x, value) => ((DayViewBase)x).CoerceTimeScaleSlotCount((int)value));

			VisibleTimeProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, TimeSpanRange>("VisibleTime", TimeSpanRange.Day, 
				BindingMode.OneWay, null, (x, oldValue, newValue) => ((DayViewBase)x).OnVisibleTimeChanged((TimeSpanRange)oldValue, (TimeSpanRange)newValue));

			// This is the only two-way property here, so a binding can read back the top row time
			// when the grid writes it. Its default of 9 hours matches the default work start.
			TopRowTimeProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, TimeSpan>("TopRowTime", TimeSpan.FromHours(9),
				BindingMode.TwoWay, null, (x, oldValue, newValue) => ((DayViewBase)x).OnTopRowTimeChanged((TimeSpan)oldValue, (TimeSpan)newValue));

			MaxAllDayAppointmentRowCountProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, double>("MaxAllDayAppointmentRowCount", 3, BindingMode.OneWay);

			// The read-only key lets only this class write ActualVisibleTime, through the private
			// setter. Outside code sees only ActualVisibleTimeProperty.
			ActualVisibleTimePropertyKey = BindingUtils.Instance.CreateBindablePropertyReadOnly<DayViewBase, TimeSpanRange>("ActualVisibleTime", TimeSpanRange.Day, 
				BindingMode.OneWay, null, (x, oldValue, newValue) => ((DayViewBase)x).OnActualVisibleTimeChanged((TimeSpanRange)oldValue, (TimeSpanRange)newValue));
			ActualVisibleTimeProperty = ActualVisibleTimePropertyKey.BindableProperty;

			AllowSwipeProperty = BindingUtils.Instance.CreateBindableProperty<DayViewBase, bool>("AllowSwipe", true);
		}

		/// <summary>
		/// Held while RecreateVisualData pushes the top row into fresh visual data. During that
		/// time OnTopRowTimeChanged skips its own SetTopRowTime call, so the two do not feed back
		/// into each other.
		/// </summary>
		readonly Locker topRowTimeLocker = new Locker();
		/// <summary>
		/// Held only while the view itself writes the work start into TopRowTime.
		/// OnTopRowTimeChanged reads it to tell that write apart from one made by a caller.
		/// </summary>
		readonly Locker workStartLocker = new Locker();
		/// <summary>
		/// Set to true after the view puts the work start into TopRowTime, and cleared by any other
		/// write. Once IsSet reports true, this flag alone keeps FollowsWorkStart true.
		/// </summary>
		bool isTopRowTimeWorkStart;
		/// <summary>
		/// Holds per-interval work ranges and is filled by CalculateWorkTimes. ActualWorkTime and
		/// TryGetWorkTimes read from it only when IsCustomWorkTime is true.
		/// </summary>
		readonly CustomDayWorkTimesCache customWorkTimesCache = new CustomDayWorkTimesCache();
		/// <summary>
		/// Holds the delegate handed to the timer, so the view keeps its own reference to it for as
		/// long as the view lives.
		/// </summary>
		Func<bool> updateCurrentTimePositionRef;

		/// <summary>
		/// The appearance properties default to null, so each view creates its own appearance
		/// objects here. Each assignment passes through OnViewAppearanceChanged like any later one.
		/// </summary>
		protected DayViewBase()
		{
			CellAppearance = new DayViewCellAppearance();
			AppointmentAppearance = new AppointmentAppearance();
			HeaderItemAppearance = new DayViewHeaderItemAppearance();

			AllDayAppointmentAppearance = new AppointmentAppearance();
			AllDayCellAppearance = new AllDayAreaCellAppearance();

			TimeRulerCellAppearance = new TimeRulerCellAppearance();
			TimeRulerHeaderAppearance = new TimeRulerHeaderAppearance();

			TimeIndicatorAppearance = new TimeIndicatorAppearance();
		}

		#region DependencyProperties

		/// <summary>
		/// The value is derived, never set directly: it equals WorkTime-based ActualWorkTime when
		/// ShowWorkTimeOnly is true, and VisibleTime otherwise. See CalculateActualVisibleTime.
		/// </summary>
		public TimeSpanRange ActualVisibleTime
		{
			get => (TimeSpanRange)GetValue(ActualVisibleTimeProperty);
			private set => SetValue(ActualVisibleTimePropertyKey, value);
		}
		public AppointmentAppearance AllDayAppointmentAppearance { get => (AppointmentAppearance)GetValue(AllDayAppointmentAppearanceProperty); set => SetValue(AllDayAppointmentAppearanceProperty, value); }
		public DataTemplate AllDayAppointmentTemplate { get => (DataTemplate)GetValue(AllDayAppointmentTemplateProperty); set => SetValue(AllDayAppointmentTemplateProperty, value); }
		public double AllDayAppointmentHeight { get => (double)GetValue(AllDayAppointmentHeightProperty); set => SetValue(AllDayAppointmentHeightProperty, value); }
		public AllDayAreaCellAppearance AllDayCellAppearance { get => (AllDayAreaCellAppearance)GetValue(AllDayCellAppearanceProperty); set => SetValue(AllDayCellAppearanceProperty, value); }
		public DataTemplate AllDayCellTemplate { get => (DataTemplate)GetValue(AllDayCellTemplateProperty); set => SetValue(AllDayCellTemplateProperty, value); }
		public AppointmentAppearance AppointmentAppearance { get => (AppointmentAppearance)GetValue(AppointmentAppearanceProperty); set => SetValue(AppointmentAppearanceProperty, value); }
		public DataTemplate AppointmentTemplate { get => (DataTemplate)GetValue(AppointmentTemplateProperty); set => SetValue(AppointmentTemplateProperty, value); }
		public double AppointmentMinHeight { get => (double)GetValue(AppointmentMinHeightProperty); set => SetValue(AppointmentMinHeightProperty, value); }
		public DayViewCellAppearance CellAppearance { get => (DayViewCellAppearance)GetValue(CellAppearanceProperty); set => SetValue(CellAppearanceProperty, value); }
		public DataTemplate CellTemplate { get => (DataTemplate)GetValue(CellTemplateProperty); set => SetValue(CellTemplateProperty, value); }
		public double CellMinHeight { get => (double)GetValue(CellMinHeightProperty); set => SetValue(CellMinHeightProperty, value); }
		public DayViewHeaderItemAppearance HeaderItemAppearance { get => (DayViewHeaderItemAppearance)GetValue(HeaderItemAppearanceProperty); set => SetValue(HeaderItemAppearanceProperty, value); }
		public DataTemplate HeaderItemTemplate { get => (DataTemplate)GetValue(HeaderItemTemplateProperty); set => SetValue(HeaderItemTemplateProperty, value); }
		public double TimeRulerWidth { get => (double)GetValue(TimeRulerWidthProperty); set => SetValue(TimeRulerWidthProperty, value); }
		public TimeRulerHeaderAppearance TimeRulerHeaderAppearance { get => (TimeRulerHeaderAppearance)GetValue(TimeRulerHeaderAppearanceProperty); set => SetValue(TimeRulerHeaderAppearanceProperty, value); }
		public DataTemplate TimeRulerHeaderTemplate { get => (DataTemplate)GetValue(TimeRulerHeaderTemplateProperty); set => SetValue(TimeRulerHeaderTemplateProperty, value); }
		public TimeRulerCellAppearance TimeRulerCellAppearance { get => (TimeRulerCellAppearance)GetValue(TimeRulerCellAppearanceProperty); set => SetValue(TimeRulerCellAppearanceProperty, value); }
		public DataTemplate TimeRulerCellTemplate { get => (DataTemplate)GetValue(TimeRulerCellTemplateProperty); set => SetValue(TimeRulerCellTemplateProperty, value); }
		public TimeIndicatorAppearance TimeIndicatorAppearance { get => (TimeIndicatorAppearance)GetValue(TimeIndicatorAppearanceProperty); set => SetValue(TimeIndicatorAppearanceProperty, value); }
		public TimeSpan TimeScaleInterval { get => (TimeSpan)GetValue(TimeScaleIntervalProperty); set => SetValue(TimeScaleIntervalProperty, value); }
		public int TimeScaleSlotCount { get => (int)GetValue(TimeScaleSlotCountProperty); set => SetValue(TimeScaleSlotCountProperty, value); }
		public TimeSpanRange VisibleTime { get => (TimeSpanRange)GetValue(VisibleTimeProperty); set => SetValue(VisibleTimeProperty, value); }
		public TimeSpan TopRowTime { get => (TimeSpan)GetValue(TopRowTimeProperty); set => SetValue(TopRowTimeProperty, value); }
		public double MaxAllDayAppointmentRowCount { get => (double)GetValue(MaxAllDayAppointmentRowCountProperty); set => SetValue(MaxAllDayAppointmentRowCountProperty, value); }
		public TimeSpanRange WorkTime { get => (TimeSpanRange)GetValue(WorkTimeProperty); set => SetValue(WorkTimeProperty, value); }
		public bool ShowWorkTimeOnly { get => (bool)GetValue(ShowWorkTimeOnlyProperty); set => SetValue(ShowWorkTimeOnlyProperty, value); }
		public SnapToCellsMode SnapToCellsMode { get => (SnapToCellsMode)GetValue(SnapToCellsModeProperty); set => SetValue(SnapToCellsModeProperty, value); }
		public bool AllowSwipe { get => (bool)GetValue(AllowSwipeProperty); set => SetValue(AllowSwipeProperty, value); }

		internal bool ShowTimeRuler { get => (bool)GetValue(ShowTimeRulerProperty); set => SetValue(ShowTimeRulerProperty, value); }
		internal bool ShowAllDayArea { get => (bool)GetValue(ShowAllDayAreaProperty); set => SetValue(ShowAllDayAreaProperty, value); }
		internal bool ShowTimeIndicatorOverAppointment { get => (bool)GetValue(ShowTimeIndicatorOverAppointmentProperty); set => SetValue(ShowTimeIndicatorOverAppointmentProperty, value); }
		internal TimeIndicatorVisibility TimeIndicatorVisibility { get => (TimeIndicatorVisibility)GetValue(TimeIndicatorVisibilityProperty); set => SetValue(TimeIndicatorVisibilityProperty, value); }
		internal TimeMarkerVisibility TimeMarkerVisibility { get => (TimeMarkerVisibility)GetValue(TimeMarkerVisibilityProperty); set => SetValue(TimeMarkerVisibilityProperty, value); }

		static readonly BindableProperty ShowTimeRulerProperty;
		static readonly BindableProperty ShowAllDayAreaProperty;
		static readonly BindableProperty ShowTimeIndicatorOverAppointmentProperty;
		static readonly BindableProperty TimeIndicatorVisibilityProperty;
		static readonly BindableProperty TimeMarkerVisibilityProperty;
		#endregion

		public static readonly BindableProperty ActualVisibleTimeProperty;
		static readonly BindablePropertyKey ActualVisibleTimePropertyKey;

		public static readonly BindableProperty WorkTimeProperty;
		public static readonly BindableProperty ShowWorkTimeOnlyProperty;

		public static readonly BindableProperty AllDayAppointmentAppearanceProperty;
		public static readonly BindableProperty AllDayAppointmentTemplateProperty;
		public static readonly BindableProperty AllDayAppointmentHeightProperty;
		public static readonly BindableProperty AllDayCellAppearanceProperty;
		public static readonly BindableProperty AllDayCellTemplateProperty;

		public static readonly BindableProperty AppointmentAppearanceProperty;
		public static readonly BindableProperty AppointmentTemplateProperty;
		public static readonly BindableProperty AppointmentMinHeightProperty;
		public static readonly BindableProperty CellAppearanceProperty;
		public static readonly BindableProperty CellTemplateProperty;
		public static readonly BindableProperty CellMinHeightProperty;

		public static readonly BindableProperty HeaderItemAppearanceProperty;
		public static readonly BindableProperty HeaderItemTemplateProperty;

		public static readonly BindableProperty TimeRulerWidthProperty;
		public static readonly BindableProperty TimeRulerHeaderAppearanceProperty;
		public static readonly BindableProperty TimeRulerHeaderTemplateProperty;
		public static readonly BindableProperty TimeRulerCellAppearanceProperty;
		public static readonly BindableProperty TimeRulerCellTemplateProperty;

		public static readonly BindableProperty TimeIndicatorAppearanceProperty;

		#region TimeScale
		public static readonly BindableProperty TimeScaleIntervalProperty;
		public static readonly BindableProperty TimeScaleSlotCountProperty;
		#endregion

		public static readonly BindableProperty VisibleTimeProperty;
		public static readonly BindableProperty TopRowTimeProperty;
		public static readonly BindableProperty MaxAllDayAppointmentRowCountProperty;
		public static readonly BindableProperty SnapToCellsModeProperty;
		public static readonly BindableProperty AllowSwipeProperty;

		/// <summary>
		/// Picks the ActualAppearance of the three known subclasses by type test. It returns null
		/// for any other DayViewBase subclass.
		/// </summary>
		public static DayViewBaseActualAppearance GetActualAppearance(DayViewBase view) =>
			view is DayView ? ((DayView)view).ActualAppearance :
				view is WeekView ? ((WeekView)view).ActualAppearance :
				view is WorkWeekView ? ((WorkWeekView)view).ActualAppearance : null;

		internal TimeSpan BottomRowTime => ((DayViewVisualData)VisualData).CalcBottomRowTime();

		internal bool IsCustomWorkTime => false;

		internal TimeSpanRange ActualWorkTime => IsCustomWorkTime ? customWorkTimesCache.TotalRange : WorkTime;

		/// <summary>
		/// Gives the length of one slot. For example, the default interval of 1 hour with the
		/// default 2 slots yields 30 minutes. The coerced slot count of at least 1 keeps the tick
		/// division defined.
		/// </summary>
		internal TimeSpan TimeScale => TimeSpan.FromTicks(TimeScaleInterval.Ticks / TimeScaleSlotCount);

		internal event EventHandler<TimeToPositionEventArgs> TopRowTimeChanged;

		internal event EventHandler<TimeToPositionEventArgs> CurrentTimePositionChanged;

		internal event EventHandler WorkTimeChanged;

		internal event CustomWorkTimeEventHandler CustomWorkTime;

		/// <summary>
		/// Builds the new visual data completely, with cell containers created and cells
		/// invalidated, before publishing it through VisualData. Handlers that check VisualData
		/// therefore never see a half-built object.
		/// </summary>
		internal override void RecreateVisualData(UpdateDescriptor updateDescriptor)
		{
			var visualData = CreateVisualData();

			visualData.CreateCellContainers(updateDescriptor);
			visualData.InvalidateCells();
			VisualData = visualData;

			// The top row is applied only after VisualData points at the new object. It runs under
			// topRowTimeLocker, so a TopRowTime change raised in the meantime does not call
			// SetTopRowTime a second time.
			topRowTimeLocker.DoLockedAction(() =>
			{
				visualData.SetTopRowTime();
			});
		}

		DayViewVisualData CreateVisualData()
		{
			return new DayViewVisualData(this);
		}

		internal void RaiseTopRowTimeChanged(double cellIndex)
		{
			TopRowTimeChanged?.Invoke(this, new TimeToPositionEventArgs(cellIndex));
		}

		/// <summary>
		/// Without custom work times, this returns one range for the day of interval.Start:
		/// WorkTime on a work day and TimeSpanRange.Empty otherwise. Later days inside a longer
		/// interval are not looked at.
		/// </summary>
		internal IEnumerable<TimeSpanRange> TryGetWorkTimes(DateTimeRange interval)
		{
			if (IsCustomWorkTime)
				return customWorkTimesCache.FindRanges(interval);
			return new List<TimeSpanRange>() { GetActualWorkTime(interval.Start) };
		}

		/// <summary>
		/// Every 30 seconds the timer calls UpdateCurrentTimePosition, which refreshes the
		/// current-time data and raises CurrentTimePositionChanged.
		/// </summary>
		internal void StartCurrentTimeTimer()
		{
			updateCurrentTimePositionRef = UpdateCurrentTimePosition;
			new TimerWrapper(TimeSpan.FromSeconds(30), updateCurrentTimePositionRef).Start();
		}

		/// <summary>
		/// On days that IsWorkDay rejects, the result is Empty; otherwise it is WorkTime, whatever
		/// the date.
		/// </summary>
		internal TimeSpanRange GetActualWorkTime(DateTime baseDate)
		{
			if (!IsWorkDay(baseDate)) return TimeSpanRange.Empty;

			return WorkTime;
		}

		/// <summary>
		/// A null cache or interval list returns early and leaves the cache's old contents in
		/// place. Otherwise the cache is cleared before refilling, so ranges from intervals that
		/// are no longer visible do not stay behind.
		/// </summary>
		internal void CalculateWorkTimes(CustomWorkTimesCacheBase cache, IList<DateTimeRange> intervals)
		{
			if (cache == null || intervals == null)
				return;
			cache.Clear();
			CacheRangesFromIntervals(cache, intervals);
		}

		/// <summary>
		/// The base call must run first, because ActualVisibleIntervals is derived from the
		/// VisibleIntervals it produces.
		/// </summary>
		protected internal override void UpdateVisibleIntervals()
		{
			base.UpdateVisibleIntervals();
			ActualVisibleIntervals = CalcActualVisibleIntervals(VisibleIntervals);
		}

		/// <summary>
		/// Sets the top row before base initialization, so the first layout already opens at the
		/// work start unless TopRowTime was set explicitly.
		/// </summary>
		protected internal override void OnInitialized()
		{
			if (FollowsWorkStart)
				SetTopRowTimeToWorkStart(WorkTime.Start);

			base.OnInitialized();
		}

		protected internal virtual bool ShouldShowDateHeaders => ShowDayHeaders;

		/// <summary>
		/// The current-time position is refreshed before the base applies changes, so the update
		/// works with an up-to-date time.
		/// </summary>
		protected internal override void RaiseApplyChanges(UpdateDescriptor updateDescriptor)
		{
			UpdateCurrentTimePosition();
			base.RaiseApplyChanges(updateDescriptor);
		}

		/// <summary>
		/// Uses the work time as the daily window when ShowWorkTimeOnly is on, and VisibleTime
		/// otherwise. This mirrors CalculateActualVisibleTime.
		/// </summary>
		protected DateTimeRangeCollection CalcActualVisibleIntervals(IList<DateTimeRange> sourceVisibleIntervals)
		{
			return CreateActualIntervals(ShowWorkTimeOnly ? ActualWorkTime : VisibleTime, sourceVisibleIntervals);
		}

		/// <summary>
		/// The cache must be refilled first, since CalculateActualVisibleTime reads ActualWorkTime,
		/// which draws on the cache when custom work times are on.
		/// </summary>
		protected override void UpdateInnerVisibleWorkTime(DateTimeRangeCollection visibleIntervals)
		{
			UpdateInnerVisibleWorkTimeCore(visibleIntervals);
			SetActualVisibleTime(CalculateActualVisibleTime());
		}

		protected void SetActualVisibleTime(TimeSpanRange value)
		{
			ActualVisibleTime = value;
		}

		protected override void OnDataStorageChangedCore(SchedulerDataStorage oldValue, SchedulerDataStorage newValue)
		{
			base.OnDataStorageChangedCore(oldValue, newValue);
			// Once the view is initialized, a new data storage resets the top row to the work start
			// only if TopRowTime was not set explicitly; before that, OnInitialized does it.
			if (VisualData != null && FollowsWorkStart)
				SetTopRowTimeToWorkStart(WorkTime.Start);
		}

		protected override DateTimeRangeCollection CreateInnerVisibleIntervals() => new DateTimeRangeCollection();

		protected internal virtual void RaiseWorkTimeChanged()
		{
			WorkTimeChanged?.Invoke(this, new EventArgs());
		}

		protected internal virtual void RaiseCustomWorkTime(CustomWorkTimeEventArgs e)
		{
			CustomWorkTime?.Invoke(this, e);
		}

		TimeSpanRange CalculateActualVisibleTime()
		{
			if (ShowWorkTimeOnly)
				return ActualWorkTime;
			return VisibleTime;
		}
		/// <summary>
		/// Each visible interval is treated as starting at the beginning of its day and cut to the
		/// given time window. For example, an interval starting at midnight with a window of
		/// 08:00–20:00 becomes 08:00–20:00 on that day. Only the end is clamped against
		/// DateTime.MaxValue.
		/// </summary>
		protected DateTimeRangeCollection CreateActualIntervals(TimeSpanRange visibleTime, IList<DateTimeRange> visibleIntervals)
		{
			var actualIntervals = new DateTimeRangeCollection();
			foreach (var interval in visibleIntervals)
			{
				var actualStart = interval.Start + visibleTime.Start;
				// This is the largest span that can be added to interval.Start without passing
				// DateTime.MaxValue. Taking the smaller of it and visibleTime.End keeps the
				// addition from throwing on the last representable day.
				var maxTimeTook = DateTime.MaxValue - interval.Start;
				var took = maxTimeTook < visibleTime.End ? maxTimeTook : visibleTime.End;
				var actualEnd = interval.Start + took;
				actualIntervals.Add(new DateTimeRange(actualStart, actualEnd));
			}
			return actualIntervals;
		}
		void UpdateInnerVisibleWorkTimeCore(DateTimeRangeCollection visibleIntervals)
		{
			if (IsCustomWorkTime)
				CalculateWorkTimes(customWorkTimesCache, visibleIntervals);
		}
		/// <summary>
		/// When the derived value actually changes, SetActualVisibleTime leads to
		/// OnActualVisibleTimeChanged, which updates the intervals and rebuilds. A bindable
		/// property fires its callback only when the stored value differs.
		/// </summary>
		void OnVisibleTimeChanged(TimeSpanRange oldValue, TimeSpanRange newValue)
		{
			SetActualVisibleTime(CalculateActualVisibleTime());
		}


		void RaiseCurrentTimePositionChanged(double currentTimePosition)
		{
			CurrentTimePositionChanged?.Invoke(this, new TimeToPositionEventArgs(currentTimePosition));
		}
		/// <summary>
		/// The cache is refreshed before ActualVisibleTime is recalculated, because ActualWorkTime
		/// reads the cache when custom work times are on. TopRowTime follows the new work start
		/// only while nobody has set it and the view is initialized; before that, OnInitialized
		/// gives it the work start. Rebuild runs last so the new layout sees every value updated
		/// above.
		/// </summary>
		void OnWorkTimeChanged(TimeSpanRange oldValue, TimeSpanRange newValue)
		{
			UpdateInnerVisibleWorkTimeCore(ActualVisibleIntervals);
			SetActualVisibleTime(CalculateActualVisibleTime());
			RaiseWorkTimeChanged();
			if (VisualData != null && FollowsWorkStart)
				SetTopRowTimeToWorkStart(newValue.Start);
			Rebuild();
		}
		/// <summary>
		/// True while nobody but the view itself has set TopRowTime.
		/// </summary>
		bool FollowsWorkStart => !IsSet(TopRowTimeProperty) || isTopRowTimeWorkStart;
		/// <summary>
		/// The SetValue makes IsSet true, so the flag set afterwards is what keeps FollowsWorkStart
		/// true. The write happens inside workStartLocker so that OnTopRowTimeChanged does not
		/// clear the flag during it.
		/// </summary>
		void SetTopRowTimeToWorkStart(TimeSpan workStart)
		{
			workStartLocker.DoLockedAction(() => SetValue(TopRowTimeProperty, workStart));
			isTopRowTimeWorkStart = true;
		}
		/// <summary>
		/// For each interval, the event arguments start out holding the default work time for the
		/// interval's first day. Handlers of CustomWorkTime can then replace it before the result
		/// is stored in the cache for that interval.
		/// </summary>
		void CacheRangesFromIntervals(CustomWorkTimesCacheBase cache, IList<DateTimeRange> intervals)
		{
			var count = intervals.Count;
			for (int i = 0; i < count; i++)
			{
				var interval = intervals[i];
				var args = new CustomWorkTimeEventArgs(interval);
				var defaultWorkTime = GetActualWorkTime(interval.Start);
				args.WorkTime = defaultWorkTime;
				RaiseCustomWorkTime(args);
				cache.AddRanges(interval, CreateWorkTimes(args, defaultWorkTime));
			}
		}
		/// <summary>
		/// Chooses in order: a non-empty WorkTimes list from the handler, then a valid single
		/// WorkTime, then the default. An empty or null list therefore falls back to the single
		/// value.
		/// </summary>
		IEnumerable<TimeSpanRange> CreateWorkTimes(CustomWorkTimeEventArgs args, TimeSpanRange defaultWorkTime)
		{
			var workTimes = args.WorkTimes;
			if (workTimes != null && workTimes.Any())
				return workTimes;
			var workTime = args.WorkTime;
			if (workTime.IsValid)
				return new List<TimeSpanRange>() { workTime };
			return new List<TimeSpanRange>() { defaultWorkTime };
		}
		/// <summary>
		/// Casts VisualData without a null check, so it expects the layout to exist. It always
		/// returns true to the timer callback.
		/// </summary>
		bool UpdateCurrentTimePosition()
		{
			var visualData = (DayViewVisualData)VisualData;
			visualData.UpdateCurrentTime();
			RaiseCurrentTimePositionChanged(visualData.CurrentTimePosition);
			return true;
		}
		/// <summary>
		/// Any write made outside SetTopRowTimeToWorkStart clears the flag, so the view stops
		/// following the work start after a caller picks a row. Before the first layout there is
		/// nothing to scroll, and OnInitialized or RecreateVisualData apply the value later.
		/// </summary>
		void OnTopRowTimeChanged(TimeSpan oldValue, TimeSpan newValue)
		{
			if (!workStartLocker.IsLocked)
				isTopRowTimeWorkStart = false;
			if (VisualData == null)
				return;
			// It is skipped while RecreateVisualData holds the lock and is already applying the
			// top row to the new visual data.
			topRowTimeLocker.DoLockedActionIfNotLocked(() =>
			{
				((DayViewVisualData)VisualData).SetTopRowTime();
			});
		}
		/// <summary>
		/// Only the derived visible time is recomputed here. The intervals and the rebuild follow
		/// from OnActualVisibleTimeChanged if that value differs.
		/// </summary>
		void OnShowWorkTimeOnlyChanged(bool oldValue, bool newValue)
		{
			SetActualVisibleTime(CalculateActualVisibleTime());
		}
		/// <summary>
		/// This is the single place where a change to the visible window turns into new
		/// ActualVisibleIntervals and a new layout. VisibleTime, ShowWorkTimeOnly and WorkTime all
		/// end here.
		/// </summary>
		void OnActualVisibleTimeChanged(TimeSpanRange oldValue, TimeSpanRange newValue)
		{
			UpdateVisibleIntervals();
			Rebuild();
		}

		/// <summary>
		/// Values below 1 become 1. For example, a count of -3 becomes 1, making TimeScale equal to
		/// the whole TimeScaleInterval.
		/// </summary>
		int CoerceTimeScaleSlotCount(int value) => value >= 1 ? value : 1;
		/// <summary>
		/// The time indicators are updated in place rather than rebuilt. Before visual data exists
		/// there is nothing to update, and the next build reads the current value.
		/// </summary>
		void OnTimeIndicatorVisibilityChanged(TimeIndicatorVisibility oldValue, TimeIndicatorVisibility newValue)
		{
			if (VisualData != null)
				((DayViewVisualData)VisualData).UpdateTimeIndicators();
		}
		/// <summary>
		/// Like the indicator handler, this recalculates marker visibility on the existing visual
		/// data without calling Rebuild, and it skips the work when no layout has been built yet.
		/// </summary>
		void OnTimeMarkerVisibilityChanged()
		{
			if (VisualData != null)
				((DayViewVisualData)VisualData).RecalcTimeMarkerVisibility();
		}
	}
}
