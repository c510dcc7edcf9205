/*
 * Turns an incoming HTTP request into a CommonRequest, sends it serialized through the gateway
 * client, and rebuilds an HttpResponseMessage from the CommonResponse that comes back. Each public
 * entry point runs the same three steps. GetRequest copies the path, body, content type and ID
 * headers. PublishRequest serializes the request to UTF-8 JSON and calls Client.Forward, and
 * GetResponse maps the status and body back. The handler is one shared instance whose client must
 * be set with Init before any request, since every forward goes through it.
 */
using System;
using System.Text;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Http;
using Brimerel.AgentApiClient;
using Brimerel.ICSCommon.Model.Tng;

namespace Brimerel.Agent.Service.ExtApi
{
    public class GwApiHandlerEx
    {
        /// <summary>
        /// This is the single process-wide instance; the private constructor means callers reach
        /// the handler only through this property.
        /// </summary>
        public static GwApiHandlerEx Instance { get; } = new GwApiHandlerEx();
        private GwClient Client { get; set; }

        private GwApiHandlerEx()
        {
        }

        /// <summary>
        /// Replaces the client used for all later forwards; until this is called, Client is null.
        /// </summary>
        public void Init(GwClient client)
        {
            Client = client;
        }

        public HttpResponseMessage Get(HttpRequestMessage request, string routePrefix)
        {
            var req = GetRequest(request, RequestType.GET, false, routePrefix);
            var msg = PublishRequest(req);
            return GetResponse(msg);
        }

        public HttpResponseMessage Post(HttpRequestMessage request, bool isWebhooksRegistration, string routePrefix)
        {
            var req = GetRequest(request, RequestType.POST, isWebhooksRegistration, routePrefix);
            var msg = PublishRequest(req);
            return GetResponse(msg);
        }

        public HttpResponseMessage Put(HttpRequestMessage request, string routePrefix)
        {
            var req = GetRequest(request, RequestType.PUT, false, routePrefix);
            var msg = PublishRequest(req);
            return GetResponse(msg);
        }

        public HttpResponseMessage Delete(HttpRequestMessage request, string routePrefix)
        {
            var req = GetRequest(request, RequestType.DELETE, false, routePrefix);
            var msg = PublishRequest(req);
            return GetResponse(msg);
        }

        /// <summary>
        /// Maps the request's HTTP method onto RequestType; any method other than GET, POST, PUT or
        /// DELETE stays GET.
        /// </summary>
        public HttpResponseMessage Send(HttpRequestMessage request, string routePrefix)
        {
            RequestType reqType = RequestType.GET;
            if (request.Method.Equals(HttpMethod.Get))
            {
                reqType = RequestType.GET;
            }
            else if (request.Method.Equals(HttpMethod.Post))
            {
                reqType = RequestType.POST;
            }
            else if (request.Method.Equals(HttpMethod.Put))
            {
                reqType = RequestType.PUT;
            }
            else if (request.Method.Equals(HttpMethod.Delete))
            {
                reqType = RequestType.DELETE;
            }

            var req = GetRequest(request, reqType, false, routePrefix);
            var msg = PublishRequest(req);
            return GetResponse(msg);
        }

        private CommonRequest GetRequest(HttpRequestMessage request, RequestType requestType, bool isWebhooksRegistration, string routePrefix)
        {
            var pathAndQuery = request.RequestUri.PathAndQuery;
            // The prefix is cut only when the path starts with it: /agent/extapi/devices?id=3 with
            // prefix /agent/extapi becomes /devices?id=3, and any other path is sent whole.
            if (pathAndQuery.StartsWith(routePrefix))
            {
                pathAndQuery = pathAndQuery.Substring(routePrefix.Length);
            }

            // Each request gets a fresh Guid, which a reply carries back as RequestID; the body is
            // read fully into bytes along with its media type and charset.
            var req = new CommonRequest
            {
                ID = Guid.NewGuid(),
                PathAndQuery = pathAndQuery,
                RequestType = requestType,
                IsWebhooksRegistration = isWebhooksRegistration,
                Content = GetContent(request, out string mediaType, out string charSet),
                MediaType = mediaType,
                CharSet = charSet
            };
            // Only the first fromId and toId values travel with the request, as empty strings when
            // absent.
            Common.GetHeaders(request, out string fromID, out string toID);
            req.FromIDHeader = fromID;
            req.ToIDHeader = toID;
            return req;
        }

        private CommonResponse GetResponse(HttpResponseMessage msg, CommonRequest req)
        {
            var res = new CommonResponse
            {
                RequestID = req.ID,
                HttpStatusCode = msg.StatusCode,
                Content = GetContent(msg, out string mediaType, out string charSet),
                MediaType = mediaType,
                CharSet = charSet
            };
            return res;
        }

        private HttpResponseMessage GetResponse(CommonResponse res)
        {
            // Only status 200 uses the stored media type; any other status, including other 2xx
            // codes, goes through the error path.
            return new HttpResponseMessage
            {
                StatusCode = res.HttpStatusCode,
                Content = (res.HttpStatusCode == HttpStatusCode.OK) ? GetHttpContent(res) : GetHttpErrorContent(res)
            };
        }

        private CommonResponse PublishRequest(CommonRequest req)
        {
            Console.WriteLine("Publishing message (request)");
            var msg = new CommonApplicationMessage
            {
                Payload = UTF8Serializer.Serialize(req)
            };
            // The call is synchronous; on failure a response is built from the returned status
            // code and whatever content came back, with no media type or charset.
            var httpResult = Client.Forward(msg);
            if (!httpResult.IsSuccess)
            {
                return new CommonResponse
                {
                    HttpStatusCode = httpResult.StatusCode.Value,
                    Content = httpResult.Result?.Content
                };
            }

            return httpResult.Result;
        }

        private byte[] GetContent(HttpResponseMessage res, out string mediaType, out string charSet)
        {
            // Media type and charset stay empty when there is no Content-Type header, which later
            // makes GetHttpContent return raw bytes.
            mediaType = charSet = string.Empty;
            if (res.Content.Headers.ContentType != null)
            {
                mediaType = res.Content.Headers.ContentType.MediaType;
                charSet = res.Content.Headers.ContentType.CharSet;
            }

            return res.Content?.ReadAsByteArrayAsync().Result;
        }

        private byte[] GetContent(HttpRequestMessage request, out string mediaType, out string charSet)
        {
            mediaType = charSet = string.Empty;
            if (request.Content.Headers.ContentType != null)
            {
                mediaType = request.Content.Headers.ContentType.MediaType;
                charSet = request.Content.Headers.ContentType.CharSet;
            }

            return request.Content.ReadAsByteArrayAsync().Result;
        }

        private HttpContent GetHttpErrorContent(CommonResponse res)
        {
            if (res.Content == null)
            {
                // A failed reply with no body gets this fixed text; a body that does exist is
                // passed on as raw bytes because the media type is dropped.
                return new StringContent("Generic error content");
            }

            return GetHttpContent(res.Content, null, null);
        }

        private HttpContent GetHttpContent(CommonResponse res)
        {
            return GetHttpContent(res.Content, res.MediaType, res.CharSet);
        }

        private HttpContent GetHttpContent(CommonRequest req)
        {
            return GetHttpContent(req.Content, req.MediaType, req.CharSet);
        }

        private HttpContent GetHttpContent(byte[] content, string mediaType, string charSet)
        {
            // With no media type, the bytes pass through untouched; with one, they are decoded as
            // UTF-8 and re-sent as a string with a UTF-8 charset and that media type, so the
            // stored charSet is not applied here.
            if (string.IsNullOrEmpty(mediaType))
            {
                return new ByteArrayContent(content);
            }
            else
            {
                return new StringContent(UTF8Serializer.DeserializeToString(content), Encoding.UTF8, mediaType);
            }
        }
    }
}
