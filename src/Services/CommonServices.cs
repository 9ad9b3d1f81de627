using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using LanroTra.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace LanroTra.Services
{
    /// <summary>
    /// Calls of the ticket server that are not a plain GET of a model, and the session that every
    /// call sends: the token and cookies that sign-in keeps in Application.Properties.
    /// </summary>
    public class CommonServices
    {
        internal static readonly HttpClient Http = new HttpClient(new HttpClientHandler { UseCookies = false });

        /// <summary>
        /// A request carrying the stored session: the bearer token and the MELNOTOR.AUTH and
        /// A.customer cookies.
        /// </summary>
        internal static HttpRequestMessage Request(HttpMethod method, string url)
        {
            var request = new HttpRequestMessage(method, url);
            var properties = Application.Current.Properties;
            if (properties.TryGetValue("authtoken", out object token) && token != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.ToString());
            var cookies = new List<string>();
            foreach (string name in new[] { "MELNOTOR.AUTH", "A.customer" })
                if (properties.TryGetValue(name, out object value) && value != null)
                    cookies.Add(name + "=" + value);
            if (cookies.Count > 0)
                request.Headers.Add("Cookie", string.Join("; ", cookies));
            return request;
        }

        /// <summary>
        /// The Message of a JSON answer, or null when the body has none.
        /// </summary>
        internal static string MessageOf(string body)
        {
            try
            {
                return JObject.Parse(body).Value<string>("Message");
            }
            catch (JsonException)
            {
                return null;
            }
        }

        internal static async Task<T> GetModel<T>(string url) where T : class
        {
            var result = await new RestClient<T>().Get(url);
            return result.Data;
        }

        /// <summary>
        /// Asks a server whether it is a ticket server; null when nothing answers there.
        /// </summary>
        public Task<BaseModel> GetDomain(string url)
        {
            return GetModel<BaseModel>(url);
        }

        /// <summary>
        /// The texts of one language as the JSON the server sends; throws when they can't be had.
        /// </summary>
        public async Task<string> GetLocalizeList(string url)
        {
            using (var response = await Http.SendAsync(Request(HttpMethod.Get, url)))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        public Task<LanguageListModel> GetAllLanguagesList(string url)
        {
            return GetModel<LanguageListModel>(url);
        }

        /// <summary>
        /// The token kept at sign-in, or null when no one is signed in.
        /// </summary>
        public TokenModel GetToken()
        {
            var properties = Application.Current.Properties;
            if (!properties.TryGetValue("authtoken", out object token) || token == null)
                return null;
            properties.TryGetValue("authtokenexpire", out object expires);
            return new TokenModel { access_token = token.ToString(), token_type = "bearer", expires = expires?.ToString() };
        }

        /// <summary>
        /// Uploads the picked files to an entity ("Ticket", "Comment") in one multipart POST; the
        /// server answers the new attachment ids in Data.other, joined with "|".
        /// </summary>
        public async Task<ResultWrapper<BaseModel>> UploadAttachment(List<Attachments> files, int entityId, string entityName)
        {
            var result = new ResultWrapper<BaseModel>();
            try
            {
                string url = Application.Current.Properties["host"] + $"ixteVio_api/common/UploadAttachment/?EntityId={entityId}&EntityName={Uri.EscapeDataString(entityName)}";
                var request = Request(HttpMethod.Post, url);
                var content = new MultipartFormDataContent();
                foreach (var file in files)
                {
                    Stream stream = file.AttachmentStream ?? File.OpenRead(file.AttachmentFileLink);
                    content.Add(new StreamContent(stream), "files", file.AttachmentName);
                }
                request.Content = content;
                using (var response = await Http.SendAsync(request))
                {
                    string body = await response.Content.ReadAsStringAsync();
                    result.StatusCode = (int)response.StatusCode;
                    result.Success = response.IsSuccessStatusCode;
                    if (result.Success)
                        result.Data = JsonConvert.DeserializeObject<BaseModel>(body);
                    else
                        result.Description = MessageOf(body) ?? response.ReasonPhrase;
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Error = ex.GetType().Name;
                result.Description = ex.Message;
            }
            return result;
        }
    }
}
