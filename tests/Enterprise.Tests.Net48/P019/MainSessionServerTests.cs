using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.MainSessionServer.Shared;
using Xunit;

namespace Enterprise.Tests.P019
{
    /// <summary>
    /// The server runs in this process until it ends; under Mono its pipe is a socket file, removed at
    /// the end of each test.
    /// </summary>
    public class MainSessionServerTests
    {
        private static string StartServer()
        {
            var serverName = Guid.NewGuid().ToString("N");
            _ = PiPServerUtils.StartNamedPipeServer<BasicCOMProxyMainSessionServer>(serverName);
            return serverName;
        }

        private static void RemovePipe(string serverName) =>
            File.Delete(Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + NamedPipeHelper.GetServerPipeName(serverName)));

        [Fact]
        public async Task TheClientProxyOfAServerNameReachesItsServerAndIsKeptForThatName()
        {
            var serverName = StartServer();
            try
            {
                Assert.False(PiPClientUtils.TryGetMainSessionServiceProxy(serverName, out _));
                var service = PiPClientUtils.GetOrCreateMainSessionServiceProxy(serverName);

                // Nothing was handed out under this pointer, so there is nothing to release.
                Assert.False(await service.Release(new IntPtr(42)));
                Assert.True(PiPClientUtils.TryGetMainSessionServiceProxy(serverName, out var kept));
                Assert.Same(service, kept);
            }
            finally
            {
                RemovePipe(serverName);
            }
        }

        [Fact]
        public void AnObjectThatTheServerCannotGiveFailsTheClientsCall()
        {
            var serverName = StartServer();
            try
            {
                // COM activation is Windows only: here the server's lookup of the object fails, and
                // that failure reaches the client's call.
                Assert.Throws<RemoteException>(() => PiPClientUtils.GetMainSessionCOM(serverName, "No.Such.ProgId", typeof(object)));
            }
            finally
            {
                RemovePipe(serverName);
            }
        }

        [Fact]
        public async Task WaitingForAProcessEndsWhenItExitsOrAtOnceWhenThereIsNone()
        {
            using (var process = Process.Start(new ProcessStartInfo("/bin/sh", "-c \"sleep 0.5\"") { UseShellExecute = false }))
            {
                var wait = PiPServerUtils.WaitForProcessExit(process.Id);
                Assert.False(wait.IsCompleted);
                Assert.Same(wait, await Task.WhenAny(wait, Task.Delay(10000)));
                Assert.True(process.HasExited);
            }

            Assert.True(PiPServerUtils.WaitForProcessExit(int.MaxValue).IsCompleted);
        }
    }
}
