/*
 * Checks that UTF8Serializer round-trips a CommonRequest, including its enum and byte array, and
 * that DeserializeFromString gives null for text that is not JSON.
 */
using Brimerel.Agent.Service.ExtApi;
using Brimerel.ICSCommon.Model.Tng;
using Xunit;

namespace Brimerel.Agent.Service.Tests
{
    public class UTF8SerializerTests
    {
        [Fact]
        public void SerializedObjectComesBack()
        {
            var request = new CommonRequest { PathAndQuery = "/devices/1", RequestType = RequestType.DELETE, Content = new byte[] { 1, 2 } };

            var back = UTF8Serializer.Deserialize<CommonRequest>(UTF8Serializer.Serialize(request));

            Assert.Equal("/devices/1", back.PathAndQuery);
            Assert.Equal(RequestType.DELETE, back.RequestType);
            // Assert.Equal on arrays compares their elements, so the bytes themselves must survive
            // the round trip.
            Assert.Equal(new byte[] { 1, 2 }, back.Content);
        }

        [Fact]
        public void TextThatIsNotJsonGivesDefault()
        {
            Assert.Null(UTF8Serializer.DeserializeFromString<CommonRequest>("not json"));
        }
    }
}
