/*
 * EF Core context exposing the DataLogger table from a SQLite file named DataLog, in a Logs folder
 * relative to the working directory. ReadWrite mode opens only an existing file and never creates
 * a missing one.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Data.Sqlite;
using GARBEMEX.Service;
using GARBEMEX.Service.Logger;
using GARBEMEX.Common;

namespace GARBEMEX.Models
{
    public class EUPSDataLogContext : DbContext
    {
        /// <summary>
        /// Shared lock for callers that serialize database access; this class never takes it
        /// itself.
        /// </summary>
        public static readonly object DbLock = new Object();

        public DbSet<DataLogger> UPSDataLogs { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder options)
        {
            options.UseSqlite(new SqliteConnection(
                    new SqliteConnectionStringBuilder()
                    {
                        DataSource = Path.Combine("Logs", "DataLog"),
                        Mode = SqliteOpenMode.ReadWrite
                    }.ToString()));
        }
    }
}
