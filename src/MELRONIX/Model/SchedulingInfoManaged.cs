using System;
using MA.Utility;

namespace MELRONIX.Model
{
    /// <summary>
    /// In the order of the scheduling dialog's list.
    /// </summary>
    public enum ScheduleMode
    {
        Continuous,
        Hourly,
        Daily,
        Weekly,
        Monthly
    }

    /// <summary>
    /// When the backup runs. A run length of -1 means until the backup completes.
    /// </summary>
    [Serializable]
    public class SchedulingInfoManaged : ClonableObject
    {
        public ScheduleMode scheduleMode = ScheduleMode.Continuous;
        public int minutesToRunBackup = -1;
        public int hoursToRunBackup = -1;
        public int startDayOfTheWeek;
        public int startDayOfTheMonth;
        public int startHour;
        public int startMinute;
    }
}
