using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UiPath.RemoteControl.Process
{
    internal static class VncUtils
    {
        private static readonly TimeSpan PortTimeout = TimeSpan.FromSeconds(10);
        private static readonly TimeSpan RetryDelay = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// Waits until the VNC host that was just started accepts connections on 127.0.0.1:port;
        /// false when it doesn't within the timeout (10 seconds unless given).
        /// </summary>
        public static async Task<bool> WaitForVNCPort(int port, TimeSpan? timeout = null)
        {
            var watch = Stopwatch.StartNew();
            do
            {
                try
                {
                    using var client = new TcpClient();
                    await client.ConnectAsync("127.0.0.1", port);
                    return true;
                }
                catch (SocketException)
                {
                    await Task.Delay(RetryDelay);
                }
            }
            while (watch.Elapsed < (timeout ?? PortTimeout));

            return false;
        }
    }
}
