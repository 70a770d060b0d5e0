using System.Net;
using System.Net.Sockets;
using Seagull.Services.PrintScheduler;
using Xunit;

namespace ProofsAndAlgorithms.Tests.PrintScheduler
{
    public class ConnectionTests
    {
        static GetPrintersAction ActionOnClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return new GetPrintersAction { ServerName = "127.0.0.1", PortNumber = port };
        }

        static void AssertNotReachable(GetPrintersResult result)
        {
            Assert.Equal(ActionStatus.Failure, result.Status);
            var exception = Assert.IsType<ServiceConnectionException>(result.Exception);
            Assert.Equal(ActionException.PrintEngineExceptionErrorCode.ServiceNotReachable, exception.ErrorCode);
        }

        [Fact]
        public void UnreachableServiceFailsWithServiceConnectionException()
        {
            AssertNotReachable(ActionOnClosedPort().RunSynchronous());

            var action = ActionOnClosedPort();
            action.Run();
            AssertNotReachable(action.Result);
        }
    }
}
