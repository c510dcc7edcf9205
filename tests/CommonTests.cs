/*
 * Checks that Common.WriteHeaders prints each header name on one line and its value on the next,
 * by capturing the console output.
 */
using System;
using System.IO;
using System.Net.Http;
using Brimerel.Agent.Service.ExtApi;
using Xunit;

namespace Brimerel.Agent.Service.Tests
{
    public class CommonTests
    {
        [Fact]
        public void WriteHeadersPrintsFromIdAndToIdValues()
        {
            var request = new HttpRequestMessage();
            request.Headers.Add("fromId", "app7");
            request.Headers.Add("toId", "dev7");
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Common.WriteHeaders(request);
            }
            finally
            {
                // Console.Out is restored in finally, so a failing call does not leave later tests
                // writing into this StringWriter.
                Console.SetOut(console);
            }

            Assert.Contains("fromId" + Environment.NewLine + "app7" + Environment.NewLine, output.ToString());
            Assert.Contains("toId" + Environment.NewLine + "dev7" + Environment.NewLine, output.ToString());
        }
    }
}
