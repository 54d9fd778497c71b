/*
 * Serves the account page and two POST actions that change the stored login name or password of
 * the user row with UserId 1. Each change action turns the random string into an RSA private key
 * through PrivilegeController, decrypts base64 OAEP-SHA1 ciphertext from the client, checks its
 * byte length, then saves the row and writes a history entry. All database work runs inside the
 * shared MvcGARBEMEXContext.DbLock, so these requests queue behind each other. Results go back as
 * a JSON CommonWebResult: result -1 with localized error text, or 0 with a message asking the user
 * to log out.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using GARBEMEX.Common;
using static GARBEMEX.Common.Localization;
using GARBEMEX.Controllers;
using GARBEMEX.Models;
using GARBEMEX.Models.Privilege;
using GARBEMEX.Service.Logger;
using System.Security.Cryptography;

namespace PowerAttendant.Controllers
{
    /// <summary>
    /// Every action requires an authenticated user, and all messages are resolved through
    /// LocalizationDefine keys.
    /// </summary>
    public class UsersController : Controller
    {
        private readonly MvcGARBEMEXContext _context;
        private readonly IStringLocalizer<ShutdownController> _localizer;
        private readonly IHttpContextAccessor _accessor;

        public UsersController(MvcGARBEMEXContext context, IStringLocalizer<ShutdownController> localizer, IHttpContextAccessor accessor)
        {
            _context = context;
            _localizer = localizer;
            _accessor = accessor;
        }

        [Authorize]
        public IActionResult Index()
        {
            // A null login skips the lookup and renders the view with no model.
            string? name = PrivilegeController.GetLogin(_accessor);

            ViewData["login"] = name;

            if (name != null)
            {
                // The login string holds the base64 form of the stored UserName bytes, so it is
                // decoded before the byte-array comparison.
                byte[] login = Convert.FromBase64String(name);
                lock (MvcGARBEMEXContext.DbLock)
                {
                    try
                    {
                        // Single throws when no row or more than one row matches; the empty catch
                        // then falls through to the model-less view.
                        UserInfo ui = _context.UserInfos.Single(t => t.UserName == login);
                        return View(ui);
                    }
                    catch { }
                }
            }

            return View();
        }

        [HttpPost]
        [Authorize]
        public IActionResult ChangeLogin(int id, string? random, string? u)
        {
            // Both the key token and the ciphertext are required; a missing one returns 400 before
            // the lock is taken.
            if (string.IsNullOrEmpty(random) || string.IsNullOrEmpty(u))
            {
                return BadRequest();
            }

            CommonWebResult cwr = new();

            lock (MvcGARBEMEXContext.DbLock)
            {
                UserInfo ui;
                try
                {
                    // Single throws if the row is absent, and that case is reported as a database
                    // error that points at corrupted installation data.
                    ui = _context.UserInfos.Single(u => u.UserId == 1);
                }
                catch
                {
                    cwr.result = -1;
                    cwr.type = _localizer[LocalizationDefine[Word.Error]];
                    cwr.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    cwr.message += "<br>" + _localizer[LocalizationDefine[Word.MaybeDataOfInstallationDirectoryCorrupted]];
                    return Json(cwr);
                }

                // A null key is reported as a timeout; cwr keeps result -1 and control reaches the
                // final Json return.
                byte[]? keyB = PrivilegeController.GetKeyFromString(random);
                if (keyB == null)
                {
                    cwr.result = -1;
                    cwr.type = _localizer[LocalizationDefine[Word.Error]];
                    cwr.message = _localizer[LocalizationDefine[Word.TimeoutAndRetry]];
                }
                else
                {
                    try
                    {
                        using RSACryptoServiceProvider rsa = new();

                        int bytesRead = 0;
                        // A malformed key makes the import throw CryptographicException, which the
                        // outer catch turns into a 400.
                        rsa.ImportRSAPrivateKey(keyB, out bytesRead);
                        byte[]? b = rsa.Decrypt(Convert.FromBase64String(u), RSAEncryptionPadding.OaepSHA1);

                        // The new login must be 1 to 128 bytes after decryption; for example, a
                        // 129-byte name returns 400 and leaves the row unchanged.
                        if (b == null || b.Length == 0 || b.Length > 128)
                        {
                            return BadRequest();
                        }

                        try
                        {
                            ui.UserName = b;
                            ui.LastChange = DateTime.Now;
                            // The history entry is written only after SaveChanges succeeds, so a
                            // failed save logs nothing.
                            _context.SaveChanges();
                            Logger.LoggingHistory(new HistoryLogger()
                            {
                                DateTime = DateTime.Now,
                                Category = Word.UserManagement,
                                Content = LocalizationDefine[Word.LoginId],
                                IsContentWord = true,
                                Type = Word.Change,
                                UserName = PrivilegeController.GetLogin(_accessor)
                            });
                        }
                        catch (DbUpdateException)
                        {
                            // A failed save returns at once with a retry hint instead of the
                            // success message.
                            cwr.result = -1;
                            cwr.type = _localizer[LocalizationDefine[Word.Error]];
                            cwr.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                            cwr.message += "<br>" + _localizer[LocalizationDefine[Word.PleaseRetry]];
                            return Json(cwr);
                        }

                        cwr.result = 0;
                        // The success message asks for a logout because the login the session was
                        // opened with no longer matches the stored name.
                        cwr.message = _localizer[LocalizationDefine[Word.LogoutForLoginChange]];
                    }
                    catch (CryptographicException)
                    {
                        return BadRequest();
                    }
                }
            }

            // Reached only by the timeout path or by a successful change.
            return Json(cwr);
        }

        [HttpPost]
        [Authorize]
        public IActionResult ChangePassword(int id, string? random, string? op, string? p)
        {
            // The current password, the new password and the key token are all required; a missing
            // one returns 400.
            if (string.IsNullOrEmpty(random) || string.IsNullOrEmpty(op) || string.IsNullOrEmpty(p))
            {
                return BadRequest();
            }

            CommonWebResult cwr = new();

            lock (MvcGARBEMEXContext.DbLock)
            {
                UserInfo ui;
                try
                {
                    ui = _context.UserInfos.Single(u => u.UserId == 1);
                }
                catch
                {
                    cwr.result = -1;
                    cwr.type = _localizer[LocalizationDefine[Word.Error]];
                    cwr.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                    cwr.message += "<br>" + _localizer[LocalizationDefine[Word.MaybeDataOfInstallationDirectoryCorrupted]];
                    return Json(cwr);
                }

                // Same key lookup as in ChangeLogin; a null key yields the timeout message rather
                // than a 400.
                byte[]? keyB = PrivilegeController.GetKeyFromString(random);
                if (keyB == null)
                {
                    cwr.result = -1;
                    cwr.type = _localizer[LocalizationDefine[Word.Error]];
                    cwr.message = _localizer[LocalizationDefine[Word.TimeoutAndRetry]];
                }
                else
                {
                    try
                    {
                        using RSACryptoServiceProvider rsa = new();

                        int bytesRead = 0;
                        rsa.ImportRSAPrivateKey(keyB, out bytesRead);
                        // The current password is decrypted and checked before the new one is
                        // touched.
                        byte[]? ob = rsa.Decrypt(Convert.FromBase64String(op), RSAEncryptionPadding.OaepSHA1);

                        // A current password shorter than 8 or longer than 128 bytes is reported
                        // as incorrect rather than as a bad request.
                        if (ob == null || ob.Length < 8 || ob.Length > 128)
                        {
                            cwr.result = -1;
                            cwr.type = _localizer[LocalizationDefine[Word.Error]];
                            cwr.message = _localizer[LocalizationDefine[Word.PasswordIncorrect]];
                        }
                        else
                        {
                            // A length mismatch is rejected here, so FixedTimeEquals only ever
                            // compares buffers of equal length, e.g. a 10-byte entry against a
                            // 12-byte stored value never reaches it.
                            if (ob.Length != ui.Password.Length)
                            {
                                cwr.result = -1;
                                cwr.type = _localizer[LocalizationDefine[Word.Error]];
                                cwr.message = _localizer[LocalizationDefine[Word.PasswordIncorrect]];
                            }
                            else
                            {
                                // FixedTimeEquals compares every byte and does not stop at the
                                // first difference.
                                bool f = CryptographicOperations.FixedTimeEquals(ob, ui.Password);

                                if (!f)
                                {
                                    cwr.result = -1;
                                    cwr.type = _localizer[LocalizationDefine[Word.Error]];
                                    cwr.message = _localizer[LocalizationDefine[Word.PasswordIncorrect]];
                                }
                                else
                                {
                                    // The new password is decrypted with the same imported key as
                                    // the current one.
                                    byte[]? b = rsa.Decrypt(Convert.FromBase64String(p), RSAEncryptionPadding.OaepSHA1);

                                    // Unlike the current-password check, a new password outside 8
                                    // to 128 bytes returns 400 instead of an error message.
                                    if (b == null || b.Length < 8 || b.Length > 128)
                                    {
                                        return BadRequest();
                                    }

                                    try
                                    {
                                        // The decrypted bytes are stored as they are.
                                        ui.Password = b;
                                        ui.LastChange = DateTime.Now;
                                        _context.SaveChanges();
                                        Logger.LoggingHistory(new HistoryLogger()
                                        {
                                            DateTime = DateTime.Now,
                                            Category = Word.UserManagement,
                                            Content = LocalizationDefine[Word.Password],
                                            IsContentWord = true,
                                            Type = Word.Change,
                                            UserName = PrivilegeController.GetLogin(_accessor)
                                        });
                                    }
                                    catch (DbUpdateException)
                                    {
                                        cwr.result = -1;
                                        cwr.type = _localizer[LocalizationDefine[Word.Error]];
                                        cwr.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                                        cwr.message += "<br>" + _localizer[LocalizationDefine[Word.PleaseRetry]];
                                        return Json(cwr);
                                    }

                                    // Success tells the user to log out because the stored
                                    // password has changed.
                                    cwr.result = 0;
                                    cwr.message = _localizer[LocalizationDefine[Word.LogoutForPasswordChange]];
                                }
                            }
                        }
                    }
                    catch (CryptographicException)
                    {
                        // This catch covers failures of the key import and of both decryptions.
                        return BadRequest();
                    }
                }
            }

            // Reached by the timeout path, any of the three incorrect-password branches, or a
            // successful change.
            return Json(cwr);
        }
    }
}
