// Stand-in for the gateway server, which can't be had here. It takes each message that the
// agent's GwClient forwards and answers with a CommonResponse echoing the request, or 404
// with no content where the request has no toId header (no device to route to).
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Brimerel.Agent.Service.ExtApi;
using Brimerel.ICSCommon.Model.Tng;

namespace Gateway
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string address)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            Console.WriteLine("Gateway stand-in listening at " + address);
            Task.Run(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    Task.Run(() => Serve(context));
                }
            });
        }

        private static void Serve(HttpListenerContext context)
        {
            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            var msg = UTF8Serializer.Deserialize<CommonApplicationMessage>(body.ToArray());
            var res = Answer(UTF8Serializer.Deserialize<CommonRequest>(msg.Payload));
            var json = UTF8Serializer.Serialize(res);
            context.Response.StatusCode = (int)res.HttpStatusCode;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(json, 0, json.Length);
            context.Response.Close();
        }

        private static CommonResponse Answer(CommonRequest req)
        {
            if (string.IsNullOrEmpty(req.ToIDHeader))
            {
                return new CommonResponse { RequestID = req.ID, HttpStatusCode = HttpStatusCode.NotFound };
            }

            return new CommonResponse
            {
                RequestID = req.ID,
                HttpStatusCode = HttpStatusCode.OK,
                MediaType = "application/json",
                Content = UTF8Serializer.Serialize(new
                {
                    RequestType = req.RequestType.ToString(),
                    req.PathAndQuery,
                    req.FromIDHeader,
                    req.ToIDHeader,
                    Body = UTF8Serializer.DeserializeToString(req.Content)
                })
            };
        }
    }
}
