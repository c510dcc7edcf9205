/*
 * Envelope sent to the gateway, where Payload is read as a serialized CommonRequest.
 */
namespace Brimerel.ICSCommon.Model.Tng
{
    public class CommonApplicationMessage
    {
        public byte[] Payload { get; set; }
    }
}
