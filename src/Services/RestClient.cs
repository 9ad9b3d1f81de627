using System;
using System.Net.Http;
using System.Threading.Tasks;
using LanroTra.Models;
using Newtonsoft.Json;

namespace LanroTra.Services
{
    /// <summary>
    /// GETs an address of the ticket server with the signed-in session and reads the JSON answer
    /// into T. It never throws: a failed call comes back with Success false, Data null and the
    /// reason in Description.
    /// </summary>
    public class RestClient<T>
    {
        public async Task<ResultWrapper<T>> Get(string url)
        {
            var result = new ResultWrapper<T>();
            try
            {
                using (var response = await CommonServices.Http.SendAsync(CommonServices.Request(HttpMethod.Get, url)))
                {
                    string body = await response.Content.ReadAsStringAsync();
                    result.StatusCode = (int)response.StatusCode;
                    result.Success = response.IsSuccessStatusCode;
                    if (result.Success)
                        result.Data = JsonConvert.DeserializeObject<T>(body);
                    else
                    {
                        result.Error = response.ReasonPhrase;
                        result.Description = CommonServices.MessageOf(body) ?? response.ReasonPhrase;
                    }
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Data = default(T);
                result.Error = ex.GetType().Name;
                result.Description = ex.Message;
            }
            return result;
        }
    }
}
