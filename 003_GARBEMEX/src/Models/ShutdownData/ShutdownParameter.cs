/*
 * Holds integer timings, switches and text notes for shutdown: OS and UPS shutdown modes, a wait
 * before triggering, on and off timings with comments for the Single, A, B and C groups, and
 * backup-related delays. BackupTime and taskTime are public fields, not properties, so EF Core
 * conventions leave them out of the stored columns. ShallowCopy clones all members; because
 * strings are immutable, reassigning one on the copy leaves the source unchanged.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using System.ComponentModel.DataAnnotations;

namespace GARBEMEX.Models.ShutdownData
{
    public class ShutdownParameter
    {
        public int BackupTime;//系統關機時預留的備載時間
        public int taskTime;//搶救時間+系統關機時間

        public int Id { get; set; }

        public int OsShutdownMode { get; set; } // 作業系統關機模式

        public int UpsShutdownMode { get; set; } // UPS 關機模式

        public int WaitTime { get; set; } // 當設定觸發關機模式時，可以再額外設定電池條件：多久以後才要觸發關機

        // ups內部設定
        public int SingleOutputTime { get; set; }

        public string SingleComments { get; set; }

        public int ConcentATime { get; set; }
        public int CloseConcentATiming { get; set; }

        public string AComments { get; set; }

        public int ConcentBTime { get; set; }

        public int CloseConcentBTiming { get; set; }

        public string BComments { get; set; }

        public int ConcentCTime { get; set; }

        public int CloseConcentCTiming { get; set; }

        public string CComments { get; set; }

        // 備載參數
        public int OsShutdownExpectationTime { get; set; }

        public int OutputStartDelayTimeB { get; set; }

        public int OutputStartDelayTimeC { get; set; }

        public bool OutputSettingB { get; set; }

        public bool OutputSettingC { get; set; }

        public ShutdownParameter ShallowCopy()
        {
            return (ShutdownParameter)this.MemberwiseClone();
        }
    }
}
