/*
 * Runs the console's initialization: it prompts for a login ID, a password typed twice and a
 * cooperation role, then sends them to the server at the given base address. The exchange is two
 * form posts that share one random value. The first goes to /Privilege/GetKey and returns an RSA
 * public key together with a relative path. The second goes to that path and carries the user name
 * and password, each RSA-encrypted under that key and Base64-encoded, plus the role number.
 * PASInital stores the static url that SendEncrypted reads, so it must run first, and the prompt
 * helpers are public so other screens can reuse them.
 */
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;

namespace PAS_console
{
    public class ConsoleIni
    {
        /// <summary>
        /// Base address of the server, set by PASInital and prefixed to each request path in this
        /// class; SendEncrypted sends nothing while it is null.
        /// </summary>
        public static string url = null;
        public static string firstWebUrl;

        /// <summary>
        /// Collects all three inputs before any network call, so a connection problem is reported
        /// only after the user has typed everything. Returns true only when the second reply
        /// carries result 0. An HTTP error or a key reply that deserializes to null is printed and
        /// gives false.
        /// </summary>
        public static async Task<bool> PASInital(string path)
        {
            Console.WriteLine(Environment.NewLine + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Initialization]] + Environment.NewLine);
            string userName;
            // With showCancel false an empty entry is not treated as cancel: it fails
            // CheckUserLimit and the prompt repeats, so a name is always obtained here.
            UserNameEdit(out userName, Word.LoginId, null, false);
            string password;
            PasswordEdit(out password, Word.Password, false);
            var roleType =RoleTyoeEdit();
            try
            {
                url = path;
                // Drawn from 0 up to int.MaxValue - 1; the same string is sent again with the
                // credentials in SendEncrypted, tying the two posts together.
                string random = RandomNumberGenerator.GetInt32(int.MaxValue).ToString();
                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("random", random),
                    new KeyValuePair<string, string>("url", "0"),
                });

                using (HttpResponseMessage response =
                    await Program.client.PostAsync(url + "/Privilege/GetKey", content))
                {
                    response.EnsureSuccessStatusCode();
                    var mJsonString = await response.Content.ReadAsStringAsync();
                    // The reply is read as RSAPublicKey: its key field holds the Base64 public key
                    // and its url field the path the credentials are posted to.
                    var publicKey = JsonSerializer.Deserialize<RSAPublicKey>(mJsonString);
                    if (publicKey != null)
                    {
                        return await SendEncrypted(publicKey, userName, password, random, roleType);
                    }
                    else
                    {
                        Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.UnexpectedError]]);
                    }
                }
            }
            catch (HttpRequestException e)
            {
                Console.WriteLine(e.Message);
            }
            return false;
        }
        /// <summary>
        /// Returns false without any request when url or the key text is null. A reply that
        /// deserializes to null also gives false, with nothing printed.
        /// </summary>
        static async Task<bool> SendEncrypted(RSAPublicKey publicKey, string userName, string password, string random, RoleType type)
        {
            int roleType = (int)type;
            if(url != null && publicKey.key != null)
            { 
                // FromBase64String throws FormatException on text that is not valid Base64, and
                // only HttpRequestException is caught around this method's request.
                byte[] rsaPublicKey = System.Convert.FromBase64String(publicKey.key);
                byte[] bUserName = CommonDefine.encryptRSA(rsaPublicKey, userName);
                byte[] bPassword = CommonDefine.encryptRSA(rsaPublicKey, password);
                string userNameString = System.Convert.ToBase64String(bUserName);
                string passwordString = System.Convert.ToBase64String(bPassword);

                var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("random", random),
                    new KeyValuePair<string, string>("u", userNameString ),
                    new KeyValuePair<string, string>("p", passwordString ),
                    new KeyValuePair<string, string>("roleType", roleType.ToString() ),
                });

                try
                {
                    using (HttpResponseMessage response =
                        await Program.client.PostAsync(url + publicKey.url, content))
                    {
                        response.EnsureSuccessStatusCode();
                        var mJsonString = await response.Content.ReadAsStringAsync();
                        try
                        {
                            var mResult = JsonSerializer.Deserialize<CommonDefine.CommonWebResult>(mJsonString);
                            if (mResult != null)
                            {
                                // Result 0 means success; any other value prints the server's
                                // message and falls through to false.
                                if (mResult.result != 0)
                                {
                                    Console.WriteLine(mResult.message + Environment.NewLine);
                                }
                                else
                                {
                                    return true;
                                }
                            }
                        }
                        catch(JsonException e)
                        {
                            Console.WriteLine(e.Message);
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            return false;
        }
        /// <summary>
        /// Accepts 1 to 128 characters, counted as string Length; for example, 0 or 129 characters
        /// return false, and null is rejected before Length is read.
        /// </summary>
        public static bool CheckUserLimit(string value)
        {
            if (value == null || value.Length == 0 || value.Length > 128)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Loops until a name passes CheckUserLimit. With showCancel true, an empty entry returns
        /// String.Empty at once as the cancel signal. The length limit passed to CommonInput is a
        /// separate constant from the 128 checked here, so longer input can be typed and then
        /// rejected.
        /// </summary>
        public static void UserNameEdit(out string userName, Word loginId, string? defaultUser = null, bool showCancel = true)
        {
            while (true)
            {
                Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.SquareBracketsLeft]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.CharactersLength]] + "1~128" + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.SquareBracketsRight]]);
                
                string val = string.Empty;
                Console.Write(CommonDefine.g_localizer[Localization.LocalizationDefine[loginId]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
                val = CommonDefine.CommonInput(false, CommonDefine.maxLength256, defaultUser, showCancel);
                if(showCancel && String.IsNullOrEmpty(val))
                {
                   userName = String.Empty;
                    return ;
                }
                if (!CheckUserLimit(val))
                {
                    Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.MatchFormatRequested]] + Environment.NewLine);
                    continue;
                }
                else 
                {
                    userName = val;
                    break;
                }
            }
            Console.Write(Environment.NewLine);
            return ;
        }
        /// <summary>
        /// Asks for the password and then a confirmation, restarting from the first prompt when the
        /// format check fails or the two entries differ. With showCancel true an empty entry at
        /// either prompt ends with String.Empty. The 8~32 in the hint is display text only;
        /// acceptance is decided by CommonDefine.CheckPasswordLimit.
        /// </summary>
        public static void PasswordEdit(out string password, Word passwordWord, bool showCancel = true)
        {
            while (true)
            {
                Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.SquareBracketsLeft]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.CharactersLength]] + "8~32" + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Space]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.MustPasswordFormat]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.SquareBracketsRight]]);
                Console.Write(CommonDefine.g_localizer[Localization.LocalizationDefine[passwordWord]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
                string val = CommonDefine.CommonInput(true, CommonDefine.maxLength256, null, showCancel);
                if(showCancel && String.IsNullOrEmpty(val))
                {
                    password = String.Empty;
                    break ;
                }
                if (CommonDefine.CheckPasswordLimit(val))
                {
                    // Assigned before the confirmation because the matching branch breaks without
                    // assigning again; a mismatch loops and this value is overwritten on the next
                    // pass.
                    password = val;
                    Console.Write(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.PasswordConfirm]] + CommonDefine.g_localizer[Localization.LocalizationDefine[Word.Colon]]);
                    string conf = CommonDefine.CommonInput(true, CommonDefine.maxLength256, null, showCancel);
                    if(showCancel && String.IsNullOrEmpty(conf))
                    {
                        password = String.Empty;
                        break ;
                    }
                    if (val == conf)
                    {
                        break;
                    }
                    else
                    {
                        Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.PasswordNotSame]] + Environment.NewLine);
                    }
                }
                else
                {
                    Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.MatchFormatRequested]] + Environment.NewLine);
                }
            }
            Console.Write(Environment.NewLine);
            return ;
        }
        /// <summary>
        /// Maps the menu choice to RoleType: 2 gives Secondary, 3 gives SNMPClient, and 1 or any
        /// other value from SelectMenu gives Primary.
        /// </summary>
        public static RoleType RoleTyoeEdit()
        {
            Console.WriteLine(CommonDefine.g_localizer[Localization.LocalizationDefine[Word.CooperationModeSelection]]);
            Dictionary<string, int> strMenu =
            new Dictionary<string, int>()
            {
                {CommonDefine.g_localizer[Localization.LocalizationDefine[Word.PrimaryModeInit]], 1},
                {CommonDefine.g_localizer[Localization.LocalizationDefine[Word.SecondaryModeInit]], 2},
                {CommonDefine.g_localizer[Localization.LocalizationDefine[Word.SNMPModeInit]], 3},
            };
            Dictionary<int, int> menu = MenuManager.ListMenu(strMenu);
            int selected = MenuManager.SelectMenu(menu);
            if(selected == 2)
            {
                return RoleType.Secondary;
            }
            else if(selected == 3)
            {
                return RoleType.SNMPClient;
            }
            else
            {
                return RoleType.Primary;
            }
        }
    }
}
