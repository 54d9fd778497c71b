/*
 * Lets a signed-in user attach a UPS over a serial port or detach it, and reconnects to the stored
 * port at startup. The port name is persisted as a COMConnection row. TryConnect and TryDisconnect
 * add or remove that row and create or delete the native UPS instance, while InitialCOM starts
 * Find, which reads the row and retries opening the port every five seconds. Static fields, shared
 * by all requests and the background loop, track the serial instance and whether the user
 * detached; they are guarded by _connectionLock, which is taken after DbLock whenever both are
 * held. When TryConnect fails after opening the port, or TryDisconnect removes the link, FindUSB
 * is started to attach the first USB supply instead.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using GARBEMEX.Common;
using GARBEMEX.Hub.MessageHub;
using GARBEMEX.Models;
using GARBEMEX.Service.Logger;
using GARBEMEX.UpsDataFactory;
using PowerAttendant.Models;
using System.IO.Ports;
using static GARBEMEX.Common.CommonDefine;
using static GARBEMEX.Common.Word;
using Task = System.Threading.Tasks.Task;
using DateTime = System.DateTime;
using SerialPort = System.IO.Ports.SerialPort;
using UPSRedundant = PowerAttendant.Models.UPSRedundant;

namespace GARBEMEX.Controllers
{
    public class COMConnectionController : Controller
    {
        private readonly MvcGARBEMEXContext _context;
        private readonly IStringLocalizer<COMConnectionController> _localizer;
        private readonly IHttpContextAccessor _accessor;

        public COMConnectionController(MvcGARBEMEXContext context, IStringLocalizer<COMConnectionController> localizer, IHttpContextAccessor accessor)
        {
            _context = context;
            _localizer = localizer;
            _accessor = accessor;

        }

        /// <summary>
        /// Clears the detach flag before starting Find on the thread pool, so a flag left set by an
        /// earlier FinishCOM or TryDisconnect does not stop the new retry loop at once. Returns
        /// without waiting for the port to open.
        /// </summary>
        public static void InitialCOM()
        {
            _userDisconnected = false;
            Task.Run(() =>
            {
                Find();
            });
        }

        /// <summary>
        /// Sets the flag and deletes the serial instance under the lock Find holds for each
        /// attempt, so a running Find stops at its next attempt and closes any port it opens then.
        /// Unlike TryDisconnect, no USB search follows.
        /// </summary>
        public static void FinishCOM()
        {
            lock (_connectionLock)
            {
                _userDisconnected = true;
                if (_instance != null)
                {
                    UPSInstance.DeleteUPSInstance(_instance._UPSHandle);
                    _instance = null;
                }
            }
        }

        /// <summary>
        /// Builds the view model from the stored serial rows and the port names present now.
        /// Connections is null rather than an empty list when no row is stored. On Windows the
        /// names come from the native API and are sorted with string.Compare, so COM1, COM10, COM2
        /// keep that order because text is compared character by character, not as numbers.
        /// Elsewhere the names from SerialPort.GetPortNames are used in the order returned.
        /// </summary>
        private void getCOMInfo(out COMView model)
        {
            if (OperatingSystem.IsWindows())
            {
                List<string> list_com = null;
                int rc = OmronUPSApi.GetCOMList(out list_com);
                // A null list reaches the view unchanged; sorting is attempted only with two or
                // more names.
                if ((list_com != null) && (list_com.Count() > 1))
                    list_com.Sort((a, b) => { return string.Compare(a, b); });
                // DbLock serialises use of the shared context with the other actions and with
                // Find.
                lock (MvcGARBEMEXContext.DbLock)
                {
                    if (_context.COMConnections.Count() != 0)
                        model = new COMView { Connections = _context.COMConnections.ToList(), ComList = list_com};
                    else
                        model = new COMView { Connections = null, ComList = list_com };
                }
            }
            else
            {
                lock (MvcGARBEMEXContext.DbLock)
                {
                    if (_context.COMConnections.Count() != 0)
                        model = new COMView { Connections = _context.COMConnections.ToList(), ComList = new List<string>(SerialPort.GetPortNames()) };
                    else
                        model = new COMView { Connections = null, ComList = new List<string>(SerialPort.GetPortNames()) };
                }
            }
        }

        /// <summary>
        /// Index and COMSetting render the same model, one as a full view and the other as a
        /// partial view.
        /// </summary>
        [Authorize]
        public IActionResult Index()
        {
            COMView model;

            getCOMInfo(out model);
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);

            return View(model);
        }

        [Authorize]
        public IActionResult COMSetting()
        {
            COMView model;

            getCOMInfo(out model);
            ViewData["login"] = PrivilegeController.GetLogin(_accessor);

            return PartialView(model);
        }

        /// <summary>
        /// Returns a CommonWebResult as JSON. Result 0 means the port opened, its event thread
        /// started and the row was saved. Result -1 covers shutdown, redundancy, an already stored
        /// row and database errors. Result -3 is returned when another UPS instance exists and
        /// confirm is true. Any other native error is written by ConvertUPSErrorCode. An empty port
        /// name yields 400.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult TryConnect(string com, bool confirm)
        {
            if (string.IsNullOrEmpty(com))
                return BadRequest();

            int count;
            CommonWebResult err = new();

            if (CommonDefine.RoleManagerInstance.IsShutdowning)
            {
                err.result = -1;
                err.type = _localizer[Localization.LocalizationDefine[Error]];
                err.message = _localizer[Localization.LocalizationDefine[FailedWhileShutdownProcessing]];
                return Json(err);
            }

            if (UPSRedundant.IsRedundancy)
            {
                err.result = -1;
                err.type = _localizer[Localization.LocalizationDefine[Error]];
                err.message = _localizer[Localization.LocalizationDefine[FailedWhileRedundancy]];
                return Json(err);
            }

            lock (MvcGARBEMEXContext.DbLock)
            {
                // Any stored row means a serial link was already made elsewhere, so the user is
                // told the page is stale and asked to reload.
                count = _context.COMConnections.Count();
            }

            if (count != 0)
            {
                err.result = -1;
                err.type = _localizer[Localization.LocalizationDefine[Error]];
                err.message = CommonDefine.MakeSentenceFor_NotNewest<COMConnectionController>(_localizer);
                err.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<COMConnectionController>(_localizer);
                return Json(err);
            }

            UPSInstance ups;
            ups = UPSInstance.GetUPSInstance();
            // Result -3 is returned only when GetUPSInstance yields an instance other than the
            // serial one held here and confirm is true; with confirm false the call goes on and
            // opens the port.
            if ((ups != null) && (_instance != ups) && (confirm == true))
            {
                err.result = -3;
                return Json(err);
            }

            IntPtr ptr;
            // A nonzero code means the port was not opened, and the code is turned into the
            // response at the end.
            int rc = OmronUPSApi.OpenCOM(com, out ptr);
            if (rc == 0)
            {
                // _instance is set before the event thread starts. On failure the instance is
                // deleted by its handle, _instance is cleared and the USB fallback is started, as
                // the instance it replaced is gone.
                lock (_connectionLock)
                {
                    _instance = UPSInstance.NewUPSInstance(ptr, "COM", com);
                    rc = OmronUPSApi.StartEventThreadForCOM(ptr);
                    if (rc != 0)
                    {
                        CommonDefine.ConvertUPSErrorCode(rc, err, _localizer);
                        UPSInstance.DeleteUPSInstance(ptr);
                        _instance = null;
                        Task.Run(() =>
                        {
                            FindUSB();
                        });
                        return Json(err);
                    }
                }

                List<HistoryData> hds = new();

                lock (MvcGARBEMEXContext.DbLock)
                {
                    // The row is added under DbLock. The hub notification and history entry follow
                    // only after SaveChanges succeeds, so clients hear of the link only once it is
                    // stored.
                    _context.Add(new COMConnection { COMString = com });

                    // The history label depends on the platform, COM setting on Windows and serial
                    // setting elsewhere; the logged category below follows the same split.
                    if (OperatingSystem.IsWindows())
                        hds.Add(new HistoryData { DataName = Localization.LocalizationDefine[Word.COMSetting], After = Localization.LocalizationDefine[Connect], IsDataWord = true });
                    else
                        hds.Add(new HistoryData { DataName = Localization.LocalizationDefine[SerialSetting], After = Localization.LocalizationDefine[Connect], IsDataWord = true });

                    try
                    {
                        _context.SaveChanges();
                        MessageHub.ConnectedEvent(null);

                        if (OperatingSystem.IsWindows())
                            Logger.LoggingHistory(new HistoryLogger { DateTime = DateTime.Now, Category = Word.COMSetting, Content = String.Empty, IsContentWord = false, Type = Word.Change, Datas = hds, UserName = PrivilegeController.GetLogin(_accessor) });
                        else
                            Logger.LoggingHistory(new HistoryLogger { DateTime = DateTime.Now, Category = Word.SerialSetting, Content = String.Empty, IsContentWord = false, Type = Word.Change, Datas = hds, UserName = PrivilegeController.GetLogin(_accessor) });
                        err.result = 0;
                        err.type = _localizer[Localization.LocalizationDefine[Information]];
                        err.message = _localizer[Localization.LocalizationDefine[UPSConnected]];
                    }
                    catch (DbUpdateException)
                    {
                        // When saving fails the serial instance is deleted and the USB fallback is
                        // started, so the supply stays reachable without a stored serial link.
                        lock (_connectionLock)
                        {
                            UPSInstance.DeleteUPSInstance(ptr);
                            _instance = null;
                        }
                        Task.Run(() =>
                        {
                            FindUSB();
                        });
                        err.result = -1;
                        err.type = _localizer[Localization.LocalizationDefine[Error]];
                        err.message = _localizer[Localization.LocalizationDefine[DatabaseError]];
                    }
                }
            }
            else
                CommonDefine.ConvertUPSErrorCode(rc, err, _localizer);

            return Json(err);
        }

        /// <summary>
        /// Removes the stored row matching the port name, then deletes the serial instance, sets
        /// the detach flag so a running Find stops, notifies clients and starts the USB search. The
        /// instance is deleted only after the row is saved, so a database error leaves both the row
        /// and the link in place. A name with no stored row gets the stale-page message.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult TryDisconnect(string com)
        {
            if (string.IsNullOrEmpty(com))
                return BadRequest();

            CommonWebResult err = new();

            if (CommonDefine.RoleManagerInstance.IsShutdowning)
            {
                err.result = -1;
                err.type = _localizer[Localization.LocalizationDefine[Error]];
                err.message = _localizer[Localization.LocalizationDefine[FailedWhileShutdownProcessing]];
                return Json(err);
            }

            if (UPSRedundant.IsRedundancy)
            {
                err.result = -1;
                err.type = _localizer[Localization.LocalizationDefine[Error]];
                err.message = _localizer[Localization.LocalizationDefine[FailedWhileRedundancy]];
                return Json(err);
            }

            // DbLock is taken before _connectionLock, the same order as the cooperation settings,
            // which hold DbLock and reach FinishCOM. Reversing it here could deadlock against them.
            lock (MvcGARBEMEXContext.DbLock)
            {
                lock (_connectionLock)
                {
                    var con = _context.COMConnections.Where(COM => COM.COMString == com);
                    if ((con != null) && (con.Count() != 0))
                    {
                        List<HistoryData> hds = new();
                        // If several rows carry the same name, only the first is removed.
                        _context.COMConnections.Remove(con.First());

                        try
                        {
                            _context.SaveChanges();
                            if (_instance != null)
                            {
                                UPSInstance.DeleteUPSInstance(_instance._UPSHandle);
                                _instance = null;
                            }

                            _userDisconnected = true;
                            MessageHub.DisconnectedEvent();
                            Task.Run(() =>
                            {
                                FindUSB();
                            });

                            if (OperatingSystem.IsWindows())
                                hds.Add(new HistoryData { DataName = Localization.LocalizationDefine[Word.COMSetting], After = Localization.LocalizationDefine[Disconnect], IsDataWord = true });
                            else
                                hds.Add(new HistoryData { DataName = Localization.LocalizationDefine[SerialSetting], After = Localization.LocalizationDefine[Disconnect], IsDataWord = true });

                            if (OperatingSystem.IsWindows())
                                Logger.LoggingHistory(new HistoryLogger { DateTime = DateTime.Now, Category = Word.COMSetting, Content = String.Empty, IsContentWord = false, Type = Word.Change, Datas = hds, UserName = PrivilegeController.GetLogin(_accessor) });
                            else
                                Logger.LoggingHistory(new HistoryLogger { DateTime = DateTime.Now, Category = Word.SerialSetting, Content = String.Empty, IsContentWord = false, Type = Word.Change, Datas = hds, UserName = PrivilegeController.GetLogin(_accessor) });

                            err.result = 0;
                            err.type = _localizer[Localization.LocalizationDefine[Information]];
                            err.message = _localizer[Localization.LocalizationDefine[UPSDisconnected]];
                        }
                        catch (DbUpdateException)
                        {
                            err.result = -1;
                            err.type = _localizer[Localization.LocalizationDefine[Error]];
                            err.message = _localizer[Localization.LocalizationDefine[DatabaseError]];
                        }
                    }
                    else
                    {
                        err.result = -1;
                        err.type = _localizer[Localization.LocalizationDefine[Error]];
                        err.message = CommonDefine.MakeSentenceFor_NotNewest<COMConnectionController>(_localizer);
                        err.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<COMConnectionController>(_localizer);
                    }
                }
            }
            return Json(err);
        }

        /// <summary>
        /// Reconnects to the stored port in the background. The port name is read once with a fresh
        /// context, since this static method has no injected one; with no row it returns at once.
        /// Each attempt runs under _connectionLock, and the five-second wait between tries is
        /// outside the lock, so TryConnect, TryDisconnect and FinishCOM can run in between. The
        /// loop ends on the first success, or at the first attempt made after the detach flag is
        /// set.
        /// </summary>
        private static void Find()
        {
            string? com;

            lock (MvcGARBEMEXContext.DbLock)
            {
                using MvcGARBEMEXContext context = new(CommonDefine.GetDbContextOptions());
                var con = context.COMConnections.FirstOrDefault();
                if (con == null)
                    return;
                com = con.COMString;
            }

            bool first = true;
            int before_code = 0;
            while(true)
			{
                // The first attempt is made at once; only retries wait.
                if (first)
                    first = false;
                else
                    Thread.Sleep(5000);
                lock (_connectionLock)
				{
                    IntPtr ptr;
                    int rc = OmronUPSApi.OpenCOM(com, out ptr);
                    if (rc != 0)
                    {
                        if (_userDisconnected)
                            break;

                        // Open failures are logged only when the code changes: codes 5, 5, 7 log
                        // twice, for the first 5 and for the 7. Since before_code starts at 0, the
                        // first failure is logged.
                        if(before_code != rc)
                            CommonDefine.ConvertUPSErrorLog(rc, "");
                        before_code = rc;
                        continue;
                    }

                    // A port that opens after the user detached is closed at once rather than
                    // kept.
                    if (_userDisconnected)
                    {
                        OmronUPSApi.CloseCOM(ptr);
                        break;
                    }

                    _instance = UPSInstance.NewUPSInstance(ptr, "COM", com);
                    rc = OmronUPSApi.StartEventThreadForCOM(ptr);
                    // An event-thread failure is logged on every attempt, unlike open failures,
                    // and the loop retries after the wait.
                    if (rc != 0)
                    {
                        CommonDefine.ConvertUPSErrorLog(rc, "");
                        UPSInstance.DeleteUPSInstance(ptr);
                        _instance = null;
                        continue;
                    }
                    MessageHub.ConnectedEvent(null);
                }
                // Reached once the instance is created and its event thread started, which ends
                // the loop.
                break;
            }
        }

        /// <summary>
        /// Attaches the first UPS reported by GetUPSList, if there is one, as a USB instance. The
        /// result is not stored in _instance, so the serial bookkeeping here never refers to it.
        /// </summary>
        private static void FindUSB()
        {
            List<IntPtr> list;
            int rc = OmronUPSApi.GetUPSList(out list);
            if ((rc == 0) && (list != null) && (list.Count() != 0))
                UPSInstance.NewUPSInstance(list.First(), "USB", "");
        }

        /// <summary>
        /// Guards _instance and the open-and-register steps in Find, TryConnect, TryDisconnect and
        /// FinishCOM; when DbLock is also needed, DbLock is taken first.
        /// </summary>
        private static readonly object _connectionLock = new Object();
        /// <summary>
        /// Set by FinishCOM and by a successful TryDisconnect to stop Find's retry loop; only
        /// InitialCOM clears it.
        /// </summary>
        private static bool _userDisconnected = false;

        /// <summary>
        /// The serial UPS instance created here; null when no serial link is active.
        /// </summary>
        private static UPSInstance? _instance = null;
    }
}
