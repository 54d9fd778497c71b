/*
 * Entity for a login account whose UserName and Password are stored as byte arrays. UserName is
 * required and unique by index, and the account owns the SmartTaskData rows linked to it.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using GARBEMEX.Models.SmartTaskData;

namespace GARBEMEX.Models.Privilege
{
    [Index("UserName", IsUnique = true)]
    public class UserInfo
    {
        public int UserId { get; set; }

        [Required]
        public byte[] UserName { get; set; }

        public byte[] Password { get; set; }

        public bool ReadOnly { get; set; } // 预覽模式

        public DateTime LastChange { get; set; } //上次修改時間

        public DateTime LastLogin { get; set; } //上次登入時間

        public List<SmartTaskData.SmartTaskData> SmartTaskDatas { get; } = new ();
    }
}
