// Stand-in for the IPC library's TCP transport: the host's settings and its listener. A client keeps
// its connection open and sends its requests and callback answers on it (see ServiceHost for the lines).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.CoreIpc.Tcp
{
    public class TcpSettings
    {
        public TcpSettings(IPEndPoint endPoint) => EndPoint = endPoint;

        public IPEndPoint EndPoint { get; }
        public TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(40);
    }

    public static class TcpExtensions
    {
        public static ServiceHostBuilder UseTcp(this ServiceHostBuilder builder, TcpSettings settings)
        {
            builder.Listener = new TcpConnectionListener(settings);
            return builder;
        }
    }

    internal sealed class TcpConnectionListener : Listener
    {
        private readonly TcpSettings _settings;
        private readonly TcpListener _listener;

        public TcpConnectionListener(TcpSettings settings)
        {
            _settings = settings;
            _listener = new TcpListener(settings.EndPoint);
        }

        public override TimeSpan RequestTimeout => _settings.RequestTimeout;

        public override void Start() => _listener.Start();

        public override async Task<Stream> AcceptAsync(CancellationToken cancellationToken)
        {
            // Stop ends a pending accept.
            using (cancellationToken.Register(_listener.Stop))
            {
                var socket = await _listener.AcceptSocketAsync();
                return new NetworkStream(socket, ownsSocket: true);
            }
        }

        public override void Stop() => _listener.Stop();
    }
}
