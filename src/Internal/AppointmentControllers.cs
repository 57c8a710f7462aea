using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Maui.Scheduler.Internal {
    class AppointmentTreeController {
        readonly AppointmentItemCollection appointments;
        public AppointmentTreeController(AppointmentItemCollection appointments) {
            this.appointments = appointments;
        }
        /// <summary>
        /// The appointments whose interval intersects the given one.
        /// </summary>
        public List<AppointmentItem> GetAppointments(DateTimeRange interval, bool expandPatterns, bool skipDeletedOccurrences) {
            return appointments.Where(x => x.Type == AppointmentType.Normal && interval.HasAppointment(x)).ToList();
        }
    }
    class AppointmentPatternController {
        readonly AppointmentItemCollection appointments;
        public AppointmentPatternController(AppointmentItemCollection appointments) {
            this.appointments = appointments;
        }
        public AppointmentItem GetPattern(object recurrenceInfoId) {
            return appointments.FirstOrDefault(x => x.Type == AppointmentType.Pattern && Equals(x.RecurrenceInfoId, recurrenceInfoId));
        }
        public IEnumerable<AppointmentItem> GetExceptions(object recurrenceInfoId) {
            throw new NotImplementedException();
        }
        public IEnumerable<AppointmentItem> GetAppointments(object recurrenceInfoId, DateTimeRange interval) {
            throw new NotImplementedException();
        }
        public AppointmentItem GetAppointment(object recurrenceInfoId, int recurrenceIndex) {
            throw new NotImplementedException();
        }
    }
    class AppointmentRemindersController {
        readonly AppointmentItemCollection appointments;
        public AppointmentRemindersController(AppointmentItemCollection appointments) {
            this.appointments = appointments;
        }
        public IList<TriggeredReminder> GetNextReminders(int count, DateTime now, TimeSpan window) {
            throw new NotImplementedException();
        }
        public AppointmentItem FindAppointmentByReminder(Guid reminderGuid) {
            throw new NotImplementedException();
        }
    }
}
