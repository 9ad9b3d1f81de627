/*
 * Runs the sign-in, profile and logout calls against the ticket server; sign-in also stores the
 * session that CommonServices.Request attaches to every later request.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using LanroTra.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace LanroTra.Services
{
    /// <summary>
    /// Sign-in, the signed-in employee and logout.
    /// </summary>
    public class CustomerServices
    {
        /// <summary>
        /// Signs in and, on success, keeps the session in Application.Properties: the cookies the
        /// server sets (MELNOTOR.AUTH, A.customer) and the token (authtoken, authtokenexpire).
        /// </summary>
        public async Task<LoginModel> CustomerLogin(string url)
        {
            try
            {
                using (var response = await CommonServices.Http.SendAsync(CommonServices.Request(HttpMethod.Get, url)))
                {
                    string body = await response.Content.ReadAsStringAsync();
                    // An empty or "null" body deserializes to null, which becomes a failed login
                    // carrying the HTTP reason phrase.
                    var login = JsonConvert.DeserializeObject<LoginModel>(body) ?? new LoginModel { Message = response.ReasonPhrase };
                    if (login.Success)
                    {
                        var properties = Application.Current.Properties;
                        // The shared handler has UseCookies off, so Set-Cookie headers are read by
                        // hand and each name=value pair is stored as an application property.
                        if (response.Headers.TryGetValues("Set-Cookie", out var cookies))
                            foreach (string cookie in cookies)
                            {
                                // Attributes after the first ';' are dropped: "MELNOTOR.AUTH=x;
                                // path=/" gives the pair "MELNOTOR.AUTH=x", '=' at 13, key
                                // "MELNOTOR.AUTH" and value "x"; a pair with no name is skipped.
                                string pair = cookie.Split(';')[0];
                                int equals = pair.IndexOf('=');
                                if (equals > 0)
                                    properties[pair.Substring(0, equals).Trim()] = pair.Substring(equals + 1);
                            }
                        properties["authtoken"] = login.access_token;
                        properties["authtokenexpire"] = login.expires;
                        // Saving makes the session survive an app restart.
                        await Application.Current.SavePropertiesAsync();
                    }
                    return login;
                }
            }
            catch (Exception ex)
            {
                return new LoginModel { Success = false, Message = ex.Message };
            }
        }

        public Task<CustomerInfoModel> CustomerInfo(string url)
        {
            return CommonServices.GetModel<CustomerInfoModel>(url);
        }

        public async Task<BaseModel> CustomerLogout(string url)
        {
            // A missing answer becomes Success false, so callers never get null here.
            return await CommonServices.GetModel<BaseModel>(url) ?? new BaseModel { Success = false };
        }
    }
}
