/*
 * Runs the console's sign-in and user-management menu against the web service at
 * CommonDefine.UrlOfPA, sending every request through the shared Program.client. Each request that
 * carries a secret takes two posts: a random number and a purpose code ("1" login, "2" password
 * change, "3" login-id change) go to /Privilege/GetKey, which answers with a Base64 RSA public key
 * and a path. The secrets are then encrypted with that key and posted to that path along with the
 * same random number. The static LoginUser holds the signed-in id: Login sets it on success and
 * clears it on refusal, and logout clears it. Show loops over a menu state in which negative
 * SubMenu values pick the actions and the other Menu values leave.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using HtmlAgilityPack;
using Microsoft.AspNetCore.Http;
using System.Security;
using Microsoft.AspNetCore.SignalR.Client;
using static PAS_console.Localization;
using System.CodeDom.Compiler;

namespace PAS_console
{
    class UserManager
    {
        /// <summary>
        /// Static, so every UserManager instance sees the same signed-in id. Null or empty means
        /// nobody is signed in, and Show then asks for a login before listing the actions.
        /// </summary>
        public static string? LoginUser { get; set; }
        /// <summary>
        /// The values are negative so they can be cast to Menu and handled in the same switch as
        /// the ordinary Menu values in Show.
        /// </summary>
        private enum SubMenu
        {
            ChangePassword = -1,
            ChangeLoginInfo = -2,
        }

        /// <summary>
        /// Clears LoginUser first, so a failed or abandoned attempt leaves nobody signed in. An
        /// empty id or password returns PageUp, a successful login returns KeepItSelf, and a
        /// refused one returns Retry. Show treats anything but KeepItSelf as a reason to leave the
        /// menu.
        /// </summary>
        public static async Task<int> RequestLogin()
        {
            LoginUser = null;
            MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.Login]]);
            Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.LoginId]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
            // The id is read with the first flag false and the password below with it true. Both
            // inputs are capped at maxLength256.
            string? loginId = CommonDefine.CommonInput(false, CommonDefine.maxLength256);
            if (string.IsNullOrEmpty(loginId))
            {
                return (int)Menu.PageUp;
            }

            Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.Password]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
            string? pass = CommonDefine.CommonInput(true, CommonDefine.maxLength256);
            if (string.IsNullOrEmpty(pass))
            {
                return (int)Menu.PageUp;
            }
            // Login's bool becomes a menu code here; Login has already shown any error and waited
            // for a key.
            return await Login(loginId, pass) ? (int)Menu.KeepItSelf : (int)Menu.Retry;
        }

        /// <summary>
        /// Returns true only when the server's reply parses and its result field is 0. Every
        /// failure path prints a message and waits for a key, so the caller only ever sees false.
        /// </summary>
        static private async Task<bool> Login(string name, string pass)
        {
            bool ret = false;
            try
            {
                // GetInt32(int.MaxValue) gives a value from 0 up to int.MaxValue - 1. The same
                // string goes out again with the credentials, so both posts carry one value.
                string random = System.Security.Cryptography.RandomNumberGenerator.GetInt32(int.MaxValue).ToString();
                // Purpose code "1" asks for the login key; the password and login-id changes use
                // "2" and "3".
                var fvalues = new[]
                {
                    new KeyValuePair<string, string>("random", random),
                    new KeyValuePair<string, string>("url", "1"),
                };
                var fcontent = new FormUrlEncodedContent(fvalues);

                // Send the fotm url encoded string to the API  
                using (var getPublicKeyresponse = await Program.client.PostAsync(CommonDefine.UrlOfPA + "/Privilege/GetKey", fcontent))
                {
                    // Wait for the HttpResponseMessage (if it does not arrive fail)  
                    getPublicKeyresponse.EnsureSuccessStatusCode();
                    // Besides the key, the reply gives url, the path of the second post, which is
                    // appended to UrlOfPA.
                    RSAPublicKey? publicKey = System.Text.Json.JsonSerializer.Deserialize<RSAPublicKey>(await getPublicKeyresponse.Content.ReadAsStringAsync());
                    // A missing reply object or an empty key sends no credentials and reports
                    // UnexpectedError instead.
                    if (publicKey != null && !string.IsNullOrEmpty(publicKey.key))
                    {
                        var rsaKey = Convert.FromBase64String(publicKey.key);
                        // The id and the password are encrypted separately with the same key and
                        // sent Base64-encoded as data1 and data2.
                        byte[] binLoginID = CommonDefine.encryptRSA(rsaKey, name);
                        byte[] binPass = CommonDefine.encryptRSA(rsaKey, pass);
                        var loginIdEncrypted = Convert.ToBase64String(binLoginID);
                        var passEncrypted = Convert.ToBase64String(binPass);
                        var formContent = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("random", random),
                            new KeyValuePair<string, string>("data1", loginIdEncrypted),
                            new KeyValuePair<string, string>("data2", passEncrypted),
                        });
                        try
                        {
                            // This is the path from the key reply, not a fixed endpoint.
                            using (var loginResponse = await Program.client.PostAsync(CommonDefine.UrlOfPA + publicKey.url, formContent))
                            {
                                // Wait for the HttpResponseMessage (if it does not arrive fail)  
                                loginResponse.EnsureSuccessStatusCode();

                                var stringContent = await loginResponse.Content.ReadAsStringAsync();
                                try
                                {
                                    // A CommonWebResult carries a numeric result, where 0 means
                                    // success, and a message meant to be shown to the user.
                                    CommonDefine.CommonWebResult? result = System.Text.Json.JsonSerializer.Deserialize<CommonDefine.CommonWebResult>(stringContent);
                                    if (result != null)
                                    {
                                        // A non-zero result is a refusal, and the server's message
                                        // is printed as it stands.
                                        if (result.result != 0)
                                        {
                                            LoginUser = null;
                                            Console.WriteLine(result.message);
                                            CommonDefine.EnterAnyKeyToContinue();
                                        }
                                        else
                                        {
                                            // Stores the id exactly as typed, and later password
                                            // checks send this same string.
                                            LoginUser = name;
                                            Console.WriteLine();
                                            ret = true;
                                        }
                                    }
                                    else
                                    {
                                        Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.UnexpectedError]]);
                                        CommonDefine.EnterAnyKeyToContinue();
                                    }
                                }
                                catch (JsonException e)
                                {
                                    // A malformed login reply is reported through the exception's
                                    // message. LoginUser then keeps whatever value it had.
                                    Console.WriteLine(e.Message);
                                    CommonDefine.EnterAnyKeyToContinue();
                                }
                            }
                        }
                        catch (HttpRequestException e)
                        {
                            // Catches network errors and non-success statuses from the second
                            // post. EnsureSuccessStatusCode throws HttpRequestException for the
                            // latter.
                            Console.WriteLine(e.Message);
                            CommonDefine.EnterAnyKeyToContinue();
                        }
                    }
                    else
                    {
                        Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.UnexpectedError]]);
                        CommonDefine.EnterAnyKeyToContinue();
                    }
                }
            }
            catch (HttpRequestException e)
            {
                // Covers the /Privilege/GetKey post and its status check.
                Console.WriteLine(e.Message);
                CommonDefine.EnterAnyKeyToContinue();
            }

            return ret;
        }

        /// <summary>
        /// Clears LoginUser before contacting the server, so the local session ends even when the
        /// post fails. Returns false only on HttpRequestException; the callers in this class await
        /// it and ignore the result.
        /// </summary>
        static public async Task<bool> RequestLogout()
        {
            LoginUser = null;
            try
            {
                // The logout post has no body.
                using (var loginResponse = await Program.client.PostAsync(CommonDefine.UrlOfPA + @"/Privilege/LogoutAct", null))
                {
                    loginResponse.EnsureSuccessStatusCode();
                }
                return true;
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }

        /// <summary>
        /// A state loop that starts at Selecting. Each action returns the next state, and leaving
        /// always returns goMenu unchanged. A signed-out user is asked to log in on each Selecting
        /// pass. If that login does not end in KeepItSelf (an empty entry or a refusal), the menu
        /// is left rather than asking again.
        /// </summary>
        public async Task<Menu> Show(Menu goMenu)
        {
            Menu selectedMenu = Menu.Selecting;
            while (true)
            {
                switch (selectedMenu)
                {
                    case Menu.Selecting:
                        {
                            if(String.IsNullOrEmpty(LoginUser))
                            {
                                Menu retVal = (Menu)await RequestLogin();
                                if (retVal != Menu.KeepItSelf)
                                {
                                    return goMenu;
                                }
                            }
                            MenuManager.OutputTitle(CommonDefine.g_localizer[LocalizationDefine[Word.UserManagement]]);
                            Dictionary<int, int> subMenus = MenuManager.ListMenu<int>(new Dictionary<string, int>{
                                    {CommonDefine.g_localizer[LocalizationDefine[Word.ChangePassword]], (int)SubMenu.ChangePassword},
                                    {CommonDefine.g_localizer[LocalizationDefine[Word.ChangeLoginInfo]], (int)SubMenu.ChangeLoginInfo},
                                });
                            var options = new List<OptionMenu<int>>{
                                    new OptionMenu<int>(){menu = (int)Menu.PageDown, optionKey = 'b', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterBToGoBack]]},
                                    new OptionMenu<int>(){menu = (int)Menu.RootMenu, optionKey = 'm', displayString = CommonDefine.g_localizer[LocalizationDefine[Word.EnterMToGoMain]]},
                            };
                            // Returns one of the two SubMenu values, or the PageDown or RootMenu
                            // value bound to the 'b' and 'm' keys.
                            selectedMenu = (Menu)MenuManager.SelectMenu<int>(in subMenus, options);
                            break;
                        }
                    case (Menu)SubMenu.ChangePassword:
                        {
                            // Returns Selecting in the usual case, PageDown if nobody is signed
                            // in, or RootMenu if the old password is refused. The last two end the
                            // loop.
                            selectedMenu = (Menu)await showChangePassword();
                            break;
                        }

                    case (Menu)SubMenu.ChangeLoginInfo:
                        {
                            selectedMenu = (Menu)await showChangeLoginInfo();
                            break;
                        }

                    // Both keys leave by returning goMenu unchanged, so the caller decides where
                    // to go next.
                    case Menu.PageDown:
                    case Menu.RootMenu:
                        {
                            return goMenu;
                        }
                }
            }
        }

        /// <summary>
        /// Checks the old password by running Login again with LoginUser, which posts purpose "1".
        /// It then reads the new password and fetches a fresh key with purpose "2", posting old and
        /// new encrypted as op and p. On success it logs out, so the next Selecting pass in Show
        /// asks for a login with the new password.
        /// </summary>
        private async Task<int> showChangePassword()
        {
            // Signed out from this menu, there is no user whose old password could be checked, so
            // the menu goes back.
            if (String.IsNullOrEmpty(LoginUser))
            {
                return (int)Menu.PageDown;
            }
            Console.Write(CommonDefine.g_localizer[LocalizationDefine[Word.OldPassword]] + CommonDefine.g_localizer[LocalizationDefine[Word.Colon]]);
            // An empty old password skips everything and returns Selecting.
            var oldPass = CommonDefine.CommonInput(true, CommonDefine.maxLength256, null, true);
            if (!String.IsNullOrEmpty(oldPass))
            {
                // LoginUser is not empty here, as a signed-out user went back above. A refusal
                // from Login also clears LoginUser.
                if (await Login(LoginUser, oldPass) == true)
                {
                    string? newPass;
                    // An empty new password cancels: nothing is sent and the method returns
                    // Selecting.
                    ConsoleIni.PasswordEdit(out newPass, Word.NewPassword, true);
                    if (!String.IsNullOrEmpty(newPass))
                    {
                        try
                        {
                            string random = System.Security.Cryptography.RandomNumberGenerator.GetInt32(int.MaxValue).ToString();
                            var fvalues = new[]
                            {
                                    new KeyValuePair<string, string>("random", random),
                                    new KeyValuePair<string, string>("url", "2"),
                                };
                            var fcontent = new FormUrlEncodedContent(fvalues);

                            // Send the fotm url encoded string to the API  
                            using (var getPublicKeyresponse = await Program.client.PostAsync(CommonDefine.UrlOfPA + "/Privilege/GetKey", fcontent))
                            {
                                // Wait for the HttpResponseMessage (if it does not arrive fail)  
                                getPublicKeyresponse.EnsureSuccessStatusCode();
                                // This catch-all also covers Deserialize and FromBase64String
                                // failures on the key reply, which the HttpRequestException
                                // handlers would not catch.
                                try
                                {
                                    RSAPublicKey? publicKey = System.Text.Json.JsonSerializer.Deserialize<RSAPublicKey>(await getPublicKeyresponse.Content.ReadAsStringAsync());
                                    // Without a key, nothing is printed and the method falls
                                    // through to Selecting.
                                    if (publicKey != null && !string.IsNullOrEmpty(publicKey.key))
                                    {
                                        var rsaKey = Convert.FromBase64String(publicKey.key);
                                        // The old password is sent again alongside the new one,
                                        // both encrypted with the key fetched for this change.
                                        var oldPassEncrypted = Convert.ToBase64String(CommonDefine.encryptRSA(rsaKey, oldPass));
                                        var newPassEncrypted = Convert.ToBase64String(CommonDefine.encryptRSA(rsaKey, newPass));
                                        var formContent = new FormUrlEncodedContent(new[]
                                        {
                                            new KeyValuePair<string, string>("random", random),
                                            new KeyValuePair<string, string>("op", oldPassEncrypted),
                                            new KeyValuePair<string, string>("p", newPassEncrypted),
                                        });
                                        try
                                        {
                                            using (var passwordChangedResponse = await Program.client.PostAsync(CommonDefine.UrlOfPA + publicKey.url, formContent))
                                            {
                                                // Wait for the HttpResponseMessage (if it does not arrive fail)  
                                                passwordChangedResponse.EnsureSuccessStatusCode();

                                                var stringContent = await passwordChangedResponse.Content.ReadAsStringAsync();
                                                try
                                                {
                                                    CommonDefine.CommonWebResult? result = System.Text.Json.JsonSerializer.Deserialize<CommonDefine.CommonWebResult>(stringContent);
                                                    if (result != null)
                                                    {
                                                        // The server's message is printed in both cases, but
                                                        // only success ends the session.
                                                        if (result.result == 0)
                                                        {
                                                            // After this, Show's next Selecting pass finds
                                                            // LoginUser empty and calls RequestLogin.
                                                            await RequestLogout();
                                                        }
                                                        Console.WriteLine(result.message);
                                                        CommonDefine.EnterAnyKeyToContinue();
                                                    }
                                                    else
                                                    {
                                                        Console.WriteLine(CommonDefine.g_localizer[LocalizationDefine[Word.UnexpectedError]]);
                                                        CommonDefine.EnterAnyKeyToContinue();
                                                    }
                                                }
                                                catch (JsonException e)
                                                {
                                                    Console.WriteLine(e.Message);
                                                    CommonDefine.EnterAnyKeyToContinue();
                                                }
                                            }
                                        }
                                        catch (HttpRequestException e)
                                        {
                                            Console.WriteLine(e.Message);
                                            CommonDefine.EnterAnyKeyToContinue();
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Console.WriteLine(e.Message);
                                    CommonDefine.EnterAnyKeyToContinue();
                                }
                            }
                        }
                        catch (HttpRequestException e)
                        {
                            Console.WriteLine(e.Message);
                            CommonDefine.EnterAnyKeyToContinue();
                        }
                    }
                }
                else
                {
                    // Reached when the old password check fails; Show then leaves with goMenu.
                    return (int)Menu.RootMenu;
                }
            }
            return (int)Menu.Selecting;
        }

        /// <summary>
        /// Reads a new login id through UserNameEdit, which is given the current LoginUser. Unlike
        /// the password change, it does not re-check a password. It fetches a key with purpose "3"
        /// and sends the encrypted id as u. After a successful change it logs out, so the next
        /// login uses the new id. It returns Selecting in all cases.
        /// </summary>
        private async Task<int> showChangeLoginInfo()
        {
            string? userName;
            ConsoleIni.UserNameEdit(out userName, Word.NewLoginId, LoginUser, true);
            // An empty id cancels without any request.
            if (!String.IsNullOrEmpty(userName))
            {
                try
                {
                    string random = System.Security.Cryptography.RandomNumberGenerator.GetInt32(int.MaxValue).ToString();
                    var fvalues = new[]
                    {
                            new KeyValuePair<string, string>("random", random),
                            new KeyValuePair<string, string>("url", "3"),
                        };
                    var fcontent = new FormUrlEncodedContent(fvalues);

                    // Send the fotm url encoded string to the API  
                    using (var getPublicKeyresponse = await Program.client.PostAsync(CommonDefine.UrlOfPA + "/Privilege/GetKey", fcontent))
                    {
                        // Wait for the HttpResponseMessage (if it does not arrive fail)  
                        getPublicKeyresponse.EnsureSuccessStatusCode();
                        try
                        {
                            var getPublicKeyResponseString = await getPublicKeyresponse.Content.ReadAsStringAsync();
                            RSAPublicKey? publicKey = System.Text.Json.JsonSerializer.Deserialize<RSAPublicKey>(getPublicKeyResponseString);
                            if (publicKey != null && !string.IsNullOrEmpty(publicKey.key))
                            {
                                var rsaKey = Convert.FromBase64String(publicKey.key);
                                var newUserNameEncrypted = Convert.ToBase64String(CommonDefine.encryptRSA(rsaKey, userName));
                                FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
                                {
                                    new KeyValuePair<string, string>("random", random),
                                    new KeyValuePair<string, string>("u", newUserNameEncrypted),
                                });
                                // The post is handed to CommitToServer as a delegate that captures
                                // formContent and the key reply's path. Only a KeepItSelf result
                                // from CommitToServer counts as success and ends the session.
                                if (await CommonDefine.CommitToServer(async () => { return await postToServer(formContent, publicKey.url); }) == (int)Menu.KeepItSelf)
                                {
                                    await RequestLogout();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Also catches key-reply parse and Base64 errors, plus any exception
                            // that propagates out of CommitToServer.
                            Console.WriteLine(e.Message);
                            CommonDefine.EnterAnyKeyToContinue();
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    Console.WriteLine(e.Message);
                    CommonDefine.EnterAnyKeyToContinue();
                }
            }
            return (int)Menu.Selecting;
        }

        /// <summary>
        /// Joins the service base address with the given path and posts the form. A non-success
        /// status throws HttpRequestException; otherwise the reply body's verdict comes from
        /// CheckCommonWebResult.
        /// </summary>
        private async Task<bool> postToServer(FormUrlEncodedContent formContent, string path)
        {
            string url = CommonDefine.UrlOfPA + path;
            using (var response = await Program.client.PostAsync(url, formContent))
            {
                response.EnsureSuccessStatusCode();
                var resultString = await response.Content.ReadAsStringAsync();

                return CommonDefine.CheckCommonWebResult(resultString);
            }
        }

    }
}
