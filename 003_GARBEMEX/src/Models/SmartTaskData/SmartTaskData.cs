/*
 * Entity tying one Trigger, Script and Target to its owning UserInfo through foreign key ids and
 * navigation properties, with a start delay, a timeout and a re-trigger wait. The unique index
 * permits only one task per combination of script, target and trigger.
 */
using Microsoft.EntityFrameworkCore;
using GARBEMEX.Models.Privilege;

namespace GARBEMEX.Models.SmartTaskData
{
    [Index("ScriptId", "TargetId", "TriggerId", IsUnique = true)]
    public class SmartTaskData
    {
        public int TaskId { get; set; }

        public string Name { get; set; } // 自訂智慧化聯動的名稱

        public int StartDelay { get; set; }                 // 觸發事件後，延遲啟動時間 (單位：秒)

        public int Timeout { get; set; }                    // 腳本執行超時時間 (單位：秒)

        public int WaitTime { get; set; }                   // 設置執行成功後，另外經過多久，才可以被重新觸發 (單位：分鐘)

        public int TriggerId { get; set; }

        public Trigger Trigger { get; set; }

        public int ScriptId { get; set; }

        public Script Script { get; set; }

        public int TargetId { get; set; }

        public Target Target { get; set; }

        public int UserId { get; set; }

        public UserInfo UserInfo { get; set; }
    }
}
