/*
 * Accepts every GET, POST, PUT and DELETE request under agent/extapi through a catch-all route and
 * hands it to the shared GwApiHandlerEx instance, which forwards it through the gateway client and
 * builds the reply. Each action logs the incoming path and the response to the console. It passes
 * "/agent/extapi" so the handler can strip that prefix from the path. On a non-success status it
 * also reads and logs the body text before returning the same response.
 */
using Brimerel.ICSCommon.Model.Tng;
using System;
using System.Net.Http;
using System.Web.Http;

namespace Brimerel.Agent.Service.ExtApi
{
    [RoutePrefix(RoutePrefix)]
    public class AllMsgController : ApiController
    {
        /// <summary>
        /// Used in the route attribute and, with a leading slash, as the prefix the handler
        /// removes, so changing it moves the endpoint and the stripped prefix together.
        /// </summary>
        private const string RoutePrefix = "agent/extapi";

        #region "HTTP Methods"

        /// <summary>
        /// The catch-all segment matches a path of any depth, e.g. /agent/extapi/devices/7?x=1, so
        /// one action per verb serves the whole API.
        /// </summary>
        [HttpGet]
        [Route("{*url}")]
        public HttpResponseMessage Get()
        {
            Console.WriteLine("Get received: " + Request.RequestUri.PathAndQuery);
            var resp = GwApiHandlerEx.Instance.Get(Request, "/" + RoutePrefix);
            Console.WriteLine("Sending Response");
            Console.WriteLine(resp);
            if (!resp.IsSuccessStatusCode)
            {
                // Reading .Result blocks the request thread until the body is read; the text is
                // only logged and the response object is returned.
                var textMsg = resp.Content.ReadAsStringAsync().Result;
                Console.WriteLine("Error -- ");
                Console.WriteLine(textMsg);
            }

            return resp;
        }

        [HttpPost]
        [Route("{*url}")]
        public HttpResponseMessage Post()
        {
            Console.WriteLine("Post received: " + Request.RequestUri.PathAndQuery);
            // Passing false marks this as an ordinary request rather than a webhooks registration.
            var resp = GwApiHandlerEx.Instance.Post(Request, false, "/" + RoutePrefix);
            Console.WriteLine("Sending Response");
            Console.WriteLine(resp);
            if (!resp.IsSuccessStatusCode)
            {
                var textMsg = resp.Content.ReadAsStringAsync().Result;
                Console.WriteLine("Error -- ");
                Console.WriteLine(textMsg);
            }

            return resp;
        }

        [HttpPut]
        [Route("{*url}")]
        public HttpResponseMessage Put()
        {
            Console.WriteLine("Put received: " + Request.RequestUri.PathAndQuery);
            var resp = GwApiHandlerEx.Instance.Put(Request, "/" + RoutePrefix);
            Console.WriteLine("Sending Response");
            Console.WriteLine(resp);
            if (!resp.IsSuccessStatusCode)
            {
                var textMsg = resp.Content.ReadAsStringAsync().Result;
                Console.WriteLine("Error -- ");
                Console.WriteLine(textMsg);
            }

            return resp;
        }

        [HttpDelete]
        [Route("{*url}")]
        public HttpResponseMessage Delete()
        {
            Console.WriteLine("Delete received: " + Request.RequestUri.PathAndQuery);
            var resp = GwApiHandlerEx.Instance.Delete(Request, "/" + RoutePrefix);
            Console.WriteLine("Sending Response");
            Console.WriteLine(resp);
            if (!resp.IsSuccessStatusCode)
            {
                var textMsg = resp.Content.ReadAsStringAsync().Result;
                Console.WriteLine("Error -- ");
                Console.WriteLine(textMsg);
            }

            return resp;
        }

        #endregion "HTTP Methods"
    }
}
