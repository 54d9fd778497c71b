/*
 * Runs the application's one-time first-run setup and then keeps it from running again. Index
 * shows the setup page until setup is done, and after that redirects by the current role.
 * Initialize takes an RSA private key in string form plus an encrypted user name and password. It
 * decrypts them, writes them and the chosen role to the first user and the cooperation settings,
 * and then rebuilds the shared role manager. The static IsInitialized flag, guarded by _initLock,
 * is shared by every request so that setup can succeed only once per process.
 */
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using GARBEMEX.Common;
using static GARBEMEX.Common.Localization;
using GARBEMEX.Models;
using GARBEMEX.Models.Privilege;
using GARBEMEX.Service;
using System.Security.Cryptography;

namespace GARBEMEX.Controllers
{
    public class InitializationController : Controller
    {
        /// <summary>
        /// Static, so it is shared by every controller instance. It is set to true only after the
        /// database save succeeds.
        /// </summary>
        public static bool IsInitialized = false;
        /// <summary>
        /// Serializes the check and setting of IsInitialized between Index and Initialize.
        /// </summary>
        private static object _initLock = new object();
        private readonly MvcGARBEMEXContext _context;
        private readonly IStringLocalizer<InitializationController> _localizer;
        public InitializationController(MvcGARBEMEXContext context, IStringLocalizer<InitializationController> localizer)
        {
            _context = context;
            _localizer = localizer;
        }
        public IActionResult Index()
        {
            // Once setup is done, the setup page is never shown again; the client goes to /Top for
            // the Primary role and to /Cooperation for any other role.
            lock (_initLock)
            {
                if (IsInitialized)
                {
                    if (CommonDefine.RoleManagerInstance.RoleType == RoleType.Primary)
                    {
                        return this.Redirect("/Top");
                    }
                    else
                    {
                        return this.Redirect("/Cooperation");
                    }
                }
            }
            // Shows the view in first-run mode; this is reached only while setup has not been
            // done.
            ViewData["init"] = true;
            return View();
        }
        [HttpPost]
        public IActionResult Initialize(string random, string u, string p, int roleType)
        {
            // Rejects missing fields and any role number that is not a RoleType member before any
            // locking or decryption happens.
            if (string.IsNullOrEmpty(random) || string.IsNullOrEmpty(u) || string.IsNullOrEmpty(p) || !Enum.IsDefined(typeof(RoleType), roleType))
            {
                return this.BadRequest();
            }

            CommonWebResult webResult = new();
            // The lock covers the whole of setup, so a second post that arrives at the same time
            // waits and then takes the already-initialized path.
            lock (_initLock)
            {
                if (IsInitialized)
                {
                    webResult.result = -1;
                    webResult.type = _localizer[LocalizationDefine[Word.Error]];
                    webResult.message = CommonDefine.MakeSentenceFor_NotNewest<InitializationController>(_localizer);
                    webResult.message += "<br>" + CommonDefine.MakeSentenceFor_ReloadPage<InitializationController>(_localizer);
                }
                else
                {
                    // A null key is reported to the user as a timeout with a request to retry.
                    byte[]? privateKeyBytes = PrivilegeController.GetKeyFromString(random);
                    if (privateKeyBytes == null)
                    {
                        webResult.result = -1;
                        webResult.type = _localizer[LocalizationDefine[Word.Error]];
                        webResult.message = _localizer[LocalizationDefine[Word.TimeoutAndRetry]];
                    }
                    else
                    {
                        try
                        {
                            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                            {
                                int bytesRead = 0;
                                // The key bytes are read as a PKCS#1 RSA private key. bytesRead is
                                // not used afterwards.
                                rsa.ImportRSAPrivateKey(privateKeyBytes, out bytesRead);
                                byte[] uponByte = rsa.Decrypt(Convert.FromBase64String(u), RSAEncryptionPadding.OaepSHA1);
                                // The decrypted user name must be 1 to 128 bytes long. The
                                // password check below requires 8 to 128 bytes, so a 7-byte
                                // password gets BadRequest.
                                if (uponByte == null || uponByte.Length == 0 || uponByte.Length > 128)
                                {
                                    return this.BadRequest();
                                }
                                byte[] ppassByte = rsa.Decrypt(Convert.FromBase64String(p), RSAEncryptionPadding.OaepSHA1);
                                if (ppassByte == null || ppassByte.Length < 8 || ppassByte.Length > 128)
                                {
                                    return this.BadRequest();
                                }

                                try
                                {
                                    // DbLock is taken inside _initLock, so this method always
                                    // takes the two locks in that order.
                                    lock (MvcGARBEMEXContext.DbLock)
                                    {
                                        UserInfo? upon = _context.UserInfos.Where(u => u.UserId == 1).First();
                                        CooperationSetting? cs = _context.CooperationSettings.FirstOrDefault();
                                        if (upon != null && cs != null) //正常情況
                                        {
                                            // The credentials are stored as the raw decrypted
                                            // bytes, without text decoding.
                                            upon.UserName = uponByte;
                                            upon.Password = ppassByte;
                                            cs.RoleType = (RoleType)roleType;
                                            _context.SaveChanges();

                                            // The role manager is rebuilt only after SaveChanges,
                                            // so it picks up the newly saved role. Because the
                                            // flag is set last, a failed save leaves setup open
                                            // for a retry.
                                            CommonDefine.RoleManagerInstance = RoleManager.GetRoleManager();
                                            IsInitialized = true;
                                        }
                                        else
                                        {
                                            webResult.result = -1;
                                            webResult.type = _localizer[LocalizationDefine[Word.Error]];
                                            webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                                            webResult.message += "<br>" + _localizer[LocalizationDefine[Word.PleaseRetry]];
                                            return Json(webResult);
                                        }
                                    }
                                }
                                catch (DbUpdateException)
                                {
                                    webResult.result = -1;
                                    webResult.type = _localizer[LocalizationDefine[Word.Error]];
                                    webResult.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                                    webResult.message += "<br>" + _localizer[LocalizationDefine[Word.PleaseRetry]];
                                    return Json(webResult);
                                }
                                // This runs only on success, after the database lock is released.
                                // On success, result is 0 and type holds the path the client
                                // should open next.
                                IconManager.GetInstance().UpdateIcon();
                                webResult.result = 0;
                                if (roleType == 1)
                                {
                                    webResult.type = "/Top";
                                }
                                else
                                {
                                    webResult.type = "/Cooperation";
                                }
                            }
                        }
                        catch (CryptographicException)
                        {
                            return this.BadRequest();
                        }
                    }
                }
            }
            // The already-initialized, missing-key and success paths all return through this line.
            return Json(webResult);
        }
    }
}
