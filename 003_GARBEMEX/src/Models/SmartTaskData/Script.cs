/*
 * Entities for a uniquely named script built from ScriptInfo steps. Each step has an Order and a
 * required Content and Prompt and links back through ScriptId. One Script can serve many
 * SmartTaskData rows.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace GARBEMEX.Models.SmartTaskData
{
    public class ScriptInfo
    {
        public int ScriptInfoId { get; set; }

        public int Order { get; set; }

        [Required]
        public string Content { get; set; }

        [Required]
        public string Prompt { get; set; }

        public int ScriptId { get; set; }
    }

    [Index("ScriptName", IsUnique = true)]
    public class Script
    {
        public int ScriptId { get; set; }

        public string ScriptName { get; set; }

        public string EndPrompt { get; set; }

        public bool Interactive { get; set; }

        public List<ScriptInfo> Scripts { get; set; } = new List<ScriptInfo> { };

        public List<SmartTaskData> SmartTaskDatas { get; } = new ();
    }
}
