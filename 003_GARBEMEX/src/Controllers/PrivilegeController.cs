/*
 * Handles cookie sign-in and sign-out, with the user name and password sent RSA-encrypted. A
 * client first posts a random string to GetKey, which creates a 2048-bit key pair, keeps the
 * private key in the static Keys dictionary under that string for five seconds and returns the
 * public key and the path to post to next. LoginAct then decrypts data1 and data2 with that
 * private key, deletes it, and compares the resulting bytes with the stored UserInfos rows. Failed
 * attempts are counted in static fields shared by all requests, and three failures block further
 * logins for a while. OthersController also calls GetLogin to get the signed-in name.
 */
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Localization;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using GARBEMEX.Common;
using static GARBEMEX.Common.Localization;
using static GARBEMEX.Common.CommonDefine;
using GARBEMEX.Models;
using GARBEMEX.Models.Privilege;
using GARBEMEX.Service.Logger;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ComponentModel;
using System.Timers;
using Microsoft.AspNetCore.Http;

namespace GARBEMEX.Controllers
{
    public class PrivilegeController : Controller
    {
        private readonly MvcGARBEMEXContext _context;
        private readonly IStringLocalizer<PrivilegeController> _localizer;
        private readonly IHttpContextAccessor _accessor;

        /// <summary>
        /// Maps each client-chosen random string to the PKCS#1 private key made for it; every
        /// access goes through _keyLock, because timer callbacks and requests reach it from
        /// different threads.
        /// </summary>
        private static Dictionary<string, byte[]> Keys = new Dictionary<string, byte[]>();
        private static object _keyLock = new object();

        public PrivilegeController(MvcGARBEMEXContext context, IStringLocalizer<PrivilegeController> localizer, IHttpContextAccessor accessor)
        {
            _context = context;
            _localizer = localizer;
            _accessor = accessor;
        }

        public class RSAPublicKey
        {
            public string key { get; set; }
            public string url { get; set; }
        }
        /// <summary>
        /// Login throttling state, static so it spans all requests and clients: retryCount counts
        /// consecutive failures, startTick holds the Environment.TickCount64 of the latest failure,
        /// and lockTick the tick when the third failure set the block, with 0 meaning unset.
        /// _loginLock serialises the key lookup and decryption.
        /// </summary>
        private static int retryCount = 0;
        private static long startTick = 0;
        private static long lockTick = 0;
        private static object _loginLock = new object();

        /// <summary>
        /// Removing a string that is not present does nothing, so the timer and LoginAct can both
        /// call this for the same key.
        /// </summary>
        private static void DeleteKey(string random)
        {
            lock (_keyLock)
            {
                if (Keys.ContainsKey(random))
                {
                    Keys.Remove(random);
                }
            }
        }

        /// <summary>
        /// Returns the stored private key, or null when the string was never issued or its five
        /// seconds have passed.
        /// </summary>
        public static byte[] GetKeyFromString(string random)
        {
            lock (_keyLock)
            {
                if (Keys.ContainsKey(random))
                {
                    return Keys[random];
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the Name claim of the current user, which LoginAct sets to the Base64 form of
        /// the user name bytes, or null when there is no request or nobody is signed in.
        /// </summary>
        public static string GetLogin(IHttpContextAccessor accessor)
        {
            HttpContext context = accessor.HttpContext;
            if (context != null && context.User.Identity != null && context.User.Identity.IsAuthenticated)
            {
                return context.User.Identity.Name;
            }
            return null;
        }

        /// <summary>
        /// There is no page here; even authenticated callers get 400.
        /// </summary>
        [Authorize]
        public IActionResult Index()
        {
            return BadRequest();
        }

        /// <summary>
        /// url picks the path sent back with the key: 0 for Initialization/Initialize, 1 for
        /// Privilege/LoginAct, 2 for Users/ChangePassword and 3 for Users/ChangeLogin. Any other
        /// value still issues a key but returns a null url.
        /// </summary>
        [HttpPost]
        public IActionResult GetKey(string random, int url)
        {
            if (string.IsNullOrEmpty(random))
                return BadRequest();

            string publickKey;
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                // Check and insert run under one lock so two requests with the same random cannot
                // both register; a reused string gets 400 and the new key pair is thrown away.
                lock (_keyLock)
                {
                    if (Keys.ContainsKey(random))
                    {
                        return BadRequest();
                    }

                    Keys.Add(random, rsa.ExportRSAPrivateKey());
                    publickKey = Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo());
                }
            }

            string urlPath = null;
            if (url == 0)
            {
                urlPath = "/Initialization/Initialize";
            }
            else if (url == 1)
            {
                urlPath = "/Privilege/LoginAct";
            }
            else if (url == 2)
            {
                urlPath = "/Users/ChangePassword";
            }
            else if (url == 3)
            {
                urlPath = "/Users/ChangeLogin";
            }

            // One-shot timer that deletes the key after 5000 ms, so the client must post the
            // encrypted data within five seconds, after which LoginAct answers with the timeout
            // message.
            System.Timers.Timer timer = new System.Timers.Timer(5000);
            timer.AutoReset = false;
            timer.Elapsed += delegate { DeleteKey(random); };
            timer.Start();

            return Json(new RSAPublicKey() { key = publickKey, url = urlPath });
        }

        /// <summary>
        /// Runs in this order: throttling check, early success for a caller already signed in, key
        /// lookup and decryption, a second throttling check with the user lookup, then sign-in.
        /// data1 and data2 are Base64 RSA-OAEP-SHA1 ciphertexts of the user name and the password.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> LoginAct(string random, string data1, string data2)
        {
            if (string.IsNullOrEmpty(random) || string.IsNullOrEmpty(data1) || string.IsNullOrEmpty(data2))
                return BadRequest();

            CommonWebResult res = new CommonWebResult();

            lock (MvcGARBEMEXContext.DbLock)
            {
                long now = Environment.TickCount64;
                // The counters reset when more than 300000 ms (five minutes) have passed since the
                // last failure, or more than 120000 ms (two minutes) since the block began.
                // Example: failures at 0 s, 10 s and 20 s set lockTick to 20 s, so requests are
                // refused until 140 s have passed; a single failure followed by five quiet minutes
                // is forgotten.
                if (startTick > 0 && now - startTick > 300000)
                {
                    retryCount = 0;
                    lockTick = 0;
                    startTick = 0;
                }
                if (lockTick != 0 && now - lockTick > 120000)
                {
                    retryCount = 0;
                    lockTick = 0;
                    startTick = 0;
                }

                // Three failures (retryCount above 2) block every user until one of the resets
                // above applies.
                if (retryCount > 2)
                {
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = _localizer[LocalizationDefine[Word.LoginTimesOver]];
                    return Json(res);
                }
            }

            byte[] username, password;
            byte[] key = null;
            UserInfo userInfo = null;
            bool loggedIn = false;

            lock (_loginLock)
            {
                var context = _accessor.HttpContext;
                // A caller who is already signed in gets success without the key being used or
                // removed.
                if (context != null && context.User.Identity != null && context.User.Identity.IsAuthenticated)
                {
                    res.result = 0;
                    return Json(res);
                }

                key = GetKeyFromString(random);
                if (key == null)
                {
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = _localizer[LocalizationDefine[Word.TimeoutAndRetry]];
                    Logger.LoggingHistory(new HistoryLogger()
                    {
                        DateTime = DateTime.Now,
                        Category = Word.User,
                        Content = LocalizationDefine[Word.LoginFailedTimeout],
                        IsContentWord = true,
                        Type = Word.Login,
                        UserName = string.Empty
                    });
                    return Json(res);
                }

                try
                {
                    using (var rsa = new RSACryptoServiceProvider())
                    {
                        int exportedLength = 0;
                        rsa.ImportRSAPrivateKey(key, out exportedLength);
                        username = rsa.Decrypt(Convert.FromBase64String(data1), RSAEncryptionPadding.OaepSHA1);
                        password = rsa.Decrypt(Convert.FromBase64String(data2), RSAEncryptionPadding.OaepSHA1);
                        if (username == null || password == null)
                            return BadRequest();

                        // The key is deleted as soon as both values decrypt, so each key serves
                        // one login attempt; after a decryption error it stays until the timer
                        // removes it.
                        DeleteKey(random);
                    }
                }
                catch (CryptographicException)
                {
                    // A wrong key, altered ciphertext or a padding mismatch makes Decrypt throw;
                    // the request gets 400 and does not count as a failed login.
                    return BadRequest();
                }
            }

            DateTime thisTime = DateTime.Now;

            lock (MvcGARBEMEXContext.DbLock)
            {
                // Checked again because other requests may have reached the limit between the
                // first check and this point.
                if (retryCount > 2)
                {
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = _localizer[LocalizationDefine[Word.LoginTimesOver]];
                    return Json(res);
                }

                // Matches on the decrypted bytes of both name and password; the first matching row
                // is used.
                List<UserInfo> userList = _context.UserInfos
                                .Where(ui => Object.Equals(ui.UserName, username) && Object.Equals(ui.Password, password)).ToList();

                if (userList.Count() > 0)
                {
                    try
                    {
                        userInfo = userList.First();
                        // When the stored LastLogin and now print the same under "G", one second
                        // is added so the new value differs from the stored one at that precision,
                        // which is also the precision of the LastLogin claim. Example: stored
                        // 10:15:30 and now 10:15:30.6 gives 10:15:31.
                        if (userInfo.LastLogin.ToString("G") == thisTime.ToString("G"))
                        {
                            thisTime = thisTime.AddSeconds(1);
                        }
                        userInfo.LastLogin = thisTime;
                        // The counters reset and loggedIn is set only after SaveChanges succeeds;
                        // any exception from it leaves the counters as they were and reports a
                        // database error.
                        _context.SaveChanges();
                        res.result = 0;
                        retryCount = 0;
                        lockTick = 0;
                        startTick = 0;
                        loggedIn = true;
                    }
                    catch
                    {
                        res.result = -1;
                        res.type = _localizer[LocalizationDefine[Word.Error]];
                        res.message = _localizer[LocalizationDefine[Word.DatabaseError]];
                        Logger.LoggingHistory(new HistoryLogger()
                        {
                            DateTime = DateTime.Now,
                            Category = Word.User,
                            Content = LocalizationDefine[Word.LoginFailedAbnormal],
                            IsContentWord = true,
                            Type = Word.Login,
                            UserName = Convert.ToBase64String(username)
                        });
                    }
                }
                else
                {
                    // Each failure restarts the five-minute window from now, and the third also
                    // starts the two-minute block.
                    startTick = Environment.TickCount64;
                    retryCount += 1;
                    if (retryCount > 2)
                    {
                        lockTick = startTick;
                    }
                    res.result = -1;
                    res.type = _localizer[LocalizationDefine[Word.Error]];
                    res.message = _localizer[LocalizationDefine[Word.UserNameOrPasswordIncorrect]];
                    Logger.LoggingHistory(new HistoryLogger() { 
                        DateTime = DateTime.Now, 
                        Category = Word.User, 
                        Content = LocalizationDefine[Word.LoginFailedUserPassword],
                        IsContentWord = true, 
                        Type = Word.Login,
                        UserName = Convert.ToBase64String(username)
                    });
                }
            }

            if (loggedIn)
            {
                // Sign-in happens outside both locks because SignInAsync is awaited and C# does
                // not allow await inside a lock. The claims carry the Base64 user name, the user's
                // LastChange and the login time just stored, the last two as "G" strings.
                List<Claim> claims = new List<Claim>
                {
                    new Claim(ClaimTypes.Name, Convert.ToBase64String(username)),
                    new Claim("LastChanged", userInfo.LastChange.ToString("G")),
                    new Claim("LastLogin", thisTime.ToString("G"))
                };

                var identity = new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme);
                // IsPersistent false gives a session cookie that does not outlast the browser
                // session.
                await HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, new ClaimsPrincipal(identity), new AuthenticationProperties
                {
                    IsPersistent = false
                });

                Logger.LoggingHistory(new HistoryLogger()
                {
                    DateTime = DateTime.Now,
                    Category = Word.User,
                    Content = LocalizationDefine[Word.Logined],
                    IsContentWord = true,
                    Type = Word.Login,
                    UserName = Convert.ToBase64String(username)
                });
            }

            return Json(res);
        }

        /// <summary>
        /// The name is read before SignOutAsync so the history entry names the user who left; a
        /// caller who is not signed in is logged with a null name.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> LogoutAct()
        {
            string login = GetLogin(_accessor);
            await HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);

            Logger.LoggingHistory(new HistoryLogger()
            {
                DateTime = DateTime.Now,
                Category = Word.User,
                Content = LocalizationDefine[Word.HasLogout],
                IsContentWord = true,
                Type = Word.Login,
                UserName = login
            });

            return Ok();
        }

        /// <summary>
        /// Authorized no-op: it answers 200 while the auth cookie is accepted and the
        /// authentication challenge otherwise, so a client can poll it to learn whether its session
        /// is still valid.
        /// </summary>
        [HttpPost]
        [Authorize]
        public IActionResult Beat()
        {
            return Ok();
        }
    }
}
