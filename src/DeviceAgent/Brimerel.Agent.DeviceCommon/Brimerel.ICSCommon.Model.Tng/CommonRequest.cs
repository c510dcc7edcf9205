/*
 * Describes one forwarded HTTP request: its ID, path and query, verb, body bytes with media type
 * and charset, and the fromId and toId header values.
 */
using System;

namespace Brimerel.ICSCommon.Model.Tng
{
    public class CommonRequest
    {
        public Guid ID { get; set; }
        public string PathAndQuery { get; set; }
        public RequestType RequestType { get; set; }
        public bool IsWebhooksRegistration { get; set; }
        public byte[] Content { get; set; }
        public string MediaType { get; set; }
        public string CharSet { get; set; }
        public string FromIDHeader { get; set; }
        public string ToIDHeader { get; set; }
    }
}
