/*
 * Entity for a uniquely named trigger and the SmartTaskData rows that reference it.
 */
using Microsoft.EntityFrameworkCore;

namespace GARBEMEX.Models.SmartTaskData
{
    [Index("TriggerName", IsUnique = true)]
    public class Trigger
    {
        public int TriggerId { get; set; }

        public string TriggerName { get; set; }

        public List<SmartTaskData> SmartTaskDatas { get; } = new ();
    }
}
