/*
 * TargetHtml carries plain connection details: user, address, port and connection type. Target is
 * the stored entity, unique across header, address, port and connection type together, and holds
 * further integer settings and the SmartTaskData rows that use it.
 */
using Microsoft.EntityFrameworkCore;

namespace GARBEMEX.Models.SmartTaskData
{
    public class TargetHtml
    {
        public string User { get; set; }                    // 連線身分為 SSH 時所需填寫的帳號

        public string Address { get; set; }

        public int Port { get; set; }

        public int ConnectionType { get; set; }
    }

    [Index("TargetHeader", "TargetAddress", "TargetPort", "ConnectionType", IsUnique = true)]
    public class Target
    {
        public int TargetId { get; set; }

        public string TargetHeader { get; set; }

        public string TargetData { get; set; }

        public string TargetAddress { get; set; }

        public int TargetPort { get; set; }

        public int ConnectionType { get; set; }

        public int CharacterType { get; set; }

        public int OSType { get; set; }

        public int NewLine { get; set; }

        public List<SmartTaskData> SmartTaskDatas { get; } = new ();
    }
}
