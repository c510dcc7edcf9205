/*
 * The gateway's answer to a CommonRequest, tied to it by RequestID, with a status and body bytes
 * plus media type and charset.
 */
using System;
using System.Net;

namespace Brimerel.ICSCommon.Model.Tng
{
    public class CommonResponse
    {
        public Guid RequestID { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
        public byte[] Content { get; set; }
        public string MediaType { get; set; }
        public string CharSet { get; set; }
    }
}
