using Microsoft.AspNetCore.Mvc;
using GARBEMEX.Models.SmartTaskData;

namespace GARBEMEX.Controllers
{
    /// <summary>
    /// Holds only what the SSH, Telnet and task services share: the line ending for each
    /// NewLineCode, and the result of one interactive task run (TaskManager.Run).
    /// </summary>
    public class SmartTaskController : Controller
    {
        public static readonly Dictionary<NewLineCode, string> NewLineStr = new Dictionary<NewLineCode, string>
        {
            { NewLineCode.CRLF, "\r\n" },
            { NewLineCode.LF, "\n" },
            { NewLineCode.CR, "\r" },
        };

        public class SmartTaskResult
        {
            public int result { get; set; }
            public string message { get; set; }
            public string errormessage { get; set; }
        }
    }
}
