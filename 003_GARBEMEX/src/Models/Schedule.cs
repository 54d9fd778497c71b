/*
 * Describes a recurring schedule entity and its exception days. The weekday set is exposed as a
 * list but persisted only as a comma-separated string. Exception days are child rows that the
 * context deletes together with their schedule.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace GARBEMEX.Models
{
    public class Schedule
    {
        public int ScheduleId { get; set; }
        public string? Title { get; set; }
        public SchedulePattern Pattern { get; set; }
        public DateTime StartDate { get; set; }
        public TimeSpan StartTime { get; set; }
        public ScheduleAction Action { get; set; }
        /// <summary>
        /// Not mapped: the getter builds a fresh list from InternalData on every read, so adding to
        /// the returned list changes nothing stored; assign a whole list to persist it.
        /// </summary>
        [NotMapped]
        public List<DayOfWeek> WeekDays 
        { 
            get
            {
                List<DayOfWeek> list = new();
                if (!string.IsNullOrEmpty(InternalData))
                {
                    list = new List<DayOfWeek>();
                    foreach (string w in InternalData.Split(","))
                    {
                        // Enum.Parse accepts names such as "Monday" (or numeric values); any
                        // unrecognized token throws.
                        list.Add((DayOfWeek)Enum.Parse(typeof(DayOfWeek), w));
                    }
                }
                return list;
            }
            set
            {
                // Null or empty clears the backing string to String.Empty; otherwise the enum
                // names are joined, e.g. [Monday, Friday] becomes "Monday,Friday".
                if (value == null || value.Count == 0)
                    InternalData = String.Empty;
                else
                {
                    InternalData = String.Join(",", value.ToArray());
                }
            }
        }
        /// <summary>
        /// Backing column for WeekDays, hidden from IntelliSense but public so it is mapped and
        /// stored.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string? InternalData { get; set; }
        public bool DoLastDay { get; set; } = false;
        
        public bool UPSStop { get; set; } = true;
        public ScheduleUPSStopPattern UPSStopPattern { get; set; } = ScheduleUPSStopPattern.After;
        public bool DoStart { get; set; } = false;
        public int RestartTime { get; set; } = 720;
        public int MonthDay { get; set; } = 1;
        public int Interval { get; set; } = 1;
        public List<ExceptionDay>? ExceptionDays { get; set; }
    }
    /// <summary>
    /// Child row of a Schedule, linked by ScheduleId and removed with its schedule by the cascade
    /// rule in the context.
    /// </summary>
    public class ExceptionDay
    {
        public int ExceptionDayId { get; set; }
        public DateTime Day { get; set; }
        public int ScheduleId { get; set; }
    }
}
