/*
 * Gives the agent a route, test/nocontent, that answers 204 with no content.
 */
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace Brimerel.Agent.Service.Tests
{
    public class NoContentController : ApiController
    {
        [HttpGet]
        [Route("test/nocontent")]
        public HttpResponseMessage Get()
        {
            return new HttpResponseMessage(HttpStatusCode.NoContent);
        }
    }
}
