/*
 * Entity for one SMTP account: credentials, server address and port, MailKit socket encryption
 * option, timeout and mail title, with User unique by index.
 */
using MailKit.Security;
using Microsoft.EntityFrameworkCore;

namespace GARBEMEX.Models
{
    [Index("User", IsUnique = true)]
    public class SMTPData
    {
        public int Id { get; set; }

        // SMTP 伺服器憑證
        public string User { get; set; }

        public string Password { get; set; }

        // SMTP 伺服器連線資訊
        public string ServerAddress { get; set; } // SMTP 伺服器連線位置

        public int Port { get; set; } // SMTP 通訊埠

        public SecureSocketOptions EncrytMethod { get; set; } // 連線加密方式

        public int Timeout { get; set; } // 通訊沒反應的時間 (量測單位：秒)

        public string Title { get; set; }

        /// <summary>
        /// Starts as null rather than an empty list, so it stays null until EF Core loads it or
        /// code assigns one.
        /// </summary>
        public List<SMTPDataInfo> SMTPDataInfos { get; set; } = null;
    }
}
