using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using SQLitePCL;

namespace GARBEMEX
{

	// Required so that EF Core knows how to create the DB context at design time (e.g. for migrations) using the SQLite provider.
    public class MvcGARBEMEXContextFactory : IDesignTimeDbContextFactory<Models.MvcGARBEMEXContext>
    {
		public Models.MvcGARBEMEXContext CreateDbContext(string[] args)
		{
            // Explicitly use the SQLCipher provider
            SQLite3Provider_e_sqlcipher sqlite_cipher_provider = new SQLite3Provider_e_sqlcipher();
            // The native provider must be set before the context opens any connection; otherwise
            // the default engine would be used and an encrypted database could not be read.
            raw.SetProvider(sqlite_cipher_provider);

            // The relative path resolves against the tool's working directory.
            var connectionString = "Data Source=Config";
			DbContextOptions<Models.MvcGARBEMEXContext> OptionsBuilder =  new DbContextOptionsBuilder<Models.MvcGARBEMEXContext>()
						.UseSqlite(connectionString).Options;
			return new Models.MvcGARBEMEXContext(OptionsBuilder);
		}
    }
}
