/*
 * Posts a CommonApplicationMessage as JSON to one fixed gateway address and blocks for the reply,
 * which it returns with its status and the body read as a CommonResponse.
 */
using System.Net.Http;
using Brimerel.ICSCommon.Model.Tng;

namespace Brimerel.AgentApiClient
{
    public class GwClient
    {
        private readonly HttpClient client = new HttpClient();
        private readonly string address;

        public GwClient(string address)
        {
            this.address = address;
        }

        public HttpResult Forward(CommonApplicationMessage msg)
        {
            // The .Result call blocks the calling thread, and a failed send throws instead of
            // giving an HttpResult.
            var response = client.PostAsJsonAsync(address, msg).Result;
            return new HttpResult
            {
                IsSuccess = response.IsSuccessStatusCode,
                StatusCode = response.StatusCode,
                Result = response.Content.ReadAsAsync<CommonResponse>().Result
            };
        }
    }
}
