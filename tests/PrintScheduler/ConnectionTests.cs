/*
 * Points GetPrintersAction at a loopback port with no listener. Both RunSynchronous, and Run
 * followed by Result, must report Failure with a ServiceConnectionException coded
 * ServiceNotReachable. No fixture is used, because nothing should answer.
 */
using Seagull.Services.PrintScheduler;
using Xunit;

namespace ProofsAndAlgorithms.Tests.PrintScheduler
{
    public class ConnectionTests
    {
        static GetPrintersAction ActionOnClosedPort()
        {
            return new GetPrintersAction { ServerName = "127.0.0.1", PortNumber = Ports.Free() };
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
