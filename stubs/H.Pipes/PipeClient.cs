// Stand-in for the pipe library's client: connects to a named pipe server, raises an event per
// message received and writes messages to the server.
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using H.Formatters;
using H.Pipes.Args;

namespace H.Pipes
{
    public class PipeClient<T> : IDisposable
    {
        private readonly IFormatter _formatter;
        private PipeConnection<T> _connection;

        /// <param name="timeout">How long to wait for the server; without end when null.</param>
        /// <param name="formatter">The binary formatter when null.</param>
        public PipeClient(string pipeName, string serverName = ".", TimeSpan? timeout = null, IFormatter formatter = null)
        {
            PipeName = pipeName;
            ServerName = serverName;
            Timeout = timeout;
            _formatter = formatter ?? new BinaryFormatter();
        }

        public string PipeName { get; }

        public string ServerName { get; }

        public TimeSpan? Timeout { get; }

        public bool IsConnected => _connection?.IsConnected == true;

        public event EventHandler<ConnectionEventArgs<T>> Connected;

        public event EventHandler<ConnectionEventArgs<T>> Disconnected;

        public event EventHandler<ConnectionMessageEventArgs<T>> MessageReceived;

        public event EventHandler<ExceptionEventArgs> ExceptionOccurred;

        /// <summary>Completes once connected; messages are then read in the background.</summary>
        public async Task ConnectAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var stream = new NamedPipeClientStream(ServerName, PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            var milliseconds = Timeout.HasValue ? (int)Timeout.Value.TotalMilliseconds : System.Threading.Timeout.Infinite;
            await stream.ConnectAsync(milliseconds, cancellationToken).ConfigureAwait(false);

            _connection = new PipeConnection<T>(stream, _formatter);
            Connected?.Invoke(this, new ConnectionEventArgs<T>(PipeName));
            _ = Task.Run(ReadAsync);
        }

        /// <summary>Connects first when not connected yet.</summary>
        public async Task WriteAsync(T message)
        {
            if (!IsConnected)
            {
                await ConnectAsync().ConfigureAwait(false);
            }

            await _connection.WriteAsync(message).ConfigureAwait(false);
        }

        private async Task ReadAsync()
        {
            try
            {
                await _connection.ReadLoopAsync(message =>
                    MessageReceived?.Invoke(this, new ConnectionMessageEventArgs<T>(PipeName, message))).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(exception));
            }
            finally
            {
                Disconnected?.Invoke(this, new ConnectionEventArgs<T>(PipeName));
            }
        }

        public void Dispose()
        {
            _connection?.Dispose();
        }
    }
}
