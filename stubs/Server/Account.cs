// Stand-in for the ticket server: installation (domain, texts, languages) and the customer account
// (sign-in with the app's character encoding, credentials, logout).
using System.Security.Cryptography;

namespace TicketServerStub
{
    public static class Account
    {
        public static readonly TimeSpan SessionLife = TimeSpan.FromDays(14);

        /// <summary>InstalltionAPI/GetDomain: this server's own base address, ending in "/".</summary>
        public static object GetDomain(Req r) => new { Success = true, Message = r.Base };

        /// <summary>InstalltionAPI/GetLocalizList/?languageId=&amp;resourceName=: flat {"key":"text"} of every key
        /// under resourceName in that language (an unknown language gives the default one, id 3).</summary>
        public static object GetLocalizList(Req r)
        {
            var id = r.Int("languageId");
            if (!r.S.Languages.Any(l => l.Id == id)) id = 3;
            r.S.LastLanguageId = id;
            if (r.Session != null) r.Session.LanguageId = id;
            var prefix = (string.IsNullOrEmpty(r.Str("resourceName")) ? "admin.ticketapp" : r.Str("resourceName")) + ".";
            var texts = r.S.Texts.TryGetValue(id.ToString(), out var d) ? d : new Dictionary<string, string>();
            return texts.Where(kv => kv.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                        .ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        /// <summary>InstalltionAPI/GetLanguages: {obj:[{Id, Name, FlagImageFileName, LanguageCulture, UniqueSeoCode}]}.</summary>
        public static object GetLanguages(Req r) => new
        {
            obj = r.S.Languages.Select(l => new { l.Id, l.Name, l.FlagImageFileName, l.LanguageCulture, l.UniqueSeoCode }).ToList()
        };

        /// <summary>"194*196*" → "ab": each character is sent as its code times two followed by "*".</summary>
        static string Decode(string s)
        {
            var chars = new List<char>();
            foreach (var part in (s ?? "").Split('*', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!int.TryParse(part.Trim(), out var n) || n % 2 != 0) return null;
                chars.Add((char)(n / 2));
            }
            return new string(chars.ToArray());
        }

        /// <summary>Customer/SignIn/?Username=&amp;Password= (encoded): the token answer, plus the
        /// MELNOTOR.AUTH and A.customer cookies on success.</summary>
        public static object SignIn(Req r)
        {
            var name = Decode(r.Str("Username"));
            var password = Decode(r.Str("Password"));
            var user = r.S.Users.FirstOrDefault(u => string.Equals(u.UserName, name, StringComparison.OrdinalIgnoreCase) && u.Password == password);
            if (user == null)
                return new { Success = false, Message = r.T("server.signin.failed"), access_token = (string)null, token_type = (string)null, expires_in = 0, userName = name, issued = (string)null, expires = (string)null };

            var now = DateTime.UtcNow;
            var s = new Session
            {
                Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant(),
                UserId = user.Id, EmployeeId = user.EmployeeId, LanguageId = r.S.LastLanguageId,
                Issued = now, Expires = now + SessionLife,
            };
            r.S.Sessions[s.Token] = s;
            r.Session = s;
            var cookie = new CookieOptions { Path = "/", HttpOnly = true, Expires = s.Expires };
            r.Http.Response.Cookies.Append("MELNOTOR.AUTH", s.Token, cookie);
            r.Http.Response.Cookies.Append("A.customer", user.Id.ToString(), cookie);
            return new
            {
                Success = true, Message = r.T("server.signin.ok"),
                access_token = s.Token, token_type = "bearer", expires_in = (int)SessionLife.TotalSeconds,
                userName = user.UserName, issued = s.Issued.ToString("yyyy-MM-ddTHH:mm:ssZ"), expires = s.Expires.ToString("yyyy-MM-ddTHH:mm:ssZ"),
            };
        }

        /// <summary>Customer/GetLoginCustomerCredentials: the signed-in employee.</summary>
        public static object Credentials(Req r)
        {
            var e = r.S.Employee(r.Me);
            return new { Success = e != null, Message = e != null ? "" : r.T("server.employee.notfound"), EmployeeFullName = e?.FullName ?? "", Function = e?.Function ?? "", AvatarUrl = r.AvatarUrl(r.Me) };
        }

        /// <summary>Customer/logout: ends the session and drops the cookies.</summary>
        public static object Logout(Req r)
        {
            r.S.Sessions.Remove(r.Session.Token);
            r.Http.Response.Cookies.Delete("MELNOTOR.AUTH", new CookieOptions { Path = "/" });
            r.Http.Response.Cookies.Delete("A.customer", new CookieOptions { Path = "/" });
            var answer = r.Ok("server.logout");
            r.Session = null;
            return answer;
        }
    }
}
