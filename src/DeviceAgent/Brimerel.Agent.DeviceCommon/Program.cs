/*
 * Hosts the agent's Web API on a raw HttpListener. Start gives the GwApiHandlerEx singleton a
 * GwClient for the gateway address, then maps attribute-routed controllers into an in-memory
 * HttpServer. It also starts a background loop that accepts each connection and serves it on its
 * own task. Start returns at once, so Main sleeps forever to keep the process alive. Serve copies
 * the listener's request into an HttpRequestMessage, runs it through the pipeline and writes the
 * answer back.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Brimerel.AgentApiClient;
using Brimerel.Agent.Service.ExtApi;

namespace Brimerel.Agent.Service
{
    public static class Program
    {
        public static void Main()
        {
            Start(int.Parse(ConfigurationManager.AppSettings["ExtApiPort"]), ConfigurationManager.AppSettings["GatewayAddress"]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(int port, string gatewayAddress)
        {
            GwApiHandlerEx.Instance.Init(new GwClient(gatewayAddress));
            var config = new HttpConfiguration();
            config.MapHttpAttributeRoutes();
            var invoker = new HttpMessageInvoker(new HttpServer(config));
            var listener = new HttpListener();
            listener.Prefixes.Add(Common.GetBaseAddress(port));
            listener.Start();
            Console.WriteLine("Listening at " + Common.GetBaseAddress(port));
            Task.Run(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    Task.Run(() => Serve(invoker, context));
                }
            });
        }

        private static void Serve(HttpMessageInvoker invoker, HttpListenerContext context)
        {
            var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url)
            {
                Content = new StreamContent(context.Request.InputStream)
            };
            foreach (var name in context.Request.Headers.AllKeys)
            {
                var values = context.Request.Headers.GetValues(name);
                // Headers such as Content-Type are refused on the request itself because they
                // belong on its content, so a failed add is retried there.
                if (!request.Headers.TryAddWithoutValidation(name, values))
                {
                    request.Content.Headers.TryAddWithoutValidation(name, values);
                }
            }

            var response = invoker.SendAsync(request, CancellationToken.None).Result;
            context.Response.StatusCode = (int)response.StatusCode;
            context.Response.ContentType = response.Content?.Headers.ContentType?.ToString();
            // A response without content still gets an empty body and a Close, so the client is
            // not left waiting.
            var body = response.Content?.ReadAsByteArrayAsync().Result ?? new byte[0];
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
