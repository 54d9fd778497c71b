using Microsoft.EntityFrameworkCore;
using Microsoft.Data.Sqlite;
using PowerAttendant.Service.Logger;

namespace GARBEMEX.Models
{
    /// <summary>
    /// Context for the extended battery (EBM) log file, beside the data log; like it, the file
    /// must already exist.
    /// </summary>
    public class EEBMLogContext : DbContext
    {
        public static readonly object DbLock = new Object();

        public DbSet<EBMLogger> EBMLogs { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
            options.UseSqlite(new SqliteConnection(
                    new SqliteConnectionStringBuilder()
                    {
                        DataSource = Path.Combine("Logs", "EBMLog"),
                        Mode = SqliteOpenMode.ReadWrite
                    }.ToString()));
        }
    }
}
