/*
 * Entity Framework Core context that exposes one table for each settings, task, schedule, mail and
 * key entity, and configures their keys and relationships. Smart tasks reference a trigger,
 * script, target and user that cannot be deleted while they are still referenced. Scripts,
 * schedules and SMTP data own child rows that are deleted along with them. The caller supplies the
 * database options through the constructor.
 */
using Microsoft.EntityFrameworkCore;
using GARBEMEX.Models.Privilege;
using GARBEMEX.Models.ShutdownData;
using PowerAttendant.Models;
using GARBEMEX.Models.SmartTaskData;

namespace GARBEMEX.Models
{
    public class MvcGARBEMEXContext : DbContext
    {
        public DbSet<SmartTaskData.SmartTaskData> SmartTaskDatas { get; set; }
        public DbSet<SmartTaskData.Script> Scripts { get; set; }
        public DbSet<SmartTaskData.ScriptInfo> ScriptInfos { get; set; }
        public DbSet<SmartTaskData.Target> Targets { get; set; }
        public DbSet<SmartTaskData.Trigger> Triggers { get; set; }
        public DbSet<UserInfo> UserInfos { get; set; }
        public DbSet<ScriptParameter> ScriptParameters { get; set; }
        public DbSet<LogSetting> LogSettings { get; set; }
        public DbSet<CooperationSetting> CooperationSettings { get; set; }
        public DbSet<ShutdownParameter> ShutdownParameters { get; set; }
        public DbSet<AesData> AesDatas { get; set; }
        public DbSet<COMConnection> COMConnections { get; set; }
        public DbSet<Schedule> Schedules { get; set; }
        public DbSet<Version> Versions { get; set; }
        public DbSet<ShutdownOption> ShutdownOptions { get; set; }
        public DbSet<UPSAndBatteryDate> UPSAndBatteryDates { get; set; }
        public DbSet<SMTPData> SMTPDatas { get; set; }
        public DbSet<SMTPDataInfo> SMTPDataInfos { get; set; }
        public DbSet<UPSRedundant> UPSRedundant { get; set; }
        public DbSet<Others> OthersSetting { get; set; }
        public DbSet<ExternalSetting> ExternalSetting { get; set; }
        
        public DbSet<RSAKeys> RSAKeys { get; set; }

        public MvcGARBEMEXContext(DbContextOptions<MvcGARBEMEXContext> options) : base(options) { }

        /// <summary>
        /// Static, so every context instance and every thread in the process shares this one lock
        /// object; locking on it serializes work across contexts.
        /// </summary>
        public static readonly object DbLock = new();

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // An anonymous type with a single member gives an ordinary single-column key, here
            // TaskId; the same pattern is used for the other HasKey calls.
            modelBuilder.Entity<SmartTaskData.SmartTaskData>().HasKey(s => new { s.TaskId });
            // Restrict: deleting a Trigger that any SmartTaskData still references fails instead
            // of removing the tasks; the next three lines apply the same rule to Script, Target
            // and UserInfo.
            modelBuilder.Entity<SmartTaskData.SmartTaskData>().HasOne(p => p.Trigger).WithMany(p => p.SmartTaskDatas).HasForeignKey(s => s.TriggerId).OnDelete(DeleteBehavior.Restrict);
            modelBuilder.Entity<SmartTaskData.SmartTaskData>().HasOne(p => p.Script).WithMany(p => p.SmartTaskDatas).HasForeignKey(s => s.ScriptId).OnDelete(DeleteBehavior.Restrict);
            modelBuilder.Entity<SmartTaskData.SmartTaskData>().HasOne(p => p.Target).WithMany(p => p.SmartTaskDatas).HasForeignKey(s => s.TargetId).OnDelete(DeleteBehavior.Restrict);
            modelBuilder.Entity<SmartTaskData.SmartTaskData>().HasOne(p => p.UserInfo).WithMany(p => p.SmartTaskDatas).HasForeignKey(s => s.UserId).OnDelete(DeleteBehavior.Restrict);
            // Script holds a collection of Scripts with no inverse navigation; deleting a Script
            // cascades to the scripts in that collection.
            modelBuilder.Entity<SmartTaskData.Script>().HasMany(s => s.Scripts).WithOne().OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<ScriptParameter>().HasKey(s => new { s.Id });
            modelBuilder.Entity<UserInfo>().HasKey(u => new { u.UserId });
            modelBuilder.Entity<LogSetting>().HasKey(ls => new { ls.Id });
            modelBuilder.Entity<ShutdownParameter>().HasKey(ls => new { ls.Id });
            modelBuilder.Entity<ShutdownOption>().HasKey(ls => new { ls.Id });
            modelBuilder.Entity<COMConnection>().HasKey(CC => new { CC.Id });
            // Deleting a Schedule also deletes its ExceptionDays rows.
            modelBuilder.Entity<Schedule>().HasMany(s => s.ExceptionDays).WithOne().OnDelete(DeleteBehavior.Cascade);
            // SMTPDataInfo is keyed by ReceiverId; the next line deletes these rows together with
            // the SMTPData that owns them.
            modelBuilder.Entity<SMTPDataInfo>().HasKey(s => new { s.ReceiverId });
            modelBuilder.Entity<SMTPData>().HasMany(s => s.SMTPDataInfos).WithOne().OnDelete(DeleteBehavior.Cascade);
            modelBuilder.Entity<RSAKeys>().HasKey(rsa => new { rsa.Id });
        }
    }


}
