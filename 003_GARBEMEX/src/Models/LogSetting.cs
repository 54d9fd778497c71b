/*
 * Holds one row of logging and retention settings, keyed by Id in the context: count caps for
 * events, task logs and history, and a script-log switch. It also holds week-based retention with
 * a last-day marker, interval values, and a nullable EBM group of the same kind.
 */
using System;

namespace GARBEMEX.Models
{
    public class LogSetting
    {
        public int Id
        {
            get;
            set;
        }

        public int MaxEventNum
        {
            get;
            set;
        }

        public int MaxTaskLogNum
        {
            get;
            set;
        }

        public int MaxHistoryNum { get; set; }
        public bool ScriptLogEnabled { get; set; }
        public DateTime LastDay { get; set; }
        public int MaxDataWeeks { get; set; }
        public int NormalInterval { get; set; }
        public int OnBatteryInterval { get; set; }
        public DateTime? EBMLastDay { get; set; }
        public int? EBMMaxDataWeeks { get; set; }
        public int? EBMInterval { get; set; }
    }
}
