/*
 * Carries the outcome of GwClient.Forward: a success flag, the HTTP status and the parsed
 * CommonResponse body.
 */
using System.Net;
using Brimerel.ICSCommon.Model.Tng;

namespace Brimerel.AgentApiClient
{
    public class HttpResult
    {
        public bool IsSuccess { get; set; }
        public HttpStatusCode? StatusCode { get; set; }
        public CommonResponse Result { get; set; }
    }
}
