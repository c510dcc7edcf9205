/*
 * Drives the agent over HTTP through AgentFixture, whose gateway echoes each forwarded request
 * back as JSON. This lets the tests check what reached the gateway: the verb, the path with the
 * agent/extapi prefix removed, the fromId and toId headers, and the body. That gateway answers 404
 * to a request lacking toId, and the agent is expected to relay that status with generic error
 * text. The last tests cover a controller response without a body and a direct call to
 * GwApiHandlerEx.Send.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brimerel.Agent.Service.ExtApi;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Brimerel.Agent.Service.Tests
{
    public class ExtApiTests : IClassFixture<AgentFixture>
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly AgentFixture agent;

        public ExtApiTests(AgentFixture agent)
        {
            this.agent = agent;
        }

        [Theory]
        [InlineData("GET", null)]
        [InlineData("POST", "{\"on\":true}")]
        [InlineData("PUT", "{\"level\":3}")]
        [InlineData("DELETE", "{\"force\":1}")]
        public async Task ForwardsEachVerbToTheGatewayAndReturnsItsAnswer(string method, string body)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), agent.Address + "agent/extapi/devices/1/status?x=1");
            request.Headers.Add("fromId", "app1");
            request.Headers.Add("toId", "dev1");
            if (body != null)
            {
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            }

            var response = await Client.SendAsync(request);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("application/json", response.Content.Headers.ContentType.MediaType);
            var echo = JObject.Parse(await response.Content.ReadAsStringAsync());
            Assert.Equal(method, (string)echo["RequestType"]);
            Assert.Equal("/devices/1/status?x=1", (string)echo["PathAndQuery"]);
            Assert.Equal("app1", (string)echo["FromIDHeader"]);
            Assert.Equal("dev1", (string)echo["ToIDHeader"]);
            // The GET case sends no content and still expects an empty echoed Body rather than
            // null.
            Assert.Equal(body ?? string.Empty, (string)echo["Body"]);
        }

        [Fact]
        public async Task GatewayRefusalGivesItsStatusAndGenericErrorContent()
        {
            // This request has no toId header, so the gateway answers 404 with no content.
            var response = await Client.GetAsync(agent.Address + "agent/extapi/devices/1/status");

            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            Assert.Equal("Generic error content", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task ResponseWithoutContentIsSentAndClosed()
        {
            // The 10-second token makes the test fail instead of hanging if the agent never closes
            // a response without a body.
            var response = await Client.GetAsync(agent.Address + "test/nocontent", new CancellationTokenSource(10000).Token);

            Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
        }

        [Fact]
        public async Task SendForwardsTheRequestByItsOwnMethod()
        {
            var request = new HttpRequestMessage(HttpMethod.Put, "http://localhost/agent/extapi/devices/2")
            {
                Content = new StringContent("on")
            };
            request.Headers.Add("toId", "dev2");

            // This relies on the class fixture having already initialised GwApiHandlerEx.Instance
            // with a GwClient for the fixture's gateway, so only the path after the prefix is
            // expected there.
            var response = GwApiHandlerEx.Instance.Send(request, "/agent/extapi");

            var echo = JObject.Parse(await response.Content.ReadAsStringAsync());
            Assert.Equal("PUT", (string)echo["RequestType"]);
            Assert.Equal("/devices/2", (string)echo["PathAndQuery"]);
        }
    }
}
