/*
 * Holds the server's shared result type and process-wide state, and turns UPS library codes and
 * sentence parts into localized text. Controllers fill a CommonWebResult and return it as JSON.
 * ConvertUPSErrorCode and NotNewestPage fill one as a failure, while the MakeSentenceFor methods
 * build its messages. Every sentence goes through Sentence, which localizes Word parts by their
 * LocalizationDefine key and joins the rest with single spaces. The static properties hold
 * services stored at start-up and read from anywhere, and GetDbContextOptions gives options for
 * building a database context by hand.
 */
using GARBEMEX.Hub.MessageHub;
using GARBEMEX.Models;
using GARBEMEX.Service;
using GARBEMEX.Service.Logger;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using static GARBEMEX.Common.Localization;

namespace GARBEMEX.Common
{
    /// <summary>
    /// Result of a web action as JSON: result 0 is success, anything else a failure.
    /// </summary>
    public class CommonWebResult
    {
        /// <summary>
        /// 0 for success; a failure carries a nonzero code, such as a UPS library code.
        /// </summary>
        public int result { get; set; }
        public string message { get; set; } = string.Empty;
        public string type { get; set; } = string.Empty;
    }

    public enum ResultType
    {
        Success = 0,
        Error = 1,
    }

    public static class HttpContextString
    {
        /// <summary>
        /// The same cookie name as CommonDefine.COOKIE_USERNAME.
        /// </summary>
        public const string UserCookie = CommonDefine.COOKIE_USERNAME;
    }

    /// <summary>
    /// Process-wide state and helpers shared by the server, set by the start-up.
    /// </summary>
    public static class CommonDefine
    {
        public const string COOKIE_USERNAME = "UserName";
        /// <summary>
        /// SQLite reads Data Source as the database file path, here a file named Config.
        /// </summary>
        public const string ConnectionString = "Data Source=Config";
        public static int PageMaxLine = 25;
        // UPS-MIB upsSecondsOnBattery.
        public static string upsSecondsOnBatteryOID = "1.3.6.1.2.1.33.1.2.2.0";

        public static RoleManager RoleManagerInstance { get; set; }
        public static IStringLocalizer Localizer { get; set; }
        public static IHubContext<MessageHub> HubContext { get; set; }
        /// <summary>
        /// Read through IconManager.GetInstance on every access rather than stored here.
        /// </summary>
        public static IconManager IconManagerInstance
        {
            get { return IconManager.GetInstance(); }
        }

        public static DbContextOptions<MvcGARBEMEXContext> GetDbContextOptions()
        {
            // Builds new options on each call.
            return new DbContextOptionsBuilder<MvcGARBEMEXContext>().UseSqlite(ConnectionString).Options;
        }

        /// <summary>
        /// Several codes share one word: an invalid handle and no detected UPS both read as
        /// disconnected, and an invalid argument and out of range both read as an invalid value.
        /// Unlisted codes become an unexpected error.
        /// </summary>
        private static Word UPSErrorWord(int code)
        {
            switch (code)
            {
                case (int)UPSLibResult.Unsupported:
                    return Word.Unsupported;
                case (int)UPSLibResult.InvalidHandle:
                case (int)UPSLibResult.NotDetectUPS:
                    return Word.UpsDisconnect;
                case (int)UPSLibResult.NeedStandBy:
                    return Word.NeedAcStandby;
                case (int)UPSLibResult.InvalidArgument:
                case (int)UPSLibResult.OutOfRange:
                    return Word.InvalidValue;
                default:
                    return Word.UnexpectedError;
            }
        }

        /// <summary>
        /// Turns an error code of the UPS library into a failed result.
        /// </summary>
        public static void ConvertUPSErrorCode<T>(int code, CommonWebResult result, IStringLocalizer<T> localizer)
        {
            // The raw code becomes the result, so a nonzero code marks a failure. The message ends
            // with the code in parentheses, for example the disconnect text followed by " (n)".
            result.result = code;
            result.type = localizer[LocalizationDefine[Word.Error]];
            result.message = $"{localizer[LocalizationDefine[UPSErrorWord(code)]]} ({code})";
        }

        /// <summary>
        /// Writes an error code of the UPS library to the event log.
        /// </summary>
        public static void ConvertUPSErrorLog(int code, string data)
        {
            // Category and message are LocalizationDefine values that are not passed through a
            // localizer; Data ends with the code in parentheses, with no space before it.
            Logger.LoggingEvent(new EventLogger()
            {
                DateTime = DateTime.Now,
                Category = LocalizationDefine[Word.UPS],
                EventMessage = LocalizationDefine[UPSErrorWord(code)],
                EventNum = UPSErrorWord(code),
                Data = $"{data}({code})",
                Level = Word.Error
            });
        }

        /// <summary>
        /// The page is older than the state: a failed result asking for a reload.
        /// </summary>
        public static void NotNewestPage<T>(int code, CommonWebResult result, IStringLocalizer<T> localizer)
        {
            result.result = code;
            result.type = localizer[LocalizationDefine[Word.Error]];
            // The two sentences are joined with an HTML line break for display in the page.
            result.message = MakeSentenceFor_NotNewest(localizer) + "<br>" + MakeSentenceFor_ReloadPage(localizer);
        }

        private static string Sentence<T>(IStringLocalizer<T> localizer, params object[] parts)
        {
            // Word parts are looked up through LocalizationDefine and the localizer, and other
            // parts use ToString. Null or empty parts are dropped before joining with single
            // spaces, so IsUpdated with an empty name gives just the subject's text and the
            // IsUpdated text.
            return string.Join(" ", parts.Select(p => p is Word w ? (string)localizer[LocalizationDefine[w]] : p?.ToString())
                .Where(p => !string.IsNullOrEmpty(p)));
        }

        public static string MakeSentenceFor_NotNewest<T>(IStringLocalizer<T> localizer)
        {
            return Sentence(localizer, Word.NotNewest);
        }

        public static string MakeSentenceFor_ReloadPage<T>(IStringLocalizer<T> localizer)
        {
            return Sentence(localizer, Word.PleaseReloadPage);
        }

        public static string MakeSentenceFor_IsUpdated<T>(Word subject, string name, IStringLocalizer<T> localizer)
        {
            return Sentence(localizer, subject, name, Word.IsUpdated);
        }

        public static string MakeSentenceFor_IsCreated<T>(Word subject, string name, IStringLocalizer<T> localizer)
        {
            return Sentence(localizer, subject, name, Word.IsCreated);
        }

        public static string MakeSentenceFor_IsDeleted<T>(Word subject, string name, IStringLocalizer<T> localizer)
        {
            return Sentence(localizer, subject, name, Word.IsDeleted);
        }

        public static string MakeSentenceFor_IsEnabled<T>(Word subject, IStringLocalizer<T> localizer)
        {
            return Sentence(localizer, subject, Word.IsEnabled);
        }

        public static string MakeSentenceFor_IsDisabled<T>(Word subject, IStringLocalizer<T> localizer)
        {
            return Sentence(localizer, subject, Word.IsDisabled);
        }

        public static string MakeSentenceFor_CannotBeEnabled<T>(Word subject, IStringLocalizer<T> localizer)
        {
            return Sentence(localizer, subject, Word.CanNotBeEnabled);
        }

        public static string MakeSentenceFor_CannotBeDisabled<T>(Word subject, IStringLocalizer<T> localizer)
        {
            return Sentence(localizer, subject, Word.CanNotBeDisabled);
        }

        public static string MakeSentenceFor_IsUsed<T>(Word subject, IStringLocalizer<T> localizer)
        {
            return Sentence(localizer, subject, Word.IsUsed);
        }

        public static string MakeSentenceFor_NotExist<T>(Word subject, IStringLocalizer<T> localizer)
        {
            return Sentence(localizer, subject, Word.NotExist);
        }

        public static string MakeSentenceFor_SelectedNotExist<T>(Word subject, IStringLocalizer<T> localizer)
        {
            // Puts TheSelected before the subject.
            return Sentence(localizer, Word.TheSelected, subject, Word.NotExist);
        }

        public static string MakeSentenceFor_IsAlready<T>(Word subject, Word state, IStringLocalizer<T> localizer)
        {
            // Word order is subject, IsAlready, then the state word.
            return Sentence(localizer, subject, Word.IsAlready, state);
        }
    }
}
