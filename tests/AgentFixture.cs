/*
 * Starts a gateway on one free port and the agent, forwarding to that gateway, on another, and
 * exposes the agent's base address to tests.
 */
using System.Net;
using System.Net.Sockets;
using Brimerel.Agent.Service.ExtApi;

namespace Brimerel.Agent.Service.Tests
{
    public class AgentFixture
    {
        public string Address { get; }

        public AgentFixture()
        {
            var gatewayAddress = "http://localhost:" + FreePort() + "/gateway/";
            Gateway.Program.Start(gatewayAddress);
            var port = FreePort();
            Program.Start(port, gatewayAddress);
            Address = Common.GetBaseAddress(port);
        }

        private static int FreePort()
        {
            // Port 0 lets the OS choose an unused port, which is read back and then freed for the
            // caller to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
