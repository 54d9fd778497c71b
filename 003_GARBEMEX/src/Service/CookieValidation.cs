/*
 * Checks each request's authentication cookie against the stored user record and drops the sign-in
 * when they no longer agree. ValidatePrincipal reads the name, LastChanged and LastLogin claims
 * and passes them to ValidatePASCookie. That method looks the user up under the shared database
 * lock and compares both timestamps as text. A missing principal, an empty or missing claim, an
 * unknown user or a changed timestamp rejects the principal and signs out of the cookie scheme.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using GARBEMEX.Common;
using GARBEMEX.Models;
using GARBEMEX.Models.Privilege;
using System.Security.Claims;

namespace GARBEMEX.Service
{
    public class CookieValidation : CookieAuthenticationEvents
    {
        private bool ValidatePASCookie(string username, string lastChanged, string lastLogin)
        {
            // The name claim carries the stored byte-array user name as Base64, decoded here
            // before the lock is taken.
            byte[] bUsername = Convert.FromBase64String(username);

            lock (MvcGARBEMEXContext.DbLock)
            {
                using var context = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions());
                var uiQuery = context.UserInfos.Where(ui => ui.UserName == bUsername);
                UserInfo? ui = uiQuery.FirstOrDefault();

                // Timestamps are compared as "G"-formatted strings, so any later change or login
                // on record voids cookies issued before it.
                if (ui == null || ui.LastChange.ToString("G") != lastChanged || ui.LastLogin.ToString("G") != lastLogin)
                {
                    return false;
                }
            }
            
            return true;
        }

        public override async Task ValidatePrincipal(CookieValidatePrincipalContext context)
        {
            ClaimsPrincipal? principal = context.Principal;
            if (principal == null)
            {
                await context.HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
                return;
            }
            string? lastChanged = principal.Claims.Where(c => c.Type == "LastChanged").Select(c => c.Value).FirstOrDefault();
            string? lastLogin = principal.Claims.Where(c => c.Type == "LastLogin").Select(c => c.Value).FirstOrDefault();
            string? username = principal.Claims.Where(c => c.Type == ClaimTypes.Name).Select(c => c.Value).FirstOrDefault();

            if (string.IsNullOrEmpty(lastChanged) || string.IsNullOrEmpty(lastLogin) || string.IsNullOrEmpty(username) || !ValidatePASCookie(username, lastChanged, lastLogin))
            {
                context.RejectPrincipal();
                await context.HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
            }
        }
    }
}
