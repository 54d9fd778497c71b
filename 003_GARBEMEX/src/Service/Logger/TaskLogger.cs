/*
 * Shapes of the task log entries that Logger serialises to JSON: each TaskLogger carries its
 * timestamped TaskFlow steps, result, detail and the ScriptKey that names its script log file.
 */
using GARBEMEX.Common;

namespace GARBEMEX.Service.Logger
{
    public class TaskFlow
    {
        public DateTime DateTime { get; set; }
        public string? Message { get; set; }
    }
    public class TaskLogger
    {
        public string? Title { get; set; }
        public List<TaskFlow>? Flows { get; set; }
        public bool ScriptLogEnabled { get; set; }
        public AppError? Result { get; set; }
        public string? Detail { get; set; }
        public string? ScriptKey { get; set; }
    }
}
