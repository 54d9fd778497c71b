/*
 * Entity for one mail recipient of an SMTP configuration: address, nickname, type, daily send
 * time, a status filter and the kind of content to send. Eight event lists of Common.Word are
 * marked NotMapped. Each is persisted through a paired string property that holds the enum names
 * joined by commas. The list getters parse that string on every read and return a new list. Adding
 * to a returned list therefore changes nothing stored; callers must assign a whole list for a
 * change to be kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;

namespace GARBEMEX.Models
{
    public class SMTPDataInfo
    {
        public int ReceiverId { get; set; }

        public string ReceiverMailAddress { get; set; } // 收件人信箱

        public string ReceiverComment { get; set; } // 收件人暱稱

        public ReceiverType Type { get; set; }

        public TimeOnly SendMailTime { get; set; } // 每日發送時間

        public Common.Word Level { get; set; } // UPS 當前狀態篩選

        public EventSelection EventSelection { get; set; } // 信件內容類型

        [NotMapped]
        public List<Common.Word> UPSEvents
        {
            get
            {
                List<Common.Word> words = new List<Common.Word>();
                // A null or empty stored string gives an empty list, never null.
                if (!string.IsNullOrEmpty(this.UPSEventsInternalData))
                {
                    words = new();
                    foreach (string eventText in this.UPSEventsInternalData.Split(","))
                    {
                        // Enum.Parse takes each piece as a Word name, and a piece that is neither
                        // a defined name nor a number throws. For example, text ending in a comma
                        // yields an empty last piece, and the whole read fails.
                        words.Add((Common.Word)Enum.Parse(typeof(Common.Word), eventText));
                    }

                }
                return words;
            }
            set
            {
                // Both null and an empty list store string.Empty, which reads back as an empty
                // list.
                if (value == null || value.Count() == 0)
                {
                    this.UPSEventsInternalData = string.Empty;
                    return;
                }
                // Join writes each value's name. For example, a list of two Words becomes their
                // two names separated by one comma, which is the exact form the getter splits and
                // parses.
                this.UPSEventsInternalData = string.Join(",", value.ToArray());
            }
        }

        /// <summary>
        /// JsonIgnore keeps the raw string out of JSON, so serialized output shows only UPSEvents.
        /// EditorBrowsable hides it from IntelliSense, yet as a public read-write property EF Core
        /// still maps it as a column.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [JsonIgnore]
        public string UPSEventsInternalData { get; set; }

        /// <summary>
        /// Uses the same comma-joined storage and parsing as UPSEvents, with the text kept in
        /// BatteryEventssInternalData.
        /// </summary>
        [NotMapped]
        public List<Common.Word> BatteryEvents
        {
            get
            {
                List<Common.Word> words = new List<Common.Word>();
                if (!string.IsNullOrEmpty(this.BatteryEventssInternalData))
                {
                    words = new();
                    foreach (string eventText in this.BatteryEventssInternalData.Split(","))
                    {
                        words.Add((Common.Word)Enum.Parse(typeof(Common.Word), eventText));
                    }

                }
                return words;
            }
            set
            {
                if (value == null || value.Count() == 0)
                {
                    this.BatteryEventssInternalData = string.Empty;
                    return;
                }
                this.BatteryEventssInternalData = string.Join(",", value.ToArray());
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [JsonIgnore]
        public string BatteryEventssInternalData { get; set; }

        /// <summary>
        /// Stored in LocalEventsInternalData in the same comma-joined form; an undefined name in
        /// that text makes the getter throw.
        /// </summary>
        [NotMapped]
        public List<Common.Word> LocalEvents
        {
            get
            {
                List<Common.Word> words = new List<Common.Word>();
                if (!string.IsNullOrEmpty(this.LocalEventsInternalData))
                {
                    words = new();
                    foreach (string eventText in this.LocalEventsInternalData.Split(","))
                    {
                        words.Add((Common.Word)Enum.Parse(typeof(Common.Word), eventText));
                    }

                }
                return words;
            }
            set
            {
                if (value == null || value.Count() == 0)
                {
                    this.LocalEventsInternalData = string.Empty;
                    return;
                }
                this.LocalEventsInternalData = string.Join(",", value.ToArray());
            }
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [JsonIgnore]
        public string LocalEventsInternalData { get; set; }

        /// <summary>
        /// Stored in EBM1EventsInternalData as comma-joined names. Each read parses again, so
        /// repeated reads in a loop repeat the split and parse.
        /// </summary>
        [NotMapped]
        public List<Common.Word> EBM1Events
        {
            get
            {
                List<Common.Word> words = new List<Common.Word>();
                if (!string.IsNullOrEmpty(this.EBM1EventsInternalData))
                {
                    words = new();
                    foreach (string eventText in this.EBM1EventsInternalData.Split(","))
                    {
                        words.Add((Common.Word)Enum.Parse(typeof(Common.Word), eventText));
                    }
                }
                return words;
            }
            set
            {
                if (value == null || value.Count() == 0)
                {
                    this.EBM1EventsInternalData = string.Empty;
                    return;
                }
                this.EBM1EventsInternalData = string.Join(",", value.ToArray());
            }
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [JsonIgnore]
        public string EBM1EventsInternalData { get; set; }
        /// <summary>
        /// Same scheme as EBM1Events, kept in EBM2EventsInternalData; assigning null or an empty
        /// list stores string.Empty.
        /// </summary>
        [NotMapped]
        public List<Common.Word> EBM2Events
        {
            get
            {
                List<Common.Word> words = new List<Common.Word>();
                if (!string.IsNullOrEmpty(this.EBM2EventsInternalData))
                {
                    words = new();
                    foreach (string eventText in this.EBM2EventsInternalData.Split(","))
                    {
                        words.Add((Common.Word)Enum.Parse(typeof(Common.Word), eventText));
                    }
                }
                return words;
            }
            set
            {
                if (value == null || value.Count() == 0)
                {
                    this.EBM2EventsInternalData = string.Empty;
                    return;
                }
                this.EBM2EventsInternalData = string.Join(",", value.ToArray());
            }
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [JsonIgnore]
        public string EBM2EventsInternalData { get; set; }

        /// <summary>
        /// Same scheme, kept in EBM3EventsInternalData. Entry order is preserved because Join and
        /// Split both follow list order.
        /// </summary>
        [NotMapped]
        public List<Common.Word> EBM3Events
        {
            get
            {
                List<Common.Word> words = new List<Common.Word>();
                if (!string.IsNullOrEmpty(this.EBM3EventsInternalData))
                {
                    words = new();
                    foreach (string eventText in this.EBM3EventsInternalData.Split(","))
                    {
                        words.Add((Common.Word)Enum.Parse(typeof(Common.Word), eventText));
                    }
                }
                return words;
            }
            set
            {
                if (value == null || value.Count() == 0)
                {
                    this.EBM3EventsInternalData = string.Empty;
                    return;
                }
                this.EBM3EventsInternalData = string.Join(",", value.ToArray());
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [JsonIgnore]
        public string EBM3EventsInternalData { get; set; }

        /// <summary>
        /// Stored in CooperationShutdownEventsInternalData; duplicates in an assigned list are kept
        /// and read back as duplicates.
        /// </summary>
        [NotMapped]
        public List<Common.Word> CooperationShutdownEvents
        {
            get
            {
                List<Common.Word> words = new List<Common.Word>();
                if (!string.IsNullOrEmpty(this.CooperationShutdownEventsInternalData))
                {
                    words = new();
                    foreach (string eventText in this.CooperationShutdownEventsInternalData.Split(","))
                    {
                        words.Add((Common.Word)Enum.Parse(typeof(Common.Word), eventText));
                    }
                }
                return words;
            }
            set
            {
                if (value == null || value.Count() == 0)
                {
                    this.CooperationShutdownEventsInternalData = string.Empty;
                    return;
                }
                this.CooperationShutdownEventsInternalData = string.Join(",", value.ToArray());
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [JsonIgnore]
        public string CooperationShutdownEventsInternalData { get; set; }

        /// <summary>
        /// Stored in ScheduleEventsInternalData like the other lists. Each returned list is a fresh
        /// copy, so assign it back after editing.
        /// </summary>
        [NotMapped]
        public List<Common.Word> ScheduleEvents
        {
            get
            {
                List<Common.Word> words = new List<Common.Word>();
                if (!string.IsNullOrEmpty(this.ScheduleEventsInternalData))
                {
                    words = new();
                    foreach (string eventText in this.ScheduleEventsInternalData.Split(","))
                    {
                        words.Add((Common.Word)Enum.Parse(typeof(Common.Word), eventText));
                    }
                }
                return words;
            }
            set
            {
                if (value == null || value.Count() == 0)
                {
                    this.ScheduleEventsInternalData = string.Empty;
                    return;
                }
                this.ScheduleEventsInternalData = string.Join(",", value.ToArray());
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [JsonIgnore]
        public string ScheduleEventsInternalData { get; set; }

        /// <summary>
        /// By EF Core naming convention, this is the foreign key to the SMTPData row whose
        /// SMTPDataInfos list holds this recipient.
        /// </summary>
        public int SMTPDataId { get; set; }
    }
}
