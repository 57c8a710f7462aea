/*
 * Holds up to three app lists: appointments, labels and statuses. Assigning its storage binds each
 * list that is not null to the storage item collection of the same kind.
 */
using System.Collections;

namespace DevExpress.Maui.Scheduler {
    public interface IDataSource {
    }
    /// <summary>
    /// Lists of the app's own objects that a storage's items are bound to.
    /// </summary>
    public class DataSource : IDataSource {
        SchedulerDataStorage dataStorage;
        public IList AppointmentsSource { get; set; }
        public IList LabelsSource { get; set; }
        public IList StatusesSource { get; set; }
        public SchedulerDataStorage DataStorage {
            get => dataStorage;
            // Only code in the same assembly can assign the storage, and each assignment binds the
            // sources again.
            internal set {
                dataStorage = value;
                OnInitialized();
            }
        }
        internal void OnInitialized() {
            // With no storage assigned nothing is bound, so calling this early has no effect.
            if(dataStorage == null)
                return;
            // A null source is skipped, which leaves that collection of the storage unbound.
            if(AppointmentsSource != null)
                dataStorage.AppointmentItems.Bind(AppointmentsSource);
            if(LabelsSource != null)
                dataStorage.LabelItems.Bind(LabelsSource);
            if(StatusesSource != null)
                dataStorage.StatusItems.Bind(StatusesSource);
        }
    }
}
