/*
 * Starts the web application and the UPS service state it serves. Main registers localization, the
 * database context, SignalR and cookie sign-in, builds the request pipeline, and stores the hub
 * context, the localizer and the default UI culture in static fields for code that runs outside a
 * request. Start runs before the server listens. It creates the main database if it has no tables,
 * makes the two log databases, loads or creates each log's RSA keys, and copies stored settings
 * into static state. The role and schedules start only after first-run setup is done.
 */
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using GARBEMEX.Common;
using GARBEMEX.Controllers;
using GARBEMEX.Models;
using GARBEMEX.Service;
using GARBEMEX.Service.Logger;
using PowerAttendant.Models;
using MessageHub = GARBEMEX.Hub.MessageHub.MessageHub;

namespace GARBEMEX
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            // Relative paths used later, such as "Logs" and "wwwroot/Localization", then resolve
            // against the content root instead of the directory the process was launched from.
            Directory.SetCurrentDirectory(builder.Environment.ContentRootPath);
            // Without this provider, .NET offers no non-Unicode code pages through
            // Encoding.GetEncoding.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            builder.Services.AddMemoryCache();
            builder.Services.AddPortableObjectLocalization(options => options.ResourcesPath = "wwwroot/Localization");
            builder.Services.AddControllersWithViews().AddViewLocalization();
            builder.Services.Configure<RequestLocalizationOptions>(options =>
            {
                var supportedCultures = new List<CultureInfo> { new("en"), new("ja"), new("zh") };
                // As in the console: a ja or zh UI culture stays the default, others fall back to en.
                var uiCulture = CultureInfo.CurrentUICulture.Name;
                // For example, a UI culture of "ja-JP" contains "ja", so the default stays
                // "ja-JP". A culture of "de-DE" matches neither test, so the default is "en".
                options.DefaultRequestCulture = new RequestCulture(uiCulture.Contains("ja", StringComparison.Ordinal)
                    || uiCulture.Contains("zh", StringComparison.Ordinal) ? uiCulture : "en");
                options.SupportedCultures = supportedCultures;
                options.SupportedUICultures = supportedCultures;
            });
            builder.Services.AddDbContext<MvcGARBEMEXContext>(options => options.UseSqlite(CommonDefine.ConnectionString));
            builder.Services.AddHttpContextAccessor();
            builder.Services.AddSignalR();
            builder.Services.AddScoped<CookieValidation>();
            builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
                .AddCookie(options =>
                {
                    // The events type is resolved from the service container, which is why
                    // CookieValidation is registered as scoped above.
                    options.EventsType = typeof(CookieValidation);
                    // A request to an [Authorize] action without a valid cookie is redirected
                    // here.
                    options.LoginPath = "/Top";
                });
            builder.Services.AddAuthorization();

            var app = builder.Build();

            // Middleware order matters here. The culture is set before anything else runs, and
            // UseAuthentication must sit between UseRouting and UseAuthorization for endpoint
            // authorization to see the user.
            app.UseRequestLocalization();
            app.UseStaticFiles();
            app.UseRouting();
            app.UseAuthentication();
            app.UseAuthorization();
            app.MapHub<MessageHub>("/MessageHub");
            // A request with no path goes to InitializationController.Index.
            app.MapControllerRoute("default", "{controller=Initialization}/{action=Index}/{id?}");

            // Kept in a static field so that code running outside a request can push messages to
            // connected browsers.
            CommonDefine.HubContext = app.Services.GetRequiredService<IHubContext<MessageHub>>();
            // Texts made outside a request (UPS events, mails) take the default request culture.
            CultureInfo.DefaultThreadCurrentUICulture = app.Services.GetRequiredService<IOptions<RequestLocalizationOptions>>().Value.DefaultRequestCulture.UICulture;
            CommonDefine.Localizer = app.Services.GetRequiredService<IStringLocalizerFactory>().Create(typeof(Program));
            ApplicationLogger.SetEventSource("GARBEMEX");
            // Start runs synchronously before app.Run. The databases and static state are
            // therefore ready before any request arrives, and an exception here ends Main before
            // the server listens.
            Start();

            app.Run();
        }

        /// <summary>
        /// Prepares the databases and the process-wide state, then starts the role's work once
        /// the first-run setup has been done.
        /// </summary>
        private static void Start()
        {
            // A context of its own, because there is no request scope yet. It is disposed when
            // Start returns.
            using var db = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions());
            // This must come before any query below, because every Single call needs the seed
            // rows.
            CreateDatabase(db);
            // The log contexts open their files read-write only: an empty file is an empty database.
            Directory.CreateDirectory("Logs");
            // OpenOrCreate leaves an existing file untouched, and Dispose closes the handle at
            // once.
            File.Open(Path.Combine("Logs", "DataLog"), FileMode.OpenOrCreate).Dispose();
            File.Open(Path.Combine("Logs", "EBMLog"), FileMode.OpenOrCreate).Dispose();
            // On an empty file EnsureCreated creates the tables. A file that already has tables is
            // left as it is.
            new EUPSDataLogContext().Database.EnsureCreated();
            new EEBMLogContext().Database.EnsureCreated();

            // Each log file gets its own key pair. The public key goes to the matching out field.
            Logger.ELPri = LoadKey(db, Logger.EventFileName, out Logger.ELPub);
            Logger.HLPri = LoadKey(db, Logger.HistoryFileName, out Logger.HLPub);
            Logger.TLPri = LoadKey(db, Logger.TaskFileName, out Logger.TLPub);
            // Single throws if row 1 is missing, and that stops startup.
            Logger.InitialLogger(db.LogSettings.Single(l => l.Id == 1));

            // The child SMTPDataInfos are loaded now, with the list, so they are present after
            // this context is disposed.
            SMTPManager.SMTPDatas = db.SMTPDatas.Include(s => s.SMTPDataInfos).ToList();
            SMTPManager.SendMailByStatusInitial();

            // The Serials and COMs getters split the stored strings. For example, "A1,B2" becomes
            // ["A1","B2"], and an empty string becomes an empty list.
            var redundant = db.UPSRedundant.Single(r => r.UPSRedundantId == 1);
            UPSRedundant.IsRedundancy = redundant.enabled;
            UPSRedundant.IsRedundancyStarted = redundant.started;
            UPSRedundant.GlobalSerials = redundant.Serials;
            UPSRedundant.GlobalCOMs = redundant.COMs;
            UPSRedundant.GlobalThreshold = redundant.Threshold;
            UPSRedundant.GlobalModelName = redundant.ModelName;
            UPSRedundant.MainUPSSerial = redundant.ActiveUPSSerial;
            // One null slot per serial keeps Instances in the same index order as GlobalSerials
            // until units connect.
            UPSRedundant.Instances = redundant.Serials.Select(s => (UpsDataFactory.UPSInstance?)null).ToList();

            IconManager.GetInstance()._showPopup = db.OthersSetting.Single(o => o.OthersId == 1).ShowPopup;

            // Null?.Length gives null, and null > 0 is false. So a null or empty password for user
            // 1 means setup has not been done.
            InitializationController.IsInitialized = db.UserInfos.Single(u => u.UserId == 1).Password?.Length > 0;
            if (InitializationController.IsInitialized)
            {
                CommonDefine.RoleManagerInstance = RoleManager.GetRoleManager();
                ScheduleManager.GetInstance().InitialSchedule();
            }
            // This runs whether or not setup is done.
            IconManager.GetInstance().UpdateIcon();
        }

        /// <summary>
        /// On a database without tables, creates the tables and seed rows of the latest
        /// migration's model.
        /// </summary>
        private static void CreateDatabase(MvcGARBEMEXContext db)
        {
            // An existing database with any table is returned as it is. No migration is applied to
            // it here.
            if (db.GetService<IRelationalDatabaseCreator>().Exists() && db.GetService<IRelationalDatabaseCreator>().HasTables())
            {
                return;
            }
            var migrations = db.GetService<IMigrationsAssembly>();
            // Migrations are ordered by id, so Last is the newest migration. The provider name
            // picks the provider's form of that migration.
            var migration = migrations.CreateMigration(migrations.Migrations.Last().Value, db.Database.ProviderName!);
            var model = db.GetService<IModelRuntimeInitializer>().Initialize(migration.TargetModel!, designTime: true);
            // Diffing from a null source gives operations that create every table, index and seed
            // row of the target model.
            var operations = db.GetService<IMigrationsModelDiffer>().GetDifferences(null, model.GetRelationalModel());
            var commands = db.GetService<IMigrationsSqlGenerator>().Generate(operations, model);
            db.GetService<IMigrationCommandExecutor>().ExecuteNonQuery(commands, db.GetService<IRelationalConnection>());
        }

        /// <summary>
        /// The RSA key pair of a log file, kept in RSAKeys so that the logs stay readable across
        /// restarts; made on first use.
        /// </summary>
        private static string LoadKey(MvcGARBEMEXContext db, string name, out string publicKey)
        {
            // SingleOrDefault throws if two rows share the name.
            var key = db.RSAKeys.SingleOrDefault(k => k.Name == name);
            if (key == null)
            {
                using var rsa = RSA.Create(Logger.keySize);
                // ToXmlString(true) includes the private parameters, while false gives only the
                // public ones. The pair is saved at once, so the same keys are used on the next
                // start.
                key = new RSAKeys { Name = name, Pri = rsa.ToXmlString(true), Pub = rsa.ToXmlString(false), Size = Logger.keySize };
                db.RSAKeys.Add(key);
                db.SaveChanges();
            }
            publicKey = key.Pub!;
            return key.Pri!;
        }
    }
}
