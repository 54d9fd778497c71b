/*
 * Serves the "Others" settings screen and three actions behind it: sending a raw command string to
 * the connected UPS, changing the HTTP port the web server listens on, and switching the popup
 * setting on or off. Every action answers with a CommonWebResult as JSON, where result 0 means
 * success and -1 an error, and for the port 1 means nothing changed. The port is read from and
 * written back to appsettings.json at Kestrel.Endpoints.Http.Url, and the nested AppSettings
 * classes exist only to reach that one value. Successful changes are recorded through
 * Logger.LoggingHistory with the signed-in name from PrivilegeController.GetLogin.
 */
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using GARBEMEX.Common;
using static GARBEMEX.Common.Localization;
using static GARBEMEX.Common.CommonDefine;
using GARBEMEX.Models;
using GARBEMEX.Service;
using GARBEMEX.Service.Logger;
using GARBEMEX.UpsDataFactory;
using Microsoft.AspNetCore.Http;
using PowerAttendant.Models;
using MvcGARBEMEXContext = GARBEMEX.Models.MvcGARBEMEXContext;

namespace GARBEMEX.Controllers
{
    public class OthersController : Controller
    {
        /// <summary>
        /// Turns the keys from LocalizationDefine into the user's language for the type and message
        /// texts of each result.
        /// </summary>
        private readonly IStringLocalizer<OthersController> _localizer;
        /// <summary>
        /// Only passed to PrivilegeController.GetLogin, which reads the signed-in name from the
        /// current request.
        /// </summary>
        private readonly IHttpContextAccessor _accessor;
        /// <summary>
        /// Database context; the write in ChangeShowPopup is done while holding
        /// MvcGARBEMEXContext.DbLock.
        /// </summary>
        private readonly MvcGARBEMEXContext _context;

        public OthersController(MvcGARBEMEXContext context, IStringLocalizer<OthersController> localizer, IHttpContextAccessor accessor)
        {
            _localizer = localizer;
            _accessor = accessor;
            _context = context;
        }

        /// <summary>
        /// The page and each partial put the signed-in name into ViewData["login"] for the view to
        /// show.
        /// </summary>
        [Authorize]
        public IActionResult Index()
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);

            return View();
        }

        [Authorize]
        public IActionResult SendCMDPartial()
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);

            return PartialView();
        }

        [Authorize]
        public IActionResult ChangePortPartial()
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);

            return PartialView();
        }

        [Authorize]
        public IActionResult VarietyPartial()
        {
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);

            return PartialView();
        }

        /// <summary>
        /// Passes cmd unchanged to the UPS API on the handle of the shared UPSInstance and returns
        /// the UPS reply text as the message. An empty or missing cmd gives 400, no UPS instance
        /// gives result -1 with the disconnect message, and a non-zero return code is turned into
        /// type and message by ConvertUPSErrorCode.
        /// </summary>
        [Authorize]
        public IActionResult SendCommand(string cmd)
        {
            if (string.IsNullOrEmpty(cmd))
                return BadRequest();

            CommonWebResult res = new CommonWebResult();
            UPSInstance upsInstance = UPSInstance.GetUPSInstance();
            if (upsInstance == null)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.UpsDisconnect]];
                return Json(res);
            }

            // The API writes the UPS reply into normalMessage; it reaches the client only when the
            // call returns 0.
            int result = OmronUPSApi.SendCommand(upsInstance._UPSHandle, cmd, out string normalMessage);
            if (result != 0)
            {
                CommonDefine.ConvertUPSErrorCode(result, res, _localizer);
                return Json(res);
            }

            res.result = 0;
            res.type = _localizer[LocalizationDefine[Word.Information]];
            res.message = normalMessage;

            return Json(res);
        }

        internal static int GetHttpPort()
        {
            try
            {
                string json = System.IO.File.ReadAllText("appsettings.json");
                if (json == null)
                    return 0;

                AppSettings appSettings = JsonSerializer.Deserialize<AppSettings>(json);
                if (appSettings == null)
                    return 0;

                // The "$" anchor ties the match to the end of the string, so only the final
                // ":digits" counts and the colon after the scheme is never taken.
                Regex pattern = new Regex(":[0-9]+$");

                return int.Parse(pattern.Match(appSettings.Kestrel.Endpoints.Http.Url).Value.Replace(":", ""));
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes a new HTTP port into appsettings.json after checking that it differs from the
        /// current one and that no local TCP connection or listener already uses it. The new URL is
        /// built by replacing only the trailing ":digits" of the old one, so scheme and host stay
        /// as they were.
        /// </summary>
        [Authorize]
        public IActionResult ChangePort(int port)
        {
            // Values outside the TCP port range 1 to 65535 get 400 before the file is touched.
            if (port < 1 || port > 65535)
                return BadRequest();

            CommonWebResult res = new CommonWebResult();

            try
            {
                string json = System.IO.File.ReadAllText("appsettings.json");
                if (json == null)
                {
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = _localizer[LocalizationDefine[Word.MaybeDataOfInstallationDirectoryCorrupted]];
                    return Json(res);
                }

                AppSettings appSettings = JsonSerializer.Deserialize<AppSettings>(json);
                if (appSettings == null)
                {
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = _localizer[LocalizationDefine[Word.MaybeDataOfInstallationDirectoryCorrupted]];
                    return Json(res);
                }

                // Same pattern as GetHttpPort; oldPort keeps the text form so it can go into the
                // history entry.
                Regex pattern = new Regex(":[0-9]+$");
                string oldPort = pattern.Match(appSettings.Kestrel.Endpoints.Http.Url).Value.Replace(":", "");
                // Result 1 marks an unchanged port so the caller can tell it apart from both
                // success and error.
                if (int.Parse(oldPort) == port)
                {
                    res.result = 1;
                    res.type = _localizer[LocalizationDefine[Word.Information]];
                    res.message = _localizer[LocalizationDefine[Word.NothingHasChange]];
                    return Json(res);
                }

                // A port counts as busy if it is the local end of any active TCP connection or the
                // port of any active TCP listener; either case returns the busy message and leaves
                // the file as it is.
                IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();

                TcpConnectionInformation[] tcpConnections = ipGlobalProperties.GetActiveTcpConnections();

                foreach (TcpConnectionInformation info in tcpConnections)
                {
                    if (info.LocalEndPoint.Port == port)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = _localizer[LocalizationDefine[Word.ThePortNumberIsBusying]];
                        return Json(res);
                    }
                }

                IPEndPoint[] tcpEndPoints = ipGlobalProperties.GetActiveTcpListeners();

                foreach (IPEndPoint endpoint in tcpEndPoints)
                {
                    if (endpoint.Port == port)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = _localizer[LocalizationDefine[Word.ThePortNumberIsBusying]];
                        return Json(res);
                    }
                }

                appSettings.Kestrel.Endpoints.Http.Url = pattern.Replace(appSettings.Kestrel.Endpoints.Http.Url, ":" + port.ToString());

                // The change is applied to a JsonNode tree parsed from the original text rather
                // than by serializing AppSettings, which models only the Url, so every other
                // setting in the file is kept. ToJsonString without options writes the result
                // without indentation.
                JsonNode root = JsonNode.Parse(json);
                root["Kestrel"]["Endpoints"]["Http"]["Url"] = appSettings.Kestrel.Endpoints.Http.Url;
                string changed = root.ToJsonString();

                // Overwrites the file in place; an IOException here comes back to the client with
                // its own message through the catch below.
                System.IO.File.WriteAllText("appsettings.json", changed);

                // Starts ShortCutEditor.exe from the application base directory with the new port
                // as its only argument. A failure to start it is ignored, because the file has
                // already been written and the change counts as done.
                try
                {
                    Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ShortCutEditor.exe"), [ port.ToString() ]);
                }
                catch
                {
                }

                res.result = 0;
                res.type = _localizer[LocalizationDefine[Word.Information]];
                res.message = res.message = CommonDefine.MakeSentenceFor_IsUpdated(Word.PortSetting, string.Empty, _localizer);

                // The history entry keeps old and new port as plain values (IsDataWord false),
                // while its content is a localization key.
                Logger.LoggingHistory(new HistoryLogger()
                {
                    DateTime = DateTime.Now,
                    Category = Word.Others,
                    Content = LocalizationDefine[Word.PortSetting],
                    IsContentWord = true,
                    Type = Word.Change,
                    Datas =
                    [
                        new HistoryData()
                        {
                            DataName = LocalizationDefine[Word.Port],
                            Before = oldPort,
                            After = port.ToString(),
                            IsDataWord = false
                        }
                    ],
                    UserName = PrivilegeController.GetLogin(_accessor)
                });

                return Json(res);
            }
            catch (DirectoryNotFoundException)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.MaybeDataOfInstallationDirectoryCorrupted]];
                return Json(res);
            }
            catch (FileNotFoundException)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = _localizer[LocalizationDefine[Word.MaybeDataOfInstallationDirectoryCorrupted]];
                return Json(res);
            }
            catch (IOException exc)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = exc.Message;
                return Json(res);
            }
            catch (JsonException exc)
            {
                res.result = -1;
                res.type = _localizer[LocalizationDefine[Word.Error]];
                res.message = exc.Message;
                return Json(res);
            } 
        }

        /// <summary>
        /// Sets the ShowPopup flag of the single settings row and copies it into IconManager. All
        /// of it runs inside MvcGARBEMEXContext.DbLock, so the compare, the save and the in-memory
        /// update do not interleave with other holders of that lock.
        /// </summary>
        [Authorize]
        public IActionResult ChangeShowPopup(bool onOff)
        {
            CommonWebResult res = new CommonWebResult();
            List<HistoryData> datas = new List<HistoryData>();

            lock (MvcGARBEMEXContext.DbLock)
            {
                // Only the first row of OthersSetting is used; an empty table ends the request
                // with the database error.
                PowerAttendant.Models.Others others = _context.OthersSetting.FirstOrDefault();
                if (others != null)
                {
                    // A request for the value already stored means the page showed an outdated
                    // state, so the user is told to reload and nothing is saved.
                    if (others.ShowPopup == onOff)
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = CommonDefine.MakeSentenceFor_NotNewest(_localizer);
                        res.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage(_localizer);
                    }
                    else
                    {
                        others.ShowPopup = onOff;
                        try
                        {
                            _context.SaveChanges();

                            // The in-memory flag changes only after SaveChanges succeeds, so on a
                            // DbUpdateException both the database and IconManager keep the old
                            // value.
                            IconManager.GetInstance()._showPopup = onOff;

                            res.result = 0;
                            res.type = _localizer[LocalizationDefine[Word.Information]];
                            res.message = onOff ? CommonDefine.MakeSentenceFor_IsEnabled(Word.ShowPopup, _localizer) : CommonDefine.MakeSentenceFor_IsDisabled(Word.ShowPopup, _localizer);

                            // Only the new value is logged; Before stays unset.
                            datas.Add(new HistoryData()
                            {
                                DataName = LocalizationDefine[Word.ShowPopup],
                                After = onOff ? LocalizationDefine[Word.On] : LocalizationDefine[Word.Off],
                                IsDataWord = true
                            });

                            Logger.LoggingHistory(new HistoryLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Word.Others,
                                Content = LocalizationDefine[Word.VariousSetting],
                                IsContentWord = true,
                                Type = Word.Change,
                                Datas = datas,
                                UserName = PrivilegeController.GetLogin(_accessor)
                            });
                        }
                        catch (DbUpdateException)
                        {
                            res.result = -1;
                            res.type = _localizer[LocalizationDefine[Word.Error]];
                            res.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                        }
                    }
                }
                else
                {
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                }
            }

            return Json(res);
        }

        /// <summary>
        /// Minimal model of appsettings.json for System.Text.Json that maps only
        /// Kestrel.Endpoints.Http.Url and ignores every other key when reading. Property names must
        /// match the JSON keys exactly, since default deserialization is case-sensitive.
        /// </summary>
        public class AppSettings
        {
            public KestrelSetting Kestrel { get; set; }

            public class KestrelSetting
            {
                public EndPointSetting Endpoints { get; set; }
                public class EndPointSetting
                {
                    public HttpSetting Http { get; set; }
                    public class HttpSetting
                    {
                        public string Url { get; set; }
                    }
                }
            }
        }
    }
}
