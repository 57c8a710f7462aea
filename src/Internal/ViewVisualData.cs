/*
 * Keeps a scheduler view's scroll offsets and owning view, and moves its cell containers through
 * states by filtering the container list that subclasses supply. CreateCells builds the
 * containers, then invalidates those in the Dirty state. ClearCells calls SetDirtyState on every
 * non-empty container, and ProcessCells calls SetLayoutContextProcessedState on containers that
 * are dirty or that hold a given appointment. InvalidateAppointments acts only on containers in
 * the LayoutContextProcessed state.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Maui.Core.Internal;

namespace DevExpress.Maui.Scheduler.Internal {
    public abstract class ViewVisualData : BindableBase {
        double vertScrollOffset;
        double horzScrollOffset;

        ViewBase view;

        /// <summary>
        /// Every bulk method below filters this list, so it must hold the containers that are
        /// currently built.
        /// </summary>
        internal abstract IList<ICellContainerViewModel> AllCellContainers {
            get;
        }
        
        internal abstract void CreateCellContainers(UpdateDescriptor updateDescriptor);


        protected ViewVisualData(ViewBase view) {
            this.view = view;
        }
        public double VerticalScrollOffset {
            get { return vertScrollOffset; }
            set {
                SetProperty(ref vertScrollOffset, value, nameof(VerticalScrollOffset),
                    OnVerticalScrollOffsetChanged);
            }
        }
        public double HorizontalScrollOffset {
            get { return horzScrollOffset; }
            set {
                SetProperty(ref horzScrollOffset, value, nameof(HorizontalScrollOffset),
                    OnHorizontalScrollOffsetChanged);
            }
        }
        internal ViewBase View {
            get { return view; }
        }

        internal virtual void UpdateMoreButtons() {
        }
        internal virtual void UpdateCurrentTime() {
        }
        /// <summary>
        /// InvalidateCells runs right after creation, so containers that are in the Dirty state get
        /// their cells refreshed within the same call.
        /// </summary>
        internal void CreateCells(UpdateDescriptor updateDescriptor) {
            CreateCellContainers(updateDescriptor);
            InvalidateCells();
        }
        /// <summary>
        /// Empty containers are skipped. A container marked here is picked up by a later
        /// InvalidateCells or state-filtered ProcessCells.
        /// </summary>
        internal void ClearCells() {
            AllCellContainers
                .Where(c => c.State != ContainerState.Empty)
                .ForEach(c => c.SetDirtyState());
        }
        internal void InvalidateCells() {
            AllCellContainers
                .Where(c => c.State == ContainerState.Dirty)
                .ForEach(c => c.InvalidateCells());
        }
        internal void InvalidateAppointments() {
            AllCellContainers
                .Where(c => c.State == ContainerState.LayoutContextProcessed)
                .ForEach(c => c.InvalidateAppointments());
        }
        internal void ProcessCells(UpdateDescriptor updateDescriptor) {
            AllCellContainers
                .Where(c => c.State == ContainerState.Dirty)
                .ForEach(c => c.SetLayoutContextProcessedState(updateDescriptor));
        }
        /// <summary>
        /// Unlike the overload above, this overload ignores container state and selects containers
        /// by whether their interval holds the appointment.
        /// </summary>
        internal void ProcessCells(AppointmentItem appointment, UpdateDescriptor updateDescriptor) {
            AllCellContainers
                .Where(c => c.Interval.HasAppointment(appointment))
                .ForEach(c => c.SetLayoutContextProcessedState(updateDescriptor));
        }

        protected virtual void OnVerticalScrollOffsetChanged() {}
        protected virtual void OnHorizontalScrollOffsetChanged() { }
        /// <summary>
        /// Only containers whose interval intersects the appointment's interval are searched, and
        /// containers with null Appointments are skipped. Matching is by reference, so an equal but
        /// distinct appointment object is not found, and the result is null when nothing matches.
        /// </summary>
        protected virtual AppointmentViewModel FindAppointmentViewModel(AppointmentItem appointment) {
            return FindCellContainers(appointment.Interval)
                .Where(x => x.Appointments != null)
                .SelectMany(x => x.Appointments)
                .FirstOrDefault(aptViewModel => {
                    return object.ReferenceEquals(aptViewModel.Appointment, appointment);
                });
        }
        IEnumerable<ICellContainerViewModel> FindCellContainers(DateTimeRange interval) {
            return AllCellContainers.Where(cc => cc.Interval.IntersectsWithExcludingBoundsEx(interval));
        }
    }
}
